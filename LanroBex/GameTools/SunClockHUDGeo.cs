/*
 * Shows a clock and a day/night icon in a HUD corner, driven by a GeoSunCyclePro. OnEnable places
 * the RectTransform in the chosen corner, optionally finds the cycle and child UI, subscribes to
 * four cycle events and draws once: minute changed, formatted time, day began and night began.
 * OnDisable removes the same listeners. The time text comes either from the cycle's visible clock
 * or from its raw timeOfDayHours value. The icon's day state comes from the last event, from the
 * cycle's IsDayNow, or from sun elevation compared with the cycle's threshold; it is then
 * optionally inverted for display and tinted with a twilight blend.
 */
using System;
using LanroBex.EditorTools;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LanroBex.GameTools
{
    [AddComponentMenu("LanroBex/Game Tools/Runtime UI/🕒 Sun Clock HUD (Geo)")]
    public class SunClockHUDGeo : MonoBehaviour
    {
        #region Inspector

        [StyledBox(text: "🕒 Sun Clock HUD (Geo)", iconName: "logo", backgroundColor: "#008B8B",
            isFooter: false, showProperty: false, textColor: "#FFFFFF",
            alignment: TextAnchor.MiddleCenter, height: 36f, iconSize: 28f, fontSize: 14)]
        public string headerDummy;

        [Separator(title: "🖼️ Anchor")]
        [Tooltip("Choose screen corner (auto anchor & pivot), same as the minimap.")]
        public MinimapAnchor anchor;

        [Tooltip("HUD outer size in pixels (applied to anchorTarget.sizeDelta).")]
        public Vector2 hudSize = new Vector2(180, 64);

        [Tooltip("Margin from the chosen screen corner (pixels).")]
        public Vector2 margin = new Vector2(16, 16);

        [Tooltip("Which RectTransform to anchor (leave empty to use this GameObject).")]
        public RectTransform anchorTarget;

        [Tooltip("If ON, applies anchor/pivot/size/offset on enable & validate.")]
        public bool autoApplyAnchor = true;

        [Separator("🎛️ References", "#FFA500")]
        [Tooltip("GeoSunCyclePro providing time/events.")]
        public GeoSunCyclePro cycle;

        [Tooltip("Target TextMeshProUGUI used to display the time.")]
        public TextMeshProUGUI targetText;

        [Tooltip("Target Image used to display day/night icon.")]
        public Image iconTarget;

        [Tooltip("Try to auto-find the cycle and a TextMeshProUGUI/Image in scene if missing.")]
        public bool autoFindOnEnable = true;

        [Separator(title: "⏱️ Display Settings")]
        [Tooltip("Choose what the HUD displays: visible time from cycle or raw slider hour.")]
        public DisplayMode displayMode = DisplayMode.VisibleFromCycle;

        [Tooltip("Use 24h time (13:05). If OFF, uses 12h (1:05 PM).")]
        public bool use24hClock = true;

        [Tooltip("Optional prefix before the time text (e.g., 'LT: ').")]
        public string prefix = "";

        [Tooltip("Optional suffix after the time text (e.g., ' UTC').")]
        public string suffix = "";

        [Tooltip("Update every frame as a safe fallback if events aren’t wired yet.")]
        public bool continuousUpdateFallback = false;

        [Separator(title: "🌗 Day/Night Icon")]
        [Tooltip("Sprite shown during DAY.")]
        public Sprite dayIcon;

        [Tooltip("Sprite shown during NIGHT.")]
        public Sprite nightIcon;

        [Tooltip("Tint color applied to the day icon.")]
        public Color dayTint = Color.white;

        [Tooltip("Tint color applied to the night icon.")]
        public Color nightTint = new Color(0.85f, 0.95f, 1f, 1f);

        [Tooltip("If ON, HUD follows GeoSunCyclePro events (affected by 'invertDayNightEvents'). If OFF, HUD follows physical sun elevation (ignores event inversion).")]
        public bool followEventState = false;
        [Tooltip("If ON, fades icon when sun is very low (optional, cosmetic).")]
        public bool fadeAtTwilight = true;

        [Range(0f, 0.2f)]
        [Tooltip("Margin around day threshold to start fading (e.g., 0.08 = 8%).")]
        public float twilightWidth = 0.08f;

        [Tooltip("Swap the visual mapping (Day→moon, Night→sun). Usually keep OFF.")]
        public bool invertIconVisual = false;


        [Separator(title: "⚓💪TEAM ALEX & SAM")]
        [StyledBox(text: "(c) LanroBex", iconName: null, backgroundColor: "#CCCCCC",
            isFooter: false, showProperty: false, textColor: "#000000",
            alignment: TextAnchor.MiddleLeft, height: 36f, iconSize: 0f, fontSize: 10)]
        [HideInInspector] public string teamDummy1;

        #endregion


        #region Unity Callbacks

        private bool _isDayKnown = false;
        /// <summary>
        /// Last logical day state, before any visual inversion. The day and night event handlers
        /// set it, and UpdateIcon overwrites it with each fresh reading.
        /// </summary>
        private bool _isDay = false;

        void OnEnable()
        {
            if (autoApplyAnchor) ApplyAnchorAndOffset();

            if (autoFindOnEnable)
            {
                // FindFirstObjectByType searches the whole scene, while the text and image are
                // searched only on this object and its children. The first match of each is used.
                if (cycle == null) cycle = FindFirstObjectByType<GeoSunCyclePro>();
                if (targetText == null) targetText = GetComponentInChildren<TextMeshProUGUI>();
                if (iconTarget == null) iconTarget = GetComponentInChildren<Image>();
            }

            if (autoApplyAnchor) ApplyAnchorAndOffset();

            if (cycle != null)
            {
                // Handlers are registered as method groups on this instance, so the RemoveListener
                // calls in OnDisable match them and repeated enable/disable cycles don't stack
                // listeners.
                cycle.onMinuteChanged.AddListener(OnMinuteChanged);
                cycle.onFormattedTime.AddListener(OnFormattedTime);

                // écouter le début du jour/nuit
                cycle.onDayBegan.AddListener(OnDayBegan);
                cycle.onNightBegan.AddListener(OnNightBegan);
            }

            // Draws once immediately so the text and icon are correct before the first cycle event
            // arrives.
            RedrawNow(forceIconEval: true);
        }


        void OnDisable()
        {
            if (cycle != null)
            {
                cycle.onMinuteChanged.RemoveListener(OnMinuteChanged);
                cycle.onFormattedTime.RemoveListener(OnFormattedTime);

                // se désabonner proprement
                cycle.onDayBegan.RemoveListener(OnDayBegan);
                cycle.onNightBegan.RemoveListener(OnNightBegan);
            }
        }

        
        void Update()
        {
            // Polling path for when events don't arrive: it redraws the text and re-evaluates the
            // icon every frame.
            if (continuousUpdateFallback)
                RedrawNow();
        }

        #endregion


        #region Event Handlers

        /// <summary>
        /// The event's hour and minute are ignored; RedrawNow reads the time from the cycle again.
        /// </summary>
        void OnMinuteChanged(int hour, int minute) { RedrawNow(); }

        void OnFormattedTime(string formatted)
        {
            // Used only in visible-clock mode. The supplied string is not displayed; the text is
            // rebuilt with this HUD's prefix, suffix and 12/24-hour choice.
            if (displayMode == DisplayMode.VisibleFromCycle && targetText != null)
            {
                cycle.GetVisibleClock(out int vh, out int vm);
                targetText.text = prefix + Format(vh, vm, use24hClock) + suffix;
            }
        }


        void OnDayBegan()
        {
            _isDayKnown = true;
            _isDay = true;
            // forceFromEvent keeps the value the event just set instead of re-reading the cycle,
            // so the icon flips exactly when the event fires.
            UpdateIcon(forceIconEval: false, forceFromEvent: true);
        }

        void OnNightBegan()
        {
            _isDayKnown = true;
            _isDay = false;
            UpdateIcon(forceIconEval: false, forceFromEvent: true);
        }


        [ContextMenu("🔄 Force Refresh Now")]
        public void ForceRefreshNow() { RedrawNow(forceIconEval: true); }

        /// <summary>
        /// Text is drawn first, then the icon is re-evaluated from the cycle whenever a cycle is
        /// present.
        /// </summary>
        void RedrawNow(bool forceIconEval = false)
        {
            // Texte d’heure
            if (targetText != null)
            {
                if (cycle == null)
                {
                    // Placeholder shown when no cycle is available. The icon is still drawn from
                    // the stored state.
                    targetText.text = prefix + "--:--" + suffix;
                }
                else if (displayMode == DisplayMode.VisibleFromCycle)
                {
                    cycle.GetVisibleClock(out int vh, out int vm);
                    targetText.text = prefix + Format(vh, vm, use24hClock) + suffix;
                }
                else // RawSliderHour
                {
                    // Example: 25.5 hours wraps to 1.5 and shows 01:30, while -0.25 wraps to 23.75
                    // and shows 23:45.
                    float hf = Mathf.Repeat(cycle.timeOfDayHours, 24f);
                    int rh = Mathf.FloorToInt(hf) % 24;
                    // The modulo keeps minutes in 0..59 even if float rounding of the fractional
                    // hour reaches 60.
                    int rm = Mathf.FloorToInt((hf - rh) * 60f) % 60;
                    targetText.text = prefix + Format(rh, rm, use24hClock) + suffix;
                }
            }

            // Icône Day/Night + tint (+ fade twilight)
            UpdateIcon(forceIconEval);
        }

        #endregion


        #region Anchor Management

        [ContextMenu("Apply Anchor Now")]
        public void ApplyAnchorAndOffset()
        {
            // Falls back to this object's RectTransform. On an object without one, nothing is
            // changed.
            RectTransform rt = anchorTarget != null ? anchorTarget : GetComponent<RectTransform>();
            if (rt == null) return;

            Vector2 anchorMin = Vector2.zero, anchorMax = Vector2.zero, pivot = Vector2.zero, offset = Vector2.zero;
            switch (anchor)
            {
                // Anchors collapse to one point at the parent's corner and the pivot matches it,
                // so sizeDelta equals the HUD's pixel size and anchoredPosition is the inward
                // margin. For example, BottomRight with margin (16,16) puts the HUD's bottom-right
                // corner 16 px left of and 16 px above the parent's bottom-right corner.
                case MinimapAnchor.BottomRight: anchorMax = new(1, 0); anchorMin = anchorMax; pivot = new(1, 0); offset = new(-margin.x, margin.y); break;
                case MinimapAnchor.TopRight: anchorMax = new(1, 1); anchorMin = anchorMax; pivot = new(1, 1); offset = new(-margin.x, -margin.y); break;
                case MinimapAnchor.TopLeft: anchorMax = new(0, 1); anchorMin = anchorMax; pivot = new(0, 1); offset = new(margin.x, -margin.y); break;
                case MinimapAnchor.BottomLeft: anchorMax = new(0, 0); anchorMin = anchorMax; pivot = new(0, 0); offset = new(margin.x, margin.y); break;
                // Middle positions use only the vertical margin; the horizontal offset is 0 so the
                // HUD stays centred.
                case MinimapAnchor.TopMiddle: anchorMax = new(0.5f, 1); anchorMin = anchorMax; pivot = new(0.5f, 1); offset = new(0, -margin.y); break;
                case MinimapAnchor.BottomMiddle: anchorMax = new(0.5f, 0); anchorMin = anchorMax; pivot = new(0.5f, 0); offset = new(0, margin.y); break;
            }

            rt.anchorMin = anchorMin;
            rt.anchorMax = anchorMax;
            rt.pivot = pivot;
            rt.sizeDelta = hudSize;
            rt.anchoredPosition = offset;
        }
        #endregion


        #region Icon / Twilight

        /// <summary>
        /// Without forceFromEvent and with a cycle present, the stored state is replaced by a fresh
        /// reading. With forceFromEvent, or with no cycle, the last stored value is kept.
        /// </summary>
        void UpdateIcon(bool forceIconEval = false, bool forceFromEvent = false)
        {
            if (iconTarget == null) return;

            // 1) Choix du mode Jour/Nuit (état logique)
            bool eventDay = _isDay; // valeur retenue depuis les events si dispo

            // Si on laisse HUD “suivre” autre chose que l’état figé
            if (!forceFromEvent && cycle != null)
            {
                if (followEventState)
                {
                    // Lit l’état “Day/Night” réel du cycle (inclut le flag invert du cycle)
                    eventDay = cycle.IsDayNow();
                }
                else
                {
                    // Lecture “pure” de l’astre (ignore l’inversion d’events)
                    float elev01 = cycle.GetElevation01Current();
                    // The threshold is clamped to 0..1 to match the 0..1 elevation scale. An
                    // elevation exactly at the threshold counts as day.
                    float thr = Mathf.Clamp01(cycle.daylightElevationThreshold);
                    eventDay = (elev01 >= thr);
                }
            }

            // 2) Inversion visuelle si demandée
            bool displayDay = invertIconVisual ? !eventDay : eventDay;

            // The logical state is kept, so a later redraw from it does not invert it again.
            _isDay = eventDay;
            _isDayKnown = true;

            // 3) Blend twilight (optionnel) – on fournit un 0..1 pour le tint
            float blend01 = -1f; // -1 = ne pas utiliser
            // The blend is computed only when a cycle exists. Otherwise -1 tells ApplyIcon to use
            // a plain day or night tint.
            if (fadeAtTwilight && cycle != null)
            {
                float elev01 = cycle.GetElevation01Current();
                float thr = Mathf.Clamp01(cycle.daylightElevationThreshold);
                // The floor on width keeps the InverseLerp range non-empty when twilightWidth is
                // 0. With threshold 0.1, width 0.08 and elevation 0.14, the blend is (0.14 - 0.02)
                // / 0.16 = 0.75. The blend follows elevation rather than displayDay, so
                // invertIconVisual swaps the sprite but not the tint.
                float width = Mathf.Max(0.0001f, twilightWidth);
                // 0 = nuit (<= thr-width), 1 = jour (>= thr+width)
                blend01 = Mathf.InverseLerp(thr - width, thr + width, elev01);
            }

            ApplyIcon(displayDay, blend01);
        }

        /// <summary>
        /// Returns the stored logical state, not the displayed one. It is false until the first
        /// event or evaluation sets it.
        /// </summary>
        public bool IsDayNow() { return _isDay; }

        void ApplyIcon(bool isDay, float blend01 = -1f)
        {
            // With neither sprite assigned, the image is left untouched, including its color and
            // enabled state.
            if (iconTarget == null || (dayIcon == null && nightIcon == null)) return;

            // Choix du sprite
            iconTarget.sprite = isDay
                ? (dayIcon != null ? dayIcon : nightIcon)
                : (nightIcon != null ? nightIcon : dayIcon);

            // Tint
            Color c;
            // A blend of 0 or more replaces the plain day/night tint choice, mixing from nightTint
            // at 0 to dayTint at 1.
            if (blend01 >= 0f)
                c = Color.Lerp(nightTint, dayTint, Mathf.Clamp01(blend01));
            else
                c = isDay ? dayTint : nightTint;

            iconTarget.color = c;

            // Re-enables the image if something else had disabled it.
            if (!iconTarget.enabled) iconTarget.enabled = true;
        }

        #endregion


        #region Clock Formatting

        /// <summary>
        /// Example: hour 13, minute 5 gives "13:05" in 24-hour mode and "1:05 PM" in 12-hour mode.
        /// Hour 0 shows as "12:05 AM".
        /// </summary>
        static string Format(int hour, int minute, bool is24h)
        {
            if (is24h) return $"{hour:00}:{minute:00}";

            int h = hour % 12; if (h == 0) h = 12;
            string ampm = hour < 12 ? "AM" : "PM";
            return $"{h}:{minute:00} {ampm}";
        }

        #endregion


        /// <summary>
        /// VisibleFromCycle reads the cycle's GetVisibleClock. RawSliderHour derives hours and
        /// minutes from timeOfDayHours.
        /// </summary>
        public enum DisplayMode { VisibleFromCycle, RawSliderHour }

        public enum HudAnchor
        {
            BottomRight,
            TopRight,
            BottomLeft,
            TopLeft,
            TopMiddle,
            BottomMiddle
        }
    }
}
