/*
 * Checks the sphere light component: the ring-and-row mesh it generates, the values it pushes
 * through a MaterialPropertyBlock, the material it creates when the renderer has none, and how
 * inspector changes apply enum presets or named presets saved to prefs. Each test gets its own
 * prefs file in the temp folder, so saved presets never leak between tests. The old path is put
 * back on Dispose. Several assertions check mesh bounds, because the width equals twice the
 * radius.
 */
using System;
using System.IO;
using LanroBex.LightBeamSystem;
using UnityEngine;
using UnityStandIn;
using Xunit;
using Preset = LanroBex.LightBeamSystem.SphereLightSystem.PresetType;

namespace LanroBex.Tests
{
    public class SphereLightTests : SceneTest, IDisposable
    {
        /// <summary>
        /// Kept so Dispose can restore the path that other tests expect.
        /// </summary>
        readonly string m_OldPrefs = Host.PrefsPath;

        public SphereLightTests() { Host.PrefsPath = Path.Combine(Path.GetTempPath(), $"sphere-prefs-{Guid.NewGuid():N}.json"); }
        public void Dispose() { File.Delete(Host.PrefsPath); Host.PrefsPath = m_OldPrefs; }

        /// <summary>
        /// Reads back the renderer's property block; the values the component set live there, not
        /// on the shared material.
        /// </summary>
        static MaterialPropertyBlock Block(SphereLightSystem s)
        {
            var block = new MaterialPropertyBlock();
            s.GetComponent<MeshRenderer>().GetPropertyBlock(block);
            return block;
        }
        static Mesh MeshOf(SphereLightSystem s) => s.GetComponent<MeshFilter>().sharedMesh;

        [Fact]
        public void GenerateMeshBuildsTheSphereAndStretchesOnlyItsHeight()
        {
            var s = Make<SphereLightSystem>();
            s.GenerateMesh();
            // With the default 32 longitude and 16 latitude segments (the light bulb preset values
            // in the table below): (32 + 1) × (16 + 1) = 561 vertices and 32 × 16 × 6 = 3072
            // triangle indices, two triangles per quad.
            Assert.Equal(561, MeshOf(s).vertexCount);
            Assert.Equal(3072, MeshOf(s).triangles.Length);

            s.longitudeSegments = 8; s.latitudeSegments = 4; s.radius = 2f; s.elongation = 3f;
            s.GenerateMesh();
            var mesh = MeshOf(s);
            Assert.Equal(9 * 5, mesh.vertexCount);
            Assert.Equal(8 * 4 * 6, mesh.triangles.Length);
            // Width and depth keep the radius, the height is stretched by the elongation.
            Assert.Equal(4f, mesh.bounds.size.x, 4);
            Assert.Equal(4f, mesh.bounds.size.z, 4);
            Assert.Equal(12f, mesh.bounds.size.y, 4);
            // Rows of 9 vertices go from pole to pole. Index 18 opens row 2 of the 5 rows, the
            // equator, whose first vertex sits at x = radius, y = 0.
            var equator = mesh.vertices[2 * 9];
            Assert.Equal(2f, equator.x, 4);
            Assert.Equal(0f, equator.y, 4);
        }

        [Fact]
        public void StartPushesEveryValueThroughThePropertyBlock()
        {
            var s = Make<SphereLightSystem>();
            s.glowIntensity = 5f; s.coreRange = 0.5f; s.color = Color.red;
            Host.EnterPlayMode();
            s.gameObject.SetActive(true);
            var shared = s.GetComponent<MeshRenderer>().sharedMaterial;
            // A value written to the shared material after activation. It must stay 9 while the
            // block carries 5, because the component only writes the block.
            shared.SetFloat("_GlowIntensity", 9f);
            Host.Frame();

            var b = Block(s);
            float[] floats = { b.GetFloat("_GlowIntensity"), b.GetFloat("_FalloffPower"), b.GetFloat("_Transparency"), b.GetFloat("_EdgeStrength"),
                b.GetFloat("_NoiseStrength"), b.GetFloat("_NoiseSpeed"), b.GetFloat("_FlickerIntensity"), b.GetFloat("_FlickerSpeed"),
                b.GetFloat("_AlphaCutoff"), b.GetFloat("_CoreIntensity"), b.GetFloat("_CoreRange") };
            // Apart from the three values set above, these are the component's defaults, in the
            // same order as the property names read out.
            Assert.Equal(new[] { 5f, 4f, 0.5f, 2f, 0.4f, 1f, 0.3f, 2f, 0f, 2f, 0.5f }, floats);
            Assert.Equal(Color.red, b.GetColor("_Color"));
            Assert.Equal(new Color(0f, 1f, 1f, 1f), b.GetColor("_EdgeColor"));
            Assert.Same(Texture2D.whiteTexture, b.GetTexture("_MainTex"));
            Assert.Equal(9f, shared.GetFloat("_GlowIntensity"));
            Assert.Equal(561, MeshOf(s).vertexCount);                      // the mesh is built at Start too, as in a player
        }

