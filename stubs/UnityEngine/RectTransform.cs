// Stand-in for UnityEngine.RectTransform, RectTransformUtility and Canvas (Unity engine): UI rectangles placed by
// anchors; screen points map onto the rectangle's plane through the camera (or straight, for an overlay canvas).
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Ray ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(new Vector3(screenPoint.x, screenPoint.y, 0f), Vector3.forward);
            Vector3 normal = rect.rotation * Vector3.forward;
            float denom = Vector3.Dot(normal, ray.direction);
            if (Mathf.Abs(denom) < 1e-6f)
                return false;
            float t = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            localPoint = rect.InverseTransformPoint(ray.origin + ray.direction * t);
            return true;
        }
    }

    public class Canvas : Behaviour
    {
    }
}
