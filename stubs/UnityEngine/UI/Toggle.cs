// Stand-in for Unity's UnityEngine.UI.Toggle: an on/off state; setting a new state fires m_OnValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : MonoBehaviour
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        private bool m_IsOn;
        [SerializeField]
        private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            // This stub notifies no ToggleGroup, unlike Unity's setter.
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }
}
