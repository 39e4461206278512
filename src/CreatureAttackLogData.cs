/*
 * Records the outcome of one creature's action: the invoker, flags for stun, skips, dead targets,
 * taunt and deflect, spawned creature ids and removed effects, plus one item per target and
 * effect. SandboxLogic fills it while an action resolves, and the lookups return the first
 * matching item.
 */
using System.Collections.Generic;

public class CreatureAttackLogData
{
    public string invokerId;
    public bool stunned;
    public bool skip;
    public bool targetIsDead;
    public bool isTaunted;
    public string tauntTarget;
    public bool isDeflected;
    public List<string> spawnedCreatures;

    public List<CreatureGameData.StateEffect> removedEffects;
    public List<CreatureAttackLogDataItem> Items;

    public CreatureAttackLogData()
    {
        Items = new List<CreatureAttackLogDataItem>();
        removedEffects = new List<CreatureGameData.StateEffect>();
    }

    /// <summary>
    /// Linear scan that returns the earliest item added for this target. When a target has several
    /// items, one per effect, later ones are not found; returns null when nothing matches.
    /// </summary>
    public CreatureAttackLogDataItem GetLogDataItemByTargetId(string id) {
        for (int i = 0; i < Items.Count; i++) {
            if (Items[i].targetId == id) {
                return Items[i];
            }
        }

        return null;
    }

    public CreatureAttackLogDataItem GetLogDataItemByTargetIdAndType(string id, EffectType effectType) {
        for (int i = 0; i < Items.Count;i++) {
            if (Items[i].targetId == id && Items[i].effectType == effectType) {
                return Items[i];
            }
        }

        return null;
    }

    public void AddItem(CreatureAttackLogDataItem newLog)
    {
        Items.Add(newLog);
    }
}

public class CreatureAttackLogDataItem
{
    public string targetId;
    public EffectType effectType;
    public int effectTurns;
    public float effectValue;
    public EffectValueType effectValueType;
    public string uniqueEffectId;
    /// <summary>
    /// For basic attacks, baseValue is the damage after type advantage and defense, and totalValue
    /// adds baseValue a second time on a critical hit.
    /// </summary>
    public int totalValue;
    public int baseValue;
    public bool damageIsStrong;
    public bool damageIsWeak;
    public bool killingBlow;
    public bool isCritical;
    public bool isDodge;
}
