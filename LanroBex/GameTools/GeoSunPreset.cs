/*
 * Defines an asset, created from the asset menu, that holds sun lighting settings: a skybox yaw
 * switch with offset and property name, optional latitude, longitude and north azimuth values each
 * paired with an override flag, and curves and a gradient sampled by elevation, where the tooltips
 * map 0 to midnight, 0.5 to horizon and 1 to noon. NormalizeNoon is its only behaviour and edits
 * the intensity curve in place.
 */
using LanroBex.EditorTools;
using UnityEngine;

namespace LanroBex.GameTools
{
    [CreateAssetMenu(
        fileName = "GeoSunPreset",
        menuName = "LanroBex/GameTools/Geo Sun Preset",
        order = 10
    )]
    public class GeoSunPreset : ScriptableObject
    {
        // =========================
        // DUMMY (used ONLY for styled header)
        // =========================
        [StyledBox(
            "🎨 Geo Sun Preset",
            "logo",
            "#008B8B",
            false,
            false,
            "#FFFFFF",
            TextAnchor.MiddleCenter,
            30f,
            24f,
            12
        )]
        public string header;

        [Separator("🪩 Skybox", "#000000", TextAnchor.MiddleLeft, 12)]
        [Tooltip("If ON, write a yaw to skybox material based on sun azimuth + offset.")]
        public bool driveSkyboxYaw;

        [Tooltip("Extra yaw offset added to skybox rotation.")]
        public float skyboxYawOffset = 0f;

        /// <summary>
        /// Each location value below pairs with the bool just above it, so the flag, not the
        /// number, marks whether the value counts and 0 stays a usable latitude or longitude.
        /// </summary>
        [Separator("📍 Location (Optional Defaults)", "#000000", TextAnchor.MiddleLeft, 12)]
        [Tooltip("Optional default latitude (leave empty to not override).")]
        public bool overrideLatitude;
        public float latitude = 0f;

        [Tooltip("Optional default longitude (leave empty to not override).")]
        public bool overrideLongitude;
        public float longitude = 0f;

        [Tooltip("Optional default north azimuth offset (leave empty to not override).")]
        public bool overrideNorthAzimuthOffset;
        public float northAzimuthOffset = 0f;

        /// <summary>
        /// The default straight line gives 0 at midnight, 0.5 at the horizon and 1 at noon, so
        /// NormalizeNoon leaves it unchanged.
        /// </summary>
        [Separator("🌤️ Light Response", "#000000", TextAnchor.MiddleLeft, 12)]
        [Tooltip(
            "Intensity by elevation (0 = midnight, 0.5 = horizon, 1 = noon). Noon should be the brightest."
        )]
        public AnimationCurve intensityByElevation = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        [Tooltip("Maximum sun intensity multiplier.")]
        public float maxSunIntensity = 2.0f;

        [Tooltip("Color by elevation (0 = midnight, 0.5 = horizon, 1 = noon).")]
        public Gradient colorByElevation = new Gradient();

        /// <summary>
        /// The default line rises from 0.05 at midnight to 1 at noon, so the horizon sample is
        /// 0.525.
        /// </summary>
        [Tooltip("Ambient intensity by elevation.")]
        public AnimationCurve ambientByElevation = AnimationCurve.Linear(0f, 0.05f, 1f, 1.0f);

        [Tooltip("Yaw property name on the skybox material (e.g., _Rotation or _SkyboxRotation).")]
        public string skyboxYawProperty = "_Rotation";

        /// <summary>
        /// Samples the curve only at 1 and 0.5, so a dip or peak between those points is neither
        /// detected nor kept.
        /// </summary>
        public void NormalizeNoon()
        {
            // Compare noon brightness with horizon brightness
            float noonValue = intensityByElevation.Evaluate(1f);
            float horizonValue = intensityByElevation.Evaluate(0.5f);

            // If noon is not brighter than the horizon, rebuild the curve
            if (noonValue <= horizonValue)
            {
                // Replaces the whole curve with three keys and drops any custom shape; with
                // horizon 0.7 the keys become 0, 0.7 and 0.9, and with horizon 0.95 noon becomes
                // 1.05, keeping noon at least 0.1 above the horizon.
                intensityByElevation = new AnimationCurve(
                    new Keyframe(0f, 0f),
                    new Keyframe(0.5f, Mathf.Max(0.2f, horizonValue)),
                    new Keyframe(1f, Mathf.Max(0.9f, horizonValue + 0.1f))
                );

                Debug.Log("[GeoSunPreset] Noon brightness normalized ✅");
            }
            else
            {
                Debug.Log("[GeoSunPreset] Curve already normalized ☀️");
            }
        }
    }
}
