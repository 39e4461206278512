// Stand-in for Unity's UnityEngine.AudioRolloffMode.
namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic
    }
}
