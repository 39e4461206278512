// Stand-in for Unity's UnityEngine.AudioDataLoadState.
namespace UnityEngine
{
    public enum AudioDataLoadState
    {
        Unloaded,
        Loading,
        Loaded,
        Failed
    }
}
