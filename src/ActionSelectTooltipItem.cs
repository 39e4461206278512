/*
 * Shows a combat action's icon and name, looked up by its id, and toggles the item's selection
 * mark. Clicks go to the owning container, except while the combat UI is locked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One action in the combat action picker; a click picks it through the owning container.
/// </summary>
public class ActionSelectTooltipItem : MonoBehaviour
{
    public CanvasGroup group;
    public Image icon;
    public TMP_Text title;
    public GameObject selection;

    public string ActionId { get; private set; }

    private UIActionSelectContainer _owner;

    public void Initialize(string actionId, bool selected, UIActionSelectContainer owner)
    {
        ActionId = actionId;
        _owner = owner;

        CombatAction action = Database.Characters.GetCombatAction(actionId);
        icon.sprite = action.icon;
        title.SetText(action.AbilityName);

        ToggleSelection(selected);
    }

    public void ToggleSelection(bool on)
    {
        selection.SetActive(on);
    }

    public void OnClick()
    {
        // A locked UI drops the click, so the container never hears of it.
        if (UICombat.Instance.UIIsLocked)
        {
            return;
        }
        _owner.OnClick(this);
    }
}
