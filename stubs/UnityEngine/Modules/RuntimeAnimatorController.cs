// Stand-in for Unity's UnityEngine.RuntimeAnimatorController: the clips of a controller; its first clip is the default state.
// Its transitions enter a state from any other state once a bool parameter takes the value they name.
using System;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        [Serializable]
        internal class Transition
        {
            public string state;
            public string parameter;
            public bool value;
        }

        [SerializeField] private AnimationClip[] m_AnimationClips = new AnimationClip[0];
        [SerializeField] private Transition[] m_Transitions = new Transition[0];

        public AnimationClip[] animationClips => m_AnimationClips;

        internal Transition[] transitions => m_Transitions;
    }
}
