// Stand-in for Optimized ScrollView Adapter's BaseItemViewsHolder: one item's view, instantiated from the item prefab.
using UnityEngine;

namespace Com.TheFallenGames.OSA.Core
{
    public class BaseItemViewsHolder
    {
        public RectTransform root;

        public int ItemIndex { get; set; }

        public void Init(RectTransform rootPrefab, RectTransform parent, int itemIndex, bool activateRootGameObject = true, bool callCollectViews = true)
        {
            root = Object.Instantiate(rootPrefab, parent);
            if (activateRootGameObject)
                root.gameObject.SetActive(true);
            ItemIndex = itemIndex;
            if (callCollectViews)
                CollectViews();
        }

        /// <summary>Finds the views on root; holders override it.</summary>
        public virtual void CollectViews()
        {
        }
    }
}
