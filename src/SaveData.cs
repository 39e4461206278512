using System;
using System.Collections.Generic;
using System.Linq;
using Torvono.Stage;

/// <summary>
/// Everything kept of a player between sessions: the account, creatures, teams, inventory and
/// completed dungeons.
/// </summary>
[Serializable]
public class SaveData
{
    public PlayerData player;
    public List<CreatureMetadata> creatures = new List<CreatureMetadata>();
    public List<TeamData> teams = new List<TeamData>();
    /// <summary>
    /// The team fought with.
    /// </summary>
    public string teamId;
    /// <summary>
    /// The creature shown in the lobby.
    /// </summary>
    public string selectedCreature;
    public List<Item> inventory = new List<Item>();
    public List<DungeonCompletionData> completedDungeons = new List<DungeonCompletionData>();

    [NonSerialized] private UserMetadata _userMeta;

    public SaveData(PlayerData player)
    {
        this.player = player;
    }

    /// <summary>
    /// The player as other users see it; its creature is the selected one.
    /// </summary>
    public UserMetadata userMeta
    {
        get
        {
            if (_userMeta == null)
            {
                _userMeta = new UserMetadata(player.id, player.name, false, false, 0);
            }

            _userMeta.creature = GetCreatureById(selectedCreature);
            return _userMeta;
        }
    }

    public List<string> CurrentTeamCreatures => GetTeamData(teamId).team;

    public List<CreatureMetadata> Team => CurrentTeamCreatures.Select(GetCreatureById).ToList();

    public CreatureMetadata GetCreatureById(string id)
    {
        return creatures.FirstOrDefault(find => find.id == id);
    }

    public TeamData GetTeamData(string id)
    {
        return teams.FirstOrDefault(find => find.id == id);
    }

    public bool DungeonIsCompleted(int bracketIndex, int dungeonIndex)
    {
        return completedDungeons.Any(find => find.difficultyIndex == bracketIndex && find.dungeonIndex == dungeonIndex);
    }

    public void CompleteDungeon(int bracketIndex, int dungeonIndex)
    {
        if (!DungeonIsCompleted(bracketIndex, dungeonIndex))
        {
            completedDungeons.Add(new DungeonCompletionData { difficultyIndex = bracketIndex, dungeonIndex = dungeonIndex });
        }
    }

    public void RemoveInventoryItem(string uniqueId)
    {
        inventory.RemoveAll(find => find.uniqueId == uniqueId);
    }
}
