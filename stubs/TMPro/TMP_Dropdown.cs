// Stand-in for TextMesh Pro's TMPro.TMP_Dropdown: keeps the index of the chosen option.
using UnityEngine;

namespace TMPro
{
    public class TMP_Dropdown : MonoBehaviour
    {
        [SerializeField]
        private int m_Value;

        public int value
        {
            get => m_Value;
            set => m_Value = value;
        }
    }
}
