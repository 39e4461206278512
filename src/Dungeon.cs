/*
 * Stores one dungeon's configuration as an asset and can write it as JSON to the error log.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Dungeon", menuName = "Scriptable objects/Dungeon Construction", order = 1)]
public class Dungeon : ScriptableObject
{
    public DungeonConfig config;

    public void ToJson() 
    {
        Debug.LogError(JsonUtility.ToJson(config));
    }
}
