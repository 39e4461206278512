// Stand-in for Optimized ScrollView Adapter's IOSA: what a data helper tells its adapter when the items change.
namespace Com.TheFallenGames.OSA.Core
{
    public interface IOSA
    {
        void InsertItems(int index, int itemsCount);
        void RemoveItems(int index, int itemsCount);
        void ResetItems(int itemsCount);
    }
}
