// Stand-in for Unity's UnityEngine.Audio.AudioMixerGroup: a group of the mixer it belongs to.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        [SerializeField] private AudioMixer m_AudioMixer;

        public AudioMixer audioMixer => m_AudioMixer;
    }
}
