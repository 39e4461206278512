// Stand-in for Unity's UnityEngine.Audio.AudioMixerSnapshot: records when it was last transitioned to, and how fast.
namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        public float LastTransitionTime { get; private set; } = -1f;

        public float LastTimeToReach { get; private set; }

        public void TransitionTo(float timeToReach)
        {
            LastTransitionTime = Time.time;
            LastTimeToReach = timeToReach;
        }
    }
}
