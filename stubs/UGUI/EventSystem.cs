// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): the first enabled one is current; RaycastAll asks the
// raycaster modules, and this stand-in has none (src/ adds no GraphicRaycaster), so nothing is ever hit.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        public static EventSystem current
        {
            get { return s_Systems.Count > 0 ? s_Systems[0] : null; }
        }

        void OnEnable()
        {
            s_Systems.Add(this);
        }

        void OnDisable()
        {
            s_Systems.Remove(this);
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }
}
