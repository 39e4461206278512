using System;

/// <summary>
/// The kind of match a play context asks for. Dungeon matches are fought in the active dungeon of
/// the sandbox settings.
/// </summary>
[Serializable]
public class GameModeSettings
{
    public bool IsDungeon;
    public bool IsInfinity;
    public int dungeonBracketIndex;
    public int dungeonDungeonIndex;

    public GameModeSettings(Torvono.ICombatServer.PlayContext context)
    {
        IsDungeon = context.isDungeon;
        dungeonBracketIndex = context.bracketIndex;
        dungeonDungeonIndex = context.dungeonIndex;
    }

    public DungeonConfig Dungeon => Database.Sandbox.ActiveDungeon.config;

    public int TotalStages => Dungeon.DungeonsList[dungeonDungeonIndex].TotalTiles;

    public string GetDungeonId()
    {
        return Dungeon.dungeonId;
    }

    /// <summary>
    /// The dungeon's own side, played by the hard bot.
    /// </summary>
    public UserMetadata GetDungeonUserMetadata()
    {
        return new UserMetadata(Dungeon.dungeonId, Dungeon.dungeonName, true, true, 3);
    }
}
