/*
 * Applies a bright sky look: scene fog and ambient are always written to RenderSettings, and when
 * a URP pipeline asset is active a global Volume and its profile get Bloom, Color Adjustments,
 * Vignette and Fog overrides. The URP and SRP Core types are found by name and driven through
 * reflection, so the class compiles without a reference to those assemblies. ApplyNow is the only
 * entry point and runs from the component's context menu. Each call reuses the Volume and profile
 * stored in targetVolume and presetProfile, creating them only when those fields do not hold
 * usable objects.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using LanroBex.EditorTools;

namespace LanroBex.GameTools
{
    /// <summary>
    /// The second argument sets this entry's sort order within the Add Component menu.
    /// </summary>
    [AddComponentMenu("LanroBex/Game Tools/Rendering/🌤️ Punchy Sky (URP + Built-in)", 120)]
    public class PunchySkyVolumePreset : MonoBehaviour
    {
        /// <summary>
        /// The string's value is never read; the field exists so the attribute can draw a header in
        /// the inspector.
        /// </summary>
        [StyledBox("🌤️ Punchy Sky Preset", "logo", "#008B8B", false, false, "#FFFFFF", TextAnchor.MiddleCenter, 36f, 32f, 16)]
        public string headerDummy;

        [Separator("🎛️ References", "#FFA500", TextAnchor.MiddleLeft, 12)]
        [Tooltip("URP only: assign a Global Volume (Component) here. In Built-in, leave empty. (Stored as UnityEngine.Object to avoid SRP hard refs).")]
        public UnityEngine.Object targetVolume;

        [Tooltip("URP only: assign a VolumeProfile asset here. If null, one is created at runtime/editor. (Stored as UnityEngine.Object to avoid SRP hard refs).")]
        public UnityEngine.Object presetProfile;

        [Separator("⚙️ Options", "#000000", TextAnchor.MiddleLeft, 12)]
        [Tooltip("Editor only: save a new VolumeProfile asset if none is provided.")]
        public bool createProfileAssetInEditor = false;

        [Separator("☁️ Fog", "#44AAFF", TextAnchor.MiddleLeft, 12)]
        [Tooltip("URP Fog density; Built-in uses RenderSettings.fogDensity.")]
        [Range(0f, 0.1f)] public float fogDensity = 0.02f;
        [Tooltip("URP Fog start distance.")]
        public float fogStart = 20f;
        [Tooltip("URP Fog end distance.")]
        public float fogEnd = 180f;
        [Tooltip("Fog color for URP and as Built-in fallback.")]
        public Color fogColor = new Color(0.78f, 0.88f, 1f);

        [Separator("🌈 Color & Bloom", "#E04C4C", TextAnchor.MiddleLeft, 12)]
        [Tooltip("Post Exposure (Color Adjustments).")]
        [Range(-2f, 2f)] public float postExposure = 0.25f;
        [Tooltip("Contrast (Color Adjustments).")]
        [Range(-40f, 40f)] public float contrast = 10f;
        [Tooltip("Saturation (Color Adjustments).")]
        [Range(-40f, 40f)] public float saturation = 6f;
        [Tooltip("Bloom intensity.")]
        [Range(0f, 5f)] public float bloomIntensity = 0.35f;
        [Tooltip("Bloom threshold.")]
        [Range(0.5f, 2f)] public float bloomThreshold = 1.05f;
        [Tooltip("Bloom scatter.")]
        [Range(0f, 1f)] public float bloomScatter = 0.65f;

        [Separator("🕳️ Vignette", "#777777", TextAnchor.MiddleLeft, 12)]
        [Tooltip("Vignette intensity.")]
        [Range(0f, 1f)] public float vignetteIntensity = 0.12f;
        [Tooltip("Vignette smoothness.")]
        [Range(0.2f, 1f)] public float vignetteSmoothness = 0.55f;

        [Separator("💡 Ambient (RenderSettings)", "#008B8B", TextAnchor.MiddleLeft, 12)]
        [Tooltip("If ON, forces Ambient from Skybox and sets intensities (both URP and Built-in).")]
        public bool forceSkyboxAmbient = true;
        [Tooltip("RenderSettings.ambientIntensity.")]
        [Range(0.25f, 2f)] public float ambientIntensity = 1.1f;
        [Tooltip("RenderSettings.reflectionIntensity.")]
        [Range(0f, 2f)] public float reflectionIntensity = 1.0f;

        [Tooltip("URP Volume priority when auto-created.")]
        public float urpVolumePriority = 999f;

        [Separator("⚓💪TEAM ANNA & PAUL", "#000000", TextAnchor.MiddleLeft, 12)]
        [StyledBox("(c) LanroBex", null, "#CCCCCC", false, false, "#000000", TextAnchor.MiddleLeft, 36f, 0f, 10)]
        [HideInInspector] public string teamDummy1;

        [ContextMenu("Apply Now")]
        public void ApplyNow()
        {
            Debug.Log("[PunchySkyPreset] ApplyNow clicked.");
            // RenderSettings are written first so the Built-in fallback still takes effect when
            // any later URP step returns early.
            ApplyRenderSettingsFogAndAmbient();

            if (!HasURP())
            {
                Debug.Log("[PunchySkyPreset] URP not detected → RenderSettings fallback applied ✅");
                return;
            }

            System.Type volumeType = FindType("UnityEngine.Rendering.Volume");
            System.Type volumeProfileType = FindType("UnityEngine.Rendering.VolumeProfile");
            if (volumeType == null || volumeProfileType == null)
            {
                Debug.LogWarning("[PunchySkyPreset] SRP Core types not found. Using Built-in fallback only.");
                return;
            }

            Component volumeComp = targetVolume as Component;
            if (volumeComp == null)
            {
                // Layer 0 is the Default layer.
                var go = new GameObject("Global Volume - Punchy Sky") { layer = 0 };
                volumeComp = go.AddComponent(volumeType);
                targetVolume = volumeComp;
            }

            // SetProperty skips without error when the property is missing or read-only, so a
            // renamed property leaves the Volume unchanged.
            SetProperty(volumeComp, "isGlobal", true);
            SetProperty(volumeComp, "priority", urpVolumePriority);

            ScriptableObject profile = presetProfile as ScriptableObject;
            if (profile == null)
            {
                profile = ScriptableObject.CreateInstance(volumeProfileType);
                presetProfile = profile;
            }

            // The profile is attached before it is filled; because it is a reference, the
            // components added next are visible through the Volume.
            SetProperty(volumeComp, "profile", profile);

            // Each block is skipped without a message when its type name cannot be found in any
            // loaded assembly.
            AddOrOverride(profile, "UnityEngine.Rendering.Universal.Bloom", c =>
            {
                OverrideParam(c, "intensity", bloomIntensity);
                OverrideParam(c, "threshold", bloomThreshold);
                OverrideParam(c, "scatter", bloomScatter);
            });

            AddOrOverride(profile, "UnityEngine.Rendering.Universal.ColorAdjustments", c =>
            {
                OverrideParam(c, "postExposure", postExposure);
                OverrideParam(c, "contrast", contrast);
                OverrideParam(c, "saturation", saturation);
            });

            AddOrOverride(profile, "UnityEngine.Rendering.Universal.Vignette", c =>
            {
                OverrideParam(c, "intensity", vignetteIntensity);
                OverrideParam(c, "smoothness", vignetteSmoothness);
            });

            AddOrOverride(profile, "UnityEngine.Rendering.Universal.Fog", c =>
            {
                OverrideParam(c, "enabled", true);
                OverrideParam(c, "tint", fogColor);
                OverrideParam(c, "density", fogDensity);
                OverrideParam(c, "start", fogStart);
                OverrideParam(c, "end", fogEnd);
            });

            Debug.Log("[PunchySkyPreset] Punchy preset applied ✅");
            CheckCameraPostProcess();
        }

        static bool HasURP()
        {
            // When no quality-level pipeline is set, the project default is used; a null result
            // means the Built-in pipeline.
            RenderPipelineAsset rp = GraphicsSettings.currentRenderPipeline ?? GraphicsSettings.defaultRenderPipeline;
            // Matching on the type's name instead of its type lets the check run without a
            // reference to the URP assembly.
            return rp != null && rp.GetType().Name.Contains("UniversalRenderPipelineAsset");
        }

        void ApplyRenderSettingsFogAndAmbient()
        {
            RenderSettings.fog = true;
            RenderSettings.fogMode = FogMode.Exponential;
            RenderSettings.fogColor = fogColor;
            // An existing positive density is kept; only a density of zero or below is replaced.
            // For example, 0.05 stays 0.05, while 0 becomes 0.02.
            if (RenderSettings.fogDensity <= 0f) RenderSettings.fogDensity = 0.02f;

            if (forceSkyboxAmbient)
            {
                RenderSettings.ambientMode = AmbientMode.Skybox;
                RenderSettings.ambientIntensity = ambientIntensity;
                RenderSettings.reflectionIntensity = reflectionIntensity;
                // Refreshes the ambient lighting from the skybox so the new ambient mode and
                // intensity are visible without a rebake.
                DynamicGI.UpdateEnvironment();
            }
        }

        static System.Type FindType(string fullName)
        {
            // Without an assembly-qualified name, Type.GetType only searches the calling assembly
            // and mscorlib, so the loaded assemblies are scanned next; the first match wins, and
            // null means the type is not loaded.
            var t = System.Type.GetType(fullName);
            if (t != null) return t;
            return System.AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(fullName))
                .FirstOrDefault(x => x != null);
        }

        static void SetProperty(object obj, string propName, object value)
        {
            // A null value is ignored rather than written, so a property can never be cleared
            // through this helper.
            if (obj == null || value == null) return;
            var p = obj.GetType().GetProperty(propName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (p != null && p.CanWrite) p.SetValue(obj, value);
        }

        static object GetProperty(object obj, string propName)
        {
            // Returns null both for a null object and for a missing property.
            if (obj == null) return null;
            var p = obj.GetType().GetProperty(propName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return p?.GetValue(obj);
        }

        /// <summary>
        /// Adds the named component to the profile, or reuses the one already present, then marks
        /// it active and hands it to the configure callback.
        /// </summary>
        static void AddOrOverride(ScriptableObject profile, string urpTypeName, System.Action<object> configure)
        {
            if (profile == null) return;

            var profileType = profile.GetType();
            var urpType = FindType(urpTypeName);
            if (urpType == null) return;

            // The first public generic Add with a single parameter is taken; it is invoked with
            // true as that one argument.
            var addMethod = profileType.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == "Add" && m.IsGenericMethodDefinition && m.GetParameters().Length == 1);
            if (addMethod == null) return;

            var gm = addMethod.MakeGenericMethod(urpType);
            // Add throws for a type the profile already holds, so an existing one is reused.
            var comp = (profileType.GetField("components")?.GetValue(profile) as System.Collections.IEnumerable)?.Cast<object>().FirstOrDefault(urpType.IsInstanceOfType)
                ?? gm.Invoke(profile, new object[] { true });
            if (comp == null) return;

            // Skipped when the component has no property named active.
            comp.GetType().GetProperty("active")?.SetValue(comp, true);
            configure?.Invoke(comp);
        }

        /// <summary>
        /// Finds the field by name, then calls Override on the parameter object it holds. Override
        /// is chosen by the runtime type of value: a float field such as bloomIntensity boxes to
        /// Single and needs Override(Single), and fogColor needs Override(Color). When no such
        /// method exists, the call does nothing.
        /// </summary>
        static void OverrideParam(object comp, string fieldName, object value)
        {
            if (comp == null || value == null) return;

            var field = comp.GetType().GetField(fieldName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (field == null) return;

            var paramObj = field.GetValue(comp);
            if (paramObj == null) return;

            var overrideMethod = paramObj.GetType().GetMethod("Override", new[] { value.GetType() });
            overrideMethod?.Invoke(paramObj, new object[] { value });
        }

        void CheckCameraPostProcess()
        {
            Camera cam = Camera.main;
            // Camera.main returns only an enabled camera tagged MainCamera.
            if (!cam)
            {
                // Passing this as the context lets a click on the log entry highlight the
                // component.
                Debug.LogWarning("[PunchySkyPreset] No Main Camera found. Effects may not be visible.", this);
                return;
            }
        }
    }
}
