/*
 * Builds a latitude-longitude sphere mesh for a glowing light volume and drives its look through a
 * per-renderer material property block, in the editor as well as in play mode. Inspector edits
 * reach OnValidate, which may first load a named preset stored as JSON in PlayerPrefs, then
 * overwrite fields from the chosen built-in style, then rebuild the mesh and push every shader
 * value. Start repeats the mesh and material steps at startup. OnEnable can supply a default
 * material from a shader looked up by name, and the last built mesh is kept so that each rebuild
 * destroys it.
 */
using UnityEngine;
using LanroBex.EditorTools;
namespace LanroBex.LightBeamSystem
{
    /// <summary>
    /// SphereLight_System: procedural sphere light volume with mesh & shader control, advanced effects, and full inspector feedback.
    /// </summary>
    [ExecuteAlways]
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class SphereLightSystem : MonoBehaviour
    {
        [StyledBox("⭐ Sphere Light System", iconName: "logo", backgroundColor: "#008B8B", isFooter: false,showProperty: false, textColor: "#FFFFFF", alignment: TextAnchor.MiddleCenter, height: 36, iconSize: 32,fontSize:16)]
        public string header = "Dynamic mesh + shader preview";

        [Tooltip("If enabled, automatically creates and assigns a new material with the correct shader when the script is added or reset.")]
        public bool autoGenerateMaterial = true;

        #region Preset Management

        /// <summary>
        /// Holds the preset name last acted on, so a stored preset is loaded only when
        /// selectedPresetName changes; being private without SerializeField, it is neither saved by
        /// Unity nor written into preset JSON, and it goes back to its initializer whenever the
        /// object is reloaded.
        /// </summary>
        private string _lastSelectedPreset = "";

        [Separator("📜 Preset", textColor: "#000000", alignment: TextAnchor.MiddleLeft, fontSize: 12)]
        [InfoBox("Careful!!! If you are using a custom preset, save it before testing in game mode....")]
        [Tooltip("Choose a preset style: Torch, Headlight, Projector, Neon, or use Custom for full control.")] 
        public PresetType preset;
        /// <summary>
        /// Names the PlayerPrefs entry used by ApplyFromPreset and SaveToPreset; it is separate
        /// from the preset enum, which picks a built-in style.
        /// </summary>
        public string selectedPresetName;
        /// <summary>
        /// Custom has no case in ApplyPreset, so it is the only choice that leaves every field as
        /// set in the inspector or loaded from a stored preset.
        /// </summary>
        public enum PresetType
        {
            Custom,
            LightBulb,
            Ambient,
            Projector,
            Neon
        }
        #endregion

        #region Mesh Settings
        [Separator("🛠️ Mesh Settings", textColor: "#000000", alignment: TextAnchor.MiddleLeft, fontSize: 12)]

        [Tooltip("Number of horizontal segments (longitudes) used to construct the sphere. Higher values give a smoother appearance but increase geometry.")]
        [Range(3, 64)]
        public int longitudeSegments = 32;
        [Tooltip("Number of vertical segments (latitudes) for the sphere mesh. Higher values give a smoother sphere but use more triangles.")]
        [Range(2, 32)]
        public int latitudeSegments = 16;
        [Tooltip("Radius of the sphere mesh in Unity units. Controls the size of the light volume.")]
        [Range(0.01f, 5)]
        public float radius = 0.5f;
        /// <summary>
        /// Only the vertical coordinate of each vertex is multiplied by this, so 2 with radius 0.5
        /// gives a shape 1 unit across and 2 units tall, while 0 flattens it to a disc.
        /// </summary>
        [Tooltip("Stretch/elongation factor (1 = sphere, >1 = tube/neon)")]
        [Range(0, 10)]
        public float elongation = 1f;
        #endregion

        #region Shader Settings

        [Separator("⭐ Shader Settings", textColor: "#000000", alignment: TextAnchor.MiddleLeft, fontSize: 12)]
        [Tooltip("Strength of the sphere's glow effect. Higher values make the light volume appear brighter and more visible.")]
        [Range(0, 200)]
        public float glowIntensity = 2f;

        [Tooltip("Controls how quickly the light fades out toward the edges of the sphere. Higher values = sharper, smaller core; lower = smoother, broader light.")]
        [Range(0.1f, 10)]
        public float falloffPower = 4f;

        [Tooltip("Transparency of the sphere material. 0 = opaque, 1 = fully transparent.")]
        [Range(0, 1)]
        public float transparency = 0.5f;
        [Tooltip("Color of the cone's material")]
        public Color color = Color.white;

        [Tooltip("Optional main texture for the effect")]
        public Texture2D mainTexture;
        #endregion
        
        #region Advanced Effects & Custom FX
        [Separator("🚀 Advanced Effects", textColor: "#000000", alignment: TextAnchor.MiddleLeft, fontSize: 12)]

        [Space(10)]
        [Tooltip("Edge (rim) color of the sphere's light effect")]
        public Color edgeColor = new Color(0f, 1f, 1f, 1f);
        [Tooltip("Edge (rim) intensity/width of the sphere")]
        [Range(0.01f, 10)]
        public float edgeStrength = 2;

        [Space(10)]
        [Tooltip("Intensity of animated noise/flame effect")]
        [Range(0, 2)]
        public float noiseStrength = 0.4f;
        [Tooltip("Speed of noise/flame animation")]
        [Range(0, 5)]
        public float noiseSpeed = 1.0f;

        [Space(10)]
        [Tooltip("Strength of the flicker (0 = off, 1 = strong)")]
        [Range(0, 1)]
        public float flickerIntensity = 0.3f;
        [Tooltip("Flicker speed (Hz)")]
        [Range(0.1f, 10)]
        public float flickerSpeed = 2f;
        #endregion Advanced Effects & Custom FX
        
        [Space(10)] 
        [Range(0f,1)]
        [Tooltip("Alpha cutoff/sharpness at the edge (0 = soft, 1 = hard cut)")]
        public float alphaCutoff = 0f;
        #region Extra Cone Advanced

        [Space(10)]
        [Tooltip("Luminosity boost for the core/center of the beam")]
        [Range(1f, 10f)]
        public float coreIntensity = 2.0f;

        [Tooltip("Core width/range (0 = très fin, 1 = tout le faisceau)")]
        [Range(0.01f, 1f)]
        public float coreRange = 0.18f;

        #endregion

        [Separator("⚓💪TEAM SAMPLE & DEMO", textColor: "#000000", alignment: TextAnchor.MiddleLeft, fontSize: 12)]
        [StyledBox("(c) LanroBex", iconName: null, backgroundColor: "#CCCCCC", isFooter: false, showProperty: false, textColor: "#000000", alignment: TextAnchor.MiddleLeft, height: 36, iconSize: 0, fontSize: 10)]
        [HideInInspector]
        public string teamDummy1;
        
        #region Runtime & Editor Logic

        private MeshRenderer _renderer;
        private MaterialPropertyBlock _block;
        private Mesh _mesh;

        void OnEnable()
        {
            // Only an empty material slot is filled: an existing material is kept, and if the
            // shader cannot be found by name the renderer stays without one. _renderer is cached
            // here only when this flag is on, and UpdateMaterial fetches it itself when it is
            // still null.
            if (autoGenerateMaterial)
            {
                _renderer = GetComponent<MeshRenderer>();
                if (_renderer.sharedMaterial == null)
                {
                    var shader = Shader.Find("LanroBex/LightSphereURP");
                    if (shader)
                    {
                        Material mat = new Material(shader);
                        mat.name = "Auto_Generated_LightSphereURP_Mat";
                        _renderer.sharedMaterial = mat;
                    }
                }
            }
        }
        [ButtonAttribute("🔄 Apply From Preset")]
        public void ApplyFromPreset()
        {
            // The key holds only the preset name, so each name maps to one PlayerPrefs string
            // shared by every instance of this component.
            string key = "SphereLightSystem.Preset." + selectedPresetName;
            if (!PlayerPrefs.HasKey(key))
            {
                Debug.LogWarning($"[SphereLightSystem] No preset saved under '{selectedPresetName}'.");
                return;
            }
            // FromJsonOverwrite writes every field found in the JSON back onto this component,
            // including preset and autoGenerateMaterial, so loading can also switch the built-in
            // style.
            JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString(key), this);
            Debug.Log($"[SphereLightSystem] Loaded preset '{selectedPresetName}'.");
        }
        [ButtonAttribute("💾 Save Current To Preset")]
        public void SaveToPreset()
        {
            // ToJson captures all public fields as they are now, and Save writes PlayerPrefs out
            // at once instead of waiting for the application to quit.
            PlayerPrefs.SetString("SphereLightSystem.Preset." + selectedPresetName, JsonUtility.ToJson(this));
            PlayerPrefs.Save();
            Debug.Log($"[SphereLightSystem] Saved current settings to preset '{selectedPresetName}'.");
        }

