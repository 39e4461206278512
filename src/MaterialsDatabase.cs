/*
 * Maps string ids to character materials, matching integer ids as decimal strings. Unlike the
 * color palettes, a missing id yields null rather than a default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Materials Database", menuName = "Scriptable objects/Database/Materials", order = 0)]
public class MaterialsDatabase : ScriptableObject
{
    [Serializable]
    public class MaterialIdPair 
    {
        public string id;
        public Material material;
    }
    
    [Serializable]
    public class Pallete
    {
        public List<MaterialIdPair> items;

        public Material GetMaterial(int id) 
        {
            return GetMaterial(id.ToString());
        }

        public Material GetMaterial(string id)
        {
            var material = items.Find(i => i.id == id);
            return material?.material;
        }
    }

    public Pallete CharacterMaterials;
}
