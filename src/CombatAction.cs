/*
 * Wraps an ability's server data with editor-side assets and builds a localized text description
 * from its effects. Most properties read straight through to serverData. The static freeTurns flag
 * switches the turn cost of every action to 1 at once. GetDescription walks the effect list in
 * order and composes one sentence per effect from localization keys, then appends a cooldown line.
 * RefreshDescription stores that text in the serialized description field.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CombatAction", menuName = "Scriptable objects/Combat/Action", order = 0)]
public class CombatAction : ScriptableObject
{
    public FileManager.TorvonoAbilityData serverData;
    public Sprite icon;
    public List<TorvonoVfxSystem> vfxList;

    [TextArea][SerializeField]
    string description;

    public static bool freeTurns = false;

    public List<EffectConstruction> Effects => serverData.effects;
    /// <summary>
    /// The localization key is the ability id with "ability_" in front, so id 7 gives the key
    /// ability_7.
    /// </summary>
    public string AbilityName => LocalizationManager.Instance.GetLocalizedValue("ability_" + serverData.id);
    public TargetType TargetType => serverData.Type;

    public TeamType TargetTeam => serverData.Team;

    /// <summary>
    /// With freeTurns off this is the server's manaCost, which the description shows as the
    /// cooldown turn count.
    /// </summary>
    public int TurnsCost => freeTurns ? 1 : serverData.manaCost;
    
    public void RefreshDescription() 
    {
        description = GetDescription();
    }

    /// <summary>
    /// Each effect contributes a verb, then its value for damage or heal, then a percent suffix or
    /// a plain stat noun, then the target scope and a closing period. For example, a Damage effect
    /// of value 20 with PercentageOfTarget on BaseDamage, aimed at a Target, gives the deals text,
    /// 20, the percent abbreviation, the of-target-base-damage text and the to-target text.
    /// </summary>
    public string GetDescription() 
    {
        var stringBuilder = new StringBuilder();

        for (var i = 0; i < Effects.Count; i++)
        {
            var effect = Effects[i];

            if (effect.EffectId == EffectType.Damage)
            {
                stringBuilder.Append(GameManager.Localization.GetLocalizedValue("action_descr_deals"));
            }
            else if (effect.EffectId == EffectType.Heal)
            {
                stringBuilder.Append(GameManager.Localization.GetLocalizedValue("action_descr_heals"));
            }
            else if (effect.EffectId == EffectType.Stun || effect.EffectId == EffectType.Curse || effect.EffectId == EffectType.Bless ||
                    effect.EffectId == EffectType.Deflect || effect.EffectId == EffectType.Stealth || effect.EffectId == EffectType.Taunt)
            {
                // Status effects are named by their enum name in lower case, so Stun looks up the
                // key stun.
                stringBuilder.Append(GameManager.Localization.GetLocalizedValue("action_descr_applies") + " " + GameManager.Localization.GetLocalizedValue(effect.EffectId.ToString().ToLower()));
            }

            // Only damage and heal print a number; status effects leave the value out entirely.
            if (effect.EffectId == EffectType.Damage || effect.EffectId == EffectType.Heal) 
            {
                stringBuilder.Append(" ");
                stringBuilder.Append(effect.value);
            }

            // The percent abbreviation is appended right after the value, with no space between
            // them.
            if (effect.Format == EffectValueType.PercentageOfTarget) 
            {
                stringBuilder.Append(GameManager.Localization.GetLocalizedValue("percent_abbr"));

                if (effect.valueTarget == AbilityStat.BaseDamage) 
                {
                    var ofTarget = GameManager.Localization.GetLocalizedValue("of_target_base_damage");
                    stringBuilder.Append(" " + ofTarget);
                }
                else if (effect.valueTarget == AbilityStat.Hitpoints) 
                {
                    var ofTarget = GameManager.Localization.GetLocalizedValue("of_target_max_hitpoints");
                    stringBuilder.Append(" " + ofTarget);
                }                
            }
            else if (effect.Format == EffectValueType.PercentageOfInvoker) 
            {
                stringBuilder.Append(GameManager.Localization.GetLocalizedValue("percent_abbr"));

                if (effect.valueTarget == AbilityStat.BaseDamage) 
                {
                    var ofInvoker = GameManager.Localization.GetLocalizedValue("of_invoker_base_damage");
                    stringBuilder.Append(" " + ofInvoker);
                }
                else if (effect.valueTarget == AbilityStat.Hitpoints) 
                {
                    var ofInvoker = GameManager.Localization.GetLocalizedValue("of_invoker_max_hitpoints");
                    stringBuilder.Append(" " + ofInvoker);
                }            
            }

            else if (effect.EffectId == EffectType.Damage) 
            {
                stringBuilder.Append(" " + GameManager.Localization.GetLocalizedValue("info_damage").ToLower());
            }
            else if (effect.EffectId == EffectType.Heal) 
            {
                stringBuilder.Append(" " + GameManager.Localization.GetLocalizedValue("info_hitpoints").ToLower());
            }

            // The scope depends on the action's target type, not on the effect, so every effect
            // sentence gets the same suffix.
            if (TargetType == TargetType.All) 
            {
                stringBuilder.Append(" " + GameManager.Localization.GetLocalizedValue("in_area"));
            }
            else if (TargetType == TargetType.Target) 
            {
                stringBuilder.Append(" " + GameManager.Localization.GetLocalizedValue("to_target"));
            }
            else if (TargetType == TargetType.Self) 
            {
                stringBuilder.Append(" " + GameManager.Localization.GetLocalizedValue("to_self"));
            }

            stringBuilder.Append(". ");
        }

        // The cooldown line is added once after all effects, with TurnsCost as its format
        // argument.
        stringBuilder.AppendLine(GameManager.Localization.GetLocalizedValue("cooldown_turns", TurnsCost));
        return stringBuilder.ToString();
    }

    public bool IsSelectable() 
    {
        return TargetType == TargetType.Target;
    }
}
