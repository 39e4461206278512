/*
 * Shows the player's creatures in a scrolling grid beside a detail panel for one selected
 * creature. Initialize fills the grid adapter with rows of creatures and pads it with empty rows.
 * It then selects a creature and restores the scroll position handed in by the controller.
 * Selecting, assigning and the first display all go through InitSelectedChar, which redraws the
 * panel from _data. OnViewCreature hands the scroll position and selected index back to the
 * controller before opening the info popup, so a later Initialize can restore them.
 */
using System.Collections.Generic;
using static DailyQuestsManager;
using GameAnalyticsSDK;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Torvono.Lists;

public class ViewCharacterInventory : PopupView
{
    /// <summary>
    /// Callback given to Initialize and passed unchanged to the creature info popup.
    /// </summary>
    private System.Action<int> _selectionChanged;
    public static UnityAction<string> CharacterSelected;

    private CreatureMetadata _data;
    public CreatureMetadata SelectedCharacter => _data;

    [SerializeField] private UIStat health;
    [SerializeField] private UIStat damage;
    [SerializeField] private UIStat defense;
    [SerializeField] private UIStat speed;
    [SerializeField] private UIStat karma;

    [SerializeField] private UIButton AssignButton;

    [SerializeField] private TMP_Text creatureName;
    [SerializeField] private Image creatureType;
    [SerializeField] private Image evolutionIcon;
    [SerializeField] private TMP_Text creatureLevel;
    [SerializeField] private List<Image> abilityImages;

    [SerializeField] private Slider xpSlider;
    [SerializeField] private TMP_Text xpProgress;

    [SerializeField] private NotificationTarget notifTargetLevelUp;

    [SerializeField] private CharacterGridListAdapter charGridAdapter;

    public void Initialize(double scrollPosition, int lastSelection, System.Action<int> selectionChanged)
    {
        _selectionChanged = selectionChanged;
        charGridAdapter.Init();

        bool isFirstGroup = true;

        // Number of groups guard
        int groupsCount = 0;

        // Initialize grid
        List<CreatureMetadata> group = new List<CreatureMetadata>();
        for (var i = 0; i < GameManager.Data.creatures.Count; i++)
        {
            group.Add(GameManager.Data.creatures[i]);

            // Row sizes alternate between four and three, and the last index closes a partial row;
            // ten creatures give rows of 4, 3 and 3.
            if (group.Count >= (isFirstGroup ? 4 : 3) || i == GameManager.Data.creatures.Count - 1)
            {
                var list = new List<CharacterGridListItemData>();
                var row = new CharacterGridListItemData(group);
                list.Add(row);
                // Insert items either in empty list, or at the end
                int insertIndex = (charGridAdapter.Data == null || charGridAdapter.Data.Count == 0) ? 0 : charGridAdapter.Data.Count;
                charGridAdapter.AddItemsAt(insertIndex, list);

                groupsCount++;
                group = new List<CreatureMetadata>();
                isFirstGroup = !isFirstGroup;
            }
        }

        {
            // Fill last row
            var emptyRows = 8 - groupsCount;

            // Pads the grid to eight rows with empty rows: three filled rows get five empty ones,
            // and eight or more get none.
            for (int i = 0; i < emptyRows; i++)
            {
                var list = new List<CharacterGridListItemData>();
                var row = new CharacterGridListItemData();
                list.Add(row);
                // Insert items either in empty list, or at the end
                int insertIndex = (charGridAdapter.Data == null || charGridAdapter.Data.Count == 0) ? 0 : charGridAdapter.Data.Count;
                charGridAdapter.AddItemsAt(insertIndex, list);
            }
        }

        // -1 marks no earlier selection and falls back to the first creature, so the creature list
        // must hold at least one entry.
        if (lastSelection == -1)
            lastSelection = 0;

        OnSelect(GameManager.Data.creatures[lastSelection]);

        _data = GameManager.Data.creatures[lastSelection];
        InitSelectedChar();

        // A position below -0.5, such as -1, leaves the adapter's default scroll in place.
        if (scrollPosition >= -0.5)
        {
            charGridAdapter.SetNormalizedPosition(scrollPosition);
        }
    }

