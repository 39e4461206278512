// Stand-in for Unity's UnityEngine.Audio.AudioMixer: keeps the value of each exposed parameter (nothing is mixed).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            m_Parameters[name] = value;
            return true;
        }

        // A parameter never set reads 0 (0 dB, a mixer's default level).
        public bool GetFloat(string name, out float value)
        {
            m_Parameters.TryGetValue(name, out value);
            return true;
        }
    }
}
