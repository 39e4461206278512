// Stand-in for Unity's UnityEngine.AudioDataLoadState.
namespace UnityEngine
{
    public enum AudioDataLoadState
    {
        Unloaded,
        Loaded,
        Failed
    }
}
