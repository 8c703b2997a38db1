// Stand-in for Unity's EventSystems: the pointer handlers and the data the host sends with them
// (Host.PointerEnter / Host.PointerExit).
namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

    /// <summary>The pointer event; the project's handlers read nothing from it.</summary>
    public class PointerEventData { }
}
