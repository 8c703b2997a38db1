// Placeholder for the sphere light volume: it declares the properties SphereLightSystem sets and draws
// the texture tinted by _Color, made transparent by _Transparency. The other values have no effect here.
Shader "LanroBex/LightSphereURP"
{
    Properties
    {
        _MainTex ("Texture", 2D) = "white" {}
        _Color ("Color", Color) = (1,1,1,1)
        _GlowIntensity ("Glow Intensity", Float) = 2
        _FalloffPower ("Falloff Power", Float) = 4
        _Transparency ("Transparency", Range(0,1)) = 0.5
        _EdgeColor ("Edge Color", Color) = (0,1,1,1)
        _EdgeStrength ("Edge Strength", Float) = 2
        _NoiseStrength ("Noise Strength", Float) = 0.4
        _NoiseSpeed ("Noise Speed", Float) = 1
        _FlickerIntensity ("Flicker Intensity", Range(0,1)) = 0.3
        _FlickerSpeed ("Flicker Speed", Float) = 2
        _AlphaCutoff ("Alpha Cutoff", Range(0,1)) = 0
        _CoreIntensity ("Core Intensity", Float) = 2
        _CoreRange ("Core Range", Range(0.01,1)) = 0.18
    }
    SubShader
    {
        Tags { "RenderType"="Transparent" "Queue"="Transparent" "RenderPipeline"="UniversalPipeline" }
        Pass
        {
            Blend SrcAlpha OneMinusSrcAlpha
            ZWrite Off

            HLSLPROGRAM
            #pragma vertex vert
            #pragma fragment frag
            #include "Packages/com.unity.render-pipelines.universal/ShaderLibrary/Core.hlsl"

            TEXTURE2D(_MainTex); SAMPLER(sampler_MainTex);
            CBUFFER_START(UnityPerMaterial)
                float4 _MainTex_ST, _Color, _EdgeColor;
                float _GlowIntensity, _FalloffPower, _Transparency, _EdgeStrength, _NoiseStrength, _NoiseSpeed;
                float _FlickerIntensity, _FlickerSpeed, _AlphaCutoff, _CoreIntensity, _CoreRange;
            CBUFFER_END

            struct Attributes { float4 positionOS : POSITION; float2 uv : TEXCOORD0; };
            struct Varyings { float4 positionHCS : SV_POSITION; float2 uv : TEXCOORD0; };

            Varyings vert(Attributes input)
            {
                Varyings output;
                output.positionHCS = TransformObjectToHClip(input.positionOS.xyz);
                output.uv = TRANSFORM_TEX(input.uv, _MainTex);
                return output;
            }

            half4 frag(Varyings input) : SV_Target
            {
                half4 col = SAMPLE_TEXTURE2D(_MainTex, sampler_MainTex, input.uv) * _Color;
                col.a *= 1 - _Transparency;
                return col;
            }
            ENDHLSL
        }
    }
}
