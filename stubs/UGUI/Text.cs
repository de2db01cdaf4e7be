// Stand-in for UnityEngine.UI.Text and its bases (Unity UI): a text component that keeps its string.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; }
    }
}
