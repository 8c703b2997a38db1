/*
 * Fades fog density, and optionally fog tint, between an outdoor and an indoor value as a tagged
 * object enters or leaves this box trigger. Fog is reached through reflection: ResolveFogComponent
 * finds or adds a URP Fog override on a global Volume's profile, and the Get/Set density and tint
 * helpers read or override its parameters, falling back to RenderSettings for reads. The trigger
 * callbacks keep an enter count, start FadeRoutine on the first enter or last exit, and run
 * CapLoop while inside. Both coroutines pass density through ApplyCap, which thins fog further
 * when an upward raycast from the player hits a nearby ceiling.
 */
using System.Linq;
using UnityEngine;
using LanroBex.EditorTools;

namespace LanroBex.GameTools
{
    [AddComponentMenu("LanroBex/Game Tools/Environment/🌫️ Fog Zone Fader", 70)]
    [RequireComponent(typeof(BoxCollider))]
    public class FogZoneFader : MonoBehaviour
    {
        [StyledBox("🌫️ Fog Zone Fader", "logo", "#008B8B", false, false, "#FFFFFF", TextAnchor.MiddleCenter, 36f, 32f, 16)] public string headerDummy;

        [Separator("🎛️ References", "#FFA500")]
        [Tooltip("Global Volume that contains the Fog override (created by URPPunchySkyVolumePreset). If you use Built-in, leave empty.")]
        public Object globalFogVolume; // using 'Object' avoids hard dependency if user imports before packages. Type = Volume (URP)

        [Tooltip("Player tag used to trigger the zone.")]
        [TagSelector(false)] public string playerTag = "Player";

        [Tooltip("Default fog density when OUTSIDE (auto-read at runtime if 0).")]
        [Range(0f, 0.20f)] public float outdoorDensity = 0.02f;

        [Separator("⚙️ Fade Settings", "#44AAFF")]
        [Tooltip("Target fog density when INSIDE the zone (e.g., rooms). 0 = no fog.")]
        [Range(0f, 0.20f)] public float indoorDensity = 0.0f;

        /// <summary>
        /// 0 is allowed: FadeRoutine floors the divisor at 0.0001, so the loop runs once at the
        /// start value and the final snap then finishes the fade.
        /// </summary>
        [Tooltip("Fade duration in seconds.")]
        [Range(0f, 5f)] public float fadeDuration = 0.75f;

        [Tooltip("Easing curve for the fade (0..1).")]
        public AnimationCurve fadeCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

        [Separator("🎨 Optional Tint", "#E04C4C")]
        [Tooltip("Also lerp the fog tint while fading (set alpha=0 to ignore).")]
        public Color indoorTint = new Color(0.78f, 0.88f, 1f, 0f);   // alpha 0 = ignore
        [Tooltip("Override outdoor tint (alpha=0 to auto-read current).")]
        public Color outdoorTint = new Color(0, 0, 0, 0);             // alpha 0 = read current

        [Separator("🧠 Overlap & Fallback", "#777777")]
        [Tooltip("If multiple zones overlap, we stack intent: enter increments, exit decrements. When stack > 0 we keep indoor state.")]
        public bool supportOverlappingZones = true;

        [Tooltip("Also update RenderSettings.fog as a universal fallback (for compatibility).")]
        public bool affectRenderSettingsFallback = true;

        [Separator("🧱 Raycast Cap (Indoor Ceiling)", "#9C27B0")]
        [Tooltip("If enabled, a short upward raycast reduces density further when a ceiling is close above the player.")]
        public bool enableRaycastCap = true;

        [ShowIf(nameof(enableRaycastCap), true)]
        [Tooltip("Layers considered as ceiling/occluders (e.g., Default, StaticGeometry).")]
        public LayerMask ceilingLayers = ~0;

        [ShowIf(nameof(enableRaycastCap), true)]
        [Tooltip("Maximum distance to check for a ceiling above the player.")]
        [Range(0.5f, 10f)] public float capCheckDistance = 3f;

