// Stand-in for Unity's UnityEngine.AnimatorClipInfo: a clip an Animator is playing.
namespace UnityEngine
{
    public struct AnimatorClipInfo
    {
        private AnimationClip m_Clip;

        public AnimatorClipInfo(AnimationClip clip)
        {
            m_Clip = clip;
        }

        public AnimationClip clip => m_Clip;
    }
}
