// Stand-in for Unity's UnityEngine.Audio.AudioMixerSnapshot: no audio mix here.
namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        public void TransitionTo(float timeToReach)
        {
        }
    }
}
