// Stand-in for TMPro.TextMeshPro (TextMeshPro): TMP text in the 3D world.
namespace TMPro
{
    public class TextMeshPro : TMP_Text { }
}
