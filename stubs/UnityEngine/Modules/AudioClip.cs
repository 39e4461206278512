// Stand-in for Unity's UnityEngine.AudioClip: a silent clip that keeps its length and load state.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] private float m_Length;

        private AudioDataLoadState m_LoadState = AudioDataLoadState.Loaded;

        public float length => m_Length;

        public AudioDataLoadState loadState => m_LoadState;

        public bool LoadAudioData()
        {
            m_LoadState = AudioDataLoadState.Loaded;
            return true;
        }

        public bool UnloadAudioData()
        {
            m_LoadState = AudioDataLoadState.Unloaded;
            return true;
        }
    }
}
