/*
 * Writes mana as current/max, with current wrapped in a fixed color by GameTextUtility.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIManaPanel : MonoBehaviour
{
    public TMP_Text manaAmount;

    public void SetMana(int current, int max)
    {
        var coloredCurrent = GameTextUtility.GetStringInColor(current.ToString(), "40ffff");

        manaAmount.SetText(string.Format("{0}/{1}", coloredCurrent, max));
    }
}
