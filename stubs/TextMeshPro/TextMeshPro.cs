// Stand-in for the TextMesh Pro package (TMPro): a text component that holds its text and colour
// (the colour comes from Graphic) and draws nothing.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshPro : MaskableGraphic
    {
        public string text { get; set; } = "";
    }
}
