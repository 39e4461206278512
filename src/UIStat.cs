using TMPro;
using UnityEngine;

/// <summary>
/// One stat of a creature, raised by the attributes that are shown (all of them when no mask is
/// given).
/// </summary>
public class UIStat : MonoBehaviour
{
    public enum StatType
    {
        Hitpoints,
        Damage,
        Defense,
        Speed,
        Karma
    }

    public StatType stat;
    public TMP_Text value;

    public void Init(bool[] showAttributes, CreatureMetadata data)
    {
        switch (stat)
        {
            case StatType.Hitpoints:
                value.SetText(data.GetHitpoints(showAttributes));
                break;
            case StatType.Damage:
                value.SetText(data.GetDamage(showAttributes));
                break;
            case StatType.Defense:
                value.SetText(data.GetDefense(showAttributes));
                break;
            case StatType.Speed:
                value.SetText(data.GetSpeed(showAttributes).ToString("0.#"));
                break;
            case StatType.Karma:
                // Karma is a chance out of 10000, shown as a percentage.
                value.SetText((data.GetKarma(showAttributes) / 100f).ToString("0.##") + "%");
                break;
        }
    }
}
