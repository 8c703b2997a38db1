/*
 * Puts a chosen skybox material into RenderSettings and keeps the material's rotation property in
 * step with an angle. That angle can come from the inspector, from a steady spin, or from the
 * scene sun's heading. Apply runs once from whichever of Awake, OnEnable or Start the applyWhen
 * field picks, or from the context menu or another script in Manual mode. It assigns the material,
 * writes the angle through WriteRotation and refreshes environment lighting. Update recomputes
 * rotationY every frame and writes it whenever any of its three update flags is on. Because
 * SetFloat changes the material object itself, every renderer or setting using that material sees
 * the same angle.
 */
using System;
using LanroBex.EditorTools;
using UnityEngine;

namespace LanroBex.GameTools
{
    [DisallowMultipleComponent]
    [AddComponentMenu("LanroBex/Game Tools/Rendering/🌅 Skybox Applier", 72)]
    [HelpURL("https://www.tools.example")]
    public class SkyboxApplier : MonoBehaviour
    {
        #region Inspector

        [StyledBox(text: "🌅 Skybox Applier System", iconName: "logo", backgroundColor: "#008B8B",
            isFooter: false, showProperty: false, textColor: "#FFFFFF",
            alignment: TextAnchor.MiddleCenter, height: 36f, iconSize: 32f, fontSize: 16)]
        public string headerDummy;

        [Separator(title: "⌨️ 🌅 Skybox Setting")]
        [Tooltip("Assign your Skybox/Panoramic material here.")]
        public Material skyboxMaterial;

        [Tooltip("Shader float property used to rotate the skybox (default: _Rotation).")]
        public string rotationProperty = "_Rotation";

        [Tooltip("Optional Y rotation in degrees for skyboxes that support rotation.")]
        [Range(0, 360)] public float rotationY = 0f;

        [Separator(title: "🎞️ Rotation Animation (optional)")]
        [Tooltip("Enable continuous yaw animation at runtime (useful for demo scenes).")]
        public bool animateRotation = false;

        [ShowIf("animateRotation", true)]
        [Tooltip("Degrees per second for automatic yaw animation (if enabled).")]
        [Min(0f)] public float rotationSpeed = 5f;

        [Separator(title: "⚙️ Apply & Update")]
        [Tooltip("When to apply the skybox settings to RenderSettings.")]
        public ApplyMode applyWhen = ApplyMode.OnAwake;

        [Tooltip("Continuously writes the rotation property every frame.")]
        public bool continuousUpdate = false;
        [Tooltip("Match skybox yaw to the Sun (RenderSettings.sun) Y rotation.")]
        public bool matchSunYaw = false;
        [Tooltip("Extra yaw offset added when matching the Sun (in degrees).")]
        public float sunYawOffset = 0f;

        [Separator(title: "⚓💪TEAM ALEX & SAM")]
        [StyledBox(text: "(c) LanroBex", iconName: null, backgroundColor: "#CCCCCC",
            isFooter: false, showProperty: false, textColor: "#000000",
            alignment: TextAnchor.MiddleLeft, height: 36f, iconSize: 0f, fontSize: 10)]
        [HideInInspector] public string teamDummy1;

        #endregion


        #region Enums

        /// <summary>
        /// Picks which lifecycle callback calls Apply. Manual means no callback does, so Apply must
        /// be called from the context menu or another script.
        /// </summary>
        public enum ApplyMode
        {
            OnAwake,
            OnEnable,
            OnStart,
            Manual
        }

        #endregion


        #region Unity Callbacks

        private void Awake()
        {
            if (applyWhen == ApplyMode.OnAwake)
                Apply();
        }

        private void OnEnable()
        {
            if (applyWhen == ApplyMode.OnEnable)
                Apply();
        }

        private void Start()
        {
            if (applyWhen == ApplyMode.OnStart)
                Apply();
        }

        private void Update()
        {
            // ✨ Sun-synced yaw (priority over animation)
            if (matchSunYaw)
            {
                // Sun matching takes priority: while matchSunYaw is on, the animation branch is
                // skipped even if animateRotation is also set.
                var sun = RenderSettings.sun;
                // With no sun assigned, rotationY keeps its previous value and is neither synced
                // nor animated this frame.
                if (sun != null)
                {
                    // Mathf.Repeat wraps the sum into 0..360. For example, a sun yaw of 350 plus
                    // an offset of 20 gives 10.
                    rotationY = Mathf.Repeat(sun.transform.eulerAngles.y + sunYawOffset, 360f);
                }
            }
            else if (animateRotation && rotationSpeed > 0f)
            {
                // At 5 degrees per second and 0.02-second frames, each frame adds 0.1 degree, so
                // 359.95 wraps to 0.05.
                rotationY = Mathf.Repeat(rotationY + rotationSpeed * Time.deltaTime, 360f);
            }

            // The angle is pushed to the material only when one of these flags is on; otherwise an
            // inspector change reaches it only through Apply.
            if (continuousUpdate || animateRotation || matchSunYaw)
                WriteRotation();
        }

        #endregion


        #region Public Methods

        [ContextMenu("Apply Now")]
        public void Apply()
        {
            // With no material assigned, nothing changes and RenderSettings keeps its current
            // skybox.
            if (!skyboxMaterial) return;

            RenderSettings.skybox = skyboxMaterial;
            // The rotation is written before the environment refresh so that the recomputed
            // ambient light and reflections use the new yaw.
            WriteRotation();

            // Refresh ambient/reflections that depend on the skybox
            DynamicGI.UpdateEnvironment();
        }

        [ContextMenu("Grab From RenderSettings")]
        public void GrabFromRenderSettings()
        {
            // Copies only a non-null skybox, so an existing assignment is not cleared when
            // RenderSettings has none.
            if (!RenderSettings.skybox) return;
            skyboxMaterial = RenderSettings.skybox;
        }

        #endregion


        #region Helpers

        private void WriteRotation()
        {
            if (!skyboxMaterial) return;
            // If the shader lacks the named float property, the call is skipped without error and
            // the skybox simply does not rotate.
            if (!string.IsNullOrEmpty(rotationProperty) &&
                skyboxMaterial.HasProperty(rotationProperty))
            {
                skyboxMaterial.SetFloat(rotationProperty, rotationY);
            }
        }

        #endregion
    }
}
