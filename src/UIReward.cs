/*
 * Shows a reward's icon and amount, or "?" for a mystery reward, and on request opens a basic info
 * tooltip with the item's description.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIReward : MonoBehaviour
{
    public Image rewardImg;
    public TMP_Text rewardAmount;

    public GameObject Selection;

    private Item _item;
    public Item Item => _item;
    private ItemData _itemData;

    public void Initialize(Item item, bool mystery = false)
    {
        _item = item;
        _itemData = Database.Items.GetItemById(item.itemId);
        rewardImg.sprite = _itemData.Icon;

        // A mystery reward hides only the amount; the icon is still shown.
        if (mystery)
        {
            rewardAmount.text = "?";
        }
        else
        {
            rewardAmount.text = item.amount.ToString();
        }
    }

    public void OnInfo()
    {
        GameManager.CommonUI.GetTooltip<UIBasicInfoTooltip>().Initialize(_itemData.GetDescription()).Open();
    }
}
