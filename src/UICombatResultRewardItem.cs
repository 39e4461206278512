/*
 * Shows one reward's amount and the icon from its item database entry, then fades the entry in
 * from transparent over one second.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UICombatResultRewardItem : MonoBehaviour
{
    public TMP_Text amount;
    public Image rewardImage;
    public CanvasGroup cGroup;
    
    public void Initialize(Item item)
    {
        var itemData = Database.Items.GetItemById(item.itemId);
        amount.text = item.amount.ToString();
        rewardImage.sprite = itemData.Icon;
        cGroup.alpha = 0f;
        LeanTween.alphaCanvas(cGroup, 1f, 1f);
    }
}
