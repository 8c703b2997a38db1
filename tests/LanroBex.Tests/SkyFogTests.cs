using System.Linq;
using LanroBex.GameTools;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace LanroBex.Tests
{
    /// <summary>Skybox, shadows and fog on the Built-in pipeline; the URP paths are in UrpTests.</summary>
    public class SkyFogTests : SceneTest
    {
        /// <summary>
        /// Makes a tagged body with a Rigidbody and a BoxCollider, so the trigger tests have a
        /// physical collider that the zones can detect.
        /// </summary>
        static Transform Body(string name, string tag, Vector3 at)
        {
            var go = new GameObject(name) { tag = tag };
            go.AddComponent<Rigidbody>(); go.AddComponent<BoxCollider>();
            go.transform.position = at;
            return go.transform;
        }

        /// <summary>
        /// Lists the shape names of the gizmos recorded by the last Host.DrawGizmos call, in draw
        /// order, so a whole drawing can be compared in one assertion.
        /// </summary>
        static string[] Drawn() => Gizmos.drawn.Select(d => d.shape).ToArray();

        [Fact]
        public void SkyboxAppliedRotatedAnimatedAndMatchedToSun()
        {
            // The registered shader exposes only the listed properties; the procedural one
            // registered later lacks _Rotation, which is what makes the rotation step skip it.
            var panoramic = Host.RegisterShader("Skybox/Panoramic", "_Rotation", "_Exposure");
            // Builds one applier per ApplyMode, each with its own material rotated to 30 degrees.
            SkyboxApplier Applier(SkyboxApplier.ApplyMode when)
            {
                var a = Make<SkyboxApplier>(when.ToString());
                (a.applyWhen, a.skyboxMaterial, a.rotationY) = (when, new Material(panoramic), 30f);
                return a;
            }
            var onAwake = Applier(SkyboxApplier.ApplyMode.OnAwake); var onEnable = Applier(SkyboxApplier.ApplyMode.OnEnable);
            var onStart = Applier(SkyboxApplier.ApplyMode.OnStart); var manual = Applier(SkyboxApplier.ApplyMode.Manual);
            Host.EnterPlayMode();
            onAwake.enabled = onEnable.enabled = false;
            foreach (var a in new[] { onAwake, onEnable, onStart, manual }) a.gameObject.SetActive(true);
            Assert.Same(onAwake.skyboxMaterial, RenderSettings.skybox);     // Awake runs on a disabled script too
            Assert.Equal(30f, onAwake.skyboxMaterial.GetFloat("_Rotation"));
            onEnable.enabled = true;
            Assert.Same(onEnable.skyboxMaterial, RenderSettings.skybox);
            Host.Frame();
            Assert.Same(onStart.skyboxMaterial, RenderSettings.skybox);
            // The test expects one environment update for each applier that fired on its own
            // (awake, enable and start); the manual one has not applied yet.
            Assert.Equal(3, Host.EnvironmentUpdates);
            manual.skyboxMaterial = new Material(Host.RegisterShader("Skybox/Procedural", "_SunSize"));
            manual.Apply();                                                 // no _Rotation: applied, not rotated
            Assert.Same(manual.skyboxMaterial, RenderSettings.skybox);
            Assert.Equal(0f, manual.skyboxMaterial.GetFloat("_Rotation"));

            var sky = onStart.skyboxMaterial;
            (onStart.animateRotation, onStart.rotationSpeed, onStart.rotationY) = (true, 40f, 350f);
            Host.Frame(0.5f);
            Assert.Equal(10f, sky.GetFloat("_Rotation"), 0.001f);          // 370 wraps to 10
            var sun = new GameObject("Sun").AddComponent<Light>();
            // With matchSunYaw on, the expected rotation is the sun's yaw plus the offset: 300 +
            // 90 = 390, which wraps to 30. It replaces the animated value.
            sun.transform.rotation = Quaternion.Euler(50f, 300f, 0f);
            (RenderSettings.sun, onStart.matchSunYaw, onStart.sunYawOffset) = (sun, true, 90f);
            Host.Frame(0.5f);                                               // the sun wins over the animation
            Assert.Equal(30f, sky.GetFloat("_Rotation"), 0.01f);

            // An inactive manual applier with no material: Apply must leave the skybox set by the
            // manual applier above.
            var grabber = Make<SkyboxApplier>("Grabber");
            grabber.applyWhen = SkyboxApplier.ApplyMode.Manual;
            grabber.Apply();                                                // no material yet: nothing touched
            Assert.Same(manual.skyboxMaterial, RenderSettings.skybox);
            grabber.GrabFromRenderSettings();
            Assert.Same(manual.skyboxMaterial, grabber.skyboxMaterial);
        }

        [Fact]
        public void ShadowsByDistanceFromTheMainCamera()
        {
            // The camera is found through the MainCamera tag, because the manager's camera field
            // is left empty.
            var cam = new GameObject("Cam") { tag = "MainCamera" }.AddComponent<Camera>();
            cam.transform.position = new Vector3(0f, 2f, 0f);
            Light Lamp(float x, LightShadows shadows)
            {
                var l = new GameObject("Lamp" + x).AddComponent<Light>();
                (l.transform.position, l.shadows) = (new Vector3(x, 2f, 0f), shadows);
                return l;
            }
            // Lamps stand on the x axis at the camera's height, so each distance to the camera is
            // simply its x: 10, 40, 80 and 5.
            Light near = Lamp(10f, LightShadows.Hard), middle = Lamp(40f, LightShadows.Soft), far = Lamp(80f, LightShadows.Soft), none = Lamp(5f, LightShadows.None);
            var manager = Make<DynamicShadowManager>();                    // camera left empty: the main one is used
            manager.gameObject.SetActive(true);
            Host.Frame();
            Assert.Equal(LightShadows.Soft, far.shadows);                  // edit mode: the scene keeps its shadows
            Host.EnterPlayMode();
            Host.Frame();
            Assert.Same(cam, manager.mainCamera);
            // Against the gizmo radii checked below (30 and 50): the lamp at 10 keeps its type at
            // resolution 2048, the lamp at 40 keeps Soft at 512, and the lamp at 80 is switched
            // off.
            Assert.Equal((LightShadows.Hard, 2048), (near.shadows, near.shadowCustomResolution));
            Assert.Equal((LightShadows.Soft, 512), (middle.shadows, middle.shadowCustomResolution));
            Assert.Equal(LightShadows.None, far.shadows);
            Assert.Equal(LightShadows.None, none.shadows);                 // never cast shadows: left alone

            // Moved to 20 m from the camera, the far lamp is expected to get its original Soft
            // type back with the near resolution. The manager therefore remembers each light's
            // starting shadow type.
            far.transform.position = new Vector3(0f, 2f, 20f);
            var late = Lamp(90f, LightShadows.Hard);                       // added after Start: not managed
            Host.Frame();
            Assert.Equal((LightShadows.Soft, 2048), (far.shadows, far.shadowCustomResolution));
            Assert.Equal(LightShadows.Hard, late.shadows);

            Host.DrawGizmos();
            // Two wire spheres around the camera: yellow for the outer 50 m band, red for the
            // inner 30 m band.
            Assert.Equal(new[] { "WireSphere", "WireSphere" }, Drawn());
            Assert.Equal((cam.transform.position, 50f, Color.yellow), (Gizmos.drawn[0].a, Gizmos.drawn[0].b.x, Gizmos.drawn[0].color));
            Assert.Equal((30f, Color.red), (Gizmos.drawn[1].b.x, Gizmos.drawn[1].color));
        }

        [Fact]
        public void PunchySkyOnBuiltInTurnsOnExponentialFog()
        {
            var preset = Make<PunchySkyVolumePreset>();
            (preset.fogColor, preset.ambientIntensity, preset.reflectionIntensity) = (Color.red, 1.3f, 0.6f);
            (RenderSettings.fogDensity, RenderSettings.ambientMode) = (0.05f, UnityEngine.Rendering.AmbientMode.Flat);
            // The preset is applied through its context menu entry, as a user would from the
            // inspector.
            Host.ContextMenu(preset, "Apply Now");
            Assert.Equal((true, FogMode.Exponential, 0.05f, Color.red), (RenderSettings.fog, RenderSettings.fogMode, RenderSettings.fogDensity, RenderSettings.fogColor));
            Assert.Equal((UnityEngine.Rendering.AmbientMode.Skybox, 1.3f, 0.6f), (RenderSettings.ambientMode, RenderSettings.ambientIntensity, RenderSettings.reflectionIntensity));
            // No URP pipeline asset is set in this test, so the preset takes the Built-in fog
            // path, logs that, and builds no volume.
            Assert.True(Logged(LogType.Log, "URP not detected"));
            Assert.Null(preset.targetVolume);

            RenderSettings.fogDensity = -1f;                                // a negative density is replaced
            preset.ApplyNow();
            Assert.Equal(0.02f, RenderSettings.fogDensity);
        }

        [Fact]
        public void FogZoneSwitchesFogForThePlayerOnly()
        {
            // Adding the component in edit mode runs Reset, which is expected to make the
            // BoxCollider a trigger.
            var zone = Make<FogZone>();                                     // added in the editor: Reset
            var box = zone.GetComponent<BoxCollider>();
            Assert.True(box.isTrigger);
            (box.center, box.size) = (new Vector3(0f, 1f, 0f), new Vector3(4f, 2f, 4f));
            zone.globalFogVolume = new Material(Host.RegisterShader("Standard")); // not a Behaviour: ignored
            var player = Body("Player", "Player", new Vector3(10f, 0.5f, 0f));
            // An untagged body that enters the zone must not change the fog; only the Player tag
            // counts.
            var crate = Body("Crate", "Untagged", new Vector3(-10f, 0.5f, 0f));
            Host.EnterPlayMode();
            zone.gameObject.SetActive(true);
            RenderSettings.fog = true;

            crate.position = new Vector3(0f, 0.5f, 1f); Host.Frame();
            Assert.True(RenderSettings.fog);
            player.position = new Vector3(0f, 0.5f, 0f); Host.Frame();
            Assert.False(RenderSettings.fog);
            player.position = new Vector3(10f, 0.5f, 0f); Host.Frame();
            Assert.True(RenderSettings.fog);

            // With disableFogInZone off, the same zone turns fog on while the player is inside.
            zone.disableFogInZone = false;                                  // a zone that brings fog instead
            RenderSettings.fog = false;
            player.position = Vector3.zero; Host.Frame();
            Assert.True(RenderSettings.fog);

            zone.transform.position = new Vector3(5f, 0f, 0f);
            Host.DrawGizmos();
            Assert.Empty(Gizmos.drawn);                                     // only when selected
            Host.DrawGizmos(zone.gameObject);
            Assert.Equal(new[] { "Cube", "WireCube" }, Drawn());
            // The filled cube uses the box's center and size in the zone's gizmoColor. The wire
            // cube is drawn through the object's localToWorld matrix, so it follows the zone moved
            // to x = 5.
            Assert.Equal((box.center, box.size, zone.gizmoColor), (Gizmos.drawn[0].a, Gizmos.drawn[0].b, Gizmos.drawn[0].color));
            Assert.Equal(zone.transform.localToWorldMatrix, Gizmos.drawn[1].matrix);
            Assert.Equal(Matrix4x4.identity, Gizmos.matrix);               // put back afterwards
        }

        [Fact]
        public void FogZoneFaderFadesCountsCapsAndRestores()
        {
            var fader = Make<FogZoneFader>();
            fader.GetComponent<BoxCollider>().size = new Vector3(6f, 4f, 6f);
            (fader.outdoorDensity, fader.indoorDensity, fader.fadeDuration, fader.minCapFactor) = (0f, 0.01f, 1f, 0.25f);
            fader.indoorTint = new Color(0.5f, 0.5f, 0.5f, 1f);
            (RenderSettings.fogDensity, RenderSettings.fogColor) = (0.03f, new Color(0.8f, 0.9f, 1f, 1f)); // read as outdoor
            var player = Body("Player", "Player", new Vector3(10f, 0f, 0f));
            // A second Player-tagged collider 2 m to the left of the body. At x = 4.2 the body is
            // outside the 6 m box (half-width 3) and the feet at 2.2 are inside, so the fader must
            // count colliders rather than react to each exit.
            var feet = new GameObject("Feet") { tag = "Player" }.AddComponent<BoxCollider>();
            feet.transform.SetParent(player, false); feet.transform.localPosition = new Vector3(-2f, 0f, 0f);
            var ceiling = new GameObject("Ceiling").AddComponent<BoxCollider>();
            (ceiling.transform.position, ceiling.size) = (new Vector3(0f, 2f, 0f), new Vector3(6f, 0.2f, 6f));
            ceiling.gameObject.SetActive(false);
            Host.EnterPlayMode();
            fader.gameObject.SetActive(true);

            // Moves the player along x, steps one quarter-second frame and returns the density.
            // With fadeDuration 1, four calls cover a whole fade.
            float Density(float x) { player.position = new Vector3(x, 0f, 0f); Host.Frame(0.25f); return RenderSettings.fogDensity; }
            Assert.Equal(0.03f, Density(0f));                               // both colliders in: one fade starts
            // Traced with the smoothstep 3t² − 2t³ from 0.03 to 0.01: at t = 0.25 the factor is
            // 0.15625, giving 0.03 − 0.02 × 0.15625 = 0.026875. At t = 0.5 the factor is 0.5,
            // giving 0.02.
            Assert.Equal(new[] { 0.026875f, 0.02f }, new[] { Density(0f), Density(0f) }.Select(d => (float)System.Math.Round(d, 6)));
            // Red moves from 0.8 towards the tint's 0.5 with the same halfway factor: 0.65.
            Assert.Equal(0.65f, RenderSettings.fogColor.r, 4);             // the tint blends halfway too
            // At t = 0.75 the factor is 0.84375, giving 0.013125; at t = 1 the fade reaches the
            // indoor 0.01.
            Assert.Equal(new[] { 0.013125f, 0.01f }, new[] { Density(0f), Density(0f) }
                .Select(d => (float)System.Math.Round(d, 6)));              // along the ease-in-out curve
            Assert.Equal(fader.indoorTint, RenderSettings.fogColor);
            Assert.Equal(0.01f, Density(4.2f));                             // the feet are still in: still inside
            Host.PlayFor(1f, 0.25f);
            Assert.Equal(0.01f, RenderSettings.fogDensity);

            Density(10f); Host.PlayFor(1f, 0.25f);                          // out: back to the scene's density
            Assert.Equal((0.03f, new Color(0.8f, 0.9f, 1f, 1f)), (RenderSettings.fogDensity, RenderSettings.fogColor));

            // The ceiling is activated only now, so the earlier fades ran without a cap. The ray
            // starts 0.2 m above the fader's origin, below a ceiling whose bottom is at 2 − 0.1 =
            // 1.9.
            ceiling.gameObject.SetActive(true);                             // 1.8 m above the ray's start
            Density(0f); Host.PlayFor(1.5f, 0.25f);
            // With minCapFactor 0.25: 0.25 + (1 − 0.25) × 1.8 / 3 = 0.7, so the indoor density is
            // scaled to 0.007.
            Assert.Equal(0.01f * 0.7f, RenderSettings.fogDensity, 5);       // factor lerps 0.25..1 by 1.8 / 3
            ceiling.transform.position = new Vector3(0f, 1.3f, 0f);        // lowered while inside: 1.1 m
            Host.PlayFor(0.5f, 0.25f);
            // Traced: 0.25 + 0.75 × 1.1 / 3 = 0.525. The cap is recomputed while the player stays
            // inside.
            Assert.Equal(0.01f * 0.525f, RenderSettings.fogDensity, 5);

            Density(10f);
            (RenderSettings.fogDensity, RenderSettings.fogColor) = (0.2f, new Color(0f, 0f, 0f, 1f));
            fader.enabled = false;                                          // outside: outdoor at once
            Assert.Equal((true, 0.03f, new Color(0.8f, 0.9f, 1f, 1f)), (RenderSettings.fog, RenderSettings.fogDensity, RenderSettings.fogColor));

            Host.DrawGizmos(fader.gameObject);                              // drawn for a disabled script too
            // The cube, the wire cube and three lines. The third shape is expected to run from the
            // origin straight up 0.75 m.
            Assert.Equal(new[] { "Cube", "WireCube", "Line", "Line", "Line" }, Drawn());
            Assert.Equal((Vector3.zero, Vector3.up * 0.75f), (Gizmos.drawn[2].a, Gizmos.drawn[2].b));
        }
    }
}
