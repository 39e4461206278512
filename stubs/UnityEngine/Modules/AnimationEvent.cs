// Stand-in for Unity's UnityEngine.AnimationEvent: a clip's call, by method name, at a time in the clip.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }
}
