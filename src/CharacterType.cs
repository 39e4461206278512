using UnityEngine;

/// <summary>
/// A creature type (water, fire, grass...) with its look and, from the server, the types it is
/// strong and weak against.
/// </summary>
[CreateAssetMenu(fileName = "Type", menuName = "Scriptable objects/Characters/Type", order = 1)]
public class CharacterType : ScriptableObject
{
    public string id;
    public Sprite icon;
    public Sprite background;
    public Sprite banner;
    public FileManager.TorvonoTypesData serverStats;

    public Color Color => Database.Colors.creatureTypeColors.GetColor(id);

    public bool IsStrongAgainst(string typeId)
    {
        return serverStats.strongAgainst.Contains(typeId);
    }

    public bool IsWeakAgainst(string typeId)
    {
        return serverStats.weakAgainst.Contains(typeId);
    }

    public bool IsISame(CharacterType other)
    {
        return other.id == id;
    }
}
