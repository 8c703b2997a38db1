// Stand-in for Unity's AnimationCurve, Keyframe and Gradient, evaluated as Unity does.
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        float m_Time, m_Value, m_InTangent, m_OutTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; }

        /// <summary>
        /// These are read-only in this stub, while Unity's Keyframe lets time, value and both
        /// tangents be set.
        /// </summary>
        public float time => m_Time;
        public float value => m_Value;
        public float inTangent => m_InTangent;
        public float outTangent => m_OutTangent;
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_Keys;

        /// <summary>
        /// Keys can only be given here, while Unity's keys property also has a setter, along with
        /// AddKey and MoveKey.
        /// </summary>
        public AnimationCurve(params Keyframe[] keys) { m_Keys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }

        // A copy, sorted by time, as Unity keeps them.
        public Keyframe[] keys => (Keyframe[])m_Keys.Clone();

        // Cubic Hermite between neighbouring keys using the out-tangent of the left key and the
        // in-tangent of the right one (slopes per unit time); an infinite tangent holds the left value.
        // Outside the keys the curve holds the first or last value (clamp).
        public float Evaluate(float time)
        {
            var k = m_Keys;
            if (k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 1;
            while (k[i].time < time) i++;
            Keyframe a = k[i - 1], b = k[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f, h10 = t3 - 2f * t2 + t, h01 = -2f * t3 + 3f * t2, h11 = t3 - t2;
            return h00 * a.value + h10 * a.outTangent * dt + h01 * b.value + h11 * b.inTangent * dt;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            var s = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    /// <summary>
    /// This stub has no mode property, so it always blends linearly like Unity's default Blend
    /// mode, and Unity's other modes such as Fixed are not available.
    /// </summary>
    [Serializable]
    public class Gradient
    {
        // A new gradient is white and opaque from 0 to 1, as in Unity.
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set => m_ColorKeys = (value ?? new GradientColorKey[0]).OrderBy(k => k.time).ToArray();
        }
        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_AlphaKeys.Clone();
            set => m_AlphaKeys = (value ?? new GradientAlphaKey[0]).OrderBy(k => k.time).ToArray();
        }

        // Colour and alpha are sampled from their own keys: linear between keys (Unity's Blend mode),
        // the end keys' values outside.
        public Color Evaluate(float time)
        {
            var c = Color.white;
            if (m_ColorKeys.Length > 0)
            {
                Segment(m_ColorKeys.Length, i => m_ColorKeys[i].time, time, out var i0, out var i1, out var f);
                c = Color.Lerp(m_ColorKeys[i0].color, m_ColorKeys[i1].color, f);
            }
            var a = 1f;
            if (m_AlphaKeys.Length > 0)
            {
                Segment(m_AlphaKeys.Length, i => m_AlphaKeys[i].time, time, out var i0, out var i1, out var f);
                a = Mathf.Lerp(m_AlphaKeys[i0].alpha, m_AlphaKeys[i1].alpha, f);
            }
            return new Color(c.r, c.g, c.b, a);
        }

        static void Segment(int n, Func<int, float> timeOf, float t, out int i0, out int i1, out float f)
        {
            i1 = 0;
            while (i1 < n && timeOf(i1) < t) i1++;
            if (i1 == 0 || i1 == n) { i0 = i1 = Math.Min(i1, n - 1); f = 0f; return; }
            i0 = i1 - 1;
            float span = timeOf(i1) - timeOf(i0);
            f = span > 0f ? (t - timeOf(i0)) / span : 1f;
        }
    }
}