        void OnValidate()
        {
            // Runs in edit and play mode, so the editor preview follows every change.
            SafeApplyPresetAndGenerate();
        }

        void Start()
        {
            // Builds the mesh and pushes the current field values once at startup, since
            // OnValidate never runs in a built player.
            GenerateMesh();
            UpdateMaterial();
        }

        /// <summary>
        /// Order matters: a stored preset is loaded first, then ApplyPreset overwrites the fields
        /// its built-in style owns, so with any style but Custom those fields end at the built-in
        /// values, and only then are the mesh and material rebuilt from the result. The null checks
        /// use Unity's overloaded equality, which also reports destroyed objects as null.
        /// </summary>
        void SafeApplyPresetAndGenerate()
        {
            // Check pour éviter l'erreur sur objet supprimé dans l'éditeur
            if (this == null || this.gameObject == null)
                return;

            // Détecte le changement de preset et applique si besoin
            if (_lastSelectedPreset != selectedPresetName)
            {
                // Recorded even when no preset is stored under the name, so a missing preset logs
                // its warning once per name change rather than on every validation.
                _lastSelectedPreset = selectedPresetName;
                ApplyFromPreset();
            }

            // Runs on every validation, so while a built-in style is chosen, inspector edits to
            // the fields it sets snap back to the style's values.
            ApplyPreset();

            // Sécurité supplémentaire avant les appels composants
            if (this != null && this.gameObject != null)
            {
                GenerateMesh();
                UpdateMaterial();
            }
        }
        /// <summary>
        /// Generates the sphere mesh
        /// </summary>
        [ButtonAttribute("➡️ Generate Sphere Mesh")]
        public void GenerateMesh()
        {
            // Without a MeshFilter nothing is built; RequireComponent normally adds one when the
            // component is added.
            var meshFilter = GetComponent<MeshFilter>();
            if (meshFilter == null) return;

            // The mesh of the previous call is destroyed, so regenerating leaks none.
            if (_mesh != null)
            {
                // Destroy is deferred and only allowed in play mode, so edit-mode rebuilds from
                // OnValidate use DestroyImmediate instead.
                if (Application.isPlaying) Destroy(_mesh);
                else DestroyImmediate(_mesh);
            }
            var mesh = _mesh = new Mesh();
            mesh.name = "SphereMesh";

            // Each latitude row repeats its first vertex at u = 2π to close the seam, and each
            // pole row holds a full ring of coincident vertices; the default 32 by 16 gives 33 ×
            // 17 = 561 vertices, and the range maximum of 64 by 32 gives 65 × 33 = 2145.
            int vertexCount = (longitudeSegments + 1) * (latitudeSegments + 1);
            var vertices = new Vector3[vertexCount];
            var normals = new Vector3[vertexCount];
            // Two triangles per grid cell with three indices each, so the default 32 by 16 needs
            // 32 × 16 × 6 = 3072 indices.
            var triangles = new int[longitudeSegments * latitudeSegments * 2 * 3];

            int vertIndex = 0;
            for (int lat = 0; lat <= latitudeSegments; lat++)
            {
                float v = Mathf.PI * lat / latitudeSegments; // 0 (top pole) to PI (bottom pole)
                float sinV = Mathf.Sin(v);
                float cosV = Mathf.Cos(v);
                for (int lon = 0; lon <= longitudeSegments; lon++)
                {
                    // u runs over the full circle from 0 to 2π, with the last column landing back
                    // on the first.
                    float u = 2 * Mathf.PI * lon / longitudeSegments;
                    float sinU = Mathf.Sin(u);
                    float cosU = Mathf.Cos(u);

                    // p is the point on a sphere of the given radius; the next line keeps its x
                    // and z but replaces y with the elongated height.
                    Vector3 p = new Vector3(sinV * cosU, cosV, sinV * sinU) * radius;
                    vertices[vertIndex] = new Vector3(p.x, cosV * radius * elongation, p.z);
                    // For the sphere, normals point outward from center, so normalize for smooth effect
                    normals[vertIndex] = vertices[vertIndex].normalized;
                    vertIndex++;
                }
            }

            int triIndex = 0;
            for (int lat = 0; lat < latitudeSegments; lat++)
            {
                for (int lon = 0; lon < longitudeSegments; lon++)
                {
                    // Rows are longitudeSegments + 1 wide, so next is the vertex directly below
                    // curr in the following latitude row; with 32 segments, cell (0,0) uses
                    // vertices 0, 33, 1 and 1, 33, 34.
                    int curr = lat * (longitudeSegments + 1) + lon;
                    int next = curr + longitudeSegments + 1;
                    triangles[triIndex++] = curr;
                    triangles[triIndex++] = next;
                    triangles[triIndex++] = curr + 1;

                    triangles[triIndex++] = curr + 1;
                    triangles[triIndex++] = next;
                    triangles[triIndex++] = next + 1;
                }
            }

            mesh.vertices = vertices;
            mesh.normals = normals;
            mesh.triangles = triangles;
            // Bounds are recomputed from the new vertices, so culling follows changes to radius
            // and elongation.
            mesh.RecalculateBounds();
            // sharedMesh assigns the generated mesh itself rather than making an instance, so
            // _mesh stays the object destroyed on the next rebuild.
            meshFilter.sharedMesh = mesh;
        }

