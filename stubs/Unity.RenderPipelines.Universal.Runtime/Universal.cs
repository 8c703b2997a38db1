// Stand-in for Unity's Universal Render Pipeline runtime: the pipeline asset, the camera's additional
// data and the volume components that the project reaches only through reflection, by name.
using UnityEngine.Rendering;

namespace UnityEngine.Rendering.Universal
{
    /// <summary>Set as GraphicsSettings' render pipeline, it turns URP on.</summary>
    public class UniversalRenderPipelineAsset : RenderPipelineAsset { }

    /// <summary>URP's per-camera settings, kept next to the Camera.</summary>
    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public bool renderPostProcessing { get; set; }
        public LayerMask volumeLayerMask { get; set; } = 1;
    }

    public sealed class Bloom : VolumeComponent
    {
        public FloatParameter threshold = new FloatParameter(0.9f);
        public FloatParameter intensity = new FloatParameter(0f);
        public FloatParameter scatter = new FloatParameter(0.7f);
    }

    public sealed class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure = new FloatParameter(0f);
        public FloatParameter contrast = new FloatParameter(0f);
        public FloatParameter saturation = new FloatParameter(0f);
    }

    public sealed class Vignette : VolumeComponent
    {
        public FloatParameter intensity = new FloatParameter(0f);
        public FloatParameter smoothness = new FloatParameter(0.2f);
    }
}
