using UnityEngine;
using System.Collections.Generic;
using LanroBex.EditorTools;

namespace LanroBex.GameTools
{
    /// <summary>
    /// Turns light shadows on or off and picks their resolution by distance from the main camera.
    /// </summary>
    [ExecuteInEditMode]
    [AddComponentMenu("LanroBex/Game Tools/Rendering/🕹️Add Dynamic Shadow Manager Behaviour", 91)]
    public class DynamicShadowManager : MonoBehaviour
    {
        // BANNER "LOGO"
        [StyledBox("🕹️ Dynamic Shadow Manager System", "logo", "#008B8B", isFooter: false, showProperty: false, textColor: "#FFFFFF", alignment: TextAnchor.MiddleCenter, height: 36f, iconSize: 32f, fontSize: 16)]
        public string headerDummy;

        [Separator("⌨️ Dynamic Shadow Manager Settings")]
        [Tooltip("Maximum distance at which lights cast shadows")]
        public float maxShadowDistance = 50f;
        [Tooltip("Distance threshold to reduce shadow resolution")]
        public float lowResDistanceThreshold = 30f;
        [Tooltip("Custom shadow resolution for distant lights (lower value = lower quality)")]
        public int lowShadowResolution = 512;
        [Tooltip("Custom shadow resolution for close lights (higher value = better quality)")]
        public int highShadowResolution = 2048;
        [Tooltip("Reference to the main camera used to calculate distances")]
        public Camera mainCamera;

        [Separator("⚓💪TEAM NOVA & ORION")]
        [StyledBox("(c) LanroBex", null, "#CCCCCC", isFooter: false, showProperty: false, textColor: "#000000", alignment: TextAnchor.MiddleLeft, height: 36f, iconSize: 0f, fontSize: 10)]
        [HideInInspector] public string teamDummy1;

        private Light[] sceneLights;
        private Dictionary<Light, LightShadows> shadowCasters = new Dictionary<Light, LightShadows>();

        /// <summary>
        /// Only lights that had shadows turned on at Start are managed, and lights added afterwards
        /// are ignored.
        /// </summary>
        void Start()
        {
            // 🔥 Get all lights in the scene
            sceneLights = FindObjectsByType<Light>(FindObjectsSortMode.None);

            shadowCasters.Clear();
            foreach (Light l in sceneLights)
            {
                // The original shadow casters are kept with their shadow type because Update sets a
                // light's shadows to None, and a later pass must still find it and restore its type.
                if (l != null && l.shadows != LightShadows.None) shadowCasters[l] = l.shadows;
            }

            if (mainCamera == null)
            {
                // Camera.main needs a camera tagged MainCamera; without one, Update only logs a
                // warning every frame.
                mainCamera = Camera.main; // Auto-assign main camera if not set
            }

            if (sceneLights.Length == 0)
            {
                Debug.LogWarning("No lights found in the scene! Shadow management won't do much.");
            }
        }

        void Update()
        {
            if (mainCamera == null)
            {
                Debug.LogWarning("Main Camera not assigned in DynamicShadowManager!");
                return;
            }

            // This can be null in edit mode if Start has not run, because the component also
            // executes in the editor.
            foreach (Light l in sceneLights)
            {
                if (l == null) continue;
                if (shadowCasters.TryGetValue(l, out LightShadows shadowType))
                {
                    // 🔥 Distance calculation from main camera
                    float distance = Vector3.Distance(mainCamera.transform.position, l.transform.position);

                    // 🔥 Shadow activation/disabling based on distance
                    if (distance > maxShadowDistance)
                    {
                        // Play mode only: switched off in the edited scene, the light would be saved
                        // without shadows and the next Start would leave it unmanaged.
                        if (Application.isPlaying) l.shadows = LightShadows.None;
                    }
                    else
                    {
                        // A light back in range gets the shadow type it had at Start.
                        l.shadows = shadowType;

                        // 🔥 Updated shadow resolution settings for distributed lights
                        l.shadowCustomResolution = distance > lowResDistanceThreshold
                            ? lowShadowResolution  // Low resolution for distant lights
                            : highShadowResolution; // High resolution for close lights
                    }
                }
            }
        }

        // 🔄 Gizmos for shadow distance visualization
        private void OnDrawGizmos()
        {
            if (mainCamera == null) return;

            // Yellow sphere → Max shadow distance
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(mainCamera.transform.position, maxShadowDistance);

            // Red sphere → Low resolution distance threshold
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(mainCamera.transform.position, lowResDistanceThreshold);
        }
    }
}
