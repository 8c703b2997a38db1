// Stand-in for the player's pointer: the host sends pointer enter and exit to the UI elements under
// the pointer, as the EventSystem does.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandIn
{
    public static partial class Host
    {
        /// <summary>The pointer enters the object: OnPointerEnter on the active handlers of it and its parents.</summary>
        public static void PointerEnter(GameObject target) => SendPointer<IPointerEnterHandler>(target, (h, e) => h.OnPointerEnter(e));
        /// <summary>The pointer leaves the object: OnPointerExit on the active handlers of it and its parents.</summary>
        public static void PointerExit(GameObject target) => SendPointer<IPointerExitHandler>(target, (h, e) => h.OnPointerExit(e));

        static void SendPointer<T>(GameObject target, System.Action<T, PointerEventData> send) where T : class
        {
            var data = new PointerEventData();
            for (var t = target.transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.m_Components.ToArray())
                    if (c is T handler && (c is not Behaviour b || b.isActiveAndEnabled))
                    {
                        try { send(handler, data); }
                        catch (System.Exception e) { Debug.LogException(e, c); }
                    }
        }
    }
}
