using LanroBex.EditorTools;
using UnityEngine;
using UnityEngine.Events;


namespace LanroBex.GameTools
{
    [ExecuteAlways]
    [DefaultExecutionOrder(-50)]
    [AddComponentMenu("LanroBex/Game Tools/Environment/🌍 Geo Sun Cycle Pro")]
    public class GeoSunCyclePro : MonoBehaviour
    {
        [StyledBox("☀️ Geo Sun Cycle Pro", backgroundColor: "#008B8B", iconName: "logo", textColor: "#FFFFFF", alignment: TextAnchor.MiddleCenter, height: 36, iconSize: 32, fontSize: 16)]
        public string headerDummy;

        [Separator("📦 Presets (ScriptableObject)", textColor: "#1F2937")]
        [Tooltip("Optional ScriptableObject preset to Load/Save from.")]
        public GeoSunPreset presetAsset;

        #region Main
        [Separator("🕒 Hour Slider")]
        [Tooltip("If ON, uses a 0..24 hour slider to set the time. Works in Edit & Play.")]
        public bool useHourSlider = true;

        [Range(0f, 24f)]
        [Tooltip("Hour of day in [0..24]. 6.5 = 06:30. Live-updates the sun in scene view and game view.")]
        public float timeOfDayHours = 12f;

        [Tooltip("When ON (Play Mode), the simulated clock advances automatically and can override the slider unless locked.")]
        public bool runSimulatedClock = true;

        [Tooltip("If ON, the hour slider remains the source of truth even in Play Mode (no auto-run override).")]
        public bool lockSliderInPlay;

        [Min(0.01f)]
        [Tooltip("Duration (seconds) for a full 24h cycle if auto-run is active.")]
        public float dayLengthSeconds = 600f;

        [Separator("📍 Location (Lat/Lon)")]
        [Range(-90f, 90f)]
        [Tooltip("Latitude in degrees (North positive, South negative). Example: Paris ≈ 48.8566")]
        public float latitude = 48.8566f;

        [Range(-180f, 180f)]
        [Tooltip("Longitude in degrees (East positive, West negative). Example: Paris ≈ 2.3522")]
        public float longitude = 2.3522f;

        [Range(0f, 359.999f)]
        [Tooltip("Azimuth reference: 0° = North to +Z. Offset allows to rotate your scene's 'North'.")]
        public float northAzimuthOffset;

        [Separator("📅 Date / Timezone")]
        [Tooltip("Date used for solar declination. Only the day/month/year matter for the sun altitude. If you tick 'Use System Date', this is ignored.")]
        public int year = 2025;
        [Separator("📅 Date / Timezone")]
        [Tooltip("Date used for solar declination. Only the day/month/year matter for the sun altitude. If you tick 'Use System Date', this is ignored.")]
        public int month = 6;
        [Separator("📅 Date / Timezone")]
        [Tooltip("Date used for solar declination. Only the day/month/year matter for the sun altitude. If you tick 'Use System Date', this is ignored.")]
        public int day = 21;
        [Tooltip("If ON, use today's system date. If OFF, use the manual date above.")]
        public bool useSystemDate;

        [Tooltip("UTC offset in minutes (e.g., Paris winter=+60, summer=+120). Applied only to convert local time to UTC for astronomy.")]
        public int utcOffsetMinutes = +60;

        [Tooltip("Daylight Saving Time toggle. If ON, adds +60 minutes to the UTC offset. UI-only clocks can add DST separately.")]
        public bool daylightSavingTime = true;

        [Separator("🎛️ References", textColor: "#FFA500")]
        [Tooltip("Directional Light acting as the Sun. Rotation will be driven by geographic sun position.")]
        public Light sunLight;

        [Tooltip("Optional pivot to write sun rotation to, instead of the Light's transform.")]
        public Transform sunPivotOverride;

        [Separator("🌓 Event Output")]
        [Tooltip("If ON, swaps OnDayBegan and OnNightBegan when emitting, without changing lighting or thresholds.")]
        public bool invertDayNightEvents = false;

