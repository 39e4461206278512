// Stand-in for TextMesh Pro's TMPro.TMP_InputField: an editable text; setting a new text fires
// m_OnValueChanged as typing does, SetTextWithoutNotify does not; onEndEdit is for ending an edit.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TMP_InputField : MonoBehaviour
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        protected string m_Text = "";
        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField]
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        public SubmitEvent onEndEdit => m_OnEndEdit;

        // No keyboard here: the host focuses the field, as a click on it would.
        public bool isFocused { get; set; }

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input)
        {
            SetText(input, false);
        }

        private void SetText(string input, bool sendCallback)
        {
            input ??= "";
            if (m_Text == input)
            {
                return;
            }
            m_Text = input;
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(input);
            }
        }
    }
}
