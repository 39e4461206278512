// Stand-in for TextMesh Pro's TMPro.TMP_TextInfo: what is known of a text; here its links, in order, with the
// visible characters (the text less its rich-text tags) that each covers.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace TMPro
{
    public class TMP_TextInfo
    {
        /// <summary>
        /// Any lowercase &lt;name&gt;, known or not, is cut from the visible text; TextMesh Pro
        /// shows unknown tags as text and reads names in any case.
        /// </summary>
        private static readonly Regex Tag = new Regex("<(/?)([a-z]+)(?:=(?:\"([^\"]*)\"|([^>]*)))?>");

        public TMP_LinkInfo[] linkInfo;
        public int linkCount;

        internal readonly string source;

        internal TMP_TextInfo(string text)
        {
            source = text ?? "";
            var links = new List<TMP_LinkInfo>();
            var visible = new StringBuilder();
            int open = -1;
            int last = 0;
            foreach (Match tag in Tag.Matches(source))
            {
                visible.Append(source, last, tag.Index - last);
                last = tag.Index + tag.Length;
                if (tag.Groups[2].Value != "link") continue;
                if (tag.Groups[1].Value.Length == 0)
                {
                    links.Add(new TMP_LinkInfo(tag.Groups[3].Success ? tag.Groups[3].Value : tag.Groups[4].Value) { linkTextfirstCharacterIndex = visible.Length });
                    open = links.Count - 1;
                }
                else if (open >= 0)
                {
                    TMP_LinkInfo link = links[open];
                    link.linkTextLength = visible.Length - link.linkTextfirstCharacterIndex;
                    links[open] = link;
                    open = -1;
                }
            }
            linkInfo = links.ToArray();
            linkCount = linkInfo.Length;
        }
    }
}
