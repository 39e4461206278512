/*
 * Shows the icon, background bar and amount for one item type. OnEnable sets up the visuals, shows
 * 0 rather than the real amount, and subscribes to resource changes when listenForGlobalEvents is
 * set; changes for this type then call Refresh, which reads the amount text from the item data.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIResourceBox : MonoBehaviour
{
    public ItemType Current;
    public Image fillbarBg;
    public TMP_Text ValueAmount;
    public Image icon;
    public bool listenForGlobalEvents;

    private void OnEnable()
    {
        ItemData data = Database.Items.GetItemByType(Current);
        icon.sprite = data.Icon;
        ValueAmount.SetText(0);
        fillbarBg.sprite = data.BackgroundBar;

        // The target component is added only once, keyed by the item type's enum name.
        if(icon.GetComponent<ObjectTargetItem>() == null)
        {
            var component = icon.gameObject.AddComponent<ObjectTargetItem>();
            component.DynamicRegister = false;
            component.Id = Current.ToString();
            component.targetCamera = JobTargetCamera.UI;
        }

        if(listenForGlobalEvents)
        {
            PlayerData.ResourceChanged += ResourceChanged;
        }
    }

    private void ResourceChanged(ItemType type, int amount)
    {
        if(Current == type)
        {
            Refresh();
        }
    }


    private void OnDisable()
    {
        // The flag must not change while enabled, or this unsubscribe will not match the
        // subscribe.
        if(listenForGlobalEvents)
        {
            PlayerData.ResourceChanged -= ResourceChanged;
        }
    }

    public void Refresh() {
        ItemData data = Database.Items.GetItemByType(Current);
        ValueAmount.text = data.GetAmountText();
    }
}
