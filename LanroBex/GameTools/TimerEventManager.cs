/*
 * Fires each configured UnityEvent once, after that entry's own delay counted from Start. Start
 * launches one coroutine per list entry, so all delays run in parallel from the same moment rather
 * than one after another.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Collections;
using LanroBex.EditorTools;

namespace LanroBex.GameTools
{
    public class TimerEventManager : MonoBehaviour
    {
        [StyledBox(text: "⏳ Timer Event Manager", iconName: "logo", backgroundColor: "#008B8B",
            isFooter: false, showProperty: false, textColor: "#FFFFFF",
            alignment: TextAnchor.MiddleCenter, height: 36f, iconSize: 32f, fontSize: 16)]
        public string headerDummy;

        [Separator(title: "🧨 Timed Events List")]
        [Tooltip("List of events with their respective delay.")]
        public List<TimedEvent> timedEvents = new();

        [Separator(title: "🐞 Debug Options")]
        [Tooltip("Log events triggered in console.")]
        public bool debugLog;

        [Separator(title: "TEAM ALEX & SAM")]
        [StyledBox(text: "(c) LanroBex", iconName: null, backgroundColor: "#CCCCCC",
            isFooter: false, showProperty: false, textColor: "#000000",
            alignment: TextAnchor.MiddleLeft, height: 36f, iconSize: 0f, fontSize: 10)]
        [HideInInspector] public string teamDummy1;

        private void Start()
        {
            // Only entries present when Start runs are scheduled; entries added later never fire.
            foreach (var timedEvent in timedEvents)
                StartCoroutine(ExecuteTimedEvent(timedEvent));
        }

        IEnumerator ExecuteTimedEvent(TimedEvent timedEvent)
        {
            // WaitForSeconds counts scaled time, so setting Time.timeScale to 0 holds every
            // pending event.
            yield return new WaitForSeconds(timedEvent.delay);
            if (debugLog) Debug.Log($"[TimerEventManager] Event triggered  after {timedEvent.delay} seconds");
            // The null-conditional skips an entry whose event has been set to null.
            timedEvent.onTimedEvent?.Invoke();
        }

        [System.Serializable]
        public class TimedEvent
        {
            [Header("📋 Event Configuration")]
            [Tooltip("⏱️ Delay in seconds before the event is triggered.")]
            public float delay = 1f;

            [Tooltip("🚀 Event that will be invoked after the delay.")]
            public UnityEvent onTimedEvent = new UnityEvent();
        }
    }
}
