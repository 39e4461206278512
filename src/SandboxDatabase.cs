/*
 * Holds the sandbox game's dungeon assets, level brackets, spawn points, daily task metadata and
 * tuning settings, plus the serializable data types they are built from. ActiveDungeon finds the
 * dungeon named in Settings.activeDungeon by id each time it is read. CustomEnemies and Boss look
 * up character ids through Database.Characters on each access. Lookups return the first match, or
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "Sandbox Database", menuName = "Scriptable objects/Database/Sandbox", order = 0)]
public class SandboxDatabase : ScriptableObject 
{
    public SandboxSettings Settings;
    public List<Dungeon> Dungeons;
    public List<DungeonBracket> DungeonBrackets;
    public List<Vector3> spawnPoints;
    public List<DailyQuestsManager.DailyTaskMeta> DailyTaskMetas;

    public Dungeon ActiveDungeon 
    {  
        get 
        {
            // Looked up again on every read, so a change to Settings.activeDungeon takes effect at
            // once. Returns null if no dungeon config has that id.
            return GetDungeonData(Settings.activeDungeon);    
        } 
    }

    public Dungeon GetDungeonData(string id) 
    {
        return Dungeons.FirstOrDefault(find => find.config.dungeonId == id);
    }

    public DailyQuestsManager.DailyTaskMeta GetDailyTaskMeta(string id) 
    {
        return DailyTaskMetas.FirstOrDefault(find => find.id == id);
    }

    [Serializable]
    public class WrapperForBrackets 
    {
        public List<DungeonBracket> Bracekts;
    }

    /// <summary>
    /// JsonUtility cannot serialize a bare list as the root object, so the brackets are wrapped in
    /// a class field before being written to the error log.
    /// </summary>
    public void BracektsToJson() 
    {
        Debug.LogError(JsonUtility.ToJson(new WrapperForBrackets() {
            Bracekts = DungeonBrackets
        }));
    }
}


[Serializable]
public class DungeonStage 
{
    public List<CreatureMetadata> creatures;

    public void AddCreature() 
    {
        // Creates the list when it is missing, so adding works on a stage whose list was never
        // assigned.
        if (creatures == null) 
        {
            creatures = new List<CreatureMetadata>();
        }

        var settings = new CreatureMetadata.CreatureBuildSettings();
        // Each creature gets a fresh GUID string as its unique id.
        settings.uniqueId = Guid.NewGuid().ToString();
        creatures.Add(new CreatureMetadata(settings));
    }
}

[Serializable]
public class DungeonConfig 
{
    public string dungeonId;
    public string dungeonName;
    public List<DungeonInfo> DungeonsList;
    public List<string> enemies;
}

[Serializable]
public class DungeonInfo {
    public List<DungeonInfoPredefined> predefinedTiles;
    public int TotalTiles => predefinedTiles.Count;

    /// <summary>
    /// Returns null when the tile list is missing or the index is at or past the count. For
    /// example, index 5 with 5 tiles returns null.
    /// </summary>
    public DungeonInfoPredefined GetTile(int stageIndex) 
    {
        if (predefinedTiles == null) 
        {
            return null;
        }

        if (stageIndex >= predefinedTiles.Count) 
        {
            return null;
        }

        return predefinedTiles[stageIndex];
    }

    public bool ContainsBoss() 
    {
        for (var i = 0; i < predefinedTiles.Count; i++) 
        {
            // A tile counts as a boss tile when its boss id is not empty.
            if (!string.IsNullOrEmpty(predefinedTiles[i].boss)) 
            {
                return true;
            }
        }

        return false;
    }

    public string FirstTileVisual() {
        return predefinedTiles[0].tileVisual;
    }
}

[Serializable]
public class DungeonEnemyMeta 
{
    public TorvonoData torvono;
    /// <summary>
    /// The editor limits both values to the range 0 to 1.
    /// </summary>
    [Range(0f, 1f)] public float startStageIndex;
    [Range(0f, 1f)] public float startTileIndex;
}

[Serializable]
public class DungeonInfoPredefined
{
    public int minEnemies;
    public int maxEnemies;
    public string tileVisual;
    public string customEnemies;
    public string boss;
    public List<int> bracketLevels;

    /// <summary>
    /// Splits the comma-separated id string, drops empty pieces and looks each id up, so "a,,b"
    /// yields two lookups. Ids are not trimmed, so a space after a comma becomes part of the id.
    /// </summary>
    public TorvonoData[] CustomEnemies => customEnemies.Split(",", StringSplitOptions.None).Where(find => !string.IsNullOrEmpty(find)).Select(find => Database.Characters.GetCharacter(find)).ToArray();

    public TorvonoData Boss => Database.Characters.GetCharacter(boss);
}

[Serializable]
public class DungeonBracket 
{
    public int minLevel;
    public int maxLevel;
    public int[] exp;
    public int[] secondary;
}

[Serializable]
public class SandboxSettings
{
    public string activeDungeon;
    [Tooltip("How much it costs to evolve a creature")]
    public int evolvePrice = 1000;
    [Tooltip("How much it costs to create new creature")]
    public int createPrice = 100;
    public int[] ExpRequirement;
    public int[] LevelUpPrince;
    [Tooltip("Maximum level at any evolution")]
    public int maxLevel = 99;
    [Tooltip("How many levels you need to get to 2. evolution")]
    public int evolveTarget1 = 30;
    [Tooltip("How many levels you need to get to 3. evolution")]
    public int evolveTarget2 = 50;
    [Tooltip("Formula multiplier to calculate next levelup target experience")]
    public int targetExperienceMultiplier = 1000;
    [Tooltip("experience cap when killing stronger enemy mobs. for example killing lvl 10 mob with 1 lvl mob will give you maximum 10x bonus, not 11x")]
    public float maximumExperienceRatio = 10f;
    [Tooltip("experience you get when killing lvl3 creature , with your lvl 3 creature")]
    public int defaultCreatureExperience = 500;
    public int warmupTime = 10;
    public int actionTime = 60;
    public int animationTime = 20;
    
    /// <summary>
    /// In play mode, finds every CombatCreatureController in the scene and calls SetSize on each.
    /// Outside play mode it does nothing.
    /// </summary>
    public void OnValueChange() 
    {
        if (Application.isPlaying) 
        {
            var controller = GameObject.FindObjectsOfType<CombatCreatureController>();
            foreach (var item in controller) 
            {
                item.SetSize();
            }
        }
    }
}