        [ShowIf(nameof(enableRaycastCap), true)]
        [Tooltip("Minimal density factor when ceiling is extremely close (0 = off).")]
        [Range(0f, 1f)] public float minCapFactor = 0f;

        [ShowIf(nameof(enableRaycastCap), true)]
        [Tooltip("How often to update the cap (seconds).")]
        [Range(0.05f, 0.5f)] public float capUpdateInterval = 0.15f;

        [Separator("🧭 Gizmo", "#3F51B5")]
        [Tooltip("Draw gizmos in the editor for this zone.")]
        public bool drawGizmos = true;

        [ShowIf(nameof(drawGizmos), true)]
        [Tooltip("Gizmo color for the box.")]
        public Color gizmoColor = new Color(0.0f, 0.55f, 0.55f, 0.25f);

        [ShowIf(nameof(drawGizmos), true)]
        [Tooltip("Gizmo wire color for the box.")]
        public Color gizmoWire = new Color(0.0f, 0.9f, 0.9f, 0.9f);

        [ShowIf(nameof(drawGizmos), true)]
        [Tooltip("Draw an upward arrow to indicate the cap ray direction.")]
        public bool gizmoDrawUpArrow = true;

        [ShowIf(nameof(drawGizmos), true)]
        [Tooltip("Arrow length (editor-only).")]
        [Range(0.25f, 2f)] public float gizmoArrowLen = 0.75f;

        [Separator("⚓💪TEAM ALEX & SAM", "#000000")]
        [StyledBox("(c) LanroBex", null, "#CCCCCC", false, false, "#000000", TextAnchor.MiddleLeft, 36f, 0f, 10)]
        [HideInInspector] public string teamDummy1;

        // ----------------------- Internals -----------------------

        Coroutine _fadeCo;
        Coroutine _capCo;
        /// <summary>
        /// This is set only once a Fog component has been found or added; while it is non-null,
        /// ResolveFogComponent returns at once.
        /// </summary>
        object _fogComponent;          // UnityEngine.Rendering.Universal.Fog (via reflection)
        System.Reflection.FieldInfo _fiDensity;
        /// <summary>
        /// _fiTint and _fiColor may each be null. Tint access uses tint first, then color.
        /// </summary>
        System.Reflection.FieldInfo _fiTint;
        System.Reflection.FieldInfo _fiColor;
        /// <summary>
        /// Alpha 0, the default, means no tint has been captured yet; SnapshotOutdoorIfNeeded fills
        /// it.
        /// </summary>
        Color _cachedOutdoorTint;
        /// <summary>
        /// -1 marks the outdoor density as not yet captured. Once set, it is never captured again.
        /// </summary>
        float _cachedOutdoorDensity = -1f;

        /// <summary>
        /// Counts player enters not yet matched by exits. In non-overlap mode it is only 1 (inside)
        /// or 0 (outside).
        /// </summary>
        int _insideCount;
        /// <summary>
        /// Factor of the last cap applied, so the cap loop can recover the uncapped density.
        /// </summary>
        float _capFactor = 1f;
        /// <summary>
        /// This is the last tagged object that entered. ApplyCap returns the density uncapped while
        /// it is null.
        /// </summary>
        Transform _playerT;

        // Reflection types (resolved lazily, no hard URP dependency)
        static System.Type _tVolume;
        /// <summary>
        /// These are static, so a type resolved by one FogZoneFader is shared with every other one.
        /// A null result is looked up again on the next call because of ??=.
        /// </summary>
        static System.Type _tVolumeProfile;
        static System.Type _tVolumeComponent;
        static System.Type _tFogURP;

        void Reset()
        {
            var col = GetComponent<BoxCollider>();
            // Same trigger setup as FogZone: without isTrigger, the enter and exit callbacks never
            // run.
            col.isTrigger = true;
        }

