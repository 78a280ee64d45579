// Stand-in for TMPro.TextMeshProUGUI (TextMeshPro): TMP text on a UI canvas.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text { }
}
