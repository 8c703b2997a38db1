/*
 * Switches fog off, or keeps it on, while a tagged object is inside this box trigger, and turns it
 * back on when that object leaves. Each enter or exit sets the assigned object's enabled flag, but
 * only when that object is a Behaviour, and optionally sets RenderSettings.fog. Nothing is
 * counted, so the first exit restores fog even if another tagged collider is still inside.
 */
using UnityEngine;
using LanroBex.EditorTools;

namespace LanroBex.GameTools
{
    // 2026/01/08 - Minimal trigger-based fog zone (Unity + URP)
    [AddComponentMenu("LanroBex/Game Tools/Environment/🌫️ Fog Zone", 71)]
    [RequireComponent(typeof(BoxCollider))]
    public class FogZone : MonoBehaviour
    {
        [StyledBox("🌫️ Fog Zone", "logo", "#008B8B", false, false, "#FFFFFF", TextAnchor.MiddleCenter, 36f, 32f, 16)] public string headerDummy;

        [Separator("🎛️ References", "#FFA500")]
        [Tooltip("Optional: assign a Global Volume (URP) that contains a Fog override. Leave empty in Built-in.")]
        public Object globalFogVolume; // Volume (URP) — no compile-time dependency

        [Tooltip("Only GameObjects with this tag will trigger the zone.")]
        [TagSelector(false)] public string playerTag = "Player";

        [Separator("⚙️ Behaviour", "#44AAFF")]
        [Tooltip("If true, fog is disabled while the player is inside this zone.")]
        public bool disableFogInZone = true;

        [Tooltip("Also update RenderSettings.fog as a universal fallback (Built-in friendly).")]
        public bool affectRenderSettingsFallback = true;

        [Separator("🧭 Gizmo", "#3F51B5")]
        [Tooltip("Draw gizmos for the trigger volume in the editor.")]
        public bool drawGizmos = true;

        [ShowIf(nameof(drawGizmos), true)]
        [Tooltip("Fill color for the gizmo box.")]
        public Color gizmoColor = new Color(0f, 0.55f, 0.55f, 0.20f);

        [ShowIf(nameof(drawGizmos), true)]
        [Tooltip("Wire color for the gizmo box.")]
        public Color gizmoWire = new Color(0f, 0.9f, 0.9f, 0.9f);

        [Separator("⚓💪TEAM ALEX & SAM", "#000000")]
        [StyledBox("(c) LanroBex", null, "#CCCCCC", false, false, "#000000", TextAnchor.MiddleLeft, 36f, 0f, 10)]
        [HideInInspector] public string teamDummy1;

        void Reset()
        {
            // Runs when the component is added or reset in the editor. RequireComponent guarantees
            // the BoxCollider exists, and it must be a trigger or the enter and exit callbacks
            // below never fire.
            var col = GetComponent<BoxCollider>();
            col.isTrigger = true;
        }

        void OnTriggerEnter(Collider other)
        {
            if (!other.CompareTag(playerTag))
                return;

            if (globalFogVolume != null)
            {
                // Any Behaviour is toggled, and a reference of any other type is left alone. With
                // disableFogInZone true the volume is disabled on entry; with false it is enabled.
                var b = globalFogVolume as Behaviour;
                if (b != null)
                    b.enabled = !disableFogInZone;
            }

            if (affectRenderSettingsFallback)
                RenderSettings.fog = !disableFogInZone;
        }

        void OnTriggerExit(Collider other)
        {
            if (!other.CompareTag(playerTag))
                return;

            // Exit sets enabled and RenderSettings.fog to true regardless of disableFogInZone or
            // of the state before entry.
            if (globalFogVolume != null)
            {
                var b = globalFogVolume as Behaviour;
                if (b != null)
                    b.enabled = true;
            }

            if (affectRenderSettingsFallback)
                RenderSettings.fog = true;
        }

        void OnDrawGizmosSelected()
        {
            if (!drawGizmos)
                return;

            var col = GetComponent<BoxCollider>();
            if (!col)
                return;

            // The box is drawn in local space so it follows the object's position, rotation and
            // scale. The previous Gizmos matrix is saved here and restored at the end so later
            // gizmo drawing is unaffected.
            var m = Gizmos.matrix;
            Gizmos.matrix = transform.localToWorldMatrix;

            Gizmos.color = gizmoColor;
            Gizmos.DrawCube(col.center, col.size);

            Gizmos.color = gizmoWire;
            Gizmos.DrawWireCube(col.center, col.size);

            Gizmos.matrix = m;
        }
    }
}
