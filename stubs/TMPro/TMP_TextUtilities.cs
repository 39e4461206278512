// Stand-in for TextMesh Pro's TMPro.TMP_TextUtilities: no text is laid out on a screen here, so
// no link is ever under a point.
using UnityEngine;

namespace TMPro
{
    public static class TMP_TextUtilities
    {
        /// Returns the index in textInfo.linkInfo of the link at the position, or -1.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            return -1;
        }
    }
}
