using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A creature's body for one evolution: the prefab to show and the meshes its attribute slots
/// wear, by stat and rarity.
/// </summary>
[CreateAssetMenu(fileName = "Body", menuName = "Scriptable objects/Characters/Body", order = 2)]
public class Body : ScriptableObject
{
    [Serializable]
    public class AttributeSlot
    {
        [Tooltip("One entry per stat, in CharacterDatabase.availableStats order")]
        public List<StatMeshes> stats;
    }

    [Serializable]
    public class StatMeshes
    {
        [Tooltip("One mesh per rarity; rarities past the end wear the last one")]
        public List<Mesh> rarities;
    }

    public GameObject prefab;
    public List<AttributeSlot> attributeSlots;

    public Mesh GetAttributeMesh(int slot, int statIndex, int rarity)
    {
        List<Mesh> meshes = attributeSlots[slot].stats[statIndex].rarities;
        return meshes[Mathf.Min(rarity, meshes.Count - 1)];
    }
}
