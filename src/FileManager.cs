using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class EffectConstruction
{
    public bool ShowSpawn => EffectId == EffectType.Spawn;
    public bool ShouldShowValueTarget
    {
        get
        {
            if (ShouldShowValueType())
            {
                EffectValueType valueType = Format;
                switch (valueType)
                {
                    case EffectValueType.PercentageOfInvoker:
                    case EffectValueType.PercentageOfTarget:
                        return EffectId != EffectType.Spawn;
                }
            }
            return false;
        }
    }
    private bool ShouldShowValue()
    {
        switch (EffectId)
        {
            case EffectType.Damage: return true;
            case EffectType.Heal: return true;
            case EffectType.Bless: return true;
            case EffectType.Curse: return true;
            case EffectType.Deflect: return false;
            case EffectType.Stealth: return false;
            case EffectType.Stun: return false;
            case EffectType.Taunt: return false;
            case EffectType.Spawn: return true;
            default: return true;
        }
    }

    private bool ShouldShowValueType()
    {
        switch (EffectId)
        {
            case EffectType.Damage: return true;
            case EffectType.Heal: return true;
            case EffectType.Bless: return true;
            case EffectType.Curse: return true;
            case EffectType.Deflect: return false;
            case EffectType.Stealth: return false;
            case EffectType.Stun: return false;
            case EffectType.Taunt: return false;
            case EffectType.Spawn: return false;
            default: return true;
        }
    }

    private bool ShouldShowTurns()
    {
        switch (EffectId)
        {
            case EffectType.Damage: return false;
            case EffectType.Heal: return false;
            case EffectType.Bless: return true;
            case EffectType.Curse: return true;
            case EffectType.Deflect: return false;
            case EffectType.Stealth: return false;
            case EffectType.Stun: return true;
            case EffectType.Taunt: return false;
            case EffectType.Spawn: return false;
            default: return true;
        }
    }
    public string effectId;
    public int value;
    public int turns = 1;
    public string format;
    public string targetStat;
    public List<string> spawnCreatures;
    public EffectValueType Format
    {
        get
        {
            switch (format)
            {
                case "value":
                    return EffectValueType.Value;
                case "percentageoftarget":
                    return EffectValueType.PercentageOfTarget;
                case "percentageofinvoker":
                    return EffectValueType.PercentageOfInvoker;
                default:
                    return EffectValueType.Value;
            }
        }
    }
    public EffectType EffectId
    {
        get
        {
            switch (effectId)
            {
                case "bless":
                    return EffectType.Bless;
                case "stealth":
                    return EffectType.Stealth;
                case "taunt":
                    return EffectType.Taunt;
                case "deflect":
                    return EffectType.Deflect;
                case "stun":
                    return EffectType.Stun;
                case "curse":
                    return EffectType.Curse;
                case "heal":
                    return EffectType.Heal;
                case "damage":
                    return EffectType.Damage;
                case "spawn":
                    return EffectType.Spawn;
                default:
                    return EffectType.None;
            }
        }
    }
    public AbilityStat valueTarget
    {
        get
        {
            switch (targetStat.ToLower())
            {
                case "damage":
                    return AbilityStat.Damage;
                case "hitpoints":
                    return AbilityStat.Hitpoints;
                default:
                    return AbilityStat.Damage;
            }
        }
    }

}

public class FileManager : MonoBehaviour
{
    public Database database;
    public static string RootDirectory => Application.persistentDataPath + "/Files";

    public const string ZeesDirectory = "zees";
    public const string TypesDirectory = "types";
    public const string AbilitiesDirectory = "abilities";
    public const string StatsDirectory = "stats";

    public bool IsDone { get; private set; }
    public async void Init(string url)
    {
        IsDone = false;

        await LogicFileDownloader.Init(url);

        Serialize();

        IsDone = true;
    }

    private void Serialize()
    {
        SerializeZees();
        SerializeTypes();
        SerializeAbilities();
    }

    private void SerializeZees()
    {
        foreach (var data in GetFiles<TorvonoServerData>(RootDirectory + "/" + ZeesDirectory))
        {
            var torvono = Database.Characters.GetCharacter(data.id);

            if (torvono != null)
            {
                torvono.serverStats = data;
               SetDirty(torvono);
            }
        }
    }

    private void ValidateTorvono(TorvonoData torvono)
    {
        torvono.serverStats.type = torvono.serverStats.type.ToLower();
    }

