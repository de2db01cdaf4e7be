// Stand-in for TMPro.TextMeshProUGUI (TextMesh Pro): a UI text component src/ only holds references to.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
    }
}
