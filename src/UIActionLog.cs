using UnityEngine;
using Torvono.Combat;

/// <summary>
/// Combat log: one line per action result and per mana gain, newest last. Creature names are
/// links that TMP_LinkOpener opens.
/// </summary>
public class UIActionLog : MonoBehaviour
{
    public UIActionLogItem itemPrefab;
    public Transform itemParent;

    public void AddNewItem(CombatManager.ActionPassData action, CreatureAttackLogDataItem item)
    {
        string invokerId = action.inputData.invokerId;
        string text = GameTextUtility.GetCharacterLink(invokerId) + " " + action.combatActions.AbilityName + " > " + GameTextUtility.GetCharacterLink(item.targetId) + ": ";

        if (item.isDodge)
        {
            text += GameManager.Localization.GetLocalizedValue("ingame_dodged");
        }
        else if (item.effectType == EffectType.Damage)
        {
            // Strong hits are coloured by the attacker's type and weak hits by the target's, as the
            // floating damage numbers are.
            string typeId = item.damageIsWeak
                ? CombatManager.GetCreatureById(item.targetId).Metadata.CharacterTypeData.id
                : CombatManager.GetCreatureById(invokerId).Metadata.CharacterTypeData.id;
            text += GameTextUtility.GetDamageType(typeId, item, item.damageIsStrong || item.damageIsWeak);
        }
        else if (item.effectType == EffectType.Heal)
        {
            text += GameTextUtility.GetStringInBold("+" + Mathf.Abs(item.totalValue));
        }
        else
        {
            text += GameManager.Localization.GetLocalizedValue(item.effectType.ToString().ToLower());
        }

        if (item.killingBlow)
        {
            text += " " + GameManager.Localization.GetLocalizedValue("ingame_kill");
        }

        AddLine(text);
    }

    public void AddNewManaItem(string creatureId, int mana)
    {
        AddLine(GameTextUtility.GetCharacterLink(creatureId) + " " + string.Format("+{0} mana", mana));
    }

    private void AddLine(string text)
    {
        UIActionLogItem line = Instantiate(itemPrefab, itemParent);
        line.gameObject.SetActive(true);
        line.mainText.SetText(text);
        line.transform.SetAsLastSibling();
    }
}
