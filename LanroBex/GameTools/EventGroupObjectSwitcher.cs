/*
 * Switches scene objects between two states: SwitchObjects turns one list on and the other off,
 * and RevertSwitch undoes it after first moving the first object of the deactivated list to a
 * chosen pose. The lists are applied in a fixed order, activation first and deactivation last, so
 * an object listed in both ends up inactive after either call. Both methods are public for wiring
 * from events and end by raising their own completion event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using LanroBex.EditorTools;

namespace LanroBex.GameTools
{
    /// <summary>
    /// Allows switching between two groups of GameObjects and reverting the change. Useful for architecture, cinematic sequences, or variants.
    /// </summary>
    public class EventGroupObjectSwitcher : MonoBehaviour
    {
        // BANNER "LOGO"
        [StyledBox("🔁 Group Object Switcher", "logo", "#008B8B", isFooter: false, showProperty: false, textColor: "#FFFFFF", alignment: TextAnchor.MiddleCenter, height: 36f, iconSize: 32f, fontSize: 16)]
        public string headerDummy;

        [Separator("🎯 Object Groups")]
        [Tooltip("Objects to activate during switch.")]
        public List<GameObject> objectsToActivate = new List<GameObject>();
        [Tooltip("Objects to deactivate during switch.")]
        public List<GameObject> objectsToDeactivate = new List<GameObject>();

        [Separator("📍 Spawn Point Options")]
        [Tooltip("Use spawn point for revert operation.")]
        public bool useSpawnPoints = false;
        [Tooltip("Choose a random spawn point when reverting.")]
        [ShowIf("useSpawnPoints", true)] public bool randomizeSpawnPoint;
        [Tooltip("Optional spawn points to reposition the reverted object.")]
        [ShowIf("useSpawnPoints", true)] public Transform[] spawnPointsRevertSwitch;

        [Separator("⚡ Events")]
        [Tooltip("Event triggered after the switch is completed.")]
        public UnityEvent onSwitchComplete;
        [Tooltip("Event triggered after revert is completed.")]
        public UnityEvent onRevertComplete;

        [Separator("🐞 Debug")]
        [Tooltip("Enable to print debug logs in the console.")]
        public bool debugLog = false;

        [Separator("TEAM NOVA & ORION")]
        [StyledBox("(c) LanroBex", null, "#CCCCCC", isFooter: false, showProperty: false, textColor: "#000000", alignment: TextAnchor.MiddleLeft, height: 36f, iconSize: 0f, fontSize: 10)]
        [HideInInspector] public string teamDummy1;

        // 🔁 Switch the groups
        public void SwitchObjects()
        {
            if (debugLog) Debug.Log("[GroupSwitcher] Switching objects...");

            // Null entries are skipped rather than failing, so gaps in the lists are allowed.
            foreach (GameObject go in objectsToActivate)
            {
                if (go != null) go.SetActive(true);
            }

            foreach (GameObject go in objectsToDeactivate)
            {
                if (go != null) go.SetActive(false);
            }

            // Raised after both lists are applied, so listeners see the final active states.
            onSwitchComplete?.Invoke(); // ✅ Only custom event
        }

        // 🔁 Revert the switch
        public void RevertSwitch(int spawnPointIndex)
        {
            if (debugLog) Debug.Log("[GroupSwitcher] Reverting switch...");

            // Without spawn points, or with an empty or null array, the pose is copied from the
            // first object of the activate list instead.
            if (useSpawnPoints && spawnPointsRevertSwitch != null && spawnPointsRevertSwitch.Length > 0)
            {
                Transform spawnPoint;

                if (randomizeSpawnPoint)
                {
                    // The integer overload of Random.Range excludes its upper bound, so any index
                    // from 0 to Length - 1 can be picked, and spawnPointIndex is ignored.
                    spawnPoint = spawnPointsRevertSwitch[Random.Range(0, spawnPointsRevertSwitch.Length)];
                    if (debugLog) Debug.Log($"[GroupSwitcher] Using random spawn point: {spawnPoint.name}");
                }
                else if (spawnPointIndex >= 0 && spawnPointIndex < spawnPointsRevertSwitch.Length)
                {
                    spawnPoint = spawnPointsRevertSwitch[spawnPointIndex];
                    if (debugLog) Debug.Log($"[GroupSwitcher] Using spawn point index {spawnPointIndex}: {spawnPoint.name}");
                }
                else
                {
                    // Any out-of-range index falls back to the first point: with three points,
                    // index 5 or -1 both use index 0.
                    spawnPoint = spawnPointsRevertSwitch[0];
                    if (debugLog) Debug.LogWarning($"[GroupSwitcher] Invalid spawn index. Defaulting to: {spawnPoint.name}");
                }

                // Only the first object of the deactivate list is moved; the others are
                // reactivated where they were.
                if (objectsToDeactivate.Count > 0 && objectsToDeactivate[0] != null)
                {
                    objectsToDeactivate[0].transform.position = spawnPoint.position;
                    objectsToDeactivate[0].transform.rotation = spawnPoint.rotation;
                }
            }
            else
            {
                if (objectsToActivate.Count > 0 && objectsToDeactivate.Count > 0 &&
                    objectsToActivate[0] != null && objectsToDeactivate[0] != null)
                {
                    // Copying the pose makes the restored object appear where the switched-in
                    // object last stood.
                    objectsToDeactivate[0].transform.position = objectsToActivate[0].transform.position;
                    objectsToDeactivate[0].transform.rotation = objectsToActivate[0].transform.rotation;
                }
            }

            // Moving happens before this loop, so the object is already at its new pose when it is
            // enabled.
            foreach (GameObject go in objectsToDeactivate)
            {
                if (go != null) go.SetActive(true);
            }

            foreach (GameObject go in objectsToActivate)
            {
                if (go != null) go.SetActive(false);
            }

            onRevertComplete?.Invoke(); // ✅ Only custom event
        }
    }
}
