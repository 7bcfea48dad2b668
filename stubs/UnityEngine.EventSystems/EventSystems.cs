// Stand-in for UnityEngine.EventSystems: EventSystem, PointerEventData and the pointer handler interfaces.
namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public PointerEventData() { }
        public PointerEventData(EventSystem eventSystem) { }
    }

    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }

        void OnEnable() { current = this; }

        // Set by the host when the pointer is over a UI object.
        public bool pointerOverGameObject;

        public bool IsPointerOverGameObject() => pointerOverGameObject;
    }
}
