using System;
using System.Collections.Generic;

/// <summary>
/// A saved team: the ids of its creatures, in slot order.
/// </summary>
[Serializable]
public class TeamData
{
    public string id;
    public List<string> team;

    public TeamData(string id)
    {
        this.id = id;
        team = new List<string>();
    }
}
