// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): takes the drags passed on to it and keeps how far its content was dragged.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour, IEventSystemHandler
    {
        bool m_Dragging;
        Vector2 m_ContentOffset;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (m_Dragging)
                m_ContentOffset = m_ContentOffset + eventData.delta;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            m_Dragging = false;
        }
    }
}
