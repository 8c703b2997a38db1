/*
 * Keeps two looping ambience AudioSources, one for day and one for night, playing together, so a
 * phase change is a volume crossfade rather than a clip swap. OnEnable finds the cycle, makes sure
 * the sources exist, subscribes to the cycle's day and night events and, if asked, starts both
 * loops silently and snaps the current side to its volume. The event handlers and the per-frame
 * watchdog both record the phase in _isDayState and hand off to Crossfade, which keeps one fade
 * coroutine at a time. The phase is inferred from the sun light's direction and defaults to day
 * when there is no sun.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using LanroBex.EditorTools;

namespace LanroBex.GameTools
{
    /// <summary>
    /// Day-Night ambient audio synchronized with GeoSunCyclePro.
    /// - Uses TWO dedicated AudioSources (Day + Night) with linear crossfade.
    /// - Optional one-shot SFX on transitions (Day start / Night start).
    /// - Exposed maintenance API via context menu and public methods.
    /// - Watchdog polling (toggleable) to resync if a missed event occurred.
    ///
    /// Setup:
    /// 1) Assign 'dayLoop' and 'nightLoop' clips.
    /// 2) Bind a GeoSunCyclePro (onDayBegan/onNightBegan will crossfade).
    /// 3) (Optional) Assign sfxSource + SFX clips for transition accents.
    /// 4) Context menu: "⏸ Pause All", "⏯ Resume All", "⏹ Stop All", "🔁 Restart From Current State".
    /// </summary>
    [AddComponentMenu("LanroBex/Game Tools/Audio/🔊 Day-Night Audio (Geo)")]
    public class DayNightAudioGeo : MonoBehaviour
    {
        // ------------------------------------------------------------
        // 🎨 INSPECTOR BANNER & SEPARATORS
        // ------------------------------------------------------------
        [StyledBox("🔊 Day-Night Audio (Geo)", "logo", "#008B8B", isFooter: false, showProperty: false, textColor: "#FFFFFF", alignment: TextAnchor.MiddleCenter, height: 32f, iconSize: 26f, fontSize: 14)]
        public string _header;

            [Tooltip("Write simple logs when binding to a GeoSunCyclePro and on state changes.")]
            public bool debugLogs = false;

        [Separator("🎛️ References", "#FFA500", alignment: TextAnchor.MiddleLeft)]
            [Tooltip("GeoSunCyclePro to listen for day/night events.")]
            public GeoSunCyclePro cycle;

            [Tooltip("AudioSource used for DAY looping ambience. Created at runtime if missing.")]
            public AudioSource daySource;

            [Tooltip("AudioSource used for NIGHT looping ambience. Created at runtime if missing.")]
            public AudioSource nightSource;

        [Separator("🎵 Loop Clips")]
            [Tooltip("Loop to play during the DAY state (will be looped).")]
            public AudioClip dayLoop;

            [Tooltip("Loop to play during the NIGHT state (will be looped).")]
            public AudioClip nightLoop;

            [Tooltip("Optional AudioMixerGroup for both sources (keeps routing tidy).")]
            public AudioMixerGroup outputMixer;

        [Separator("🌗 One-Shots (optional)")]
            [Tooltip("Optional AudioSource dedicated to one-shot SFX on transitions.")]
            public AudioSource sfxSource;

            [Tooltip("Played once when day begins (e.g., rooster, birds burst).")]
            public AudioClip dayStartSfx;

            [Tooltip("Played once when night begins (e.g., owl, cricket chirp).")]
            public AudioClip nightStartSfx;

        /// <summary>
        /// These spatial settings, like rolloff below, are copied onto the sources only in
        /// EnsureSources, so changing them while enabled has no effect until the next OnEnable.
        /// </summary>
        [Separator("🌍 3D Settings (both loops)")]
            [Tooltip("Set >0 to make loops spatialized; keep 0 for UI/global ambience.")]
            [Range(0f, 1f)] public float spatialBlend = 0f;

            [Range(0f, 5f)]
            [Tooltip("Doppler effect amount for spatialized loops.")]
            public float dopplerLevel = 0f;

        [Separator("🧩 Reliability")]
            [Tooltip("If ON, also polls GeoSunCyclePro each frame and crossfades if a day/night event was missed.")]
            public bool watchdogSync = true;

        [Separator("⚙️ Playback")]
            [Tooltip("Start playing on Enable, matching the current day/night state.")]
            public bool playOnEnable = true;

            /// <summary>
            /// Read when each fade begins; zero makes CoCrossfade set the final volumes in one step
            /// instead of ramping.
            /// </summary>
            [Tooltip("Crossfade duration in seconds between day and night loops.")]
            [Min(0f)] public float crossfadeSeconds = 1.5f;

            /// <summary>
            /// Clamped to 0..1 again wherever it is used and read at each fade or snap, so a
            /// runtime change applies on the next transition.
            /// </summary>
            [Tooltip("Target volume for DAY loop (post-fade).")]
            [Range(0f, 1f)] public float dayVolume = 1f;

            [Tooltip("Target volume for NIGHT loop (post-fade).")]
            [Range(0f, 1f)] public float nightVolume = 1f;

            [Tooltip("Randomize starting playback position when starting a loop (avoids obvious seam).")]
            public bool randomizeStartPosition = true;

            [Range(0f, 1f)]
            [Tooltip("Volume multiplier for one-shot SFX.")]
            public float sfxVolume = 1f;

            /// <summary>
            /// Sets maxDistance to ten times this value with a floor of 1: 1 gives 10, 2.5 gives
            /// 25, 0 gives 1, while minDistance stays at 1.
            /// </summary>
            [Range(0f, 5f)]
            [Tooltip("How fast volume drops with distance (3D only).")]
            public float rolloff = 1f;

        [Separator("🧭 Auto-Find")]
            [Tooltip("Auto-find cycle and/or create sources on Enable if missing.")]
            public bool autoFindOnEnable = true;

        [Separator("TEAM NOVA & ORION", "#000000", alignment: TextAnchor.MiddleLeft)]
        [StyledBox("(c) LanroBex", null, "#CCCCCC", isFooter: false, showProperty: false, textColor: "#000000", alignment: TextAnchor.MiddleLeft, height: 36f, iconSize: 0f, fontSize: 10)]
        [HideInInspector] public string teamDummy1;

        // ------------------------------------------------------------
        // INTERNALS
        // ------------------------------------------------------------
        private Coroutine _fadeCo;
        /// <summary>
        /// Set once both loops have been started and cleared by StopAllAudio or by deactivating the
        /// object (which stops its sources); while set, StartLoopsIfNeeded never restarts playback
        /// or re-randomizes the start position.
        /// </summary>
        private bool _isPlaying;
        /// <summary>
        /// The watchdog compares the inferred phase against this to detect a missed event; both
        /// handlers, the watchdog, OnEnable and RestartFromCurrentState write it.
        /// </summary>
        private bool _isDayState; // true when currently in Day phase

        // ------------------------------------------------------------
        // LIFECYCLE
        // ------------------------------------------------------------
        void OnEnable()
        {
            // Only an unset reference is replaced, and inactive objects are skipped in the search.
            if (autoFindOnEnable && cycle == null)
            {
                cycle = FindFirstObjectByType<GeoSunCyclePro>(FindObjectsInactive.Exclude);
            }

            if (debugLogs)
                Debug.Log($"[DayNightAudioGeo] Bound to cycle: {(cycle ? cycle.name : "NULL")}", this);

            // The sources must exist before any loop is started below or any cycle event arrives.
            EnsureSources();

            // Bind events
            if (cycle != null)
            {
                // Paired with RemoveListener in OnDisable so repeated enable and disable cycles do
                // not stack duplicate subscriptions.
                cycle.onDayBegan.AddListener(OnDayBegan);
                cycle.onNightBegan.AddListener(OnNightBegan);
            }

            // With playOnEnable off, nothing plays yet and _isDayState keeps its earlier value;
            // the loops start on the first event, or on the first frame the watchdog sees the
            // inferred phase differ from that value.
            if (playOnEnable)
            {
                // Enabling snaps to the current phase without a fade and without a transition SFX.
                bool initialDay = InferIsDayNow();
                _isDayState = initialDay;
                StartLoopsIfNeeded(initialDay);
                ApplyVolumesImmediate(initialDay);
            }
        }

        void OnDisable()
        {
            if (cycle != null)
            {
                cycle.onDayBegan.RemoveListener(OnDayBegan);
                cycle.onNightBegan.RemoveListener(OnNightBegan);
            }

            // A deactivated object stops its sources, so the next enable must play the loops again.
            if (!gameObject.activeInHierarchy) _isPlaying = false;
        }

        void Update()
        {
            // The watchdog reads the cycle's sun, so without a cycle it does nothing.
            if (!watchdogSync || cycle == null) return;

            bool wantDay = InferIsDayNow();
            // Acts only on a change, so once a handler has set _isDayState to the inferred phase
            // the watchdog adds no second fade; a watchdog resync plays no SFX.
            if (wantDay != _isDayState)
            {
                _isDayState = wantDay;
                if (debugLogs) Debug.Log($"[DayNightAudioGeo] Watchdog resync → {(wantDay ? "DAY" : "NIGHT")}", this);
                Crossfade(wantDay);
            }
        }

        // ------------------------------------------------------------
        // CYCLE EVENT HANDLERS
        // ------------------------------------------------------------
        void OnDayBegan()
        {
            // Setting the phase first keeps the next Update from seeing a mismatch and starting a
            // duplicate fade, as long as the sun direction agrees.
            _isDayState = true;
            // If the loops were stopped, both restart here at volume 0 so the crossfade below
            // ramps up from silence.
            StartLoopsIfNeeded(true);
            PlaySfx(dayStartSfx);
            if (debugLogs) Debug.Log("[DayNightAudioGeo] OnDayBegan()", this);
            Crossfade(true);
        }

        /// <summary>
        /// Mirrors OnDayBegan with the night SFX and the night volume target.
        /// </summary>
        void OnNightBegan()
        {
            _isDayState = false;
            StartLoopsIfNeeded(false);
            PlaySfx(nightStartSfx);
            if (debugLogs) Debug.Log("[DayNightAudioGeo] OnNightBegan()", this);
            Crossfade(false);
        }

        // ------------------------------------------------------------
        // MAINTENANCE API
        // ------------------------------------------------------------
        [ContextMenu("⏹ Stop All")]
        public void StopAllAudio()
        {
            // Cancelling the fade first keeps a running coroutine from raising the volumes again
            // after they are zeroed below.
            if (_fadeCo != null) { StopCoroutine(_fadeCo); _fadeCo = null; }

            if (daySource) { daySource.Stop(); daySource.volume = 0f; }
            if (nightSource) { nightSource.Stop(); nightSource.volume = 0f; }
            if (sfxSource) { sfxSource.Stop(); }

            // Clearing the flag lets the next StartLoopsIfNeeded, from an event, the watchdog or a
            // restart, call Play again with a fresh start position.
            _isPlaying = false;
        }

        [ContextMenu("⏸ Pause All")]
        public void PauseAllAudio()
        {
            // Only playing sources are paused; _isPlaying and any fade coroutine are left as they
            // are, so a running fade keeps changing volumes while paused.
            if (daySource && daySource.isPlaying) daySource.Pause();
            if (nightSource && nightSource.isPlaying) nightSource.Pause();
        }

        [ContextMenu("⏯ Resume All")]
        public void ResumeAllAudio()
        {
            // Skips sources without a clip or already playing, and leaves _isPlaying and the
            // volumes unchanged.
            if (daySource && daySource.clip && !daySource.isPlaying) daySource.UnPause();
            if (nightSource && nightSource.clip && !nightSource.isPlaying) nightSource.UnPause();
        }

        [ContextMenu("🔁 Restart From Current State")]
        public void RestartFromCurrentState()
        {
            // The phase is read before stopping so the restart matches the sun at this moment.
            bool day = InferIsDayNow();
            _isDayState = day;
            // StopAllAudio clears _isPlaying, which forces StartLoopsIfNeeded to call Play again,
            // with a new random offset when enabled, instead of keeping the old playback.
            StopAllAudio();
            StartLoopsIfNeeded(day);
            // Volumes are snapped rather than faded, and no SFX plays.
            ApplyVolumesImmediate(day);
        }

        // ------------------------------------------------------------
        // HELPERS
        // ------------------------------------------------------------
        void EnsureSources()
        {
            // Create two dedicated sources if missing (child-less on same object)
            if (!daySource)
            {
                // Added to this same GameObject, so both loop sources share its position for 3D
                // playback.
                daySource = gameObject.AddComponent<AudioSource>();
                daySource.playOnAwake = false;
            }
            if (!nightSource)
            {
                nightSource = gameObject.AddComponent<AudioSource>();
                nightSource.playOnAwake = false;
            }

            // Normalize loop sources a bit
            foreach (var s in new[] { daySource, nightSource })
            {
                // This runs on every enable and also overwrites these settings on sources assigned
                // in the Inspector.
                s.loop = true;
                s.spatialBlend = spatialBlend;
                s.dopplerLevel = dopplerLevel;
                s.rolloffMode = AudioRolloffMode.Linear;
                s.minDistance = 1f;
                s.maxDistance = Mathf.Max(1f, 10f * rolloff);
                // An unset mixer leaves whatever routing the source already has.
                if (outputMixer) s.outputAudioMixerGroup = outputMixer;
            }

            // SFX source can live on a child to keep clean (optional)
            if (!sfxSource)
            {
                // Only a created SFX source gets these settings; an assigned one is used as it is.
                var go = new GameObject("DayNight_SFX");
                // Passing false keeps the new object's zero local position, so it sits on this
                // object and moves with it.
                go.transform.SetParent(transform, false);
                sfxSource = go.AddComponent<AudioSource>();
                sfxSource.playOnAwake = false;
                sfxSource.loop = false;
                sfxSource.spatialBlend = spatialBlend;
                sfxSource.dopplerLevel = dopplerLevel;
                sfxSource.rolloffMode = AudioRolloffMode.Linear;
                sfxSource.minDistance = 1f;
                sfxSource.maxDistance = Mathf.Max(1f, 10f * rolloff);
                if (outputMixer) sfxSource.outputAudioMixerGroup = outputMixer;
            }
        }

        /// <summary>
        /// Both loops are started regardless of which phase is current, since a phase change only
        /// moves volumes; ApplyVolumesImmediate or Crossfade applies the phase afterwards.
        /// </summary>
        void StartLoopsIfNeeded(bool asDay)
        {
            // Assign clips once, keep looping even during crossfades
            if (daySource && dayLoop && daySource.clip != dayLoop) daySource.clip = dayLoop;
            // A missing loop clip leaves whatever clip the source already has, and an unchanged
            // clip is not written again.
            if (nightSource && nightLoop && nightSource.clip != nightLoop) nightSource.clip = nightLoop;

            // Guarded by _isPlaying so events during playback do not restart the loops or make
            // their position jump.
            if (!_isPlaying)
            {
                // Start both low, then fade to target
                if (daySource && daySource.clip)
                {
                    // The offset is drawn from 0 up to 0.01 s before the clip end: a 60 s clip
                    // starts anywhere from 0 to 59.99 s.
                    if (randomizeStartPosition)
                        daySource.time = Random.Range(0f, Mathf.Max(0.01f, daySource.clip.length - 0.01f));
                    // Starting at volume 0 keeps the loop silent until ApplyVolumesImmediate snaps
                    // it or a fade raises it.
                    daySource.volume = 0f;
                    daySource.Play();
                }
                if (nightSource && nightSource.clip)
                {
                    if (randomizeStartPosition)
                        nightSource.time = Random.Range(0f, Mathf.Max(0.01f, nightSource.clip.length - 0.01f));
                    nightSource.volume = 0f;
                    nightSource.Play();
                }
                // Set even when neither source had a clip, so clips assigned later are not started
                // here until StopAllAudio or deactivation clears the flag.
                _isPlaying = true;
            }
        }

        void ApplyVolumesImmediate(bool dayState)
        {
            // Afterwards only the current phase's source is audible, at its clamped target; the
            // other is silent.
            float d = Mathf.Clamp01(dayVolume);
            float n = Mathf.Clamp01(nightVolume);

            if (daySource) daySource.volume = dayState ? d : 0f;
            if (nightSource) nightSource.volume = dayState ? 0f : n;
        }

        void Crossfade(bool toDay)
        {
            // Lets a fade work even after the loops were stopped, since the fade itself only
            // changes volume.
            if (!_isPlaying) StartLoopsIfNeeded(toDay);

            // A new fade replaces the running one and continues from whatever volumes it left.
            if (_fadeCo != null) StopCoroutine(_fadeCo);
            _fadeCo = StartCoroutine(CoCrossfade(toDay));
        }

        IEnumerator CoCrossfade(bool toDay)
        {
            float dur = Mathf.Max(0f, crossfadeSeconds);
            float dTarget = Mathf.Clamp01(dayVolume);
            float nTarget = Mathf.Clamp01(nightVolume);

            // Snapshot initial
            float d0 = daySource ? daySource.volume : 0f;
            // Starting from the current volumes lets an interrupted fade reverse smoothly: with a
            // 1.5 s fade, day at 0.4 and a day target of 1, after 0.75 s the day volume is
            // Lerp(0.4, 1, 0.5) = 0.7.
            float n0 = nightSource ? nightSource.volume : 0f;

            if (dur <= 0f)
            {
                if (daySource) daySource.volume = toDay ? dTarget : 0f;
                if (nightSource) nightSource.volume = toDay ? 0f : nTarget;
                yield break;
            }

            float t = 0f;
            while (t < dur)
            {
                // Time.deltaTime follows the time scale, so the fade stretches with slow motion
                // and stalls while the time scale is 0.
                t += Time.deltaTime;
                // The ratio is clamped so an overshooting last frame lands exactly on the targets.
                float a = Mathf.Clamp01(t / dur);

                if (daySource) daySource.volume = Mathf.Lerp(d0, toDay ? dTarget : 0f, a);
                if (nightSource) nightSource.volume = Mathf.Lerp(n0, toDay ? 0f : nTarget, a);

                yield return null;
            }

            // Finalize
            if (daySource) daySource.volume = toDay ? dTarget : 0f;
            if (nightSource) nightSource.volume = toDay ? 0f : nTarget;
        }

        void PlaySfx(AudioClip clip)
        {
            // A missing clip or SFX source skips the accent without error.
            if (!clip || !sfxSource) return;
            // PlayOneShot lets accents overlap instead of cutting each other off, and sfxVolume
            // scales the clip without changing the source's own volume.
            sfxSource.PlayOneShot(clip, sfxVolume);
        }

        bool InferIsDayNow()
        {
            // Prefer the cycle's sun elevation via Sun forward vs Vector3.up
            if (cycle != null && cycle.sunLight != null)
            {
                // sunLight.forward points from Sun → Ground, so "up-ness" is -forward·up
                float sunUp = Mathf.Clamp01(Vector3.Dot(-cycle.sunLight.transform.forward, Vector3.up) * 0.5f + 0.5f);
                // sunUp maps the dot product from -1..1 onto 0..1: sun straight overhead gives 1,
                // on the horizon 0.5, straight below 0; with a threshold of 0.5 the sun counts as
                // day from the horizon upward.
                float thr = Mathf.Clamp01(cycle.daylightElevationThreshold);
                // The comparison is inclusive, so a sun exactly at the threshold counts as day.
                return sunUp >= thr;
            }

            // Fallback: default to day if unknown
            return true;
        }
    }
}