        void Awake()
        {
            // Auto-read global volume if not assigned
            if (!globalFogVolume)
            {
                // Runs only when no volume was assigned. Without URP the type lookup returns null
                // and the field stays empty.
                _tVolume = FindType("UnityEngine.Rendering.Volume");
                if (_tVolume != null)
                {
                    // Inactive objects are included, and no sort order is requested. The first
                    // Volume whose isGlobal reads true is taken; if none does, globalFogVolume
                    // stays null.
                    var allObjects = FindObjectsByType(typeof(MonoBehaviour), FindObjectsInactive.Include, FindObjectsSortMode.None);
                    var volumes = allObjects.Where(o => o && _tVolume.IsInstanceOfType(o)).ToArray();
                    var isGlobalProp = _tVolume.GetProperty("isGlobal");
                    globalFogVolume = volumes.FirstOrDefault(v =>
                    {
                        // A missing isGlobal property, or a getter that throws, counts as not
                        // global.
                        try { return (bool)(isGlobalProp?.GetValue(v) ?? false); } catch { return false; }
                    });
                }
            }

            // Resolving first matters: the outdoor density and tint are then read from the Fog
            // override when one is found, and from RenderSettings otherwise.
            ResolveFogComponent();
            SnapshotOutdoorIfNeeded();
        }

