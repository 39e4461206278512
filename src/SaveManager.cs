using System;
using Torvono;
using UnityEngine;

/// <summary>
/// Keeps the player's save in the persistent data folder. The first start makes a new player
/// with one starting creature in its only team.
/// </summary>
public static class SaveManager
{
    private const string SaveName = "SaveData";
    public const string StartingTeamId = "team_1";
    private const int StartingSecondaryCurrency = 500;
    private const int StartingEnergy = 10;

    /// <summary>
    /// Online, the server keeps the player: only the offline player is written.
    /// </summary>
    public static void Save(SaveData data)
    {
        if (GameManager.Instance != null && GameManager.Connection.TargetServer != ICombatServer.CombatServerEnum.Offline)
        {
            return;
        }

        FileSaveManager.SaveSettings(JsonUtility.ToJson(data), SaveName);
    }

    public static SaveData Load()
    {
        return FileSaveManager.LoadSettings<SaveData>(SaveName) ?? NewPlayer();
    }

    private static SaveData NewPlayer()
    {
        var player = new PlayerData(Guid.NewGuid().ToString(), "Player " + UnityEngine.Random.Range(1000, 10000))
        {
            secondaryCurrency = StartingSecondaryCurrency,
            energy = StartingEnergy
        };

        var starter = new CreatureMetadata(new CreatureMetadata.CreatureBuildSettings
        {
            uniqueId = Guid.NewGuid().ToString(),
            onlyDistributables = true,
            prefferedLevel = 1,
            prefferedEvolution = 1
        });

        var team = new TeamData(StartingTeamId);
        team.team.Add(starter.id);

        var data = new SaveData(player)
        {
            teamId = team.id,
            selectedCreature = starter.id
        };
        data.creatures.Add(starter);
        data.teams.Add(team);
        return data;
    }
}
