/*
 * Shows a mana amount as plain text and passes the same value on to RefreshColor.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIManaUsage : MonoBehaviour
{
    [SerializeField]
    TMP_Text mana;

    public void SetMana(int manaAmount)
    {
        mana.SetText(manaAmount.ToString());
        RefreshColor(manaAmount);
    }

    private void RefreshColor(int manaValue)
    {
    }
}
