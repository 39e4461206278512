/*
 * Displays one creature attribute: its localized name with the type in brackets, a rounded-up
 * percentage and its rarity color, or a dimmed "none" row when the attribute has no stat. A
 * selected flag sets alpha to 1, or 0.5 when unselected; clicking toggles the flag and asks the
 * parent ViewCharacterInfo to refresh. Icons load asynchronously, and the last requested and last
 * loaded names let a loaded icon be reused and a stale load be dropped.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIAttributePart : MonoBehaviour
{
    public bool IsSelected => isSelected;
    private string _nameKey;

    private CreatureMetadata.Attribute _attribute;

    private bool isSelected = true;
    public CanvasGroup attributeCg;

    public Image attributeBg;
    public TMP_Text statValue;
    public TMP_Text statName;
    public Image statImg;
    public Image statImgLoading;

    private string lastLoadedSprite;
    private string lastRequestedSprite;
    public void Initialize(CreatureMetadata.Attribute attribute, string nameKey, bool hasOpenedBefore)
    {
        _attribute = attribute;
        _nameKey = nameKey;
        Refresh(hasOpenedBefore);
    }

    public void Refresh(bool hasOpenedBefore)
    {
        string localizedValue = GameManager.Localization.GetLocalizedValue(_nameKey).Replace("Attribute ", "");
        // Capitalises only the first character of the localized name, after "Attribute " has been
        // removed from it.
        string text = char.ToUpper(localizedValue[0]) + localizedValue[1..];
        text += " (" + GameManager.Localization.GetLocalizedValue("att_type_" + _attribute.stat) + ")";
        Color32 color = Database.Colors.rarities.GetColor(_attribute.rarity);
        
        if (!string.IsNullOrEmpty(_attribute.stat))
        {
            statName.SetText(text);
            // Amount is a fraction rounded up, so 0.125 gives CeilToInt(12.5) = 13, shown as
            // "+13%".
            statValue.text = "+" + Mathf.CeilToInt(_attribute.Amount * 100).ToString() + "%";
            attributeBg.color = statName.color = color;

            // On first opening the icon is cleared, so the next SetIcon call loads it again rather
            // than reusing an old sprite.
            if (!hasOpenedBefore)
            {
                statImg.gameObject.SetActive(false);
                statImg.sprite = null;
                lastLoadedSprite = string.Empty;
            }
            
            statValue.gameObject.SetActive(true);
        }
        else
        {
            statName.Translate("none");
            attributeBg.color = statName.color = new Color(0f, 0f, 0f, 0.5f);
            statValue.gameObject.SetActive(false);
            statImg.gameObject.SetActive(false);
            statImg.sprite = null;
        }

        attributeCg.alpha = isSelected ? 1f : 0.5f;
    }

    /// <summary>
    /// Only sets the flag; alpha follows on the next Refresh or select.
    /// </summary>
    public void CustomToggle(bool state)
    {
        isSelected = state;
    }

    public void OnSelect()
    {
        isSelected = !isSelected;
        // The flag flips before this check, so an empty attribute changes selection without
        // changing alpha or refreshing the parent.
        if (_attribute == null || string.IsNullOrEmpty(_attribute.stat))
            return;
        attributeCg.alpha = isSelected ? 1f : 0.5f;
        GetComponentInParent<ViewCharacterInfo>().Refresh();
    }

    public void SilentSelect()
    {
        isSelected = true;
        attributeCg.alpha = isSelected ? 1f : 0.5f;
    }

    /// <summary>
    /// The async void call returns at once. If the same icon is already loaded, it is shown without
    /// loading again; a load that a later call has overtaken is dropped.
    /// </summary>
    public async void SetIcon(string name)
    {
        lastRequestedSprite = name;
        if (lastLoadedSprite == name && statImg.sprite != null)
        {
            statImg.gameObject.SetActive(true);
            return;
        }
        
        statImg.gameObject.SetActive(false);
        statImgLoading.gameObject.SetActive(true);

        var texture = await AttributeTextureLoader.GetTexture(name);
        
        statImgLoading.gameObject.SetActive(false);

        if (lastRequestedSprite != name)
            return;

        if (texture != null)
        {
            statImg.gameObject.SetActive(true);
            // The sprite takes a fixed 256×256 area from the texture origin, with a bottom-left
            // pivot.
            statImg.sprite = Sprite.Create(texture, new Rect(0, 0, 256, 256), Vector2.zero);
            lastLoadedSprite = name;
        }
        else
        {
            // A failed load clears the loaded name, so the next request for it tries again.
            lastLoadedSprite = string.Empty;
        }
    }
}
