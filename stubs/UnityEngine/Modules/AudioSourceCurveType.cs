// Stand-in for Unity's UnityEngine.AudioSourceCurveType.
namespace UnityEngine
{
    public enum AudioSourceCurveType
    {
        CustomRolloff,
        SpatialBlend,
        ReverbZoneMix,
        Spread
    }
}
