// Stand-in for Unity's UnityEngine.UI.HorizontalLayoutGroup: marks an object whose children are laid out in a row (no layout is computed).
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : MonoBehaviour
    {
    }
}
