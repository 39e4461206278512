using System;
using System.Collections.Generic;

/// <summary>
/// A player or bot as the lobby and a match see it: name, lobby creature and position, and the
/// creatures it fights with.
/// </summary>
[Serializable]
public class UserMetadata
{
    private const int CompactNameLength = 14;
    private static readonly string[] ChatColors = { "E76F51", "F4A261", "E9C46A", "2A9D8F", "8AB17D", "4EA8DE", "B185DB", "F28482" };

    public string id;
    public string name;
    public bool IsBot;
    public bool isDungeon;
    public int BotLevel;
    public float x;
    public float y;
    public float z;
    public string ChatColor;
    public CreatureMetadata creature;
    public List<CreatureMetadata> creatures = new List<CreatureMetadata>();

    public UserMetadata()
    {
    }

    /// <summary>
    /// Bot level 0 plays the easy bot; any other level the hard one.
    /// </summary>
    public UserMetadata(string id, string name, bool isBot, bool isDungeon, int botLevel)
    {
        this.id = id;
        this.name = name;
        IsBot = isBot;
        this.isDungeon = isDungeon;
        BotLevel = botLevel;
    }

    public string CompactName => name.Length <= CompactNameLength ? name : name.Substring(0, CompactNameLength - 2) + "..";

    /// <summary>
    /// Gives the user a chat colour once, picked by its id, so it stays the same for everyone.
    /// </summary>
    public void CreateColor()
    {
        if (string.IsNullOrEmpty(ChatColor))
        {
            int hash = 0;
            foreach (char c in id)
            {
                hash = hash * 31 + c;
            }

            ChatColor = ChatColors[(hash & int.MaxValue) % ChatColors.Length];
        }
    }

    public UserMetadata CopyWithoutCreatures()
    {
        var copy = (UserMetadata)MemberwiseClone();
        copy.creatures = new List<CreatureMetadata>();
        return copy;
    }
}
