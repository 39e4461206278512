// Stand-in for Unity's UnityEngine.Ray: nothing traces it (no physics here).
namespace UnityEngine
{
    public struct Ray
    {
    }
}
