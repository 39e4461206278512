// Stand-in for Unity's UnityEngine.Animator: keeps its parameters (triggers stay set until reset), speed and
// the state it was told to play; the state plays its controller's clip of that name (the first clip by default).
// A trigger named as one of the controller's clips enters that state too, and so does a bool that meets one of the
// controller's transitions. A playing clip raises its events on the components of the Animator's GameObject as its
// time passes them, and stops at its end.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;

        private readonly HashSet<string> m_Triggers = new HashSet<string>();
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private string m_State;
        private AnimationClip m_Playing;
        private float m_Time;

        public float speed { get; set; } = 1f;

        public void SetTrigger(string name)
        {
            m_Triggers.Add(name);
            Enter(name, 0f);
        }

        public void ResetTrigger(string name)
        {
            m_Triggers.Remove(name);
        }

        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
            if (m_Controller == null)
            {
                return;
            }
            foreach (RuntimeAnimatorController.Transition t in m_Controller.transitions)
            {
                if (t.parameter == name && t.value == value && m_State != t.state)
                {
                    Enter(t.state, 0f);
                }
            }
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_State = stateName;
            Enter(stateName, normalizedTime);
        }

        // Back to the default state with every parameter at its default.
        public void Rebind()
        {
            m_Triggers.Clear();
            m_Bools.Clear();
            m_State = null;
            m_Playing = null;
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

        private void Enter(string state, float normalizedTime)
        {
            AnimationClip clip = FindClip(state);
            if (clip == null)
            {
                return;
            }
            m_State = state;
            m_Playing = clip;
            m_Time = normalizedTime * clip.length;
        }

        private AnimationClip FindClip(string name)
        {
            if (m_Controller == null)
            {
                return null;
            }
            foreach (AnimationClip clip in m_Controller.animationClips)
            {
                if (clip != null && clip.name == name)
                {
                    return clip;
                }
            }
            return null;
        }

        private void Update()
        {
            if (m_Playing == null)
            {
                return;
            }
            AnimationClip clip = m_Playing;
            float from = m_Time;
            m_Time += Time.deltaTime * speed;
            foreach (AnimationEvent e in clip.events)
            {
                if (e.time < from || e.time >= m_Time)
                {
                    continue;
                }
                foreach (MonoBehaviour receiver in GetComponents<MonoBehaviour>())
                {
                    Lifecycle.Send(receiver, e.functionName);
                }
            }
            if (m_Playing == clip && m_Time >= clip.length)
            {
                m_Playing = null;
            }
        }
    }
}