        [Separator("🧭 Light Response Options")]
        [Tooltip("If ON, curves are sampled using (1 - elevation01) instead of elevation01. Helpful when a preset curve was authored upside-down.")]
        public bool invertLightResponse = false;

        [Separator("💡 Light Response")]
        [Tooltip("Intensity by elevation (0 = midnight, 0.5 = horizon, 1 = noon). Noon should be the brightest.")]
        public AnimationCurve intensityByElevation = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        [Tooltip("Maximum sun intensity multiplier.")]
        [Min(0f)]
        public float maxSunIntensity = 2f;

        [Tooltip("Color by elevation (0 = midnight, 0.5 = horizon, 1 = noon).")]
        public Gradient colorByElevation = new Gradient();

        [Tooltip("Ambient intensity by elevation.")]
        public AnimationCurve ambientByElevation = AnimationCurve.Linear(0f, 0.05f, 1f, 1f);

        [Separator("🏙️ Ambient & Reflections")]
        [Range(0f, 2f)]
        [Tooltip("Reflection intensity multiplier (0..2).")]
        public float reflectionIntensity = 1f;

        [Tooltip("Optional Skybox material to yaw-rotate. Defaults to RenderSettings.skybox if null.")]
        public Material skyboxMaterial;

        [Separator("🪩 Skybox Rotation (optional)")]
        [Tooltip("Also yaw-rotate the skybox material each frame.")]
        public bool driveSkyboxYaw = false;

        [Tooltip("Shader float property used for yaw (Panoramic default '_Rotation').")]
        public string skyboxYawProperty = "_Rotation";

        [Tooltip("Extra yaw offset applied to the skybox.")]
        public float skyboxYawOffset = 0f;

        [Separator("🔔 Day/Night Events", textColor: "#6AC66A")]
        [Range(0f, 1f)]
        [Tooltip("Elevation threshold that defines 'day'. Day when elevation01 >= threshold; night otherwise.")]
        public float daylightElevationThreshold = 0.5f;

        [Range(0f, 0.5f)]
        [Tooltip("Extra margin around the day/night threshold to avoid flicker.")]
        public float daylightHysteresis = 0.04f;

        [Min(0f)]
        [Tooltip("Minimum real-time seconds between day/night transitions to avoid double-firing.")]
        public float minTransitionGapSeconds = 0.50f;

        [Tooltip("Emit OnHourChanged when the integer hour (visible) changes.")]
        public bool emitHourEvents = true;

        [Tooltip("Emit OnMinuteChanged and OnFormattedTime when the minute (visible) changes.")]
        public bool emitMinuteEvents = true;

        [Tooltip("Format as 24h (true) or 12h with AM/PM (false).")]
        public bool use24hClock = true;

        [Separator("🎬 Unity Events")]
        [Tooltip("Fire events once at start to sync state (OnEnable/OnValidate).")]
        public bool fireEventsOnStart = true;

        [FoldoutGroup("🎬 On Day Began")]
        [Tooltip("Invoked when we cross from night → day.")]
        public UnityEvent onDayBegan;

        [FoldoutGroup("🎬 On Night Began")]
        [Tooltip("Invoked when we cross from day → night.")]
        public UnityEvent onNightBegan;

        [FoldoutGroup("🎬 On Hour Changed")]
        [Tooltip("Invoked when hour changes. Argument: new hour (0..23).")]
        public UnityEvent<int> onHourChanged;

        [FoldoutGroup("🎬 On Minute Changed")]
        [Tooltip("Invoked when minute changes. Args: hour (0..23), minute (0..59).")]
        public UnityEvent<int, int> onMinuteChanged;

        [FoldoutGroup("🎬 On Formatted Time")]
        [Tooltip("Invoked when minute changes. Argument: formatted time string (e.g. '07:05' or '7:05 AM').")]
        public UnityEvent<string> onFormattedTime;
        #endregion

