using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;
using Com.TheFallenGames.OSA.DataHelpers;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Torvono.Lists {
    /// <summary>
    /// Virtualized list of character rows. Items are views reused as they scroll.
    /// </summary>
    public class CharacterGridListAdapter : OSA<BaseParamsWithPrefab, MyListItemViewsHolder> {
        // Helper that stores data and notifies the adapter when items count changes
        // Can be iterated and can also have its elements accessed by the [] operator
        public SimpleDataHelper<CharacterGridListItemData> Data { get; private set; }

        bool didInit;
        protected override void Start() {
            base.Start();
        }

        protected override MyListItemViewsHolder CreateViewsHolder(int itemIndex) {
            var instance = new MyListItemViewsHolder();
            instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex);
            return instance;
        }

        // This is called anytime a previously invisible item become visible, or after it's created,
        // or when anything that requires a refresh happens
        // Here you bind the data from the model to the item's views
        protected override void UpdateViewsHolder(MyListItemViewsHolder newOrRecycled) {
            // Odd and even rows get different horizontal offsets for a staggered look.
            var isOdd = newOrRecycled.ItemIndex % 2 != 0;

            if (isOdd) {
                newOrRecycled.gridItem.contentOffset.anchoredPosition = new Vector2(-140f, 0f);
            }
            else {
                newOrRecycled.gridItem.contentOffset.anchoredPosition = new Vector2(-45f, 0f);
            }

            var itemData = Data[newOrRecycled.ItemIndex];

            // Creature data takes priority over item data. A row with neither is shown as empty.
            if (itemData.creatureMetas != null) {
                newOrRecycled.gridItem.Initialize(itemData.creatureMetas, isOdd);
            }
            else if(itemData.itemsData != null) {
                newOrRecycled.gridItem.Initialize(itemData.itemsData, isOdd);
            }
            else {
                newOrRecycled.gridItem.InitAsEmpty(isOdd);
            }
        }

        /// <summary>
        /// Data is created on the first insert, so RemoveItemsFrom and SetItems fail until
        /// AddItemsAt has been called once.
        /// </summary>
        public void AddItemsAt(int index, IList<CharacterGridListItemData> items) {
            if (!didInit) {
                Data = new SimpleDataHelper<CharacterGridListItemData>(this);
                didInit = true;
            }
            Data.InsertItems(index, items);
        }

        public void RemoveItemsFrom(int index, int count) {
            Data.RemoveItems(index, count);
        }

        public void SetItems(IList<CharacterGridListItemData> items) {
            Data.ResetItems(items);
        }

        void RetrieveDataAndUpdate(int count) {
            StartCoroutine(FetchMoreItemsFromDataSourceAndUpdate(count));
        }

        /// <summary>
        /// Appends count blank entries after half a second. They show as empty rows.
        /// </summary>
        IEnumerator FetchMoreItemsFromDataSourceAndUpdate(int count) {
            yield return new WaitForSeconds(0.5f);

            var newItems = new CharacterGridListItemData[count];
            for (int i = 0; i < count; i++) {
                var itemData = new CharacterGridListItemData();
                newItems[i] = itemData;
            }

            OnDataRetrieved(newItems);
        }

        void OnDataRetrieved(CharacterGridListItemData[] newItems) {
            Data.InsertItemsAtEnd(newItems);
        }
    }
}