    private void SerializeTypes()
    {
        foreach (var data in GetFiles<TorvonoTypesData>(RootDirectory + "/" + TypesDirectory))
        {
            var type = Database.Characters.GetCharacterType(data.id);

            if (type != null)
            {
                type.serverStats = data;
                SetDirty(type);
            }
        }
    }

    private void SerializeAbilities()
    {
        foreach (var data in GetFiles<TorvonoAbilityData>(RootDirectory + "/" + AbilitiesDirectory))
        {
            var ability = Database.Characters.GetCombatAction(data.id);

            if (ability != null)
            {
                ability.serverData = data;
                ValidateAbility(ability);
               
                SetDirty(ability);
            }
        }
    }

    private void ValidateAbility(CombatAction ability)
    {
        ability.serverData.targetTeam = ability.serverData.targetTeam.ToLower();
        ability.serverData.targetType = ability.serverData.targetType.ToLower();

        for (int i = 0; i < ability.serverData.effects.Count; i++)
        {
            ability.serverData.effects[i].effectId = ability.serverData.effects[i].effectId.ToLower();
            ability.serverData.effects[i].targetStat = ability.serverData.effects[i].targetStat.ToLower();
            ability.serverData.effects[i].format = ability.serverData.effects[i].format.ToLower();
        }
    }

    public IEnumerable<T> GetFiles<T>(string directory)
    {
        return Directory.GetFiles(directory).Select(i => JsonUtility.FromJson<T>(System.IO.File.ReadAllText(i)));
    }

    [System.Serializable]
    public class ServerDataBase
    {
        public string id;

        public void Export(string group)
        {
            FileManager.Export(group, id, JsonUtility.ToJson(this));
        }
        public virtual void Import()
        {

        }
    }

    [System.Serializable]
    public class TorvonoServerData : ServerDataBase
    {
        public bool distributable;
        public bool isMob;
        public string type;
        public string[] abilities;
        public bool hasLowHealthTrigger;
        public string lowHealthTrigger;
        public int lowHealthTriggerPercentage;
        public string[] levels;

        public int GetHp(int level) { return int.Parse(levels[level-1].Split(',')[GetStatIndex("hp")]); }
        public int GetDamage(int level) { return int.Parse(levels[level-1].Split(',')[GetStatIndex("damage")]); }
        public int GetDefense(int level) { return int.Parse(levels[level-1].Split(',')[GetStatIndex("defense")]); }

        public static int GetStatIndex(string stat)
        {
            switch (stat)
            {
                case "hp":
                    return 0;
                case "damage":
                    return 1;
                case "defense":
                    return 2;
                default:
                    return -1;
            }
        }
    }


    [System.Serializable]
    public class TorvonoTypesData : ServerDataBase
    {
        public List<string> weakAgainst;
        public List<string> strongAgainst;
    }

    [System.Serializable]
    public class TorvonoStatsData : ServerDataBase
    {
        public int damage;
        public int defense;
        public int hitpoints;
    }

    [System.Serializable]
    public class TorvonoAbilityData : ServerDataBase
    {
        public string abilityName;
        public int manaCost;
        public string targetType;
        public string targetTeam;
        public List<EffectConstruction> effects;

        public TargetType Type
        {
            get
            {
                switch (targetType)
                {
                    case "self":
                        return TargetType.Self;
                    case "target":
                        return TargetType.Target;
                    case "all":
                        return TargetType.All;
                    default:
                        return TargetType.Target;
                }
            }
        }

        public TeamType Team
        {
            get
            {
                switch (targetTeam)
                {
                    case "same":
                        return TeamType.Same;
                    case "other":
                        return TeamType.Other;
                    default:
                        return TeamType.Other;
                }
            }
        }
    }

    private void SetDirty(Object asset)
    {
#if UNITY_EDITOR
        UnityEditor.EditorUtility.SetDirty(asset);
#endif
    }

    public static void Export(string folder, string filename, string json)
    {
        StreamWriter writer = new StreamWriter(GetJsonPath(folder, filename), false);
        writer.WriteLine(json);
        writer.Close();
    }

    private static string GetJsonPath(string folder, string fileName)
    {        
        var dataPath = "Assets/Resources/Data/";
        var folderPath = dataPath + folder;

        if (!Directory.Exists(folderPath)) 
        {
            Directory.CreateDirectory(folderPath);
        }

        return dataPath + folder+"/" + fileName + ".json";
    }
}