        [Separator("⚓💪TEAM ORION & VEGA", textColor: "#000000")]
        [StyledBox("(c) LanroBex", textColor: "#000000", backgroundColor: "#CCCCCC", height: 36, fontSize: 10)]
        [HideInInspector] public string teamDummy1;


        private double _simSeconds;
        private float _lastTransitionRealtime = -999f;
        private bool _isDay;

        private float _lastYawSent = float.NaN;

        private int _prevHour = -1;
        private int _prevMinute = -1;

        [System.NonSerialized] private bool _applyingPreset;

        #region Init and Logic
        private void OnEnable()
        {
            EnsureRefs();
            EnsureDefaults();

            // Initialize clock from current slider
            _simSeconds = Mathf.Repeat(timeOfDayHours, 24f) * 3600.0;

            // Prime previous clock values and the day state for Unity events
            GetVisibleClock(out var h, out var m);
            _prevHour = h;
            _prevMinute = m;
            EvaluateElevation01(out var elev);
            _isDay = elev >= daylightElevationThreshold;

            // First pass to populate UI/lighting immediately (works in edit & play)
            ApplySunImmediate();

            if (fireEventsOnStart)
            {
                EmitDayNightEvent(_isDay);
                EmitClockEventsNow();
            }
        }

        private void OnDisable()
        {
        }

        private void Update()
        {
            if (Application.isPlaying && useHourSlider && lockSliderInPlay)
            {
                _simSeconds = Mathf.Repeat(timeOfDayHours, 24f) * 3600.0;
            }
            else if (Application.isPlaying && runSimulatedClock)
            {
                _simSeconds += Time.deltaTime * (86400.0 / Mathf.Max(0.01f, dayLengthSeconds));
                _simSeconds = (_simSeconds % 86400.0 + 86400.0) % 86400.0;
                timeOfDayHours = (float)(_simSeconds / 3600.0);
            }
            else if (useHourSlider)
            {
                _simSeconds = Mathf.Repeat(timeOfDayHours, 24f) * 3600.0;
            }

            ApplySunImmediate();
        }

