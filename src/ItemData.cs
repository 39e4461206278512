/*
 * Describes one item type's visuals and sounds and builds its display texts from localization keys
 * made from the item type. GetAmountText reads the player's live currency or energy values, so it
 * reflects the state at call time rather than anything stored on the item.
 */
using System;
using UnityEngine.AddressableAssets;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ItemData
{
    public string itemId;
    public ItemType itemType;
    public Sprite Icon;
    public Sprite BackgroundBar;
    public AudioData FloatingAudioStart;
    public AudioData FloatingAudioEnd;

    public Sprite GetIcon(string uniqueId = ""){
        switch (itemType)
        {
            default:
                break;
        } 

        return Icon;
    }


    public string GetName(){
        // The key is item_ plus the enum name in lower case, so PrimaryCurrency gives
        // item_primarycurrency.
        return GameManager.Localization.GetLocalizedValue("item_" + itemType.ToString().ToLower());
    }

    public string GetDescription(){
        return GameManager.Localization.GetLocalizedValue("item_descr_"+ itemType.ToString().ToLower());
    }

    public string GetAmountText(){
        switch (itemType){
            case ItemType.PrimaryCurrency: return GameManager.Data.player.primaryCurrency.ToString();
            case ItemType.SecondaryCurrency: return GameManager.Data.player.secondaryCurrency.ToString(); 
            // Energy shows as current over maximum, and only the current value is colored.
            case ItemType.Energy: return $"{GameTextUtility.GetStringInColor(GameManager.Data.player.energy.ToString(),"80fffc")}/{GameManager.Instance.Config.MAX_ENERGY}";
            default: return "0";
        }
    }
}
