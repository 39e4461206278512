// Stand-in for TextMesh Pro's TMPro.TMP_Text: keeps its text and color (nothing is drawn); textInfo
// lists the <link> tags of the current text.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        [SerializeField]
        protected string m_text = "";

        private TMP_TextInfo m_textInfo;

        public string text
        {
            get => m_text;
            set => m_text = value;
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_textInfo == null || m_textInfo.source != m_text)
                {
                    m_textInfo = new TMP_TextInfo(m_text);
                }
                return m_textInfo;
            }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }
}
