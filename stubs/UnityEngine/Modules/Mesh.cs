// Stand-in for Unity's UnityEngine.Mesh: a blank mesh that has only its name.
namespace UnityEngine
{
    public class Mesh : Object
    {
    }
}