    private void InitSelectedChar()
    {
        creatureName.SetText(_data.name);
        creatureLevel.SetText($"{GameManager.Localization.GetLocalizedValue("lvl_abbr").ToUpper()} {_data.level}");

        creatureType.sprite = _data.CharacterTypeData.icon;
        // The slider fraction is experience over target; for example, 30 of 120 gives 0.25.
        xpSlider.SetValueWithoutNotify((1f / _data.TargetExperience) * _data.experience);
        xpProgress.SetText($"{GameManager.Localization.GetLocalizedValue("exp_abbr").ToUpper()} {_data.experience}/{_data.TargetExperience}");
        evolutionIcon.sprite = Database.Sprites.GetSpriteByEvolution(_data.evolution);

        // The assign button is hidden when this creature is already the active one.
        if (GameManager.Data.selectedCreature == _data.id)
        {
            AssignButton.gameObject.SetActive(false);
        }
        else
        {
            AssignButton.gameObject.SetActive(true);
        }

        var abilitiesList = _data.Body.AllActions;

        // Each image takes the icon at the same index in the body's action list, which must hold
        // at least as many actions. An ability is fully opaque once evolution exceeds its index,
        // so evolution 2 lights the first two and leaves the rest at half alpha.
        for (var i = 0; i < abilityImages.Count; i++)
        {
            abilityImages[i].sprite = abilitiesList[i].icon;
            if (_data.evolution - 1 >= i)
                abilityImages[i].color = Color.white;
            else
                abilityImages[i].color = new Color(1, 1, 1, 0.5f);
        }

        health?.Init(null, _data);
        damage?.Init(null, _data);
        speed?.Init(null, _data);
        karma?.Init(null, _data);
        defense?.Init(null, _data);

        // The level-up marker shows only when the creature has enough experience and is below max
        // level.
        notifTargetLevelUp.gameObject.SetActive(_data.EnoughExperienceToLevelUp && _data.HasNotReachedMaxLevel);
    }

    /// <summary>
    /// Raises the static CharacterSelected event with the id before the panel is redrawn.
    /// </summary>
    public void OnSelect(CreatureMetadata meta)
    {
        CharacterSelected.Invoke(meta.id);
        _data = meta;
        InitSelectedChar();
    }

    public void OnAssign()
    {
        // Redrawn afterwards so the assign button reflects the new active creature.
        MainManager.Instance.navigationManager.SelectActiveTorvono(_data.id);
        InitSelectedChar();
    }

    public void OnViewCreature()
    {
        controller.As<ControllerCharacterInventory>().SaveScrollPosition(charGridAdapter.GetNormalizedPosition(), GameManager.Data.creatures.IndexOf(SelectedCharacter));
        GameManager.PopupOpen<ControllerCharacterInfo>(controller, false).Initialize(_data, UICharacter.OpenType.ViewWithOptions, null, true, _selectionChanged);
    }

    public override void Back()
    {
        base.Back();
    }

    /// <summary>
    /// Ability numbers are 1-based. Only 1 opens a tooltip, reading the action at index 0, while 2
    /// and above show the locked message.
    /// </summary>
    public void OnAbilityClick(int ability)
    {
        if (ability > 1)
        {
            var locked = GameManager.Localization.GetLocalizedValue("ability_locked");
            GameManager.AddSystemMessage(locked, SystemMessages.MessageType.info);
            return;
        }

        var abilitiesList = _data.Body.AllActions;
        GameManager.CommonUI.GetTooltip<UIBasicInfoTooltip>().Initialize(abilitiesList[ability - 1].GetDescription()).Open();
    }
}
