// Stand-in for TextMesh Pro's TMPro.TMP_LinkInfo: one <link> tag of a text and the visible characters it covers.
namespace TMPro
{
    public struct TMP_LinkInfo
    {
        private readonly string linkId;

        public int linkTextfirstCharacterIndex;
        public int linkTextLength;

        internal TMP_LinkInfo(string linkId)
        {
            this.linkId = linkId;
            linkTextfirstCharacterIndex = 0;
            linkTextLength = 0;
        }

        public string GetLinkID()
        {
            return linkId;
        }
    }
}