        void OnTriggerEnter(Collider other)
        {
            if (!other.CompareTag(playerTag))
                return;

            // The rigidbody's transform is preferred so a character made of several colliders is
            // tracked by its body. ApplyCap casts its ray from this position.
            _playerT = other.attachedRigidbody ? other.attachedRigidbody.transform : other.transform;

            // With overlap on, two enters give 2; the first exit gives 1 and no fade, and the
            // second gives 0 and fades out. With overlap off, the count is pinned to 1 and each
            // enter restarts the fade.
            _insideCount = supportOverlappingZones ? _insideCount + 1 : 1;

            // Enter edge-trigger only (if overlap: first increment)
            if (_insideCount == 1 || !supportOverlappingZones)
            {
                StartFade(toIndoor: true);
                StartCapLoop();
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (!other.CompareTag(playerTag))
                return;

            // Clamped at 0 so an exit not paired with a counted enter cannot push the count
            // negative.
            _insideCount = supportOverlappingZones ? Mathf.Max(0, _insideCount - 1) : 0;

            // Exit edge-trigger when stack hits 0 (or always in non-overlap mode)
            if (_insideCount == 0 || !supportOverlappingZones)
            {
                StartFade(toIndoor: false);
                StopCapLoop();
                // Once the player is cleared, any later ApplyCap call returns its input unchanged.
                _playerT = null;
            }
        }

        /// <summary>
        /// The outdoor state is written only when the count is 0, which also holds before any
        /// entry. When disabled while the count is above 0, density stays wherever the fade had
        /// reached.
        /// </summary>
        void OnDisable()
        {
            // If we're disabled while outside, ensure outdoor state.
            if (_insideCount == 0)
                ApplyInstant(outdoor: true);

            StopCapLoop();
        }

        // ----------------------- Fading -----------------------

        void StartFade(bool toIndoor)
        {
            // Stopping the running fade first means a new fade starts from the density the
            // interrupted one had reached, so a quick enter and exit reverses smoothly instead of
            // jumping.
            if (_fadeCo != null) StopCoroutine(_fadeCo);
            _fadeCo = StartCoroutine(FadeRoutine(toIndoor));
        }

        System.Collections.IEnumerator FadeRoutine(bool toIndoor)
        {
            // Resolved again for each fade, so a Volume or URP types that were unavailable at
            // Awake are picked up later.
            ResolveFogComponent();
            SnapshotOutdoorIfNeeded();

            // The start value is read back from the fog, so it includes any cap factor already
            // applied. The end value is the uncapped target.
            float startDensity = GetCurrentDensity();
            float endDensity = toIndoor ? indoorDensity : _cachedOutdoorDensity;

            Color startTint = GetCurrentTint();
            // An indoor tint or captured outdoor tint with alpha 0 makes the end equal the start,
            // so the tint does not move.
            Color endTint = toIndoor
                ? (indoorTint.a > 0f ? indoorTint : startTint)
                : (_cachedOutdoorTint.a > 0f ? _cachedOutdoorTint : startTint);

            float t = 0f;
            // Example: a duration of 0.75 at 60 frames per second adds about 0.022 per frame,
            // roughly 45 frames in all.
            float dur = Mathf.Max(0.0001f, fadeDuration);

            while (t < 1f)
            {
                // Mathf.Lerp and Color.Lerp clamp u to 0..1, so curve values outside that range
                // hold at the end points.
                float u = fadeCurve.Evaluate(t);
                float dBase = Mathf.Lerp(startDensity, endDensity, u);

                // The ceiling cap only applies while the player is counted inside.
                float dFinal = (_insideCount > 0 && enableRaycastCap)
                    ? ApplyCap(dBase)
                    : dBase;

                // SetDensity only affects the Fog override; RenderSettings is written separately
                // below. With neither a Fog override nor the fallback, nothing visible changes.
                SetDensity(dFinal);

                if (ShouldLerpTint())
                    SetTint(Color.Lerp(startTint, endTint, u));

                // Fallback to RenderSettings
                if (affectRenderSettingsFallback)
                {
                    // RenderSettings.fog is forced on during both fades, including the fade back
                    // outdoors.
                    RenderSettings.fog = true;
                    RenderSettings.fogDensity = dFinal;
                    if (ShouldLerpTint())
                        RenderSettings.fogColor = Color.Lerp(startTint, endTint, u);
                }

                // Progress follows Time.deltaTime, so it respects time scale and stalls while
                // timeScale is 0.
                t += Time.deltaTime / dur;
                yield return null;
            }

            // Ensure final exact
            float finalBase = endDensity;
            // The exact end value is written after the loop, because the last iteration ran with t
            // below 1.
            float finalCapped = (_insideCount > 0 && enableRaycastCap)
                ? ApplyCap(finalBase, reinterpretAsBase: false)
                : finalBase;

            SetDensity(finalCapped);
            if (ShouldLerpTint()) SetTint(endTint);

            if (affectRenderSettingsFallback)
            {
                RenderSettings.fog = true;
                RenderSettings.fogDensity = finalCapped;
                if (ShouldLerpTint()) RenderSettings.fogColor = endTint;
            }

            // Marks that no fade is running.
            _fadeCo = null;
        }

        /// <summary>
        /// Applies a fade's end state in one step, with the same tint and fallback rules as
        /// FadeRoutine. The cap is applied only to the indoor target.
        /// </summary>
        void ApplyInstant(bool outdoor)
        {
            ResolveFogComponent();
            SnapshotOutdoorIfNeeded();

            float target = outdoor ? _cachedOutdoorDensity : indoorDensity;
            if (!outdoor && enableRaycastCap)
                target = ApplyCap(target);

            SetDensity(target);
            if (ShouldLerpTint())
            {
                Color tint = outdoor
                    ? (_cachedOutdoorTint.a > 0f ? _cachedOutdoorTint : GetCurrentTint())
                    : (indoorTint.a > 0f ? indoorTint : GetCurrentTint());
                SetTint(tint);
                if (affectRenderSettingsFallback) RenderSettings.fogColor = tint;
            }

            if (affectRenderSettingsFallback)
            {
                RenderSettings.fog = true;
                RenderSettings.fogDensity = target;
            }
        }

        void StartCapLoop()
        {
            // Does nothing when the cap is off, so no loop runs and FadeRoutine alone decides
            // whether to cap.
            if (!enableRaycastCap) return;
            // Restarted on each entry edge so at most one loop runs per component.
            if (_capCo != null) StopCoroutine(_capCo);
            _capCo = StartCoroutine(CapLoop());
        }

        void StopCapLoop()
        {
            if (_capCo != null)
            {
                StopCoroutine(_capCo);
                _capCo = null;
            }
        }

        System.Collections.IEnumerator CapLoop()
        {
            // The wait object is made once per loop. Its interval is read at start, with a floor
            // of 0.05 s.
            var wait = new WaitForSeconds(Mathf.Max(0.05f, capUpdateInterval));

            // Ends by itself once the count reaches 0 or the cap is turned off, even without
            // StopCapLoop.
            while (_insideCount > 0 && enableRaycastCap)
            {
                // The live density already carries the previous factor, so ApplyCap is told to
                // divide that factor out first.
                float d = GetCurrentDensity();
                float capped = ApplyCap(d, reinterpretAsBase: true);
                // Skips the write when the new factor leaves the density unchanged, avoiding
                // repeated Override calls.
                if (!Mathf.Approximately(d, capped))
                {
                    SetDensity(capped);
                    if (affectRenderSettingsFallback)
                        RenderSettings.fogDensity = capped;
                }
                yield return wait;
            }
        }

        /// <summary>
        /// Returns the base density times a factor between minCapFactor and 1, set by how far the
        /// ceiling is above the player. Example: capCheckDistance 3, a hit 1.5 above the origin and
        /// minCapFactor 0 give t = 0.5 and factor 0.5, so 0.02 becomes 0.01. No hit gives factor 1.
        /// </summary>
        float ApplyCap(float baseDensity, bool reinterpretAsBase = false)
        {
            if (_playerT == null)
                return baseDensity;

            Vector3 origin = _playerT.position + Vector3.up * 0.1f; // slight lift to avoid self-hit
            // The 0.25 floor keeps the ratio below from dividing by a tiny range.
            float dist = Mathf.Max(0.25f, capCheckDistance);

            // Trigger colliders are ignored, so this zone's own box never counts as a ceiling.
            bool hit = Physics.Raycast(origin, Vector3.up, out var rh, dist, ceilingLayers, QueryTriggerInteraction.Ignore);

            float factor = 1f;
            if (hit)
            {
                // Closer ceiling → stronger attenuation (towards minCapFactor)
                float t = Mathf.Clamp01(rh.distance / dist); // 0..1
                factor = Mathf.Lerp(minCapFactor, 1f, t);
            }

            if (reinterpretAsBase)
            {
                // Reverse the last cap's multiplication to recover the intended 'base', then apply the new factor
                baseDensity = _capFactor > 0.0001f ? baseDensity / _capFactor : baseDensity;
            }

            // Stored on every call, including calls from FadeRoutine, so the next reinterpretation
            // divides by the latest factor, whichever coroutine applied it.
            _capFactor = factor;
            return baseDensity * factor;
        }

        // ----------------------- Fog access (with reflection) -----------------------

        static System.Type FindType(string fullName)
        {
            // Prefer URP assemblies; fallback to Type.GetType for in-project types
            var urpRuntime = System.AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => a.GetName().Name == "Unity.RenderPipelines.Universal.Runtime");
            var coreRuntime = System.AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => a.GetName().Name == "Unity.RenderPipelines.Core.Runtime");

