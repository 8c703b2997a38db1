/*
 * Turns Unity trigger messages into three Inspector-wired events, filtered by the tag of the
 * touching collider's own GameObject, not of a parent or rigidbody owner. Unity sends these only
 * when one collider is a trigger and a Rigidbody takes part. The events carry no arguments, so
 * listeners cannot tell which object fired them.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using LanroBex.EditorTools;

namespace LanroBex.GameTools
{
    /// <summary>
    /// Enter collider system with tag filtering. Triggers events when specific object enters/exits.
    /// </summary>
    public class EnterCollider : MonoBehaviour
    {
        // BANNER "LOGO"
        [StyledBox("🎯 Enter Collider Trigger System", "logo", "#008B8B", isFooter: false, showProperty: false, textColor: "#FFFFFF", alignment: TextAnchor.MiddleCenter, height: 36f, iconSize: 32f, fontSize: 16)]
        public string headerDummy;

        [Separator("🏷️ Tag Filtering")]
        [Tooltip("Tag of the object that will trigger the event.")]
        [TagSelector(useDefault: false)]
        public string tagObject;

        [Separator("🎬 Trigger Events")]
        [Tooltip("Event triggered when an object with the correct tag enters the collider.")]
        public UnityEvent OnEnter = new UnityEvent();

        [Tooltip("Event triggered when an object with the correct tag exits the collider.")]
        public UnityEvent OnExit = new UnityEvent();

        [Tooltip("Event triggered every frame while an object with the correct tag stays in the collider.")]
        public UnityEvent OnStay = new UnityEvent();

        [Separator("TEAM NOVA & ORION")]
        [StyledBox("(c) LanroBex", null, "#CCCCCC", isFooter: false, showProperty: false, textColor: "#000000", alignment: TextAnchor.MiddleLeft, height: 36f, iconSize: 0f, fontSize: 10)]
        [HideInInspector] public string teamDummy1;

        /// <summary>
        /// Each tagged collider that enters fires OnEnter once; nothing counts how many are inside.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.CompareTag(tagObject))
            {
                OnEnter.Invoke(); // Invoke events assigned by the user
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.gameObject.CompareTag(tagObject))
            {
                OnExit.Invoke(); // Invoke events assigned by the user
            }
        }

        /// <summary>
        /// Unity sends this once per physics step for each overlapping collider, so two tagged
        /// colliders inside invoke OnStay twice per step.
        /// </summary>
        private void OnTriggerStay(Collider other)
        {
            if (other.gameObject.CompareTag(tagObject))
            {
                OnStay.Invoke(); // Invoke events assigned by the user
            }
        }
    }
}