        /// <summary>
        /// Applies all material properties to the renderer safely without modifying sharedMaterial directly,
        /// avoiding the Unity "modifies each frame" warning in ExecuteAlways mode.
        /// </summary>
        void UpdateMaterial()
        {
            if (_renderer == null)
                _renderer = GetComponent<MeshRenderer>();
            if (_block == null)
                _block = new MaterialPropertyBlock();

            // Reading the current block first keeps any values already set on this renderer; only
            // the property names below are overwritten.
            _renderer.GetPropertyBlock(_block);

            // Core
            _block.SetFloat("_GlowIntensity", glowIntensity);

            _block.SetFloat("_FalloffPower", falloffPower);
            _block.SetFloat("_Transparency", transparency);

            _block.SetColor("_Color", color);
            _block.SetColor("_EdgeColor", edgeColor);
            _block.SetFloat("_EdgeStrength", edgeStrength);
            _block.SetFloat("_NoiseStrength", noiseStrength);
            _block.SetFloat("_NoiseSpeed", noiseSpeed);
            _block.SetFloat("_FlickerIntensity", flickerIntensity);
            _block.SetFloat("_FlickerSpeed", flickerSpeed);
            // A missing texture falls back to Unity's built-in white texture, so a texture is
            // always bound for the shader to sample.
            _block.SetTexture("_MainTex", mainTexture != null ? mainTexture : Texture2D.whiteTexture);
            _block.SetFloat("_AlphaCutoff", alphaCutoff);
            _block.SetFloat("_CoreIntensity", coreIntensity);
            _block.SetFloat("_CoreRange", coreRange);

            // The block overrides the material per renderer, so several objects can share one
            // material asset with different settings.
            _renderer.SetPropertyBlock(_block);
        }

