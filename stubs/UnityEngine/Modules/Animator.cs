// Stand-in for Unity's UnityEngine.Animator: keeps its parameters (triggers stay set until reset), speed and
// the state it was told to play; the state plays its controller's clip of that name (the first clip by default).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;

        private readonly HashSet<string> m_Triggers = new HashSet<string>();
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private string m_State;

        public float speed { get; set; } = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set => m_Controller = value;
        }

        public void SetTrigger(string name)
        {
            m_Triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            m_Triggers.Remove(name);
        }

        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
        }

        // As in Unity, a trigger reads as a bool that is true while set.
        public bool GetBool(string name)
        {
            return m_Triggers.Contains(name) || (m_Bools.TryGetValue(name, out bool value) && value);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_State = stateName;
        }

        // Back to the default state with every parameter at its default.
        public void Rebind()
        {
            m_Triggers.Clear();
            m_Bools.Clear();
            m_State = null;
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (m_Controller == null || m_Controller.animationClips.Length == 0)
            {
                return new AnimatorClipInfo[0];
            }
            foreach (AnimationClip clip in m_Controller.animationClips)
            {
                if (clip != null && clip.name == m_State)
                {
                    return new[] { new AnimatorClipInfo(clip) };
                }
            }
            return new[] { new AnimatorClipInfo(m_Controller.animationClips[0]) };
        }
    }
}
