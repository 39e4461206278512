// Stand-in for Unity's UnityEngine.Bounds: an axis-aligned box given by centre and size.
namespace UnityEngine
{
    [System.Serializable]
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }
    }
}
