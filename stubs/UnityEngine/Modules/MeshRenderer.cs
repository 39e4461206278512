// Stand-in for Unity's UnityEngine.MeshRenderer: a Renderer with nothing of its own.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