        [Fact]
        public void EnableGeneratesAMaterialOnlyWhenTheRendererHasNone()
        {
            var s = Make<SphereLightSystem>();
            s.gameObject.SetActive(true);
            var mat = s.GetComponent<MeshRenderer>().sharedMaterial;
            // A renderer with no material gets a generated one on the LightSphereURP shader, which
            // exposes the core range property.
            Assert.Equal("Auto_Generated_LightSphereURP_Mat", mat.name);
            Assert.Equal("LanroBex/LightSphereURP", mat.shader.name);
            Assert.True(mat.HasProperty("_CoreRange"));

            var own = Make<SphereLightSystem>();
            var assigned = new Material(Host.RegisterShader("Unlit/Color", "_Color"));
            own.GetComponent<MeshRenderer>().sharedMaterial = assigned;
            own.gameObject.SetActive(true);
            Assert.Same(assigned, own.GetComponent<MeshRenderer>().sharedMaterial);
        }

        [Fact]
        public void InPlayModeAValueChangeAppliesThePresetThenRebuilds()
        {
            var s = Make<SphereLightSystem>();
            // With no saved name, validation can only apply the enum preset.
            s.selectedPresetName = "";
            Host.EnterPlayMode();
            s.gameObject.SetActive(true);
            Host.Frame();
            // preset, segments, radius, glow, falloff, transparency, colour
            var table = new (Preset p, int lon, int lat, float r, float glow, float fall, float tr, Color c)[]
            {
                (Preset.LightBulb, 32, 16, 0.4f, 2.5f, 3f, 0.7f, Color.yellow),
                (Preset.Ambient, 16, 8, 1f, 1f, 2f, 0.2f, Color.white),
                (Preset.Projector, 48, 24, 0.6f, 3f, 4.5f, 0.5f, Color.cyan),
                (Preset.Neon, 48, 24, 0.09f, 7f, 2.3f, 0.2f, new Color(0.25f, 1f, 1f, 1f)),
            };
            foreach (var e in table)
            {
                // Glow is set to 100 before each validation, so the assertion proves the preset
                // overwrote it.
                s.preset = e.p; s.glowIntensity = 100f;
                Host.Validate(s);
                Assert.Equal((e.lon, e.lat, e.r, e.glow, e.fall, e.tr, e.c),
                    (s.longitudeSegments, s.latitudeSegments, s.radius, s.glowIntensity, s.falloffPower, s.transparency, s.color));
                // The mesh is rebuilt with the preset's segment counts, and the block is refreshed
                // with the preset's glow.
                Assert.Equal((e.lon + 1) * (e.lat + 1), MeshOf(s).vertexCount);
                Assert.Equal(e.glow, Block(s).GetFloat("_GlowIntensity"));
            }
            // Neon is the last preset applied, so this cutoff is Neon's.
            Assert.Equal(0.18f, s.alphaCutoff);

            // Custom applies nothing: the 100 glow stays and the mesh is rebuilt from the 3 m
            // radius, 6 m wide.
            s.preset = Preset.Custom; s.glowIntensity = 100f; s.radius = 3f;
            Host.Validate(s);
            Assert.Equal(100f, s.glowIntensity);
            Assert.Equal(6f, MeshOf(s).bounds.size.x, 4);
        }

        [Fact]
        public void InEditModeAValueChangeAlsoAppliesAndRebuilds()
        {
            var s = Make<SphereLightSystem>();
            s.gameObject.SetActive(true);
            s.preset = Preset.Neon;
            Host.Validate(s);
            Assert.Equal(0.09f, s.radius);
            // A Neon radius of 0.09 gives a width of 0.18.
            Assert.Equal(0.18f, MeshOf(s).bounds.size.x, 4);
            Assert.Equal(7f, Block(s).GetFloat("_GlowIntensity"));
        }

        [Fact]
        public void SavedPresetComesBackByButtonAndByNameInPlayMode()
        {
            var s = Make<SphereLightSystem>();
            s.gameObject.SetActive(true);
            s.selectedPresetName = "Warm"; s.radius = 1.5f; s.color = Color.red; s.latitudeSegments = 6;
            // Each save is keyed by selectedPresetName, and the second save does not replace the
            // first.
            s.SaveToPreset();
            s.selectedPresetName = "Cold"; s.radius = 0.2f; s.color = Color.cyan;
            s.SaveToPreset();

            // These values differ from the saved Warm ones, so the load has something to
            // overwrite.
            s.selectedPresetName = "Warm"; s.radius = 4f; s.color = Color.gray;
            Host.PrefsPath = Host.PrefsPath; // a new run reads the prefs from their file
            s.ApplyFromPreset();
            Assert.Equal((1.5f, Color.red), (s.radius, s.color));

            Host.EnterPlayMode();
            Host.Frame();
            s.selectedPresetName = "Cold";
            // In play mode, validation with a saved name loads that preset and rebuilds the mesh:
            // a 0.2 radius gives a 0.4 width.
            Host.Validate(s);
            Assert.Equal((0.2f, Color.cyan), (s.radius, s.color));
            Assert.Equal(0.4f, MeshOf(s).bounds.size.x, 4);
            Assert.True(Logged(LogType.Log, "Loaded preset 'Cold'"));
        }

        [Fact]
        public void UnknownPresetNameIsReportedAndChangesNothing()
        {
            var s = Make<SphereLightSystem>();
            s.selectedPresetName = "Nope"; s.radius = 2f;
            // Loading a name that was never saved logs a warning and leaves every field as it was.
            s.ApplyFromPreset();
            Assert.True(Logged(LogType.Warning, "No preset saved under 'Nope'"));
            Assert.Equal(2f, s.radius);
        }
    }
}
