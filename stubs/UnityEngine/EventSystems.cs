// Stand-in for UnityEngine.EventSystems: the pointer event data and the handler interfaces that scripts implement.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class BaseEventData
    {
    }

    /// <summary>
    /// Holds only position and delta, built without arguments, unlike Unity, whose constructor
    /// takes an EventSystem.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }
    }
}