        private void ApplySunImmediate()
        {
            // Base datetime (UTC constructed below)
            var now = useSystemDate
                ? System.DateTime.Now
                : new System.DateTime(year, Mathf.Clamp(month, 1, 12),
                    Mathf.Clamp(day, 1, System.DateTime.DaysInMonth(year, Mathf.Clamp(month, 1, 12))),
                    0, 0, 0, System.DateTimeKind.Local);
            SecondsToHMS(_simSeconds, out var H, out var M, out var S);
            var localTime = new System.DateTime(now.Year, now.Month, now.Day, H, M, S, System.DateTimeKind.Local);

            var effectiveOffsetMin = utcOffsetMinutes + (daylightSavingTime ? 60 : 0);
            var utc = System.DateTime.SpecifyKind(localTime.AddMinutes(-effectiveOffsetMin), System.DateTimeKind.Utc);

            ComputeSunAzEl(utc, latitude, longitude, out var azFromNorthCW, out var elevDeg);

            // ---- IMPORTANT: az 0° means "North to +Z" and CW looking down; Unity forward is +Z.
            // Compute unit vector pointing TOWARD the sun directly in Unity world space.
            // Then light's forward (-Z) should equal -sunDirToSun.
            var azRad = (azFromNorthCW + northAzimuthOffset) * Mathf.Deg2Rad;
            var elRad = elevDeg * Mathf.Deg2Rad;
            var sunDirToSun = new Vector3(
                Mathf.Cos(elRad) * Mathf.Sin(azRad), // East (+X)
                Mathf.Sin(elRad), // Up    (+Y)
                Mathf.Cos(elRad) * Mathf.Cos(azRad) // North (+Z)
            ).normalized;

            var lightForward = -sunDirToSun;
            var desiredRot = Quaternion.LookRotation(lightForward, Vector3.up);

            var pivot =
                sunPivotOverride ? sunPivotOverride :
                sunLight ? sunLight.transform :
                transform;
            if (pivot) pivot.rotation = desiredRot;

            // Normalized elevation (0 = bottom, 1 = top) for curves
            var elevation01 = Mathf.Clamp01(Vector3.Dot(sunDirToSun, Vector3.up) * 0.5f + 0.5f);
            var sample01 = invertLightResponse ? (1f - elevation01) : elevation01;

            // Apply lighting
            if (sunLight)
            {
                var mul = Mathf.Max(0f, intensityByElevation.Evaluate(sample01));
                var targetIntensity = mul * Mathf.Max(0f, maxSunIntensity);
                if (!Mathf.Approximately(sunLight.intensity, targetIntensity))
                    sunLight.intensity = targetIntensity;

                var c = colorByElevation.Evaluate(sample01);
                if (sunLight.color != c) sunLight.color = c;
            }

            var amb = Mathf.Clamp01(ambientByElevation.Evaluate(sample01));
            if (!Mathf.Approximately(RenderSettings.ambientIntensity, amb))
                RenderSettings.ambientIntensity = amb;

            if (!Mathf.Approximately(RenderSettings.reflectionIntensity, reflectionIntensity))
                RenderSettings.reflectionIntensity = reflectionIntensity;

            // Optional: drive skybox yaw using same azimuth
            if (driveSkyboxYaw)
            {
                var yawDeg = (azFromNorthCW + skyboxYawOffset) % 360f;
                WriteSkyboxYaw(yawDeg);
            }

            // Day/Night with hysteresis
            var onT = Mathf.Clamp01(daylightElevationThreshold + daylightHysteresis);
            var offT = Mathf.Clamp01(daylightElevationThreshold - daylightHysteresis);

            var prevIsDay = _isDay;
            var nextIsDay = _isDay;

            if (_isDay)
            {
                if (elevation01 <= offT) nextIsDay = false;
            }
            else
            {
                if (elevation01 >= onT) nextIsDay = true;
            }

            if (nextIsDay != prevIsDay && (Time.realtimeSinceStartup - _lastTransitionRealtime) >= minTransitionGapSeconds)
            {
                _isDay = nextIsDay;
                _lastTransitionRealtime = Time.realtimeSinceStartup;
                EmitDayNightEvent(_isDay);
            }

            // Visible clock events
            GetVisibleClock(out var H2, out var M2);
            if (emitHourEvents && H2 != _prevHour)
            {
                _prevHour = H2;
                onHourChanged?.Invoke(H2);
            }

            if (emitMinuteEvents && M2 != _prevMinute)
            {
                _prevMinute = M2;
                onMinuteChanged?.Invoke(H2, M2);
                onFormattedTime?.Invoke(GetFormattedTime(H2, M2));
            }
        }
        #endregion


        #region Setter & Helper
        [ContextMenu("⏱️ Now (System)")]
        public void SetToSystemNow()
        {
            var now = System.DateTime.Now;
            timeOfDayHours = now.Hour + now.Minute / 60f + now.Second / 3600f;
            _simSeconds = Mathf.Repeat(timeOfDayHours, 24f) * 3600.0;
            ApplySunImmediate();
        }

        public void GetVisibleClock(out int H, out int M)
        {
            SecondsToHMS(_simSeconds, out H, out M, out _);
        }

        public string GetFormattedTime(int hour, int minute)
        {
            if (use24hClock) return $"{hour:00}:{minute:00}";
            var h12 = hour % 12;
            if (h12 == 0) h12 = 12;
            var ampm = hour < 12 ? "AM" : "PM";
            return $"{h12}:{minute:00} {ampm}";
        }

