// Stand-in for TextMesh Pro's TMPro.TMP_LinkInfo: one <link> tag of a text.
namespace TMPro
{
    public struct TMP_LinkInfo
    {
        private readonly string linkId;

        internal TMP_LinkInfo(string linkId)
        {
            this.linkId = linkId;
        }

        public string GetLinkID()
        {
            return linkId;
        }
    }
}
