// Stand-in for TextMesh Pro's TMPro.TMP_TextInfo: what is known of a text; here its links, in order.
using System.Text.RegularExpressions;

namespace TMPro
{
    public class TMP_TextInfo
    {
        private static readonly Regex LinkTag = new Regex("<link=(?:\"([^\"]*)\"|([^>]*))>");

        public TMP_LinkInfo[] linkInfo;
        public int linkCount;

        internal readonly string source;

        internal TMP_TextInfo(string text)
        {
            source = text;
            MatchCollection matches = LinkTag.Matches(text ?? "");
            linkCount = matches.Count;
            linkInfo = new TMP_LinkInfo[linkCount];
            for (int i = 0; i < linkCount; i++)
            {
                Match match = matches[i];
                linkInfo[i] = new TMP_LinkInfo(match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value);
            }
        }
    }
}
