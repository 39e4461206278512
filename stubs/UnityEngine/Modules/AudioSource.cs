// Stand-in for Unity's UnityEngine.AudioSource: makes no sound but keeps its settings and plays by the clock:
// after Play it is playing for the rest of its clip's length (until stopped, if it loops).
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>
    /// Playback is kept as a start time on the unscaled clock while playing, and as a stored
    /// position while stopped. Settle runs from time and Play and turns a clip that has played out
    /// into a stop. The position moves one second per real second, whereas Unity's also follows the
    /// source's pitch, which this stub does not have.
    /// </summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private float m_SpatialBlend;
        [SerializeField] private float m_MinDistance = 1f;
        [SerializeField] private float m_MaxDistance = 500f;
        [SerializeField] private AudioRolloffMode m_RolloffMode = AudioRolloffMode.Logarithmic;
        [SerializeField] private AudioMixerGroup m_OutputAudioMixerGroup;
        [SerializeField] private AnimationCurve m_CustomRolloffCurve;
        [SerializeField] private AnimationCurve m_SpatialBlendCurve;
        [SerializeField] private AnimationCurve m_ReverbZoneMixCurve;
        [SerializeField] private AnimationCurve m_SpreadCurve;

        private bool m_Playing;
        private float m_StartTime;
        private float m_Position;

        // Audio runs in real time, whatever the time scale.
        private static float Now => Time.unscaledTime;

        private float Length => m_Clip != null ? m_Clip.length : 0f;

        public AudioClip clip
        {
            get => m_Clip;
            set
            {
                // Giving a playing source another clip stops it.
                m_Playing = false;
                m_Position = 0f;
                m_Clip = value;
            }
        }

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Math.Clamp(value, 0f, 1f);
        }

        public bool loop
        {
            get => m_Loop;
            set => m_Loop = value;
        }

        public bool playOnAwake
        {
            get => m_PlayOnAwake;
            set => m_PlayOnAwake = value;
        }

        public float spatialBlend
        {
            get => m_SpatialBlend;
            set => m_SpatialBlend = Math.Clamp(value, 0f, 1f);
        }

        public float minDistance
        {
            get => m_MinDistance;
            set => m_MinDistance = value;
        }

        public float maxDistance
        {
            get => m_MaxDistance;
            set => m_MaxDistance = value;
        }

        public AudioRolloffMode rolloffMode
        {
            get => m_RolloffMode;
            set => m_RolloffMode = value;
        }

        public AudioMixerGroup outputAudioMixerGroup
        {
            get => m_OutputAudioMixerGroup;
            set => m_OutputAudioMixerGroup = value;
        }

        public bool isPlaying => m_Playing && Length > 0f && (m_Loop || Now - m_StartTime < Length);

        // The playback position in seconds; a stopped source starts from here on Play.
        public float time
        {
            get
            {
                Settle();
                if (!m_Playing)
                {
                    return m_Position;
                }
                float elapsed = Now - m_StartTime;
                return m_Loop ? elapsed % Length : elapsed;
            }
            set
            {
                Settle();
                if (m_Playing)
                {
                    m_StartTime = Now - value;
                }
                else
                {
                    m_Position = value;
                }
            }
        }

        // Playing again restarts the clip.
        public void Play()
        {
            Settle();
            m_StartTime = Now - (m_Playing ? 0f : m_Position);
            m_Position = 0f;
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Position = 0f;
        }

        // A clip that has played to its end leaves the source stopped at the start.
        private void Settle()
        {
            if (m_Playing && !isPlaying)
            {
                Stop();
            }
        }

        public AnimationCurve GetCustomCurve(AudioSourceCurveType type)
        {
            switch (type)
            {
                case AudioSourceCurveType.CustomRolloff:
                    return m_CustomRolloffCurve;
                case AudioSourceCurveType.SpatialBlend:
                    return m_SpatialBlendCurve;
                case AudioSourceCurveType.ReverbZoneMix:
                    return m_ReverbZoneMixCurve;
                default:
                    return m_SpreadCurve;
            }
        }

        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve)
        {
            switch (type)
            {
                case AudioSourceCurveType.CustomRolloff:
                    m_CustomRolloffCurve = curve;
                    break;
                case AudioSourceCurveType.SpatialBlend:
                    m_SpatialBlendCurve = curve;
                    break;
                case AudioSourceCurveType.ReverbZoneMix:
                    m_ReverbZoneMixCurve = curve;
                    break;
                default:
                    m_SpreadCurve = curve;
                    break;
            }
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake && m_Clip != null)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }
    }
}
