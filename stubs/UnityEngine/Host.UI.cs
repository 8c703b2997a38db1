// Stand-in for the player's screen and pointer: the host sets the screen's size and sends pointer
// enter and exit to the UI elements under the pointer, as the EventSystem does.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandIn
{
    public static partial class Host
    {
        static partial void UIReset() { Screen.width = 1920; Screen.height = 1080; EventSystem.current = null; }

        /// <summary>Resizes the screen; screen-space canvases take the new size and lay their children out again.</summary>
        public static void SetScreenSize(int width, int height)
        {
            Screen.width = width; Screen.height = height;
            foreach (Canvas c in FindAll(typeof(Canvas), true)) c.Drive();
        }

        /// <summary>The pointer enters the object: OnPointerEnter on the active handlers of it and its parents.</summary>
        public static void PointerEnter(GameObject target) => SendPointer<IPointerEnterHandler>(target, (h, e) => h.OnPointerEnter(e));
        /// <summary>The pointer leaves the object: OnPointerExit on the active handlers of it and its parents.</summary>
        public static void PointerExit(GameObject target) => SendPointer<IPointerExitHandler>(target, (h, e) => h.OnPointerExit(e));

        static void SendPointer<T>(GameObject target, System.Action<T, PointerEventData> send) where T : class
        {
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition, pointerEnter = target };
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
