// Stand-in for Unity's UnityEngine.UI.VerticalLayoutGroup: stacks its active children one under the other from
// its top left, in sibling order, each as high as its rect (no padding, spacing or child sizing).
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : MonoBehaviour
    {
        // Unity lays a canvas out before it renders; here, after each frame's Update calls.
        private void LateUpdate()
        {
            Rect area = ((RectTransform)transform).rect;
            float top = area.y + area.height;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf || !(child is RectTransform item))
                    continue;
                Rect own = item.rect;
                item.localPosition = new Vector3(area.x - own.x, top - own.y - own.height, item.localPosition.z);
                top -= own.height;
            }
        }
    }
}
