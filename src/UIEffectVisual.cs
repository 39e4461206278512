/*
 * Shows one status effect icon with a count, keyed by a unique id. Initialize stores the id, type,
 * count and value, then redraws. Add and Remove change the count, by the given amount or by one,
 * and redraw. OnClick maps the type to a localization key and opens a tooltip with the localized
 * text plus optional value and turns.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIEffectVisual : MonoBehaviour
{
    public TMP_Text amount;
    public Image icon;

    /// <summary>
    /// _amount is the displayed count of turns; _value is the effect strength and appears only in
    /// the tooltip.
    /// </summary>
    EffectType _type;
    int _amount;
    float _value;
    string _uniqueId;

    public EffectType Type
    {
        get
        {
            return _type;
        }
    }
    public int Amount
    {
        get
        {
            return _amount;
        }
    }
    public string UniqueId
    {
        get
        {
            return _uniqueId;
        }
    }
    public void Initialize(string uniqueId, EffectType type, int turns = 1, float effectValue = 0)
    {
        _uniqueId = uniqueId;
        _type = type;
        _amount = turns;
        _value = effectValue;
        Refresh();
    }

    public void Add(int extra)
    {
        _amount += extra;
        Refresh();
    }

    /// <summary>
    /// Sets the count text and looks up the icon sprite by effect type on every call.
    /// </summary>
    public void Refresh()
    {
        amount.SetText(_amount);
        icon.sprite = Database.Sprites.effectIcons.GetSpriteById(this.Type);
    }

    /// <summary>
    /// Decrements by one with no lower limit. The container's type-based removal only calls this
    /// while the count is above 1.
    /// </summary>
    public void Remove()
    {
        _amount--;
        Refresh();
    }

    public void OnClick()
    {
        // Types other than the six listed leave id empty, and then no tooltip opens.
        var id = "";
        switch (this.Type)
        {
            case EffectType.Bless:
                id = "creature_is_blessed";
                break;
            case EffectType.Stealth:
                id = "creature_is_in_stealth";
                break;
            case EffectType.Taunt:
                id = "creature_is_with_taunt";
                break;
            case EffectType.Deflect:
                id = "creature_is_with_deflect";
                break;
            case EffectType.Stun:
                id = "creature_is_stunned";
                break;
            case EffectType.Curse:
                id = "creature_is_cursed";
                break;
            default:
                break;
        }

        // Both suffixes depend on _value being positive. For example, value 5 with 3 turns appends
        // " by value of 5 for 3 turns".
        var effectValueDescription = "";
        if (_value > 0)
        {
            effectValueDescription = string.Format(" by value of {0}", _value);
        }

        var effectTurnsDescription = "";
        if (_value > 0)
        {
            effectTurnsDescription = string.Format(" for {0} turns", _amount);
        }


        if (!string.IsNullOrEmpty(id))
        {
            UICommon.Instance.GetTooltip<UIBasicInfoTooltip>().Initialize(GameManager.Localization.GetLocalizedValue(id) + effectValueDescription + effectTurnsDescription).Open();
        }
    }
}
