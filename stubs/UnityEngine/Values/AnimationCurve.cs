// Stand-in for Unity's UnityEngine.AnimationCurve: keys evaluated by straight lines between them, held flat past the ends.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] m_Curve = new Keyframe[0];

        // Keys are in time order; an empty curve gives 0.
        public float Evaluate(float time)
        {
            var k = m_Curve;
            if (k == null || k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            for (int i = 1; i < k.Length; i++)
            {
                if (time < k[i].time)
                {
                    float t = (time - k[i - 1].time) / (k[i].time - k[i - 1].time);
                    return k[i - 1].value + (k[i].value - k[i - 1].value) * t;
                }
            }
            return k[k.Length - 1].value;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
    }
}