        private void EvaluateElevation01(out float elevation01)
        {
            var now = useSystemDate
                ? System.DateTime.Now
                : new System.DateTime(year, Mathf.Clamp(month, 1, 12),
                    Mathf.Clamp(day, 1, System.DateTime.DaysInMonth(year, Mathf.Clamp(month, 1, 12))),
                    0, 0, 0, System.DateTimeKind.Local);
            SecondsToHMS(_simSeconds, out var H, out var M, out var S);
            var localTime = new System.DateTime(now.Year, now.Month, now.Day, H, M, S, System.DateTimeKind.Local);
            var effectiveOffsetMin = utcOffsetMinutes + (daylightSavingTime ? 60 : 0);
            var utc = System.DateTime.SpecifyKind(localTime.AddMinutes(-effectiveOffsetMin), System.DateTimeKind.Utc);
            ComputeSunAzEl(utc, latitude, longitude, out var azi, out var elev);
            var el = elev * Mathf.Deg2Rad;
            var az = (azi + northAzimuthOffset) * Mathf.Deg2Rad;
            var dir = new Vector3(Mathf.Cos(el) * Mathf.Sin(az), Mathf.Sin(el), Mathf.Cos(el) * Mathf.Cos(az))
                .normalized;
            elevation01 = Mathf.Clamp01(Vector3.Dot(dir, Vector3.up) * 0.5f + 0.5f);
        }

        private void EnsureRefs()
        {
            if (!sunLight)
            {
#if UNITY_2023_1_OR_NEWER
                var lights = Object.FindObjectsByType<Light>(FindObjectsSortMode.None);
#else
                var lights = Object.FindObjectsOfType<Light>();
#endif
                foreach (var l in lights)
                    if (l.type == LightType.Directional)
                    {
                        sunLight = l;
                        break;
                    }

                if (sunLight && RenderSettings.sun == null) RenderSettings.sun = sunLight;
            }

            if (!skyboxMaterial && RenderSettings.skybox) skyboxMaterial = RenderSettings.skybox;
        }

        private void EnsureDefaults()
        {
            if (colorByElevation.colorKeys == null ||
                colorByElevation.colorKeys.Length == 0)
                colorByElevation = GradientFrom(
                    (0f, new Color(0.05f, 0.1f, 0.25f)),
                    (0.5f, new Color(1f, 0.85f, 0.65f)),
                    (1f, new Color(1f, 1f, 1f))
                );
        }

        private void WriteSkyboxYaw(float yawDeg)
        {
            if (!skyboxMaterial) return;
            if (!string.IsNullOrEmpty(skyboxYawProperty) && skyboxMaterial.HasProperty(skyboxYawProperty))
                if (float.IsNaN(_lastYawSent) || Mathf.Abs(Mathf.DeltaAngle(_lastYawSent, yawDeg)) > 0.1f)
                {
                    skyboxMaterial.SetFloat(skyboxYawProperty, yawDeg);
                    _lastYawSent = yawDeg;
                }
        }

        [ContextMenu("💾 Save Current To Preset Asset")]
        public void SaveCurrentToPresetAsset()
        {
            if (!presetAsset)
            {
                Debug.LogWarning("[GeoSunCyclePro] No preset asset assigned.");
                return;
            }

            presetAsset.intensityByElevation = CloneCurve(intensityByElevation);
            presetAsset.colorByElevation = CloneGradient(colorByElevation);
            presetAsset.ambientByElevation = CloneCurve(ambientByElevation);
            presetAsset.maxSunIntensity = maxSunIntensity;
            presetAsset.driveSkyboxYaw = driveSkyboxYaw;
            presetAsset.skyboxYawProperty = skyboxYawProperty;
            presetAsset.skyboxYawOffset = skyboxYawOffset;
            presetAsset.overrideLatitude = true;
            presetAsset.latitude = latitude;
            presetAsset.overrideLongitude = true;
            presetAsset.longitude = longitude;
            presetAsset.overrideNorthAzimuthOffset = true;
            presetAsset.northAzimuthOffset = northAzimuthOffset;
#if UNITY_EDITOR
            // Marks the asset changed so the editor writes it to disk.
            UnityEditor.EditorUtility.SetDirty(presetAsset);
#endif

            Debug.Log("[GeoSunCyclePro] Saved current settings to preset asset.");
        }

