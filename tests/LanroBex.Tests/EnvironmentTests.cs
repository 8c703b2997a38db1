/*
 * Exercises the geographic sun cycle through a scene host. Each test builds a directional light
 * and a cycle with the Cycle helper, sets fields and listeners, activates the object, and then
 * advances time with Host.Frame. It reads the light's rotation back as azimuth and elevation
 * through AzEl. The tests cover sun placement from place, date and UTC offset; the simulated clock
 * and its events; day/night events with hysteresis, a minimum gap and inversion; preset save and
 * load; the clock HUD; and the day/night audio crossfade. Order matters in these tests: settings
 * and listeners go in before activation, because the asserts read state and events right after
 * enabling.
 */
using System;
using System.Collections.Generic;
using LanroBex.GameTools;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace LanroBex.Tests
{
    /// <summary>The sun cycle, its preset, clock HUD and day/night audio.</summary>
    public class EnvironmentTests : SceneTest
    {
        /// <summary>A directional sun and a cycle on Paris, 21 June (UTC+1, DST on).</summary>
        static GeoSunCyclePro Cycle(float hours, out Light sun)
        {
            sun = Make<Light>("Sun");
            sun.type = LightType.Directional;
            // Only the sun's object is activated here; the cycle comes back for the caller to
            // configure and activate itself.
            var cycle = Make<GeoSunCyclePro>();
            cycle.timeOfDayHours = hours;
            sun.gameObject.SetActive(true);
            return cycle;
        }

        /// <summary>Azimuth (from north, clockwise) and elevation of the sun, read off the light's rotation.</summary>
        static (float az, float el) AzEl(Transform t)
        {
            // A light's forward points along its beam, so the negation points at the sun. Atan2(x,
            // z) measures from +Z toward +X, which is clockwise seen from above. Repeat folds the
            // -180..180 result into 0..360, so -1.4 becomes 358.6. Asin of the unit vector's y
            // gives the angle above the horizon.
            var toSun = -t.forward;
            return (Mathf.Repeat((float)Math.Atan2(toSun.x, toSun.z) * Mathf.Rad2Deg, 360f), (float)Math.Asin(toSun.y) * Mathf.Rad2Deg);
        }

        /// <summary>
        /// Checks a symmetric band around the expected value. The 0.5 default suits the angle
        /// checks, and callers pass 0.01 for intensities and colours.
        /// </summary>
        static void Near(float expected, float actual, float tolerance = 0.5f) => Assert.InRange(actual, expected - tolerance, expected + tolerance);

        [Fact]
        public void SunFromPlaceDateAndTime()
        {
            // The asserts below read the light straight after activation, with no frame in
            // between, so enabling alone must already place and light the sun.
            var cycle = Cycle(14f, out var sun);
            cycle.colorByElevation = new Gradient { colorKeys = new[] { new GradientColorKey(new Color(0f, 0f, 1f), 0f), new GradientColorKey(Color.white, 1f) } };
            cycle.reflectionIntensity = 0.7f;
            cycle.gameObject.SetActive(true); // edit mode: the cycle runs in the editor

            var (az, el) = AzEl(sun.transform);
            Near(185f, az); Near(64.5f, el);                       // Paris 14:00 summer time: due south, high
            Assert.Same(sun, RenderSettings.sun);                   // the directional light was found
            float e01 = 0.951f;                                     // elevation mapped to 0..1
            Near(2f * e01, sun.intensity, 0.01f);                   // linear curve times maxSunIntensity 2
            // The gradient runs from blue at 0 to white at 1, so red rises with e01 while blue
            // stays at 1.
            Near(e01, sun.color.r, 0.01f); Near(1f, sun.color.b, 0.01f);
            // Expected ambient is 0.05 + 0.95 × 0.951 ≈ 0.953.
            Near(0.05f + 0.95f * e01, RenderSettings.ambientIntensity, 0.01f);
            Assert.Equal(0.7f, RenderSettings.reflectionIntensity);

            // Field changes take effect only on the next frame, so Host.Frame follows each group
            // of edits.
            cycle.month = 12; cycle.timeOfDayHours = 12f; cycle.daylightSavingTime = false;
            Host.Frame();
            (az, el) = AzEl(sun.transform);
            Near(167.9f, az); Near(16.8f, el);                      // Paris winter noon: low, a little east of south

            // 600 minutes is UTC+10, and month 6 falls in the southern winter, so the noon sun
            // sits low and to the north.
            cycle.latitude = -33.87f; cycle.longitude = 151.21f; cycle.utcOffsetMinutes = 600; cycle.month = 6;
            Host.Frame();
            (az, el) = AzEl(sun.transform);
            Near(358.6f, az); Near(32.7f, el);                      // Sydney winter noon: the sun is north

            cycle.day = 31; Host.Frame();                           // no 31 June: the last day is taken
            // The clamped 31st must give exactly the rotation of the 30th, so the comparison is an
            // exact equality, not Near.
            var rot31 = sun.transform.rotation;
            cycle.day = 30; Host.Frame();
            Assert.Equal(rot31, sun.transform.rotation);

            // The system-date mode is compared with the same date typed in by hand. Because the
            // rotations match, the time of day still comes from timeOfDayHours in both modes.
            var today = DateTime.Now;
            cycle.useSystemDate = true; Host.Frame();
            var rotNow = sun.transform.rotation;
            cycle.useSystemDate = false; (cycle.year, cycle.month, cycle.day) = (today.Year, today.Month, today.Day);
            Host.Frame();
            Assert.Equal(rotNow, sun.transform.rotation);
        }

        [Fact]
        public void ClockRunsAndRaisesTimeEvents()
        {
            var cycle = Cycle(6.975f, out _);                       // 06:58:30
            cycle.dayLengthSeconds = 1440f;                         // one game minute per second
            // Each list records event arguments in the order they fire. Minutes are packed as h ×
            // 100 + m, so 7:01 is stored as 701.
            var hours = new List<int>(); var minutes = new List<int>(); var texts = new List<string>(); var days = 0;
            cycle.onHourChanged.AddListener(hours.Add);
            cycle.onMinuteChanged.AddListener((h, m) => minutes.Add(h * 100 + m));
            cycle.onFormattedTime.AddListener(texts.Add);
            cycle.onDayBegan.AddListener(() => days++);
            // Play mode is entered before activation so the clock runs and the start events fire
            // on enable.
            Host.EnterPlayMode();
            cycle.gameObject.SetActive(true);
            Assert.Equal(new[] { 6 }, hours); Assert.Equal(1, days); // once, by fireEventsOnStart

            // At 1440 s per day, each real second adds 24/1440 = 1/60 h. Two seconds therefore
            // give 6.975 + 0.0333 ≈ 7.008.
            Host.Frames(2, 1f);
            Assert.Equal(7.008f, cycle.timeOfDayHours, 0.001f);     // two game minutes later
            // The 12-hour flag changes only text produced afterwards, so the earlier entries keep
            // the "HH:mm" form.
            cycle.use24hClock = false;
            Host.Frame(1f);

            cycle.lockSliderInPlay = true;                          // the slider rules again
            cycle.timeOfDayHours = 25.5f;                           // past 24: wraps to 01:30
            // Two frames pass but only one more text arrives, so with the slider locked the clock
            // does not advance. The value is also kept unwrapped as 25.5.
            Host.Frames(2, 1f);
            // The sequence is 06:58 at start, 06:59 and 07:00 after the two seconds, 7:01 AM after
            // the third, then 1:30 AM. Hours change only at 6, 7 and 1, so 7:01 adds none.
            Assert.Equal(new[] { "06:58", "06:59", "07:00", "7:01 AM", "1:30 AM" }, texts);
            Assert.Equal(new[] { 658, 659, 700, 701, 130 }, minutes);
            Assert.Equal(new[] { 6, 7, 1 }, hours);
            Assert.Equal(25.5f, cycle.timeOfDayHours);

            // Time is changed while the component is disabled, and the start events are turned
            // off. Re-enabling must leave the counts at 3 hours, 5 texts and 1 day.
            cycle.enabled = false; cycle.fireEventsOnStart = false; cycle.timeOfDayHours = 12f;
            cycle.enabled = true;                                   // off: enabling raises nothing
            Assert.Equal((3, 5, 1), (hours.Count, texts.Count, days));
        }

        [Fact]
        public void DayAndNightEventsWithHysteresisGapAndInversion()
        {
            var cycle = Cycle(3f, out _);
            cycle.lockSliderInPlay = true;
            cycle.daylightHysteresis = 0.1f;                        // day from 0.6, night below 0.4
            cycle.minTransitionGapSeconds = 1f;
            var log = new List<string>();
            cycle.onDayBegan.AddListener(() => log.Add("day"));
            cycle.onNightBegan.AddListener(() => log.Add("night"));
            Host.EnterPlayMode();
            cycle.gameObject.SetActive(true);
            Assert.Equal(new[] { "night" }, log);                  // 03:00, raised at start

            // Each call sets the slider and runs one 0.1 s frame, so the transition-gap timer
            // moves only 0.1 s per step.
            void At(float h) { cycle.timeOfDayHours = h; Host.Frame(0.1f); }
            // At 0.51 the level is above the 0.5 midpoint but below the 0.6 needed to enter day,
            // so no event fires.
            At(6f);                                                 // 0.51: past the threshold, not the hysteresis
            At(12f);
            At(21f);                                                // 0.56: still day
            // 3 am is night again, but only 0.1 s has passed since the day event, inside the 1 s
            // minimum gap.
            At(3f);                                                 // night, but 0.1 s after the last change
            Assert.Equal(new[] { "night", "day" }, log);
            // After a second of play the suppressed night is raised, so the gap delays a change
            // rather than dropping it.
            Host.PlayFor(1f, 0.1f);
            Assert.Equal(new[] { "night", "day", "night" }, log);

            (cycle.invertDayNightEvents, cycle.minTransitionGapSeconds) = (true, 0f);
            // With inversion on, reaching noon raises the night event. IsDayNow follows the
            // inversion too and reports false.
            At(12f);
            Assert.Equal(new[] { "night", "day", "night", "night" }, log);
            Assert.False(cycle.IsDayNow());
        }

        [Fact]
        public void PresetPlacesSystemTimeAndSkyboxYaw()
        {
            var cycle = Cycle(12f, out var sun);
            // The registered shader declares _Rotation, so the material can hold and return that
            // float.
            var sky = new Material(Host.RegisterShader("Skybox/Panoramic", "_Rotation"));
            RenderSettings.skybox = sky;
            // The skybox rotation is expected to equal the sun's azimuth plus this offset, as the
            // assert below checks.
            cycle.driveSkyboxYaw = true; cycle.skyboxYawOffset = 10f;
            cycle.gameObject.SetActive(true);
            Assert.Same(sky, cycle.skyboxMaterial);                 // taken from RenderSettings
            Near(AzEl(sun.transform).az + 10f, sky.GetFloat("_Rotation"), 0.1f);

            // With no preset asset assigned, saving only logs a warning.
            cycle.SaveCurrentToPresetAsset();
            Assert.True(Logged(LogType.Warning, "No preset asset assigned"));
            var preset = cycle.presetAsset = ScriptableObject.CreateInstance<GeoSunPreset>();
            cycle.maxSunIntensity = 3f;
            cycle.SaveCurrentToPresetAsset();
            // Saving marks latitude and longitude as overridden and copies the current values,
            // including the raised intensity of 3.
            Assert.True(preset.overrideLatitude && preset.overrideLongitude);
            Assert.Equal((48.8566f, 2.3522f, 3f, true), (preset.latitude, preset.longitude, preset.maxSunIntensity, preset.driveSkyboxYaw));

            (preset.latitude, preset.longitude, preset.overrideLongitude, preset.maxSunIntensity) = (10f, 99f, false, 1f);
            // The longitude override is off, so loading keeps 2.3522 and takes only latitude 10
            // and intensity 1. The light is re-applied at once, since its intensity is read
            // without a frame.
            cycle.LoadFromPresetAsset();
            Assert.Equal((10f, 2.3522f, 1f), (cycle.latitude, cycle.longitude, cycle.maxSunIntensity));
            Assert.InRange(sun.intensity, 0.9f, 1f);                // high sun at 10 N (60 deg), times 1

            // City setters reposition the sun immediately; its elevation is read without a frame.
            cycle.SetCairo();
            Assert.Equal((30.0444f, 31.2357f), (cycle.latitude, cycle.longitude));
            Near(82f, AzEl(sun.transform).el, 1.5f);               // 12:00 at UTC+2 is about Cairo's noon
            // -300 minutes is UTC-5. With daylight saving still on from the default setup, this
            // matches the 12:00 EDT that the next comment expects.
            cycle.utcOffsetMinutes = -300;
            cycle.SetNYC();
            Near(69.1f, AzEl(sun.transform).el);                   // 12:00 EDT in New York
            cycle.SetParis();
            Assert.Equal((48.8566f, 2.3522f), (cycle.latitude, cycle.longitude));

            var now = DateTime.Now;
            cycle.SetToSystemNow();
            // This is the same clock time as a fraction of an hour, so 14:30:00 becomes 14.5.
            float hours = now.Hour + now.Minute / 60f + now.Second / 3600f;
            // Adding 36, taking modulo 24 and subtracting 12 maps any difference into -12..12. For
            // a cycle at 0.001 and a clock at 23.999: -23.998 + 36 = 12.002, then 12.002 - 12 =
            // 0.002.
            Near(0f, (cycle.timeOfDayHours - hours + 36f) % 24f - 12f, 0.02f);   // across midnight too
        }

        [Fact]
        public void NormalizeNoonRebuildsADimNoonOnly()
        {
            var preset = ScriptableObject.CreateInstance<GeoSunPreset>();
            // Keeping the reference lets Assert.Same prove that a curve already normalized is not
            // replaced.
            var good = preset.intensityByElevation;
            preset.NormalizeNoon();
            Assert.Same(good, preset.intensityByElevation);
            Assert.True(Logged(LogType.Log, "already normalized"));

            // The flat curve is rebuilt to start at 0 at the horizon, keep 0.6 at mid elevation
            // and reach 0.9 at the top.
            preset.intensityByElevation = new AnimationCurve(new Keyframe(0f, 0.6f), new Keyframe(1f, 0.6f)); // flat
            preset.NormalizeNoon();
            var c = preset.intensityByElevation;
            Assert.Equal((0f, 0.6f, 0.9f), (c.Evaluate(0f), c.Evaluate(0.5f), c.Evaluate(1f)));

            preset.intensityByElevation = AnimationCurve.Linear(0f, 1f, 1f, 0.9f);                      // upside down, bright
            preset.NormalizeNoon();
            c = preset.intensityByElevation;
            // The rebuilt midpoint, 0.95, is the mean of the old end values 1 and 0.9.
            Assert.Equal(0.95f, c.Evaluate(0.5f), 0.001f);
            Assert.Equal(1.05f, c.Evaluate(1f), 0.001f);            // a tenth above the horizon
            Assert.True(Logged(LogType.Log, "normalized ✅"));
        }

        [Fact]
        public void SunClockHudTextIconAndAnchor()
        {
            // 13.5 h is 13:30. The simulated clock is off, so the time stays fixed across frames.
            var cycle = Cycle(13.5f, out var sun);
            cycle.runSimulatedClock = false;
            // A RectTransform is added before the HUD, which lets the anchor section below cast
            // the HUD's transform to RectTransform.
            var hud = new GameObject("HUD").AddComponent<RectTransform>().gameObject.AddComponent<SunClockHUDGeo>();
            var text = new GameObject("Time").AddComponent<TMPro.TextMeshProUGUI>();
            var icon = new GameObject("Icon").AddComponent<UnityEngine.UI.Image>();
            text.transform.SetParent(hud.transform); icon.transform.SetParent(hud.transform);
            // The HUD stays inactive while its prefix, suffix and icons are set, so its lookup on
            // enable runs with all of them in place.
            hud.gameObject.SetActive(false);
            (hud.prefix, hud.suffix, hud.dayIcon, hud.nightIcon) = ("LT ", " h", new Sprite(), new Sprite());
            (hud.dayTint, hud.nightTint) = (Color.white, new Color(0f, 0f, 0.5f, 1f));
            Host.EnterPlayMode();
            cycle.gameObject.SetActive(true);
            hud.gameObject.SetActive(true);                         // finds the cycle, text and icon
            // The text is the prefix, then 13:30 in 24-hour form, then the suffix.
            Assert.Equal("LT 13:30 h", text.text);
            Assert.Same(hud.dayIcon, icon.sprite); Assert.Equal(Color.white, icon.color);

            // ForceRefreshNow re-renders at once, without waiting for a frame.
            hud.use24hClock = false; hud.ForceRefreshNow();
            Assert.Equal("LT 1:30 PM h", text.text);
            (cycle.runSimulatedClock, cycle.dayLengthSeconds) = (true, 1440f);
            Host.Frame(1f);                                         // the running clock (24h) keeps the HUD's 12h
            // One second at 1440 s per day adds a minute: 13:31 is shown as 1:31 PM.
            Assert.Equal("LT 1:31 PM h", text.text);
            cycle.runSimulatedClock = false;
            hud.displayMode = SunClockHUDGeo.DisplayMode.RawSliderHour;
            cycle.timeOfDayHours = 25.75f;                          // the raw slider, before the cycle follows
            hud.ForceRefreshNow();
            // 25.75 h wraps to 1.75 h, which is 1:45 AM.
            Assert.Equal("LT 1:45 AM h", text.text);
            Host.Frame();                                           // the sun is down
            Assert.Same(hud.nightIcon, icon.sprite); Assert.Equal(hud.nightTint, icon.color);

            cycle.timeOfDayHours = 6f; Host.Frame();                // twilight: tint between the two
            // forward.y is negative when the beam points down. Mapping -y × 0.5 + 0.5 sends
            // straight up to 1, the horizon to 0.5 and straight down to 0.
            float e01 = Mathf.Clamp01(-sun.transform.forward.y * 0.5f + 0.5f);
            // The tint blends only across 0.42..0.58, so a sun near the horizon at 6:00 gives a
            // mix. The red check between 0.05 and 0.95 confirms neither end colour is used.
            var tint = Color.Lerp(hud.nightTint, hud.dayTint, Mathf.InverseLerp(0.42f, 0.58f, e01));
            hud.invertIconVisual = true; hud.ForceRefreshNow();     // sun up: the inverted icon is the moon
            Assert.Same(hud.nightIcon, icon.sprite);
            Assert.Equal(tint.b, icon.color.b, 0.001f); Assert.InRange(icon.color.r, 0.05f, 0.95f);

            var rt = (RectTransform)hud.transform;
            (hud.hudSize, hud.margin) = (new Vector2(200f, 50f), new Vector2(10f, 20f));
            // Each entry gives an anchor, the corner used for anchorMin, anchorMax and pivot, and
            // the margin signed toward the screen's inside. For example, TopRight with margin (10,
            // 20) gives (-10, -20).
            foreach (var (a, corner, pos) in new[] {
                (MinimapAnchor.BottomRight, new Vector2(1, 0), new Vector2(-10, 20)), (MinimapAnchor.TopRight, new Vector2(1, 1), new Vector2(-10, -20)),
                (MinimapAnchor.BottomLeft, new Vector2(0, 0), new Vector2(10, 20)), (MinimapAnchor.TopLeft, new Vector2(0, 1), new Vector2(10, -20)),
                (MinimapAnchor.TopMiddle, new Vector2(0.5f, 1), new Vector2(0, -20)), (MinimapAnchor.BottomMiddle, new Vector2(0.5f, 0), new Vector2(0, 20)),
                ((MinimapAnchor)99, Vector2.zero, Vector2.zero) })   // not a listed anchor: bottom-left, no margin
            {
                hud.anchor = a; hud.ApplyAnchorAndOffset();
                // Every anchor must also keep sizeDelta equal to hudSize.
                Assert.Equal((corner, corner, corner, pos, hud.hudSize), (rt.anchorMin, rt.anchorMax, rt.pivot, rt.anchoredPosition, rt.sizeDelta));
            }

            var loneText = Make<TMPro.TextMeshProUGUI>("Lone");     // a HUD told not to look for a cycle
            var lone = loneText.gameObject.AddComponent<SunClockHUDGeo>();
            (lone.autoFindOnEnable, lone.targetText, lone.prefix) = (false, loneText, "> ");
            // With auto-find off and no cycle set, enabling shows the prefix followed by the
            // "--:--" placeholder.
            loneText.gameObject.SetActive(true);
            Assert.Equal("> --:--", loneText.text);
        }

        [Fact]
        public void DayNightAudioLoopsCrossfadeAndSfx()
        {
            var cycle = Cycle(12f, out _);
            // A zero gap lets the night transition fire on the very frame it is reached.
            cycle.lockSliderInPlay = true; cycle.minTransitionGapSeconds = 0f;
            var audio = Make<DayNightAudioGeo>("Ambience");
            // The sample count is seconds × 48000 at 48 kHz stereo, so "birds" is 10 s long.
            AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 48000), 2, 48000, false);
            (audio.dayLoop, audio.nightLoop, audio.nightStartSfx) = (Clip("birds", 10f), Clip("crickets", 8f), Clip("owl", 1f));
            (audio.crossfadeSeconds, audio.sfxVolume, audio.rolloff, audio.debugLogs) = (1f, 0.5f, 2f, true); // no day SFX: skipped
            Host.EnterPlayMode();
            cycle.gameObject.SetActive(true);
            audio.gameObject.SetActive(true);
            AudioSource day = audio.daySource, night = audio.nightSource, sfx = audio.sfxSource;
            // Only the two loop sources sit on the object itself; the SFX source lives on a child.
            Assert.Equal(2, audio.GetComponents<AudioSource>().Length);  // sources made on enable
            Assert.Equal("DayNight_SFX", sfx.name); Assert.Same(audio.transform, sfx.transform.parent);
            Assert.True(day.loop && night.loop && !sfx.loop);
            Assert.Equal((AudioRolloffMode.Linear, 20f), (day.rolloffMode, day.maxDistance));
            Assert.True(day.isPlaying && night.isPlaying);          // both loops run; noon: day heard
            Assert.Equal((1f, 0f), (day.volume, night.volume));
            float t0 = day.time;
            Host.Frame(0.25f);
            // The day loop advances with game time and wraps at its 10 s length, hence the modulo.
            Assert.Equal((t0 + 0.25f) % 10f, day.time, 0.001f);

            cycle.timeOfDayHours = 1f; Host.Frame(0.25f);           // night begins: crossfade and owl
            // A 1 s crossfade moved one 0.25 s frame gives volumes of 0.75 and 0.25.
            Assert.Equal((0.75f, 0.25f), (day.volume, night.volume));
            // The night one-shot plays on the SFX source at sfxVolume 0.5.
            Assert.Equal((sfx, audio.nightStartSfx, 0.5f), Host.OneShots[0]);
            Assert.True(sfx.isPlaying);
            Host.PlayFor(1f, 0.25f);
            // After one more second the fade has settled and the 1 s owl clip has ended.
            Assert.Equal((0f, 1f), (day.volume, night.volume));
            Assert.False(sfx.isPlaying);                            // the one-shot is over

            audio.enabled = false;                                  // misses the day event
            cycle.timeOfDayHours = 12f; Host.Frame(0.25f);
            // The day event is never delivered, and playOnEnable is off, so only the watchdog can
            // bring the state back.
            audio.playOnEnable = false; audio.enabled = true;
            Host.PlayFor(1.5f, 0.25f);                              // the watchdog crossfades back
            Assert.True(Logged(LogType.Log, "Watchdog resync → DAY"));
            Assert.Equal((1f, 0f), (day.volume, night.volume));
            // No day SFX is assigned, so the resync adds no one-shot and the owl remains the only
            // one.
            Assert.Single(Host.OneShots);

            audio.PauseAllAudio();
            float paused = night.time; Host.Frame(0.5f);
            // Pausing keeps the playback position where it was.
            Assert.False(night.isPlaying); Assert.Equal(paused, night.time);
            audio.ResumeAllAudio();
            Assert.True(day.isPlaying && night.isPlaying);
            audio.StopAllAudio();
            audio.ResumeAllAudio();                                 // a stopped source does not resume
            Assert.False(day.isPlaying || night.isPlaying);
            // Stop zeroes both volumes, and a later Resume does not restart the sources.
            Assert.Equal((0f, 0f), (day.volume, night.volume));
            audio.RestartFromCurrentState();
            Assert.True(day.isPlaying && night.isPlaying);
            // Restarting plays both loops and sets their volumes from the current state, which is
            // day here.
            Assert.Equal((1f, 0f), (day.volume, night.volume));

            audio.gameObject.SetActive(false); Host.Frame(0.25f);   // deactivating stops the sources
            // With playOnEnable back on, reactivation starts both loops again.
            audio.playOnEnable = true; audio.gameObject.SetActive(true);
            Assert.True(day.isPlaying && night.isPlaying);
        }
    }
}
