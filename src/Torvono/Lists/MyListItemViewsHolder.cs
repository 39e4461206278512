using Com.TheFallenGames.OSA.Core;

namespace Torvono.Lists {
    /// <summary>
    /// Binds the CharacterGridItem component on the recycled grid row root.
    /// </summary>
    public class MyListItemViewsHolder : BaseItemViewsHolder {
        public CharacterGridItem gridItem;

        public override void CollectViews() {
            base.CollectViews();

            gridItem = root.GetComponent<CharacterGridItem>();
        }
    }
}
