/*
 * Checks the game's data model against the loaded Database: building and leveling a creature, a
 * first-start save round trip, localization, FileManager filling balance data, and balance export.
 * The constructor ensures a DatabaseInstance exists, and Bucket names the offline server's storage
 * for tests that fetch files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Torvono;
using UnityEngine;
using Xunit;

public class DataModelTests
{
    /// <summary>The game's Database loaded as the DatabaseInstance loads it.</summary>
    public DataModelTests()
    {
        // Built only when none exists, so tests in one process share one instance.
        if (DatabaseInstance.Instance == null)
        {
            var holder = new GameObject("DatabaseInstance");
            // On an inactive object Unity defers Awake until activation, so data is set before
            // DatabaseInstance starts.
            holder.SetActive(false);
            holder.AddComponent<DatabaseInstance>().data = Resources.Load<Database>("Database");
            holder.SetActive(true);
        }
    }

    private static string Bucket => Resources.Load<ConnectionProfile>("ConnectionProfile").GetBucketByServer(ICombatServer.CombatServerEnum.Offline);

    [Fact]
    public void CreatureBuiltWithPreferencesHasThemAndLevelsUpAtItsTargetExperience()
    {
        var creature = new CreatureMetadata(new CreatureMetadata.CreatureBuildSettings
        {
            uniqueId = "fire-12",
            prefferedType = "fire",
            prefferedLevel = 12,
            prefferedEvolution = 2,
            onlyDistributables = true
        });

        Assert.Equal(12, creature.level);
        Assert.Equal(2, creature.evolution);
        Assert.Equal("fire", creature.CharacterTypeData.id);
        // Expected to be the body's ability at index 2, the same number as the preferred
        // evolution.
        Assert.Equal(creature.Body.GetAbility(2), creature.AbilityData);

        // TargetExperience minus 1 is not enough, and exactly TargetExperience is.
        creature.experience = creature.TargetExperience - 1;
        Assert.False(creature.EnoughExperienceToLevelUp);
        creature.experience = creature.TargetExperience;
        Assert.True(creature.EnoughExperienceToLevelUp);
    }

    [Fact]
    public void FirstStartCreatesAPlayerWhoseSaveLoadsBack()
    {
        // Kept so finally can restore it, null included.
        string running = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
        // A new empty temporary directory, so no earlier save is found there.
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Directory.CreateTempSubdirectory("first-start").FullName);
        try
        {
            FirstStart();
        }
        finally
        {
            // Restored even when an assertion throws.
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", running);
        }
    }

    private static void FirstStart()
    {
        // With no save present, Load must give one starter, a player id, a team of just that
        // starter and userMeta holding the same object.
        SaveData first = SaveManager.Load();

        CreatureMetadata starter = Assert.Single(first.creatures);
        Assert.False(string.IsNullOrEmpty(first.player.id));
        Assert.Equal(new List<string> { starter.id }, first.CurrentTeamCreatures);
        Assert.Same(starter, first.userMeta.creature);

        first.player.name = "Tester";
        starter.experience = 42;
        // Three kinds of change, each of which must survive Save and a fresh Load.
        first.CompleteDungeon(1, 2);
        SaveManager.Save(first);
        SaveData loaded = SaveManager.Load();

        Assert.Equal(first.player.id, loaded.player.id);
        Assert.Equal("Tester", loaded.player.name);
        Assert.Equal(42, loaded.GetCreatureById(starter.id).experience);
        Assert.True(loaded.DungeonIsCompleted(1, 2));
        // Completing (1, 2) must not mark (0, 2).
        Assert.False(loaded.DungeonIsCompleted(0, 2));
    }

    [Fact]
    public async Task LocalizationAnswersAKeyInTwoLanguages()
    {
        // Logic files are downloaded before the localization is used.
        await LogicFileDownloader.Init(Bucket);
        LocalizationManager localization = LocalizationManager.Instance;

        localization.ChangeLanguage("de");
        Assert.Equal("Sieg", localization.GetLocalizedValue("victory"));
        // The argument 3 is placed into the localized text.
        Assert.Equal("Abklingzeit: 3 Züge.", localization.GetLocalizedValue("cooldown_turns", 3));

        localization.ChangeLanguage("en");
        Assert.Equal("Victory", localization.GetLocalizedValue("victory"));
        Assert.Equal("en", LocalizationManager.Language);
    }

    [Fact]
    public void FileManagerInitFillsTheDatabaseFromTheBalanceFiles()
    {
        // Each entry gets fresh server data holding only its id, so the values asserted after Init
        // must come from the balance files.
        TorvonoData fox = Database.Characters.GetCharacter("fire_fox");
        CombatAction vine = Database.Characters.GetCombatAction("grass_vine");
        CharacterType water = Database.Characters.GetCharacterType("water");
        fox.serverStats = new FileManager.TorvonoServerData { id = "fire_fox" };
        vine.serverData = new FileManager.TorvonoAbilityData { id = "grass_vine" };
        water.serverStats = new FileManager.TorvonoTypesData { id = "water" };

        var files = new GameObject("FileManager").AddComponent<FileManager>();
        files.Init(Bucket);

        // Init is not awaited, so it must be finished when it returns.
        Assert.True(files.IsDone);
        Assert.Equal(100, fox.GetHitpoints(1));
        Assert.Equal(new[] { "fire_ember", "fire_wildfire", "fire_rage" }, fox.serverStats.abilities);
        Assert.Equal(EffectValueType.PercentageOfTarget, vine.Effects[0].Format);
        Assert.Equal(EffectType.Stun, vine.Effects[1].EffectId);
        Assert.True(water.IsStrongAgainst("fire"));
        Assert.True(water.IsWeakAgainst("grass"));
    }

    [Fact]
    public void ABalanceEntryExportedAgainReadsBackAsItsLastExport()
    {
        // Exported twice to one folder, so the read-back must match the second export.
        var water = new FileManager.TorvonoTypesData { id = "water", weakAgainst = new List<string> { "grass" } };
        water.Export("ExportTest");
        water.weakAgainst.Add("fire");
        water.Export("ExportTest");

        string exported = File.ReadAllText("Assets/Resources/Data/ExportTest/water.json");
        // Deleted before asserting, so the folder goes whatever the outcome.
        Directory.Delete("Assets/Resources/Data/ExportTest", true);
        Assert.Equal(new List<string> { "grass", "fire" }, JsonUtility.FromJson<FileManager.TorvonoTypesData>(exported).weakAgainst);
    }
}
