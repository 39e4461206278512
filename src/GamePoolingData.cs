/*
 * Lists prefabs to pool, each with a string id and an initial count. Id simply returns genericId,
 * so both name the same key.
 */
using UnityEngine;
using System;

[CreateAssetMenu(fileName = "[Container]ObjectPooling", menuName = "Containers/Pooling", order = 1)]
public class GamePoolingData : ScriptableObject
{
    public PoolingDataContainer[] Objects;
}


[Serializable]
public struct PoolingDataContainer
{
    public string genericId;
    public int initialAmount;
    public GameObject Prefab;
    public string Id { 
        get
        {
            return genericId;
        }
    }
}
