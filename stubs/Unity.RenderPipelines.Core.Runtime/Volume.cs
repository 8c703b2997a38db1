// Stand-in for Unity's SRP Core volume framework (Volume, VolumeProfile, VolumeComponent and the
// volume parameters), which the project reaches only through reflection, by type and member name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Rendering
{
    /// <summary>A volume of the scene: global or local, its priority, and the profile it applies.</summary>
    public class Volume : MonoBehaviour
    {
        VolumeProfile m_Profile;
        public bool isGlobal { get; set; }
        public float priority { get; set; }
        // Without an assigned profile, reading it makes an empty instance, as Unity does.
        public VolumeProfile profile { get => m_Profile ??= ScriptableObject.CreateInstance<VolumeProfile>(); set => m_Profile = value; }
    }

    /// <summary>A set of volume components, at most one of each type.</summary>
    public sealed class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            if (components.Exists(c => c.GetType() == typeof(T))) throw new InvalidOperationException("Component already exists in the volume");
            var component = CreateInstance<T>();
            component.SetAllOverridesTo(overrides);
            components.Add(component);
            return component;
        }
    }

    /// <summary>A group of volume parameters (one effect's settings).</summary>
    public class VolumeComponent : ScriptableObject
    {
        public bool active { get; set; }

        internal void SetAllOverridesTo(bool state)
        {
            foreach (var f in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (f.GetValue(this) is VolumeParameter p) p.overrideState = state;
        }
    }

    public abstract class VolumeParameter
    {
        public bool overrideState { get; set; }
    }

    /// <summary>A setting of a volume component; only an overridden one takes part in blending.</summary>
    public class VolumeParameter<T> : VolumeParameter
    {
        public VolumeParameter(T value) { this.value = value; }
        public T value { get; set; }
        public void Override(T x) { overrideState = true; value = x; }
    }

    public class FloatParameter : VolumeParameter<float> { public FloatParameter(float value) : base(value) { } }
}
