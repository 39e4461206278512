// Stand-in for Optimized ScrollView Adapter's OSA base class: keeps one views holder per item (no recycling), each
// item below the one before it in the content, and a normalized scroll position.
using System.Collections.Generic;
using UnityEngine;

namespace Com.TheFallenGames.OSA.Core
{
    public abstract class OSA<TParams, TItemViewsHolder> : MonoBehaviour, IOSA
        where TItemViewsHolder : BaseItemViewsHolder
    {
        [SerializeField]
        protected TParams _Params;

        private readonly List<TItemViewsHolder> _views = new List<TItemViewsHolder>();
        private int _itemsCount;
        private bool _initialized;

        // 1 is the start of the list, 0 its end.
        private double _normalizedPosition = 1d;
        private bool _scrolling;
        private double _scrollFrom;
        private double _scrollTo;
        private float _scrollDuration;
        private float _scrollElapsed;

        public bool IsDragging => false;

        public Vector2 Velocity => Vector2.zero;

        protected virtual void Start()
        {
            Init();
        }

        protected virtual void Update()
        {
            if (!_scrolling)
                return;
            _scrollElapsed += Time.unscaledDeltaTime;
            float t = _scrollDuration > 0f ? System.Math.Min(_scrollElapsed / _scrollDuration, 1f) : 1f;
            _normalizedPosition = _scrollFrom + (_scrollTo - _scrollFrom) * t;
            if (t >= 1f)
                _scrolling = false;
        }

        /// <summary>Builds the views of the items added so far; later changes update the views at once.</summary>
        public void Init()
        {
            if (_initialized)
                return;
            _initialized = true;
            for (int i = 0; i < _itemsCount; i++)
                _views.Add(CreateViewsHolder(i));
            Refresh(0);
        }

        protected abstract TItemViewsHolder CreateViewsHolder(int itemIndex);

        protected abstract void UpdateViewsHolder(TItemViewsHolder newOrRecycled);

        public double GetNormalizedPosition() => _normalizedPosition;

        public void SetNormalizedPosition(double normalizedPosition)
        {
            _scrolling = false;
            _normalizedPosition = System.Math.Max(0d, System.Math.Min(1d, normalizedPosition));
        }

        /// <summary>Scrolls over duration seconds until the item is at the viewport's start; false when there is no such item.</summary>
        public bool SmoothScrollTo(int itemIndex, float duration, float normalizedOffsetFromViewportStart, float normalizedPositionOfItemPivotToUse)
        {
            if (itemIndex < 0 || itemIndex >= _itemsCount)
                return false;
            _scrollFrom = _normalizedPosition;
            _scrollTo = _itemsCount > 1 ? 1d - (double)itemIndex / (_itemsCount - 1) : 1d;
            _scrollDuration = duration;
            _scrollElapsed = 0f;
            _scrolling = true;
            return true;
        }

        public bool IsAnyAnimationRunning() => _scrolling;

        void IOSA.InsertItems(int index, int itemsCount)
        {
            _itemsCount += itemsCount;
            if (!_initialized)
                return;
            for (int i = 0; i < itemsCount; i++)
                _views.Insert(index + i, CreateViewsHolder(index + i));
            Refresh(index);
        }

        void IOSA.RemoveItems(int index, int itemsCount)
        {
            _itemsCount -= itemsCount;
            if (!_initialized)
                return;
            for (int i = index; i < index + itemsCount; i++)
                Destroy(_views[i].root.gameObject);
            _views.RemoveRange(index, itemsCount);
            Refresh(index);
        }

        void IOSA.ResetItems(int itemsCount)
        {
            _itemsCount = itemsCount;
            if (!_initialized)
                return;
            foreach (TItemViewsHolder views in _views)
                Destroy(views.root.gameObject);
            _views.Clear();
            for (int i = 0; i < itemsCount; i++)
                _views.Add(CreateViewsHolder(i));
            Refresh(0);
        }

        // Items from index on get their new index, their place among the content's children, and their data.
        private void Refresh(int index)
        {
            for (int i = index; i < _views.Count; i++)
            {
                TItemViewsHolder views = _views[i];
                views.ItemIndex = i;
                views.root.SetSiblingIndex(i);
                views.root.anchoredPosition = new Vector2(views.root.anchoredPosition.x, -i * views.root.rect.height);
                UpdateViewsHolder(views);
            }
        }
    }
}
