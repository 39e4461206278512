// Stand-in for Unity's UnityEngine.UI.LayoutRebuilder: there is no layout here, so a rebuild has nothing to do.
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
