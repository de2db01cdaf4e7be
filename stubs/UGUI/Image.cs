// Stand-in for UnityEngine.UI.Image and RawImage (Unity UI): graphics src/ only holds references to.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
    }

    public class RawImage : MaskableGraphic
    {
    }
}
