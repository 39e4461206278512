// Stand-in for Unity's UnityEngine.ParticleSystem: no particles, but the timing of one: it plays (on enable when
// playOnAwake) for its duration at its simulation speed unless it loops, and once stopped it runs its stop action
// (Callback sends OnParticleSystemStopped to the object's scripts) on the next frame unless played again.
using System;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Update reads the flags that Play and Stop set. A non-looping system counts scaled time at
    /// its simulation speed and stops as soon as it reaches its duration, with no wait for live
    /// particles to die as in Unity.
    /// </summary>
    public class ParticleSystem : Component
    {
        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Looping = true;
        [SerializeField] private float m_SimulationSpeed = 1f;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private ParticleSystemStopAction m_StopAction;
        [SerializeField] private MinMaxGradient m_ColorOverLifetime = new MinMaxGradient(Color.white);

        private bool m_Playing;
        private bool m_StopActionPending;
        private float m_Time;

        public MainModule main => new MainModule(this);

        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        /// <summary>
        /// Only this system plays, whereas Unity's Play also plays child systems by default.
        /// </summary>
        public void Play()
        {
            if (!m_Playing)
            {
                m_Time = 0f;
            }
            m_Playing = true;
            m_StopActionPending = false;
        }

        public void Stop()
        {
            if (m_Playing)
            {
                m_Playing = false;
                m_StopActionPending = true;
            }
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            m_Playing = false;
            m_StopActionPending = false;
        }

        private void Update()
        {
            if (m_StopActionPending)
            {
                m_StopActionPending = false;
                RunStopAction();
                return;
            }
            if (m_Playing && !m_Looping)
            {
                m_Time += Time.deltaTime * m_SimulationSpeed;
                if (m_Time >= m_Duration)
                {
                    Stop();
                }
            }
        }

        private void RunStopAction()
        {
            switch (m_StopAction)
            {
                case ParticleSystemStopAction.Disable:
                    gameObject.SetActive(false);
                    break;
                case ParticleSystemStopAction.Destroy:
                    Destroy(gameObject);
                    break;
                case ParticleSystemStopAction.Callback:
                    foreach (MonoBehaviour script in gameObject.GetComponents<MonoBehaviour>())
                    {
                        MethodInfo message = script.GetType().GetMethod("OnParticleSystemStopped",
                            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                        message?.Invoke(script, null);
                    }
                    break;
            }
        }

        // Like Unity's module structs, a copy reads and writes its particle system's settings.
        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float duration => m_System.m_Duration;

            public float simulationSpeed
            {
                get => m_System.m_SimulationSpeed;
                set => m_System.m_SimulationSpeed = value;
            }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem m_System;

            internal ColorOverLifetimeModule(ParticleSystem system)
            {
                m_System = system;
            }

            public MinMaxGradient color
            {
                get => m_System.m_ColorOverLifetime;
                set => m_System.m_ColorOverLifetime = value;
            }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            /// <summary>
            /// Only one colour is kept, whereas Unity's gradient also has modes and gradients.
            /// </summary>
            [SerializeField] private Color m_Color;

            public MinMaxGradient(Color color)
            {
                m_Color = color;
            }
        }
    }
}
