using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dictionary the serializer can keep: keys and values are stored as two lists of the same
/// length, the value at a key's index belonging to it.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue>
{
    [SerializeField] private List<TKey> keys = new List<TKey>();
    [SerializeField] private List<TValue> values = new List<TValue>();

    public bool ContainsKey(TKey key)
    {
        return keys.Contains(key);
    }

    public TValue this[TKey key] => values[keys.IndexOf(key)];
}
