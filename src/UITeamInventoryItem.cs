/*
 * Shows one saved team as a row of creature cards and routes its buttons to callbacks supplied by
 * the owning list. Init loads the team by id, wires the callbacks, builds the cards and applies
 * selected and primary styling from GameManager.Data.teamId. In edit mode the cards pulse, and
 * clicking a card marks it as the slot to replace. A creature then picked from the full inventory
 * through the static CharacterSelectedFromAll event is written into that slot and saved, and it is
 * pushed to the main team view when this team is primary. SetSelectionState and SetEditState
 * decide which buttons are visible.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UITeamInventoryItem : MonoBehaviour
{
    public UIButton MakePrimaryBtn;
    public TMP_Text Selected;
    public Image background;
    public GameObject selectionIndicator;
    public UIButton selectButton;
    public UIButton editButton;
    public UIButton removeButton;
    public UIButton doneButton;

    /// <summary>
    /// Callbacks set by Init. Select, MakePrimary, Edit and Remove invoke them, so Init must run
    /// before those buttons are used.
    /// </summary>
    private Action<string> _onSelect;
    private Action<string> _onSetPrimary;
    private Action<string> _onEdit;
    private Action<UITeamInventoryItem> _onRemove;

    public GameObject NotSelectedBg;
    public GameObject SelectedBg;

    public UICharacterSelect[] characters;

    public void Init(string id, System.Action<string> onSelect, System.Action<string> onEdit, System.Action<UITeamInventoryItem> onRemove, System.Action<string> onSetPrimary)
	{
        Data = GameManager.Data.GetTeamData(id);
        _onSelect = onSelect;
        _onEdit = onEdit;
        _onRemove = onRemove;
        _onSetPrimary = onSetPrimary;

        InitTeam();
        // Selection styling runs before primary styling, so the background finally reflects
        // whether this is the primary team.
        SetSelectionState(GameManager.Data.teamId);
        SetPrimaryTeam();
    }

    public void SetPrimaryTeam()
    {
        if (GameManager.Data.teamId == Data.id)
        {
            Selected.SetText("Active");
            OnToggleTeam(true);
            MakePrimaryBtn.SetInteractionState(false);
        }
        else
        {
            Selected.SetText("Inactive");
            OnToggleTeam(false);
            MakePrimaryBtn.SetInteractionState(true);
        }
    }

    public void InitTeam()
    {
        // Cards index this list by position, so the team needs at least as many entries as there
        // are cards.
        List<CreatureMetadata> creatures = Data.team.Select(i => GameManager.Data.GetCreatureById(i)).ToList();

        for (int i = 0; i < characters.Length; i++)
        {
            // Listeners are cleared before each card Init. This matters because InitTeam runs
            // again after every swap.
            characters[i].ClearListeners();
            characters[i].Init(creatures[i], OnSelect);
        }
    }

    public void OnToggleTeam(bool state)
    {
        SelectedBg.SetActive(state);
        NotSelectedBg.SetActive(!state);
    }

    public void SetCratureCardAnimation(bool active)
    {
        foreach (UICharacterSelect character in characters)
        {
            if (active)
            {
                // Each card loops between full size and 95% scale, taking 0.25 s each way.
                LeanTween.scale(character.gameObject, Vector2.one * .95f, .25f).setEaseInOutBack().setLoopPingPong();
            }
            else
            {
                // Scale is set back to 1 directly, since cancelling a LeanTween tween leaves the
                // card at whatever size it had reached.
                character.transform.localScale = Vector2.one;
                LeanTween.cancel(character.gameObject);
            }
        }
    }


    /// <summary>
    /// Id of the card chosen for replacement in edit mode. Empty or null means no card is chosen.
    /// </summary>
    string SelectedCreature
    {
        get;
        set;
    }

    private void OnSelect(string id)
    {
        bool deselect = false;
        // When a card is already chosen, every "must select" marker is hidden, and clicking that
        // same card again clears the choice.
        if (!string.IsNullOrEmpty(SelectedCreature))
        {
            foreach (UICharacterSelect character in characters)
            {
                if (character.character.MustSelectSomething.gameObject.activeSelf)
                    character.character.MustSelectSomething.gameObject.SetActive(false);
                if (SelectedCreature == id)
                {
                    deselect = true;
                }
            }
        }

        if (deselect)
        {
            SelectedCreature = "";
            return;
        }


        // Otherwise pulsing stops. Only in edit mode does the clicked card become the slot to
        // replace and show its marker.
        SetCratureCardAnimation(false);
        foreach (UICharacterSelect character in characters)
        {
            if (character.Data.id == id)
			{
                if (IsEditMode)
				{
                    SelectedCreature = id;
                    character.character.MustSelectSomething.gameObject.SetActive(true);
                }
			}
        }
    }

    private void OnSwapCreature(string id)
    {
        // Acts only in edit mode when a card has been chosen.
        if (!IsEditMode || string.IsNullOrEmpty(SelectedCreature))
            return;

        bool found = false;
        // A creature already shown on one of the cards is rejected with a message.
        for (int i = 0; i < characters.Length; i++)
		{
            if (characters[i].Data.id == id)
			{
                found = true;
            }
        }

        if (found)
		{
            GameManager.AddSystemMessage("Creature is already in the team", SystemMessages.MessageType.info);
            return;
        }
        // With team [a, b, c], chosen b and picked d, the team becomes [a, d, c].
        int index = Data.team.IndexOf(SelectedCreature);
        Data.team[index] = id;
        SelectedCreature = "";
        // Saved before the cards are rebuilt. The main screen's team is refreshed only when this
        // team is the active one.
        SaveManager.Save(GameManager.Data);
        InitTeam();
        if (Data.id != GameManager.Data.teamId)
            return;
        UIMain.Instance.team.Init(GameManager.Data.Team, true);
    }

    void OnEnable()
    {
        UIViewTeamInventory.CharacterSelectedFromAll += OnSwapCreature;
    }

    void OnDisable()
    {
        UIViewTeamInventory.CharacterSelectedFromAll -= OnSwapCreature;
    }

    public bool isPrimaryTeam => Data.id == GameManager.Data.teamId;

	public void SetSelectionState(string id)
    {
        IsSelected = Data.id == id;

        if (IsSelected)
        {
			Selected.color = Color.white;
			OnToggleTeam(true);
        }
        else
        {
            Color myColor;
            // Unselected teams get a fixed HTML color on the label. If parsing fails, the label
            // keeps its current color.
            if (ColorUtility.TryParseHtmlString("#666360", out myColor))
            {
                Selected.color = myColor;
            }

			OnToggleTeam(false);
        }

        selectionIndicator.SetActive(IsSelected);
        selectButton.gameObject.SetActive(!IsSelected);
        // The primary team never shows a remove button, and the done button stays hidden outside
        // edit mode.
        removeButton.gameObject.SetActive(!isPrimaryTeam);
        doneButton.gameObject.SetActive(false);
        editButton.gameObject.SetActive(true);

        SetCratureCardAnimation(false);
    }

    public void SetEditState(string id)
    {
        // Toggles edit mode for the matching team and forces it off for any other id, so passing
        // another team's id ends this team's editing.
        IsEditMode = Data.id == id && !IsEditMode;

        selectButton.gameObject.SetActive(!isPrimaryTeam && !IsEditMode);
        removeButton.gameObject.SetActive(!isPrimaryTeam && !IsEditMode);
        editButton.gameObject.SetActive(!IsEditMode);
        doneButton.gameObject.SetActive(IsEditMode);

        SetCratureCardAnimation(IsEditMode);

        if (!IsEditMode)
		{
            // Leaving edit mode hides every replacement marker.
            foreach (UICharacterSelect character in characters)
                if (character.character.MustSelectSomething.activeSelf)
                    character.character.MustSelectSomething.SetActive(false);
        }
    }

    public void Select()
    {
        _onSelect.Invoke(Data.id);
	}

    public void MakePrimary()
    {
        // An unselected team is selected first and then made primary. The remove button is
        // re-evaluated because isPrimaryTeam may have changed.
        if (!IsSelected)
            Select();
        _onSetPrimary.Invoke(Data.id);
        removeButton.gameObject.SetActive(!isPrimaryTeam && !IsEditMode);
    }

	public void Edit()
    {
        _onEdit.Invoke(Data.id);
    }

    public void Remove()
    {
        // At least one team must remain. The item destroys itself right after the owner's remove
        // callback runs.
        if (GameManager.Data.teams.Count > 1)
		{
            _onRemove.Invoke(this);
            Destroy(gameObject);
        }
		else
        {
            GameManager.AddSystemMessage("Need at least one team", SystemMessages.MessageType.error);
        }
    }

    public TeamData Data { get; private set; }

    public bool IsEditMode { get; private set; }
    private bool IsSelected { get; set; }
}
