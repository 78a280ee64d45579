// Stand-in for TMPro.TMP_LinkInfo (TextMeshPro): a <link> found in a text.
namespace TMPro
{
    public struct TMP_LinkInfo
    {
        public int linkIdFirstCharacterIndex;
        public int linkIdLength;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        internal string m_Id, m_Text;
        public string GetLinkID() => m_Id ?? string.Empty;
        public string GetLinkText() => m_Text ?? string.Empty;
    }
}
