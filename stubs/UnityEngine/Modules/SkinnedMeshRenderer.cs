// Stand-in for Unity's UnityEngine.SkinnedMeshRenderer: a Renderer that keeps its mesh.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set => m_Mesh = value;
        }
    }
}
