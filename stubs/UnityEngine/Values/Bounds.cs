// Stand-in for Unity's UnityEngine.Bounds: an axis-aligned box; only its size is kept.
namespace UnityEngine
{
    [System.Serializable]
    public struct Bounds
    {
        public Vector3 size;
    }
}
