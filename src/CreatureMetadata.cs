using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// One creature as it is saved and sent: which character it is, its level, evolution, experience
/// and attributes. Its stats are read from the character's server stats at its level, raised by
/// its attributes.
/// </summary>
[Serializable]
public class CreatureMetadata
{
    private const int MaxEvolution = 3;
    private const int AttributeSlots = 4;
    private const int CompactNameLength = 12;

    [Serializable]
    public class CreatureBuildSettings
    {
        public string uniqueId;
        public string prefferedCreatureId;
        public string prefferedType;
        public int prefferedLevel;
        public int prefferedEvolution;
        public bool noRandom;
        public bool isBot;
        public bool includeDungeonMobs;
        public bool onlyDistributables;
    }

    [Serializable]
    public class Attribute
    {
        public string stat;
        public int rarity;

        /// <summary>
        /// The stat bonus as a fraction: 5% at rarity 0 and 5% more for each rarity step.
        /// </summary>
        public float Amount => (rarity + 1) * 0.05f;
    }

    [Serializable]
    public class Stats
    {
        public int speed;
    }

    public string id;
    public string name;
    public string type;
    public string visual;
    public int level;
    public int evolution;
    public int experience;
    public bool isBoss;
    public bool isBot;
    public Attribute[] attributes;
    public Stats stats;

    /// <summary>
    /// A preferred creature id is taken as it is. Otherwise the character is drawn from the
    /// database, keeping only distributables or leaving out dungeon mobs as asked, and only the
    /// preferred type when one is given. Without a preferred evolution, the level decides it.
    /// </summary>
    public CreatureMetadata(CreatureBuildSettings settings)
    {
        TorvonoData character = string.IsNullOrEmpty(settings.prefferedCreatureId)
            ? PickCharacter(settings)
            : Database.Characters.GetCharacter(settings.prefferedCreatureId);

        id = settings.uniqueId;
        name = SandboxHelper.GetRandomCreatureName();
        type = character.serverStats.type;
        visual = character.id;
        isBoss = character.isBoss;
        isBot = settings.isBot;
        level = Mathf.Clamp(settings.prefferedLevel, 1, Settings.maxLevel);
        evolution = settings.prefferedEvolution > 0 ? Mathf.Min(settings.prefferedEvolution, MaxEvolution) : EvolutionAtLevel(level);
        stats = new Stats { speed = Mathf.RoundToInt(character.Speed * 10f) };
        attributes = new Attribute[AttributeSlots];

        if (!settings.noRandom)
        {
            var availableStats = Database.Characters.availableStats;

            for (int i = 0; i < attributes.Length; i++)
            {
                attributes[i] = new Attribute { stat = availableStats[UnityEngine.Random.Range(0, availableStats.Count)] };
            }

            // Each evolution past the first raises one attribute, as evolving does.
            for (int i = 1; i < evolution; i++)
            {
                attributes[UnityEngine.Random.Range(0, attributes.Length)].rarity++;
            }
        }
    }

    private static SandboxSettings Settings => Database.Sandbox.Settings;

    private static TorvonoData PickCharacter(CreatureBuildSettings settings)
    {
        var pool = Database.Characters.characters.Where(find =>
            !find.isBoss
            && (!settings.onlyDistributables || find.serverStats.distributable)
            && (settings.includeDungeonMobs || !find.isMob)
            && (string.IsNullOrEmpty(settings.prefferedType) || find.serverStats.type == settings.prefferedType)).ToList();

        return pool[UnityEngine.Random.Range(0, pool.Count)];
    }

    private static int EvolutionAtLevel(int level)
    {
        if (level >= Settings.evolveTarget2)
        {
            return 3;
        }

        return level >= Settings.evolveTarget1 ? 2 : 1;
    }

    public string BodyId => visual;
    public TorvonoData Body => Database.Characters.GetCharacter(BodyId);
    public CharacterType CharacterTypeData => Database.Characters.GetCharacterType(type);
    public CombatAction AbilityData => Body.GetAbility(evolution);
    public string Ability => AbilityData.serverData.id;

    public string CompactName => name.Length <= CompactNameLength ? name : name.Substring(0, CompactNameLength - 2) + "..";

    public bool IsBoss => isBoss;

    /// <summary>
    /// Experience counts within the current level; levelling up starts it again from zero.
    /// </summary>
    public int TargetExperience => level * Settings.targetExperienceMultiplier;
    public bool EnoughExperienceToLevelUp => experience >= TargetExperience;
    public bool HasNotReachedMaxLevel => level < Settings.maxLevel;

    /// <summary>
    /// The price table is by level; levels past its end pay its last price.
    /// </summary>
    public int LevelUpPrice => Settings.LevelUpPrince[Mathf.Min(level, Settings.LevelUpPrince.Length) - 1];

    public bool HasReachedMaxEvolution => evolution >= MaxEvolution;
    public bool CanEvolve => !HasReachedMaxEvolution && level >= (evolution == 1 ? Settings.evolveTarget1 : Settings.evolveTarget2);

    /// <summary>
    /// The stat getters count the attributes whose slot the mask shows, or every attribute
    /// without a mask.
    /// </summary>
    public int GetHitpoints(bool[] attributesMask = null)
    {
        return Raise(Body.GetHitpoints(level), "hitpoints", attributesMask);
    }

    public int GetDamage(bool[] attributesMask = null)
    {
        return Raise(Body.GetDamage(level), "damage", attributesMask);
    }

    public int GetDefense(bool[] attributesMask = null)
    {
        return Raise(Body.GetDefense(level), "defense", attributesMask);
    }

    /// <summary>
    /// Chance out of 10000 of a critical hit, or of a dodge when attacked.
    /// </summary>
    public int GetKarma(bool[] attributesMask = null)
    {
        return Mathf.RoundToInt(AttributeBonus("karma", attributesMask) * 10000f);
    }

    public float GetSpeed(bool[] attributesMask = null)
    {
        return stats.speed * (1f + AttributeBonus("speed", attributesMask));
    }

    private int Raise(int value, string stat, bool[] attributesMask)
    {
        return Mathf.CeilToInt(value * (1f + AttributeBonus(stat, attributesMask)));
    }

    private float AttributeBonus(string stat, bool[] attributesMask)
    {
        float bonus = 0f;

        for (int i = 0; i < attributes.Length; i++)
        {
            if (attributes[i] != null && attributes[i].stat == stat && (attributesMask == null || attributesMask[i]))
            {
                bonus += attributes[i].Amount;
            }
        }

        return bonus;
    }
}
