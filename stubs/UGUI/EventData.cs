// Stand-in for UnityEngine.EventSystems.BaseEventData, PointerEventData, RaycastResult and IEventSystemHandler (Unity UI):
// the data handed to event handlers.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    /// <summary>
    /// Holds no fields here, unlike Unity's, which carries the hit gameObject and distance.
    /// </summary>
    public struct RaycastResult
    {
    }
}
