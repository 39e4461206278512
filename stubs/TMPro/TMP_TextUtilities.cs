// Stand-in for TextMesh Pro's TMPro.TMP_TextUtilities: a text is laid out plainly in its RectTransform, from
// the top left, one fixed width per visible character and one fixed line height, wrapping at the rect's width.
using UnityEngine;

namespace TMPro
{
    public static class TMP_TextUtilities
    {
        private const float CharacterWidth = 10f;
        private const float LineHeight = 20f;

        /// Returns the index in textInfo.linkInfo of the link at the screen position, or -1.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            var rectTransform = (RectTransform)text.transform;
            Rect rect = rectTransform.rect;
            Vector3 pivot = rectTransform.position;
            float x = position.x - (pivot.x + rect.x);
            float y = pivot.y + rect.y + rect.height - position.y;
            int perLine = Mathf.Max(1, (int)(rect.width / CharacterWidth));
            if (x < 0f || y < 0f || x >= perLine * CharacterWidth)
                return -1;
            int index = (int)(y / LineHeight) * perLine + (int)(x / CharacterWidth);
            TMP_LinkInfo[] links = text.textInfo.linkInfo;
            for (int i = 0; i < links.Length; i++)
            {
                if (index >= links[i].linkTextfirstCharacterIndex && index < links[i].linkTextfirstCharacterIndex + links[i].linkTextLength)
                    return i;
            }
            return -1;
        }
    }
}