        /// <summary>
        /// Configures the script parameters for various style presets (light bulb, ambient, projector, neon; custom leaves them unchanged).
        /// This simplifies artist use and ensures always valid light volumes according to game type.
        /// </summary>
        void ApplyPreset()
        {
            // Neon leaves the segment counts as they are, and no case sets elongation, so those
            // keep their inspector values under every style. Only Neon sets the edge, noise,
            // flicker, cutoff and core fields; the other styles leave them alone.
            switch (preset)
            {
                case PresetType.LightBulb:
                    longitudeSegments = 32;
                    latitudeSegments = 16;
                    radius = 0.4f;



                    color = Color.yellow;

                    glowIntensity = 2.5f;
                    falloffPower = 3f;
                    transparency = 0.7f;

                    break;

                case PresetType.Ambient:
                    longitudeSegments = 16;
                    latitudeSegments = 8;
                    radius = 1f;

                    color = Color.white;

                    glowIntensity = 1.0f;
                    falloffPower = 2f;
                    transparency = 0.2f;

                    break;

                case PresetType.Projector:
                    longitudeSegments = 48;
                    latitudeSegments = 24;
                    radius = 0.6f;



                    color = Color.cyan;

                    glowIntensity = 3.0f;
                    falloffPower = 4.5f;
                    transparency = 0.5f;

                    break;



                case PresetType.Neon:

                    radius = 0.09f;

                    glowIntensity = 7f;
                    falloffPower = 2.3f;
                    transparency = 0.2f;
                    color = new Color(0.25f, 1f, 1f, 1f);
                    // Clearing the texture makes UpdateMaterial bind the white fallback texture.
                    mainTexture = null;
                    edgeColor = new Color(0.2f, 0.6f, 1f, 0.4f);
                    edgeStrength = 1.5f;
                    noiseStrength = 0.08f;
                    noiseSpeed = 0.2f;
                    flickerIntensity = 0.07f;
                    flickerSpeed = 1.7f;
                    alphaCutoff = 0.18f;
                    coreIntensity = 3.5f;
                    coreRange = 0.18f;
                    break;
            }
        }
        
        #endregion
    }
}
