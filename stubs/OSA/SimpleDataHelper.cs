// Stand-in for Optimized ScrollView Adapter's SimpleDataHelper: holds a list's items and tells the adapter of each change.
using System.Collections.Generic;
using Com.TheFallenGames.OSA.Core;

namespace Com.TheFallenGames.OSA.DataHelpers
{
    public class SimpleDataHelper<T>
    {
        private readonly IOSA _adapter;
        private readonly List<T> _items = new List<T>();

        public SimpleDataHelper(IOSA iAdapter)
        {
            _adapter = iAdapter;
        }

        public int Count => _items.Count;

        public T this[int index] => _items[index];

        public void InsertItems(int index, IList<T> models)
        {
            _items.InsertRange(index, models);
            _adapter.InsertItems(index, models.Count);
        }

        /// <summary>
        /// freezeEndEdge is ignored here; in OSA it keeps the list's end edge still while items go
        /// in at the start.
        /// </summary>
        public void InsertItemsAtStart(IList<T> models, bool freezeEndEdge) => InsertItems(0, models);

        public void InsertItemsAtEnd(IList<T> models) => InsertItems(_items.Count, models);

        public void RemoveItems(int index, int count)
        {
            _items.RemoveRange(index, count);
            _adapter.RemoveItems(index, count);
        }

        public void ResetItems(IList<T> models)
        {
            _items.Clear();
            _items.AddRange(models);
            _adapter.ResetItems(models.Count);
        }
    }
}
