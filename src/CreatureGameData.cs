/*
 * Holds one creature's live battle state: hitpoints, team, alive flag, a turn counter and a list
 * of timed state effects, all built from metadata that supplies hitpoints, damage and ability
 * cost. Combat code reads and changes it directly: RemoveHitpoints and AddHitpoints change health,
 * AddStateEffect stacks or merges effects and returns their unique ids, and RemoveEffect drops
 * them by type or by id. The effect list starts null and is only created by the first
 * AddStateEffect call, so the query methods treat null as having no effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[Serializable]
public class CreatureGameData
{
    [SerializeField] private string _id;
    [SerializeField] private int _hitpoints;
    [SerializeField] private int _maxHitpoints;
    [SerializeField] private TeamType _team;
    [SerializeField] private bool isAlive;
    public int receivedExperience;
    public bool expExtracted;
    /// <summary>
    /// Starts at the ability's TurnsCost, or at 10 when there is no ability. Basic attacks add one
    /// to it and abilities reset it to zero.
    /// </summary>
    public int turnsAmount;
    public List<StateEffect> stateEffects;

    private CreatureMetadata _metadata;
    private UserGameData _owner;

    public string OwnerId => _owner.Id;
    public string Id => _id;
    public int Hitpoints => _hitpoints;
    public bool IsAlive => isAlive;
    public TeamType Team => _team;
    public UserGameData Owner => _owner;
    public bool IsBoss => _metadata.IsBoss;

    /// <summary>
    /// The threshold is 75% of max, rounded up. Example: max 90 gives 68.
    /// </summary>
    public bool HasLessThan75PercentHealth
    {
        get
        {
            int threshold = Mathf.CeilToInt(_maxHitpoints * 0.75f);
            return Hitpoints <= threshold;
        }
    }

    /// <summary>
    /// Once set, ShouldTriggerLowHealthAbility returns false for the rest of this creature's life,
    /// so the low-health action is offered at most once.
    /// </summary>
    private bool didTriggerLowHealthAbility;
    
    public bool ShouldTriggerLowHealthAbility
    {
        get
        {
            if (didTriggerLowHealthAbility) {
                return false;
            }
            // Half of max, not rounded: with max 90 this triggers at 45 hitpoints or below.
            return _hitpoints <= _maxHitpoints * 0.5f;
        }
    }

    public void SetLowHealthActionAsTriggered()
    {
        didTriggerLowHealthAbility = true;
    }
    
    public CreatureMetadata Metadata => _metadata;

    public CreatureGameData(string id, TeamType team, CreatureMetadata meta, UserGameData ownerData)
    {
        _owner = ownerData;
        _metadata = meta;
        _id = id;
        _hitpoints = GetInitialHitpoints();
        _maxHitpoints = _hitpoints;
        _team = team;
        isAlive = true;
        
        if (meta.AbilityData == null) {
            turnsAmount = 10;
        } else {
            turnsAmount = meta.AbilityData.TurnsCost;
        }
    }
    
    public int GetBaseDamage() {
        return _metadata.GetDamage();
    }

    private int GetInitialHitpoints() {
        return _metadata.GetHitpoints();
    }

    /// <summary>
    /// Does nothing on a dead creature. When hitpoints reach zero or below, the creature is marked
    /// dead and its hitpoints are clamped to zero. Example: 10 hitpoints taking 15 leaves 0 and
    /// dead.
    /// </summary>
    public void RemoveHitpoints(int damage) {
        if (isAlive == true) {
            _hitpoints -= damage;

            if (_hitpoints <= 0) {
                OnDeath();
                _hitpoints = 0;
            }
        }
    }

    private void OnDeath() {
        isAlive = false;
    }

    public void AddHitpoints(int amount) {
        // Caps the result at the metadata's hitpoint value. Example: 80 of 100 plus 30 gives 100.
        _hitpoints = Math.Min(_hitpoints += amount, _metadata.GetHitpoints());
    }

    public bool IsCursed()
    {
        if (stateEffects == null) {
            return false;
        }
        
        for (int i = 0; i < stateEffects.Count; i++) {
            if (stateEffects[i].type == EffectType.Curse) {
                return true;
            }
        }

        return false;
    }

    public bool HasTaunt()
    {
        if (stateEffects == null) {
            return false;
        }
        
        for (int i = 0; i < stateEffects.Count; i++) {
            if (stateEffects[i].type == EffectType.Taunt) {
                return true;
            }
        }

        return false;
    }

    public bool HasEffect(EffectType effect)
    {
        if (stateEffects == null) {
            return false;
        }
        
        for (int i = 0; i < stateEffects.Count; i++) {
            if (stateEffects[i].type == effect) {
                return true;
            }
        }

        return false;
    }
    
    public StateEffect GetEffect(EffectType effect)
    {
        if (stateEffects == null) {
            return null;
        }
        
        for (int i = 0; i < stateEffects.Count; i++) {
            if (stateEffects[i].type == effect) {
                return stateEffects[i];
            }
        }

        return null;
    }

    public void RemoveEffect(EffectType effect)
    {
        stateEffects.RemoveAll(find => find.type == effect);
    }
    
    public void RemoveEffect(string uniqueId)
    {
        stateEffects.RemoveAll(find => find.uniqueId == uniqueId);
    }

    /// <summary>
    /// Bless and Curse always add a new entry, so several can stack. Stun, Stealth and Deflect keep
    /// one entry per type and extend its duration, keeping the first entry's value. Every other
    /// type merges only with an entry of the same type and value. Example: adding Taunt for 2
    /// turns, value 0, onto an existing Taunt of value 0 with 1 turn leaves one Taunt with 3 turns.
    /// Returns the id of the new or extended entry.
    /// </summary>
    public string AddStateEffect(EffectType type, int turns, int value = 0)
    {
        if (stateEffects == null) {
            stateEffects = new List<StateEffect>();
        }
        
        if (type == EffectType.Bless || type == EffectType.Curse) {
            string uniqueId = Guid.NewGuid().ToString();
            stateEffects.Add(new StateEffect(type, turns, value, uniqueId));
            return uniqueId;
        }
        
        if (type == EffectType.Stun || type == EffectType.Stealth || type == EffectType.Deflect) {
            StateEffect find = stateEffects.Find(i => i.type == type);
            
            if (find == null) {
                string uniqueId = Guid.NewGuid().ToString();
                stateEffects.Add(new StateEffect(type, turns, value, uniqueId));
                return uniqueId;
            }

            find.duration += turns;
            return find.uniqueId;
        }

        StateEffect stateEff = stateEffects.Find(i => i.type == type && i.value == value);

        if (stateEff == null) {
            string uniqueId = Guid.NewGuid().ToString();
            stateEffects.Add(new StateEffect(type, turns, value, uniqueId));
            return uniqueId;
        }
        
        stateEff.duration += turns;
        return stateEff.uniqueId;
    }

    public void RemoveStateEffects()
    {
        stateEffects.Clear();
    }
    
    [Serializable]
    public class StateEffect
    {
        /// <summary>
        /// The unique id lets a single stacked Bless or Curse be removed without touching others of
        /// the same type.
        /// </summary>
        public string uniqueId;
        public EffectType type;
        public int value;
        public int duration;

        public StateEffect(EffectType type, int duration, int effectValue, string uniqueEffectId)
        {
            this.type = type;
            this.duration = duration;
            this.value = effectValue;
            this.uniqueId = uniqueEffectId;
        }
    }
}