            // Search order is the URP runtime assembly, then the render pipeline core runtime,
            // then Type.GetType. Type.GetType, given a name without an assembly, only searches the
            // calling assembly and the core library. Null means the type was not found.
            System.Type t = null;
            if (urpRuntime != null) t = urpRuntime.GetType(fullName);
            if (t == null && coreRuntime != null) t = coreRuntime.GetType(fullName);
            if (t == null) t = System.Type.GetType(fullName);
            return t;
        }

        void ResolveFogComponent()
        {
            // Until a component is cached, each call repeats the search, so a Volume assigned
            // later is picked up.
            if (_fogComponent != null) return;

            // Types
            _tVolume ??= FindType("UnityEngine.Rendering.Volume");        // Volume (URP)
            _tVolumeProfile ??= FindType("UnityEngine.Rendering.VolumeProfile");
            _tVolumeComponent ??= FindType("UnityEngine.Rendering.VolumeComponent");
            _tFogURP ??= FindType("UnityEngine.Rendering.Universal.Fog"); // URP Fog component

            // All four types must resolve. Otherwise the component stays null and all fog reads
            // use RenderSettings.
            if (_tVolume == null || _tVolumeProfile == null || _tVolumeComponent == null || _tFogURP == null)
                return; // Not a URP project or packages not yet imported

            if (globalFogVolume == null) return;
            // An assigned object of any other type is ignored.
            if (!_tVolume.IsInstanceOfType(globalFogVolume)) return;

            // profile property
            var prop = _tVolume.GetProperty("profile");
            // A null profile, or one of the wrong type, ends resolution with nothing cached.
            var profile = prop?.GetValue(globalFogVolume);

            if (profile == null || !_tVolumeProfile.IsInstanceOfType(profile)) return;

            // Try get existing component from profile.components
            var fiComponents = _tVolumeProfile.GetField("components", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            // components is read as a plain enumerable, and the first entry that is a Fog instance
            // is taken.
            var list = fiComponents?.GetValue(profile) as System.Collections.IEnumerable;

            object foundFog = null;
            if (list != null)
            {
                foreach (var c in list)
                {
                    if (c != null && _tFogURP.IsInstanceOfType(c))
                    {
                        foundFog = c;
                        break;
                    }
                }
            }

            if (foundFog == null)
            {
                // Add<T>(bool overrides = false) — generic method: VolumeProfile.Add<Fog>(false)
                var addGeneric = _tVolumeProfile.GetMethods()
                    .FirstOrDefault(m => m.Name == "Add" && m.IsGenericMethodDefinition && m.GetParameters().Length == 1);

                // When the profile has no Fog, the first public generic Add with one parameter is
                // invoked with true, adding a Fog override to the profile.
                if (addGeneric != null)
                {
                    var closed = addGeneric.MakeGenericMethod(_tFogURP);
                    foundFog = closed.Invoke(profile, new object[] { true }); // overrides = true
                }
            }

            if (foundFog != null)
            {
                // ensure active
                var propActive = _tVolumeComponent.GetProperty("active");
                // Sets the component's active property to true so the volume system applies it.
                propActive?.SetValue(foundFog, true);

                _fogComponent = foundFog;

                // cache fields for density / tint
                var tFog = _fogComponent.GetType();
                // In URP: Fog.density (public MinFloatParameter), Fog.tint or Fog.color (depends version)
                _fiDensity = tFog.GetField("density", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                // Fields are looked up by name on the runtime Fog type. Any that are absent stay
                // null, and the matching getter falls back while the setter does nothing.
                _fiTint = tFog.GetField("tint", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                _fiColor = tFog.GetField("color", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            }
        }

        void SnapshotOutdoorIfNeeded()
        {
            if (_cachedOutdoorDensity < 0f)
            {
                // Example: an outdoorDensity of 0.02 is used as given. With outdoorDensity 0 the
                // current density is taken, and if that is also 0 then 0.02 is used, so the
                // outdoor target is never 0.
                float current = GetCurrentDensity();
                // If user provided manual outdoor density, prefer that; else snapshot current
                _cachedOutdoorDensity = (outdoorDensity > 0f) ? outdoorDensity : (current > 0f ? current : 0.02f);
            }

            // A manual outdoor tint with alpha above 0 replaces the cache on every call, so
            // inspector edits apply on the next fade. Otherwise the tint is captured once.
            if (outdoorTint.a > 0f)
            {
                _cachedOutdoorTint = outdoorTint;
            }
            else if (_cachedOutdoorTint.a <= 0f)
            {
                // snapshot once
                var t = GetCurrentTint();
                // When no tint with alpha above 0 is found, RenderSettings.fogColor is used with
                // alpha forced to 1 so the capture counts as done.
                _cachedOutdoorTint = (t.a > 0f) ? t : new Color(RenderSettings.fogColor.r, RenderSettings.fogColor.g, RenderSettings.fogColor.b, 1f);
            }
        }

        float GetCurrentDensity()
        {
            if (_fogComponent != null && _fiDensity != null)
            {
                // MinFloatParameter has property 'value'
                var mfp = _fiDensity.GetValue(_fogComponent);
                // The parameter is read through its value property. If that is missing or not a
                // float, the RenderSettings density is returned instead.
                var pProp = mfp?.GetType().GetProperty("value");
                if (pProp != null)
                {
                    var v = pProp.GetValue(mfp);
                    if (v is float f)
                        return f;
                }
            }
            return RenderSettings.fogDensity;
        }

        Color GetCurrentTint()
        {
            // RenderSettings.fogColor is returned unless the Fog override has a tint or color
            // parameter whose value is a Color; tint is checked before color.
            Color c = RenderSettings.fogColor;
            object param = null;

            if (_fogComponent != null)
            {
                if (_fiTint != null) param = _fiTint.GetValue(_fogComponent);
                else if (_fiColor != null) param = _fiColor.GetValue(_fogComponent);
            }

            if (param != null)
            {
                var pProp = param.GetType().GetProperty("value");
                if (pProp != null)
                {
                    var v = pProp.GetValue(param);
                    if (v is Color color)
                        return color;
                }
            }

            return c;
        }

        void SetDensity(float value)
        {
            if (_fogComponent != null && _fiDensity != null)
            {
                var mfp = _fiDensity.GetValue(_fogComponent);
                // Override(float) sets the parameter's value and marks it overridden. With no Fog
                // component this is a no-op, and RenderSettings is left to the callers.
                var overrideM = mfp?.GetType().GetMethod("Override", new[] { typeof(float) });
                overrideM?.Invoke(mfp, new object[] { value });
            }
        }

        void SetTint(Color value)
        {
            if (_fogComponent != null)
            {
                // The tint field is written when present; otherwise the color field is used.
                var dest = (_fiTint != null) ? _fiTint : _fiColor;
                if (dest != null)
                {
                    var param = dest.GetValue(_fogComponent);
                    var overrideM = param?.GetType().GetMethod("Override", new[] { typeof(Color) });
                    overrideM?.Invoke(param, new object[] { value });
                }
            }
        }

        /// <summary>
        /// This checks the inspector fields, not the cached tint, so an auto-captured outdoor tint
        /// is only restored when one of these two alphas is above 0.
        /// </summary>
        bool ShouldLerpTint()
        {
            // Lerp tint only when user provided non-zero alpha for either indoor/outdoor
            return (indoorTint.a > 0f || outdoorTint.a > 0f);
        }

        // ----------------------- Gizmos -----------------------

        void OnDrawGizmosSelected()
        {
            if (!drawGizmos) return;
            var col = GetComponent<BoxCollider>();
            if (!col) return;

            var m = Gizmos.matrix;
            // Drawn in local space like FogZone, with the saved matrix restored at the end.
            Gizmos.matrix = transform.localToWorldMatrix;

            Gizmos.color = gizmoColor;
            Gizmos.DrawCube(col.center, col.size);

            Vector3 c = col.center;
            Gizmos.color = gizmoWire;
            Gizmos.DrawWireCube(col.center, col.size);

            if (gizmoDrawUpArrow)
            {
                Vector3 origin = c;
                // The arrow starts at the box centre, not at the player position that ApplyCap
                // casts from.
                Vector3 tip = c + Vector3.up * gizmoArrowLen;
                Gizmos.DrawLine(origin, tip);
                // simple 2D arrow head
                Vector3 right = Quaternion.AngleAxis(25, Vector3.forward) * (Vector3.down * 0.15f);
                Vector3 left = Quaternion.AngleAxis(-25, Vector3.forward) * (Vector3.down * 0.15f);
                Gizmos.DrawLine(tip, tip + right);
                Gizmos.DrawLine(tip, tip + left);
            }

            Gizmos.matrix = m;
        }
    }
}
