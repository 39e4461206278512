/*
 * Serializable record of an item id, a per-instance unique id and an amount. Collect hands the
 * amount to wherever its item type belongs: eggs go through the server connection and only reach
 * the local inventory once ReceiveAcknowledgement gets an ok reply, while currencies and energy
 * are applied to the player data at once.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class Item
{
    public string itemId;
    public string uniqueId;
    public int amount;

    /// <summary>
    /// Looked up in the item database on every read, not cached.
    /// </summary>
    public ItemData Data => Database.Items.GetItemById(itemId);

    public Item()
    {

    }

    public void Collect(string receiveType = "unknown", string receiveId = "unknown")
    {
        ItemData item = Database.Items.GetItemById(itemId);

        // Item types not listed here fall through and nothing is collected.
        switch (item.itemType)
        {
            case ItemType.TorvonoEgg:

                GameManager.Connection.AddInventoryItem(this.itemId, this.amount, delegate (Torvono.Stage.AddInventoryItemContractAcknowledgement akn) {

                    ReceiveAcknowledgement(akn);
                });
                break;
            case ItemType.SecondaryCurrency:
                GameManager.Data.player.AddSecondary(this.amount, receiveType, receiveId);
                break;
            case ItemType.PrimaryCurrency:
                GameManager.Data.player.AddPrimaryCurrency(this.amount, receiveType, receiveId);
                break;
            case ItemType.Energy:
                GameManager.Data.player.energy += this.amount;
                break;
        }
    }

    public void ReceiveAcknowledgement(Torvono.Stage.AddInventoryItemContractAcknowledgement akn)
    {
        if (akn.ok)
        {
            if (GameManager.Data.inventory == null)
            {
                GameManager.Data.inventory = new List<Item>();
            }
            // The stored item keeps the unique id from the reply but takes its item id and amount
            // from this item.
            akn.item.itemId = itemId;
            akn.item.amount = amount;
            UnityEngine.Debug.Log($"ADD_INVENTORY_ITEM Acknowledgement: {akn.ok} {akn.item.uniqueId}");
            GameManager.Data.inventory.Add(akn.item);
        }
        else
        {
            GameManager.AddSystemMessage($"Adding item to inventory not OK", SystemMessages.MessageType.info);
        }
    }

    public Item(string _id, string _uniqueId, int _amount)
    {
        this.itemId = _id;
        this.uniqueId = _uniqueId;
        this.amount = _amount;
    }

    /// <summary>
    /// Copies all three fields, so the new item carries the same unique id as the source.
    /// </summary>
    public Item(Item item)
    {
        this.itemId = item.itemId;
        this.uniqueId = item.uniqueId;
        this.amount = item.amount;
    }

    private bool ShowUniqueId => Data.itemType == ItemType.TorvonoEgg;
    private bool ShowAmount => true;
}
