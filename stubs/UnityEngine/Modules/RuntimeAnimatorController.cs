// Stand-in for Unity's UnityEngine.RuntimeAnimatorController: the clips of a controller; its first clip is the default state.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        [SerializeField] private AnimationClip[] m_AnimationClips = new AnimationClip[0];

        public AnimationClip[] animationClips => m_AnimationClips;
    }
}
