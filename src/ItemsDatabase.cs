/*
 * Holds the item list and a reward prefab. Both lookups return the first matching item, or null
 * when none matches, so duplicate types or ids resolve to the earliest entry.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Random=UnityEngine.Random;

[CreateAssetMenu(fileName = "[Database] Items", menuName = "Scriptable objects/[Database] Items", order = 1)]
public class ItemsDatabase : ScriptableObject
{
    public List<ItemData> Items;
    public UIReward rewardPrefab;

    public ItemData GetItemByType(ItemType itemType)
    {
        return Items.FirstOrDefault(find=> find.itemType == itemType);
    }
    
    public ItemData GetItemById(string itemId)
    {
        return Items.FirstOrDefault(find=> find.itemId == itemId);
    }
}
