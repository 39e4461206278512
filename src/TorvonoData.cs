/*
 * Describes one character as an asset, combining server-side stats with speed scaling, addressable
 * body assets, sounds and an optional custom attack. The stat getters pass the level on to
 * serverStats. The ability lookups turn the server's ability ids into CombatAction assets through
 * Database.Characters. When a later slot is missing, they fall back to the first ability.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

[CreateAssetMenu(fileName = "Character", menuName = "Scriptable objects/Characters/Character", order = 0)]
public class TorvonoData : ScriptableObject
{
    public FileManager.TorvonoServerData serverStats;
    public bool isBoss;
    [RangeAttribute(0.5f, 1.5f)] [SerializeField] float speedScale = 1f;
    public List<UnityEngine.AddressableAssets.AssetReference> bodyAssets;
    public string[] attributeNames;

    public AudioData OnHit;
    public AudioData OnDeath;
    public AudioData OnSelect;
    public AudioData OnRun;
    public bool customDirectAttack;
    public CombatAction CustomDirectAttack;

    public string id => serverStats.id;
    public bool isMob => serverStats.isMob;
    /// <summary>
    /// Base speed is 7 scaled by speedScale, so 1.2 gives 8.4. A scale of 0.05 or less is ignored
    /// and 7 is used.
    /// </summary>
    public float Speed => speedScale > 0.05f ? 7f * speedScale : 7f;
    public int GetDamage(int level) {
        return serverStats.GetDamage(level);
    }
    public int GetDefense(int level) 
    {
        return serverStats.GetDefense(level);
    }
    public int GetHitpoints(int level) 
    {
        return serverStats.GetHp(level);
    }

    /// <summary>
    /// Builds exactly three entries, one per evolution slot. Slots beyond the defined abilities
    /// repeat the first ability, so two abilities give first, second, first.
    /// </summary>
    public List<CombatAction> AllActions{
        get{
            var actions = new List<CombatAction>();
            actions.Add(serverStats.abilities.Length >= 1 ? Database.Characters.GetCombatAction(serverStats.abilities[0]) : null);
            actions.Add(serverStats.abilities.Length >= 2 ? Database.Characters.GetCombatAction(serverStats.abilities[1]) : Database.Characters.GetCombatAction(serverStats.abilities[0]));
            actions.Add(serverStats.abilities.Length >= 3 ? Database.Characters.GetCombatAction(serverStats.abilities[2]) : Database.Characters.GetCombatAction(serverStats.abilities[0]));
            return actions;
        }
    }

    /// <summary>
    /// Evolution n uses ability n-1 when that ability exists. An evolution past the ability count,
    /// such as 3 with two abilities, takes the first ability through the early return. Any
    /// evolution outside 1 to 3 that passes that check also gets the first ability, or null when
    /// there are no abilities.
    /// </summary>
    public CombatAction GetAbility(int evolution) {
        if ((evolution - 1) >= serverStats.abilities.Length) 
        {
            return Database.Characters.GetCombatAction(serverStats.abilities[0]);
        }

        switch (evolution) 
        {
            case 1: 
            {
                if (serverStats.abilities.Length < 1) 
                {
                    return null;
                }
                
                return Database.Characters.GetCombatAction(serverStats.abilities[0]);
            }
            case 2: 
            {
                if (serverStats.abilities.Length < 2) 
                {
                    return Database.Characters.GetCombatAction(serverStats.abilities[0]);
                }
                
                return Database.Characters.GetCombatAction(serverStats.abilities[1]);
            }
            case 3: 
            {
                if (serverStats.abilities.Length < 3) 
                {
                    return Database.Characters.GetCombatAction(serverStats.abilities[0]);
                }
                
                return Database.Characters.GetCombatAction(serverStats.abilities[2]);
            }
        }

        if (serverStats.abilities.Length < 1) 
        {
            return null;
        }
                
        return Database.Characters.GetCombatAction(serverStats.abilities[0]);
    }
}
