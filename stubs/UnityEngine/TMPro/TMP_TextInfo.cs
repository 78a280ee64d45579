// Stand-in for TMPro.TMP_TextInfo (TextMeshPro): the layout of a text; no mesh is generated, so it holds no links.
namespace TMPro
{
    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }
}
