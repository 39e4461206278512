using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every character, creature type and ability of the game, looked up by their server ids.
/// </summary>
[CreateAssetMenu(fileName = "Character Database", menuName = "Scriptable objects/Database/Characters", order = 0)]
public class CharacterDatabase : ScriptableObject
{
    public List<TorvonoData> characters;
    public List<CharacterType> types;
    public List<CombatAction> Abilities;
    [Tooltip("Attribute stats, in the order of each body's attribute meshes")]
    public List<string> availableStats;

    private Dictionary<string, CombatAction> _abilitiesById;

    /// <summary>
    /// Indexes the abilities by id; GetCombatAction needs it first.
    /// </summary>
    public void InitAbilities()
    {
        _abilitiesById = Abilities.ToDictionary(ability => ability.serverData.id);
    }

    public TorvonoData GetCharacter(string id)
    {
        return characters.FirstOrDefault(find => find.id == id);
    }

    public CharacterType GetCharacterType(string id)
    {
        return types.FirstOrDefault(find => find.id == id);
    }

    public CombatAction GetCombatAction(string id)
    {
        return _abilitiesById.TryGetValue(id, out CombatAction ability) ? ability : null;
    }
}