        [ContextMenu("📥 Load From Preset Asset")]
        public void LoadFromPresetAsset()
        {
            if (!presetAsset)
            {
                Debug.LogWarning("[GeoSunCyclePro] No preset asset assigned.");
                return;
            }

            _applyingPreset = true;
            try
            {
                intensityByElevation = CloneCurve(presetAsset.intensityByElevation);
                colorByElevation = CloneGradient(presetAsset.colorByElevation);
                ambientByElevation = CloneCurve(presetAsset.ambientByElevation);

                maxSunIntensity = presetAsset.maxSunIntensity;
                driveSkyboxYaw = presetAsset.driveSkyboxYaw;
                skyboxYawProperty = presetAsset.skyboxYawProperty;
                skyboxYawOffset = presetAsset.skyboxYawOffset;

                // Location from preset, where it overrides
                if (presetAsset.overrideLatitude) latitude = presetAsset.latitude;
                if (presetAsset.overrideLongitude) longitude = presetAsset.longitude;
                if (presetAsset.overrideNorthAzimuthOffset) northAzimuthOffset = presetAsset.northAzimuthOffset;
                ApplySunImmediate();
                Debug.Log("[GeoSunCyclePro] Loaded settings from preset asset.");
            }
            finally
            {
                _applyingPreset = false;
            }
        }

        public void SetParis()
        {
            latitude = 48.8566f;
            longitude = 2.3522f;
            ApplySunImmediate();
        }

        public void SetCairo()
        {
            latitude = 30.0444f;
            longitude = 31.2357f;
            ApplySunImmediate();
        }

        public void SetNYC()
        {
            latitude = 40.7128f;
            longitude = -74.0060f;
            ApplySunImmediate();
        }

        private static Gradient GradientFrom(params (float t, Color c)[] keys)
        {
            var g = new Gradient();
            var ck = new GradientColorKey[keys.Length];
            for (var i = 0; i < keys.Length; i++) ck[i] = new GradientColorKey(keys[i].c, keys[i].t);
            g.colorKeys = ck;
            g.alphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
            return g;
        }

        private static AnimationCurve CloneCurve(AnimationCurve src)
        {
            if (src == null) return null;
            var keys = src.keys;
            var copy = new Keyframe[keys.Length];
            System.Array.Copy(keys, copy, keys.Length);
            return new AnimationCurve(copy);
        }

        private static Gradient CloneGradient(Gradient src)
        {
            var g = new Gradient();
            if (src == null || src.colorKeys == null || src.colorKeys.Length == 0)
            {
                g.colorKeys = new[]
                {
                    new GradientColorKey(Color.white, 0f),
                    new GradientColorKey(Color.white, 1f)
                };
                g.alphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
                return g;
            }

            g.colorKeys = src.colorKeys;
            g.alphaKeys = (src.alphaKeys != null && src.alphaKeys.Length > 0)
                ? src.alphaKeys
                : new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
            return g;
        }

        private static void SecondsToHMS(double s, out int H, out int M, out int S)
        {
            s = (s % 86400.0 + 86400.0) % 86400.0;
            H = (int)(s / 3600.0);
            M = (int)((s - H * 3600.0) / 60.0);
            S = (int)(s - H * 3600.0 - M * 60.0);
        }

