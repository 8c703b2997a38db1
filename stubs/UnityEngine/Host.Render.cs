// Stand-in for Unity's render loop: each frame the enabled cameras on active objects "render" in depth
// order, raising the built-in camera callbacks, or the render pipeline's when a pipeline asset is set.
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace UnityStandIn
{
    public static partial class Host
    {
        /// <summary>How many times DynamicGI.UpdateEnvironment was called since the scene began.</summary>
        public static int EnvironmentUpdates { get; internal set; }

        static string s_PrefsPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "unity3d", "StandIn", "prefs.json");
        /// <summary>The file that keeps PlayerPrefs across runs; point it elsewhere for tests.</summary>
        public static string PrefsPath { get => s_PrefsPath; set { s_PrefsPath = value; PlayerPrefs.Unload(); } }

        /// <summary>Makes a shader (e.g. a built-in one) findable by Shader.Find, with the properties it declares.</summary>
        public static Shader RegisterShader(string name, params string[] properties)
            => Shader.s_Registered[name] = new Shader(name, properties);

        static partial void RenderReset()
        {
            RenderSettings.Reset();
            GraphicsSettings.defaultRenderPipeline = null;
            Camera.onPreCull = null; Camera.onPostRender = null;
            RenderPipelineManager.Reset();
            Shader.s_Registered.Clear();
            Gizmos.Clear();
            EnvironmentUpdates = 0;
        }

        static partial void RenderFrame()
        {
            bool srp = GraphicsSettings.currentRenderPipeline != null;
            foreach (var cam in FindAll(typeof(Camera), false).Cast<Camera>().Where(c => c.isActiveAndEnabled).OrderBy(c => c.depth).ToArray())
            {
                if (srp) RenderPipelineManager.Render(cam);
                else { Camera.onPreCull?.Invoke(cam); Camera.onPostRender?.Invoke(cam); }
            }
        }
    }
}
