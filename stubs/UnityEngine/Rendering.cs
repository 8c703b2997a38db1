// Stand-in for Unity's rendering types: Camera, Light, RenderSettings, DynamicGI, Shader, Material,
// MaterialPropertyBlock, Mesh, MeshFilter, Renderer, textures and sprites, and the render pipeline
// hooks of UnityEngine.Rendering. Nothing is drawn: values are kept as Unity keeps them, and the host
// "renders" each frame by raising the camera callbacks (see Host.Render.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.Rendering;
using UnityStandIn;

namespace UnityEngine
{
    public enum CameraClearFlags { SolidColor = 2 }
    public enum DepthTextureMode { None }
    public enum LightType { Directional = 1, Point }
    public enum LightShadows { None, Hard, Soft }
    public enum FogMode { Exponential = 2, ExponentialSquared }

    public sealed class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);
        public static CameraCallback onPreCull, onPostRender;

        /// <summary>The first enabled camera tagged MainCamera on an active object, or null.</summary>
        public static Camera main => Host.FindAll(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public float depth { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public Color backgroundColor { get; set; }
        public int cullingMask { get; set; }
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        public RenderTexture targetTexture { get; set; }
    }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public LightShadows shadows { get; set; }
        public int shadowCustomResolution { get; set; }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
        public static AmbientMode ambientMode { get; set; }
        public static float ambientIntensity { get; set; }
        public static float reflectionIntensity { get; set; }
        public static Material skybox { get; set; }
        public static Light sun { get; set; }

        // The settings of a new scene.
        internal static void Reset()
        {
            fog = false; fogMode = FogMode.ExponentialSquared; fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogDensity = 0.01f; fogStartDistance = 0f; fogEndDistance = 300f;
            ambientMode = AmbientMode.Skybox; ambientIntensity = 1f; reflectionIntensity = 1f;
            skybox = null; sun = null;
        }
    }

    public static class DynamicGI
    {
        /// <summary>Counted by the host (Host.EnvironmentUpdates): there is no lighting to recompute.</summary>
        public static void UpdateEnvironment() => Host.EnvironmentUpdates++;
    }

    public sealed class Shader : Object
    {
        internal readonly HashSet<string> m_Properties;
        internal Shader(string name, IEnumerable<string> properties) { this.name = name; m_Properties = new HashSet<string>(properties); }

        static Dictionary<string, Shader> s_Shipped;
        internal static readonly Dictionary<string, Shader> s_Registered = new Dictionary<string, Shader>();

        /// <summary>The shader of that name: one the host registered, or one shipped as a .shader file in the project.</summary>
        public static Shader Find(string name)
            => (s_Registered.TryGetValue(name, out var s) || Shipped().TryGetValue(name, out s)) ? s : null;

        // The .shader files under the folder that holds the solution, by the name each declares,
        // with the properties of its Properties block.
        static Dictionary<string, Shader> Shipped()
        {
            if (s_Shipped != null) return s_Shipped;
            s_Shipped = new Dictionary<string, Shader>();
            var dir = Host.ProjectFolder();
            if (dir == null) return s_Shipped;
            foreach (var file in Directory.EnumerateFiles(dir.FullName, "*.shader", SearchOption.AllDirectories))
            {
                var text = File.ReadAllText(file);
                var name = Regex.Match(text, "^\\s*Shader\\s+\"([^\"]+)\"", RegexOptions.Multiline);
                if (!name.Success) continue;
                var block = Regex.Match(text, @"Properties\s*\{(.*?)\n\s*\}", RegexOptions.Singleline);
                var props = Regex.Matches(block.Groups[1].Value, @"^\s*(?:\[[^\]]*\]\s*)*(\w+)\s*\(", RegexOptions.Multiline).Select(m => m.Groups[1].Value);
                s_Shipped[name.Groups[1].Value] = new Shader(name.Groups[1].Value, props);
            }
            return s_Shipped;
        }
    }

    /// <summary>Per-renderer shader values, also what a material keeps.</summary>
    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        T Get<T>(string name) => m_Values.TryGetValue(name, out var v) && v is T t ? t : default;
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public void SetTexture(string name, Texture value) => m_Values[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public Color GetColor(string name) => Get<Color>(name);
        public Texture GetTexture(string name) => Get<Texture>(name);

        // Replaces the other block's values with this one's.
        internal void CopyTo(MaterialPropertyBlock other)
        {
            other.m_Values.Clear();
            foreach (var kv in m_Values) other.m_Values[kv.Key] = kv.Value;
        }
    }

    public class Material : Object
    {
        readonly MaterialPropertyBlock m_Values = new MaterialPropertyBlock();
        public Shader shader { get; }
        public Material(Shader shader)
        {
            if (shader is null) throw new ArgumentNullException(nameof(shader));
            this.shader = shader;
        }

        /// <summary>Whether the material's shader declares the property.</summary>
        public bool HasProperty(string name) => shader.m_Properties.Contains(name);
        public void SetFloat(string name, float value) => m_Values.SetFloat(name, value);
        public float GetFloat(string name) => m_Values.GetFloat(name);
    }

    public struct Bounds
    {
        /// <summary>
        /// The centre argument is ignored in this stub, so a Bounds keeps only its size, and
        /// RecalculateBounds loses the centre it works out; Unity's Bounds keeps its centre as
        /// well.
        /// </summary>
        public Bounds(Vector3 center, Vector3 size) { this.size = size; }
        public Vector3 size { get; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        int[] m_Triangles = new int[0];

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])value.Clone(); }
        public int vertexCount => m_Vertices.Length;
        public int[] triangles
        {
            get => (int[])m_Triangles.Clone();
            set
            {
                if (value.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
                if (value.Any(i => i < 0 || i >= m_Vertices.Length)) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
                m_Triangles = (int[])value.Clone();
            }
        }
        public Bounds bounds { get; private set; }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            Vector3 lo = m_Vertices[0], hi = m_Vertices[0];
            foreach (var v in m_Vertices)
            {
                lo = new Vector3(Mathf.Min(lo.x, v.x), Mathf.Min(lo.y, v.y), Mathf.Min(lo.z, v.z));
                hi = new Vector3(Mathf.Max(hi.x, v.x), Mathf.Max(hi.y, v.y), Mathf.Max(hi.z, v.z));
            }
            bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class MeshRenderer : Component
    {
        readonly MaterialPropertyBlock m_Block = new MaterialPropertyBlock();
        public Material sharedMaterial { get; set; }

        /// <summary>Copies the renderer's per-renderer values into the block (its old values are cleared).</summary>
        public void GetPropertyBlock(MaterialPropertyBlock properties) => m_Block.CopyTo(properties);
        /// <summary>Replaces the renderer's per-renderer values with the block's.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyTo(m_Block);
    }

    public class Texture : Object { }
    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are ignored in this stub and no pixels are kept, whereas a Unity
        /// Texture2D keeps its size.
        /// </summary>
        public Texture2D(int width, int height) { }
        static Texture2D s_White;
        public static Texture2D whiteTexture => s_White ??= new Texture2D(4, 4);
    }
    public sealed class RenderTexture : Texture
    {
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; }
        /// <summary>
        /// Width, height and depth are ignored in this stub, whereas a Unity RenderTexture keeps
        /// them.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { }
    }
    /// <summary>
    /// Nothing can set the border in this stub, so it is always zero, whereas a Unity sprite's
    /// border comes from its import settings.
    /// </summary>
    public sealed class Sprite : Object
    {
        /// <summary>The 9-slice borders: left, bottom, right, top.</summary>
        public Vector4 border { get; }
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox, Flat = 3 }

    public abstract class RenderPipelineAsset : ScriptableObject { }

    public static class GraphicsSettings
    {
        public static RenderPipelineAsset defaultRenderPipeline { get; set; }
        /// <summary>The pipeline in use (no quality-level override in the stand-in).</summary>
        public static RenderPipelineAsset currentRenderPipeline => defaultRenderPipeline;
    }

    public struct ScriptableRenderContext { }

    public static class RenderPipelineManager
    {
        public static event Action<ScriptableRenderContext, Camera> beginCameraRendering, endCameraRendering;
        // A camera's render under the pipeline: begin, then end.
        internal static void Render(Camera cam) { beginCameraRendering?.Invoke(default, cam); endCameraRendering?.Invoke(default, cam); }
        internal static void Reset() { beginCameraRendering = null; endCameraRendering = null; }
    }
}
