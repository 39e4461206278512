/*
 * Popup listing the inventory in a scrolling grid, with a detail side for the chosen item and an
 * egg hatch action. Initialize builds the rows, pads the grid, selects the first item and restores
 * the scroll position. OnSelect stores the item in _data, updates the detail side and raises
 * ItemSelected. OnHatchEgg spends the selected item and switches to the Creator scene.
 */
using System.Collections.Generic;
using TMPro;
using Torvono.Lists;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ViewItemInventory : PopupView
{
    private Item _data;

    /// <summary>
    /// Raised with the chosen item's uniqueId whenever OnSelect runs.
    /// </summary>
    public static UnityAction<string> ItemSelected;

    [SerializeField] private UIStat health;
    [SerializeField] private UIStat damage;
    [SerializeField] private UIStat defense;
    [SerializeField] private UIStat speed;
    [SerializeField] private UIStat karma;
    [SerializeField] private TMP_Text hatchPrice;
    [SerializeField] private GameObject rightSide;
    [SerializeField] TMP_Text creatureName;
    [SerializeField] Image creatureType;
    [SerializeField] Image evolutionIcon;
    [SerializeField] TMP_Text creatureLevel;
    [SerializeField] List<Image> abilityImages;
    [SerializeField] Slider xpSlider;
    [SerializeField] TMP_Text xpProgress;
    [SerializeField] CharacterGridListAdapter charGridAdapter;

    public TMP_Text EmptyInventory;
    public UIButton HatchEgg;
    public GameObject HatchPriceContainer;

    public void Initialize(double scrollPosition)
    {
        if (GameManager.IsAlphaRelease)
        {
            HatchEgg.gameObject.SetActive(false);
            HatchPriceContainer.gameObject.SetActive(false);
        }
        else
        {
            HatchEgg.gameObject.SetActive(true);
            HatchPriceContainer.gameObject.SetActive(true);
        }

        charGridAdapter.Init();

        // Rows alternate between four and three items, starting with four, and the last item
        // closes a row; 10 items give rows of 4, 3 and 3.
        bool skip = true;
        int horizontalItemsGroupCount = 0;
        List<Item> currentList = new List<Item>();

        for (int i = 0; i < GameManager.Data.inventory.Count; i++)
        {
            currentList.Add(GameManager.Data.inventory[i]);

            if (currentList.Count >= (skip ? 4 : 3) || i == GameManager.Data.inventory.Count - 1)
            {
                List<CharacterGridListItemData> list = new List<CharacterGridListItemData>();
                CharacterGridListItemData row = new CharacterGridListItemData(currentList);
                list.Add(row);
                // The index equals the current row count, so each row is appended at the end.
                int index = charGridAdapter.Data == null || charGridAdapter.Data.Count == 0 ? 0 : charGridAdapter.Data.Count;
                charGridAdapter.AddItemsAt(index, list);

                horizontalItemsGroupCount++;
                currentList = new List<Item>();
                skip = !skip;
            }
        }

        // The grid is padded with empty rows up to 8: with 3 rows, 5 empty ones are added, and
        // more than 8 rows add none.
        int difference = 8 - horizontalItemsGroupCount;
        for (int i = 0; i < difference; i++)
        {
            List<CharacterGridListItemData> list = new List<CharacterGridListItemData>();
            CharacterGridListItemData row = new CharacterGridListItemData();
            list.Add(row);
            int index = charGridAdapter.Data == null || charGridAdapter.Data.Count == 0 ? 0 : charGridAdapter.Data.Count;
            charGridAdapter.AddItemsAt(index, list);
            horizontalItemsGroupCount++;
        }

        if (GameManager.Data.inventory.Count > 0)
        {
            OnSelect(GameManager.Data.inventory[0]);
            _data = GameManager.Data.inventory[0];
        }
        else
        {
            rightSide.SetActive(false);
        }

        // Values below -0.5 leave the scroll position untouched.
        if (scrollPosition >= -.5)
        {
            charGridAdapter.SetNormalizedPosition(scrollPosition);
        }

        EmptyInventory.gameObject.SetActive(GameManager.Data.inventory.Count <= 0);
    }

    /// <summary>
    /// Needs _data to be set; shows the item's name and the configured hatch price.
    /// </summary>
    private void InitSelectedItem()
    {
        var data = Database.Items.GetItemById(_data.itemId);
        creatureName.SetText((data.GetName()).ToString());
        hatchPrice.SetText(Database.Sandbox.Settings.createPrice.ToString());
    }

    public void OnSelect(Item meta)
    {
        rightSide.SetActive(true);
        ItemSelected?.Invoke(meta.uniqueId);
        _data = meta;
        InitSelectedItem();
    }

    public void OnHatchEgg()
    {
        // Without enough secondary currency only a message is shown and the item is kept.
        if (GameManager.Data.player.secondaryCurrency < Database.Sandbox.Settings.createPrice)
        {
            string currencyName = Database.Items.GetItemByType(ItemType.SecondaryCurrency).GetName();
            GameManager.AddSystemMessage(GameManager.Localization.GetLocalizedValue("not_enough") + " " + currencyName, SystemMessages.MessageType.info);

            return;
        }

        // The egg is removed from the inventory before the popups close and the Creator scene
        // loads, with Create passed as the load callback.
        GameManager.Data.RemoveInventoryItem(_data.uniqueId);
        GameManager.PopupCloseAll();
        GameManager.LoadScene("Creator", () => CreatorManager.Instance.Create());
    }

    public override void Back()
    {
        base.Back();
    }
}
