// Stand-in for Optimized ScrollView Adapter's BaseParamsWithPrefab: the list's content parent and item prefab, set in the asset.
using System;
using UnityEngine;

namespace Com.TheFallenGames.OSA.CustomParams
{
    [Serializable]
    public class BaseParamsWithPrefab
    {
        public RectTransform Content;
        public RectTransform ItemPrefab;
    }
}
