// Stand-in for Unity's UnityEngine.AnimationClip: a blank clip that has only its name.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }
}
