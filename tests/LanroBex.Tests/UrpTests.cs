/*
 * Runs the Universal Render Pipeline paths of the sky preset, the fog zone, the fog fader and the
 * minimap. The constructor makes the project look like URP before each test builds its scene.
 * Volumes and their overrides are read back through the profile's component list, and the fog
 * stays driven through RenderSettings. The minimap test hooks the pipeline's per-camera render
 * event to see the fog state each camera gets.
 */
using System.Collections.Generic;
using System.Linq;
using LanroBex.GameTools;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityStandIn;
using Xunit;

namespace LanroBex.Tests
{
    /// <summary>The URP paths of Punchy Sky, the fog zone, its fader and the minimap, in a project that
    /// uses the Universal Render Pipeline.</summary>
    public class UrpTests : SceneTest
    {
        public UrpTests()
        {
            // As in a URP project: both URP assemblies loaded, the pipeline asset set in the graphics settings.
            System.Reflection.Assembly.Load("Unity.RenderPipelines.Core.Runtime");
            // Setting a URP asset as the default pipeline is what moves the components off their
            // Built-in paths.
            GraphicsSettings.defaultRenderPipeline = ScriptableObject.CreateInstance<UniversalRenderPipelineAsset>();
        }

        /// <summary>
        /// Single throws when the profile holds none or more than one override of that type, so
        /// each use also proves there is exactly one.
        /// </summary>
        static T Override<T>(Volume v) where T : VolumeComponent => v.profile.components.OfType<T>().Single();

        static Volume MakeVolume(bool global)
        {
            var v = new GameObject("Volume").AddComponent<Volume>();
            v.isGlobal = global;
            return v;
        }

        static Transform MakePlayer(Vector3 at)
        {
            var go = new GameObject("Player") { tag = "Player" };
            // A CharacterController gives the player a collider that the zones can detect.
            go.AddComponent<CharacterController>();
            go.transform.position = at;
            return go.transform;
        }

        [Fact]
        public void ApplyNowBuildsGlobalVolumeAndReusesIt()
        {
            var preset = Make<PunchySkyVolumePreset>();
            preset.urpVolumePriority = 50f;
            preset.bloomIntensity = 1.5f;
            preset.fogColor = new Color(0.2f, 0.3f, 0.4f);
            RenderSettings.ambientMode = AmbientMode.Flat;

            preset.ApplyNow();
            var volume = Assert.IsType<Volume>(preset.targetVolume);
            var profile = volume.profile;
            Assert.True(volume.isGlobal);
            Assert.Equal(50f, volume.priority);
            Assert.Same(profile, preset.presetProfile);
            Assert.True(Override<Bloom>(volume).intensity.overrideState);
            Assert.Equal(1.5f, Override<Bloom>(volume).intensity.value);
            Assert.Equal(preset.contrast, Override<ColorAdjustments>(volume).contrast.value);
            Assert.Equal(preset.vignetteSmoothness, Override<Vignette>(volume).smoothness.value);
            Assert.Equal(AmbientMode.Skybox, RenderSettings.ambientMode);
            Assert.Equal(preset.ambientIntensity, RenderSettings.ambientIntensity);
            // One environment update for the single apply. No camera is in the scene, so the
            // preset warns that it found no main camera.
            Assert.Equal(1, Host.EnvironmentUpdates);
            Assert.True(Logged(LogType.Warning, "No Main Camera found"));

            // A second apply must reuse the same volume and profile and update the existing
            // overrides in place: still one volume and three components.
            preset.bloomIntensity = 3f;
            preset.ApplyNow();
            Assert.Single(Object.FindObjectsByType<Volume>(FindObjectsSortMode.None));
            Assert.Same(profile, volume.profile);
            Assert.Equal(3, profile.components.Count);
            Assert.Equal(3f, Override<Bloom>(volume).intensity.value);
        }

        [Fact]
        public void FogZoneTogglesAssignedVolume()
        {
            var volume = MakeVolume(true);
            var zone = Make<FogZone>();
            zone.GetComponent<BoxCollider>().size = new Vector3(4, 4, 4);
            zone.globalFogVolume = volume;
            var player = MakePlayer(new Vector3(10, 0, 0));
            Host.EnterPlayMode();
            zone.gameObject.SetActive(true);

            // The box spans -2 to 2 on each axis, so the origin is inside and x = 10 is outside.
            player.position = Vector3.zero;
            Host.Frame();
            Assert.False(volume.enabled);
            Assert.False(RenderSettings.fog);

            player.position = new Vector3(10, 0, 0);
            Host.Frame();
            Assert.True(volume.enabled);
            Assert.True(RenderSettings.fog);
        }

        [Fact]
        public void FaderFindsGlobalVolumeAndFadesRenderSettingsFog()
        {
            // URP has no fog volume override, so the fader drives RenderSettings and leaves the volume's profile alone.
            MakeVolume(false);
            var global = MakeVolume(true);
            RenderSettings.fogDensity = 0.05f;
            var fader = Make<FogZoneFader>();
            fader.GetComponent<BoxCollider>().size = new Vector3(4, 4, 4);
            fader.outdoorDensity = 0f;
            fader.indoorDensity = 0.01f;
            fader.fadeDuration = 0.5f;
            fader.enableRaycastCap = false;
            var player = MakePlayer(new Vector3(10, 0, 0));
            Host.EnterPlayMode();
            fader.gameObject.SetActive(true);
            Assert.Same(global, fader.globalFogVolume);

            player.position = Vector3.zero;
            // One second covers the 0.5 s fade, so the density settles at the indoor value, and on
            // the way out back at the scene's 0.05.
            Host.PlayFor(1f);
            Assert.Equal(0.01f, RenderSettings.fogDensity, 5);
            player.position = new Vector3(10, 0, 0);
            Host.PlayFor(1f);
            Assert.Equal(0.05f, RenderSettings.fogDensity, 5);
            Assert.Empty(global.profile.components);
        }

        [Fact]
        public void MinimapCameraSkipsPostAndVolumesAndFogOnlyWhileItRenders()
        {
            var main = new GameObject("Main") { tag = "MainCamera" }.AddComponent<Camera>();
            var minimap = Make<RuntimeMinimapGenerator>();
            minimap.targetToFollow = new GameObject("Target").transform;
            RenderSettings.fog = true;
            var seen = new List<(Camera, bool)>();
            Host.EnterPlayMode();
            minimap.gameObject.SetActive(true);
            // Records each camera that begins rendering with the fog state at that moment. The
            // handler is added after activation, so it sees only frame rendering.
            RenderPipelineManager.beginCameraRendering += (_, cam) => seen.Add((cam, RenderSettings.fog));

            Host.Frame();
            var cam = minimap.GetComponentsInChildren<Camera>().Single(c => c.name == "MinimapCamera");
            var data = cam.GetComponent<UniversalAdditionalCameraData>();
            Assert.False(data.renderPostProcessing);
            Assert.Equal(0, (int)data.volumeLayerMask);
            // The minimap camera renders with fog off and the main camera with fog on. After the
            // frame the fog is back on, so it is switched off only around the minimap render.
            Assert.Equal(new[] { (cam, false), (main, true) }, seen);
            Assert.True(RenderSettings.fog);
        }
    }
}
