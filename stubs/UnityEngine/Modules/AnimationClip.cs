// Stand-in for Unity's UnityEngine.AnimationClip: a blank clip with its name, its length and the events it raises as it plays.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        [SerializeField] private float m_Length;
        [SerializeField] private AnimationEvent[] m_Events = new AnimationEvent[0];

        public float length => m_Length;

        public AnimationEvent[] events => m_Events;
    }
}
