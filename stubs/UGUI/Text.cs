// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic and Text (Unity UI): UI components that keep their state; nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public bool raycastTarget { get; set; } = true;
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; }
    }
}