        // NOAA-lite sun position. Returns azimuthFromNorthCW (0..360) and elevationDeg.
        private static void ComputeSunAzEl(System.DateTime utc, float latDeg, float lonDeg, out float azFromNorthCW,
            out float elevDeg)
        {
            var JD = ToJulianDay(utc);
            var t = (JD - 2451545.0) / 36525.0;

            const float deg2rad = Mathf.Deg2Rad;
            const float rad2Deg = Mathf.Rad2Deg;

            double M = deg2rad * (float)(357.52911 + t * (35999.05029 - 0.0001537 * t));
            double L0 = deg2rad * (float)(280.46646 + t * (36000.76983 + t * 0.0003032));

            // Sun's equation of the center
            var C = (1.914602 - t * (0.004817 + 0.000014 * t)) * System.Math.Sin(M)
                    + (0.019993 - 0.000101 * t) * System.Math.Sin(2 * M)
                    + 0.000289 * System.Math.Sin(3 * M);

            double trueLong = L0 + deg2rad * (float)C;
            double obliquity = deg2rad * (float)(23.439291 - 0.0130042 * t);

            var decl = System.Math.Asin(System.Math.Sin(obliquity) * System.Math.Sin(trueLong));

            var y = System.Math.Tan(obliquity / 2);
            y *= y;
            var equationOfTime = 4.0 * rad2Deg * (float)(y * System.Math.Sin(2 * L0)
                                                         - 0.5 * y * y * System.Math.Sin(4 * L0));
            // convert time of day to degrees
            var tof = ((utc.Hour * 60.0 + utc.Minute + utc.Second / 60.0 + equationOfTime + 4.0 * lonDeg) %
                       1440.0 + 1440.0) % 1440.0;
            double hourAngle = deg2rad * (float)(tof / 4 - 180.0);

            double latRad = deg2rad * latDeg;

            var sinAlt = System.Math.Sin(latRad) * System.Math.Sin(decl) +
                         System.Math.Cos(latRad) * System.Math.Cos(decl) * System.Math.Cos(hourAngle);
            sinAlt = System.Math.Max(-1.0, System.Math.Min(1.0, sinAlt));
            var alt = System.Math.Asin(sinAlt);

            var azCos = (System.Math.Sin(latRad) * System.Math.Sin(alt) - System.Math.Sin(decl)) /
                        (System.Math.Cos(latRad) * System.Math.Cos(alt));
            azCos = System.Math.Max(-1.0, System.Math.Min(1.0, azCos));
            var azFromNorth = System.Math.PI - System.Math.Acos(azCos);
            if (System.Math.Sin(hourAngle) > 0) azFromNorth = (2.0 * System.Math.PI) - azFromNorth;

            elevDeg = rad2Deg * (float)alt;
            azFromNorthCW = rad2Deg * (float)azFromNorth;
        }

        private static double ToJulianDay(System.DateTime utc)
        {
            var Y = utc.Year;
            var M = utc.Month;
            var D = utc.Day + (utc.Hour + (utc.Minute + utc.Second / 60.0) / 60.0) / 24.0;
            var a = (14 - M) / 12;
            var y2 = Y + 4800 - a;
            var m2 = M + 12 * a - 3;
            return D + (153 * m2 + 2) / 5 + 365 * y2 + y2 / 4 - y2 / 100 + y2 / 400 - 32045 - 0.5;
        }

        private void EmitDayNightEvent(bool isDay)
        {
            var mappedToDay = invertDayNightEvents ? !isDay : isDay;
            if (mappedToDay) onDayBegan?.Invoke();
            else onNightBegan?.Invoke();
        }

        private void EmitClockEventsNow()
        {
            GetVisibleClock(out var H, out var M);
            if (emitHourEvents) onHourChanged?.Invoke(H);
            if (emitMinuteEvents)
            {
                onMinuteChanged?.Invoke(H, M);
                onFormattedTime?.Invoke(GetFormattedTime(H, M));
            }
        }

        // --- Optional helpers your UI code can call
        public bool IsDayNow()
        {
            return invertDayNightEvents ? !_isDay : _isDay;
        }

        public float GetElevation01Current()
        {
            if (sunLight == null) return 0f;
            var toSun = -sunLight.transform.forward;
            return Mathf.Clamp01(Vector3.Dot(toSun, Vector3.up) * 0.5f + 0.5f);
        }
        #endregion
    }
}
