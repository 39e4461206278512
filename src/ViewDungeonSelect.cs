/*
 * Popup for choosing a dungeon inside a level bracket and starting it. OnOpen picks the bracket
 * (the saved choice, else the one holding the team's average level), then the dungeon, and
 * rebuilds the list. The bracket arrows and item clicks rerun the same refresh steps, and all of
 * them read and write selectedBracket and selectedDungeon on the controller. RefreshDungeons lays
 * the items out in rows, UpdateSelection fills the details and the play button, and
 * RefreshNewDesign recolours the popup and the scene's portal. OnPlay locks input until the
 * match-found event moves the characters to the portal, and OnDisable saves the bracket for the
 * next opening.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ViewDungeonSelect : PopupView
{
    public Image titleBackground;
    public TMP_Text enemyLevels;
    public TMP_Text selectedTitle;
    public TMP_Text tearsUsage;
    public TMP_Text stages;
    public GameObject recommendation;
    public GameObject isCompleted;
    public UIButton playButton;
    public Transform rewardParent;
    public Image dungeonSelectBackground;

    public Transform levelsParent;
    public Transform dungeonsParent;
    public DungeonSelectLevelItem dungeonsPrefab;
    public GameObject horizontalItemPrefab;
    /// <summary>
    /// One clone per entry of the active dungeon list, added in list order, so an index here equals
    /// the dungeon index that OnSelectDungeons stores.
    /// </summary>
    private List<DungeonSelectLevelItem> dungeonsInstances;
    /// <summary>
    /// Row containers made from horizontalItemPrefab; they are destroyed and rebuilt together with
    /// dungeonsInstances on every RefreshDungeons.
    /// </summary>
    private List<GameObject> horizontalItemGroups;

    public UIResourceBox Primary;
    public UIResourceBox Secondary;
    public UIResourceBox Tears;

    public TMP_Text difficultyText;

    /// <summary>
    /// False from OnPlay until the next OnOpen; it blocks repeated play and bracket switching, and
    /// tells OnDisable which music to start.
    /// </summary>
    private bool _canPress = true;

    public int SelectedDungeon => CtrlDungeonSelect.selectedDungeon;
    public int SelectedBracket => CtrlDungeonSelect.selectedBracket;

    public ControllerDungeonSelect CtrlDungeonSelect => controller.As<ControllerDungeonSelect>();

    private void OnEnable()
    {
        // Subscribed only while the popup is enabled, so a match found after closing does not
        // reach this view.
        GameManager.Connection.OnMatchFound += OnMatchFound;
    }

    private void OnDisable()
    {
        GameManager.Connection.OnMatchFound -= OnMatchFound;

        // The existing record is loaded first so its other fields survive the save; a missing
        // record starts from defaults.
        OpponentDataSave settings = FileSaveManager.LoadSettings<OpponentDataSave>("DungeonData");
        if (settings == null)
            settings = new OpponentDataSave();

        // OnOpen reads this back as the starting bracket.
        settings.lastDungeonSelection = SelectedBracket;

        FileSaveManager.SaveSettings(JsonUtility.ToJson(settings), "DungeonData");

        // Still true means the popup closed without starting a dungeon, so lobby music resumes;
        // after OnPlay the music is stopped instead.
        if (_canPress)
        {
            GameManager.Audio.PlayBackgroundMusic(BackgroundMusicType.Lobby, true);
        }
        else
        {
            GameManager.Audio.PlayBackgroundMusic(BackgroundMusicType.None, false);
        }
    }

    private void OnMatchFound()
    {
        GameManager.AddSystemMessage(GameManager.Localization.GetLocalizedValue("entering_dungeon"), SystemMessages.MessageType.info);
        controller.As<ControllerDungeonSelect>().OnMoveCharactersToPortal();
    }

    public override void OnOpen()
    {
        base.OnOpen();

        // Reset on each opening, since OnPlay leaves it false.
        _canPress = true;

        // The lists must exist before RefreshDungeons enumerates and clears them.
        dungeonsInstances = new List<DungeonSelectLevelItem>();
        horizontalItemGroups = new List<GameObject>();

        // The templates stay hidden; clones copy the inactive state, which is why RefreshDungeons
        // activates each one.
        dungeonsPrefab.gameObject.SetActive(false);
        horizontalItemPrefab.gameObject.SetActive(false);

        var settingsDungeon = FileSaveManager.LoadSettings<OpponentDataSave>("DungeonData");
        if (settingsDungeon != null)
        {
            // A saved bracket wins, and the average-level search below is skipped because that
            // search only runs while the value is -1.
            CtrlDungeonSelect.selectedBracket = settingsDungeon.lastDungeonSelection;
        }
        else
        {
            CtrlDungeonSelect.selectedBracket = -1;
        }

        // Sum of the team's levels, divided as a float below; an empty team gives 0/0, which is
        // NaN.
        int teamLevel = 0;
        for (int i = 0; i < GameManager.Data.Team.Count; i++)
        {
            teamLevel += GameManager.Data.Team[i].level;
        }

        float average = (float)teamLevel / GameManager.Data.Team.Count;

        for (int i = 0; i < Database.Sandbox.DungeonBrackets.Count; i++)
        {
            DungeonBracket bracket = Database.Sandbox.DungeonBrackets[i];
            // Only the first bracket whose range contains the average is taken.
            if (average >= bracket.minLevel && average <= bracket.maxLevel && CtrlDungeonSelect.selectedBracket == -1)
            {
                CtrlDungeonSelect.selectedBracket = i;
                break;
            }
        }

        // An average above every range takes the last bracket; one that no range holds otherwise,
        // or the NaN of an empty team, takes the first.
        if (CtrlDungeonSelect.selectedBracket == -1)
        {
            // With brackets 1-10, 11-20 and 21-30, an average of 40 takes index 2, while 10.5
            // falls in the gap and takes 0.
            CtrlDungeonSelect.selectedBracket = average > Database.Sandbox.DungeonBrackets[MaxBracketIndex].maxLevel ? MaxBracketIndex : 0;
        }

        // The dungeon must be chosen before the list is built, because RefreshDungeons marks the
        // item matching selectedDungeon and the later steps index DungeonsList with it.
        RefreshLastDungeonSelection();

        RefreshDungeons();
        UpdateSelection();
        RefreshNewDesign();
        Primary.Refresh();
        Secondary.Refresh();
        Tears.Refresh();
    }

    /// <summary>
    /// Shows the bracket's level range, the recommendation badge and the colours. The first tile
    /// visual of the selected dungeon, or "dungeon" for a boss dungeon, is the key for the
    /// background, title, portal particle gradients and portal light.
    /// </summary>
    private void RefreshNewDesign()
    {
        DungeonBracket bracket = Database.Sandbox.DungeonBrackets[CtrlDungeonSelect.selectedBracket];

        string localizedLvlAbbr = GameManager.Localization.GetLocalizedValue("lvl_abbr");
        difficultyText.SetText($"{localizedLvlAbbr} {bracket.minLevel} - {bracket.maxLevel}");

        int teamLevel = 0;
        for (int i = 0; i < GameManager.Data.Team.Count; i++)
        {
            teamLevel += GameManager.Data.Team[i].level;
        }

        float average = (float)teamLevel / GameManager.Data.Team.Count;
        // Same average as in OnOpen; the badge shows only when the average lies inside the
        // displayed bracket, e.g. 15.5 for 11-20.
        bool shouldRecommend = average >= bracket.minLevel && average <= bracket.maxLevel;
        recommendation.gameObject.SetActive(shouldRecommend);

        var isboss = Database.Sandbox.ActiveDungeon.config.DungeonsList[CtrlDungeonSelect.selectedDungeon].ContainsBoss();

        var first = Database.Sandbox.ActiveDungeon.config.DungeonsList[CtrlDungeonSelect.selectedDungeon].FirstTileVisual();
        if (isboss)
            first = "dungeon";

        dungeonSelectBackground.color = Database.Colors.GetDungeonColorByTile(first);
        titleBackground.color = dungeonSelectBackground.color;

        for (int i = 0; i < MainManager.Instance.dungeonsPortal.items.Count; i++)
        {
            ParticleSystem item = MainManager.Instance.dungeonsPortal.items[i];
            if (item != null)
            {
                // The colorOverLifetime module is a struct, but setting its color still writes
                // through to the particle system.
                var portalchange = item.colorOverLifetime;
                portalchange.color = Database.Colors.PortalParticles.GetGradient(first);
            }
        }

        MainManager.Instance.dungeonsPortal.PointLightPortal.color = Database.Colors.PortalPointLights.GetColor(first);
    }

    /// <summary>
    /// Rebuilds the dungeon list from scratch. Rows alternate between one and two items, starting
    /// with one, and the final item always closes a row: five dungeons give rows [0], [1,2], [3],
    /// [4], and three give [0], [1,2].
    /// </summary>
    private void RefreshDungeons()
    {
        foreach (var dungeon in dungeonsInstances)
        {
            Object.Destroy(dungeon.gameObject);
        }
        foreach (var horizontalItemGroup in horizontalItemGroups)
        {
            Destroy(horizontalItemGroup.gameObject);
        }
        horizontalItemGroups.Clear();
        dungeonsInstances.Clear();
        // Starts false, so the first row holds a single item; it flips after each row.
        bool skip = false;
        int horizontalItemsGroupCount = 0;

        List<DungeonSelectLevelItem> currentList = new List<DungeonSelectLevelItem>();

        for (int i = 0; i < Database.Sandbox.ActiveDungeon.config.DungeonsList.Count; i++)
        {
            DungeonSelectLevelItem item = Instantiate(dungeonsPrefab);
            dungeonsInstances.Add(item);
            item.gameObject.SetActive(true);
            item.InitForDungeon(CtrlDungeonSelect.selectedBracket, i, this);
            // Selection is applied when each item is created because the new clones carry no state
            // from earlier ones.
            item.ToggleSelection(i == CtrlDungeonSelect.selectedDungeon);
            item.SetOnClickEvent(OnSelectDungeons);
            currentList.Add(item);

            bool isLastPart = i == Database.Sandbox.ActiveDungeon.config.DungeonsList.Count - 1;

            // Both connector dots start hidden; only the row logic below turns one on.
            item.dotLeft.gameObject.SetActive(false);
            item.dotTopRight.gameObject.SetActive(false);

            if (currentList.Count >= (skip ? 2 : 1) || i == Database.Sandbox.ActiveDungeon.config.DungeonsList.Count - 1)
            {
                var group = Instantiate(horizontalItemPrefab, dungeonsParent);
                horizontalItemGroups.Add(group);
                // Every row is moved to sibling index 1, just after the first child, so rows end
                // up in reverse creation order with the newest first.
                group.transform.SetSiblingIndex(1);
                group.gameObject.SetActive(true);

                // A one-item row is resized and shows its top lines. A final single row is taller
                // (350 instead of 200) and also shows its bottom line, with the top lines lowered
                // to y -50.
                if (currentList.Count == 1)
                {
                    RectTransform groupTransform = group.GetComponent<RectTransform>();
                    Vector2 size = groupTransform.sizeDelta;
                    if (isLastPart)
                    {
                        size.y = 350;
                    }
                    else
                    {
                        size.y = 200;
                    }

                    groupTransform.sizeDelta = size;

                    // The last three children of the row prefab are the lines: last is the bottom
                    // line, second from last the top-left, third from last the top-right. Items
                    // are later inserted at index 1, so these end positions still hold only the
                    // prefab's lines.
                    int lastChildIndex = group.transform.childCount - 1;
                    RectTransform topLeftLine = group.transform.GetChild(lastChildIndex - 1).GetComponent<RectTransform>();
                    RectTransform topRightLine = group.transform.GetChild(lastChildIndex - 2).GetComponent<RectTransform>();
                    RectTransform bottomLine = group.transform.GetChild(lastChildIndex).GetComponent<RectTransform>();
                    topLeftLine.gameObject.SetActive(true);
                    topRightLine.gameObject.SetActive(true);
                    if (isLastPart)
                    {
                        bottomLine.gameObject.SetActive(true);

                        Vector2 leftPos = topLeftLine.anchoredPosition;
                        leftPos.y = -50;
                        topLeftLine.anchoredPosition = leftPos;

                        Vector2 rightPos = topRightLine.anchoredPosition;
                        rightPos.y = -50;
                        topRightLine.anchoredPosition = rightPos;
                    }
                    else
                    {
                        Vector2 leftPos = topLeftLine.anchoredPosition;
                        leftPos.y = 0;
                        topLeftLine.anchoredPosition = leftPos;

                        Vector2 rightPos = topRightLine.anchoredPosition;
                        rightPos.y = 0;
                        topRightLine.anchoredPosition = rightPos;
                    }
                }

                for (int j = 0; j < currentList.Count; j++)
                {
                    currentList[j].gameObject.transform.SetParent(group.transform, false);
                    // Each item is moved to index 1, so in a two-item row the second item ends up
                    // before the first.
                    currentList[j].transform.SetSiblingIndex(1);

                    // A final single item is scaled to 1.5; other single items keep scale one and
                    // show the top-right dot. In two-item rows the first-created item shows the
                    // left dot and the second the top-right dot.
                    if (currentList.Count == 1)
                    {
                        RectTransform rectTransform = currentList[j].GetComponent<RectTransform>();

                        if (isLastPart)
                        {
                            rectTransform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                        }
                        else
                        {
                            rectTransform.localScale = Vector3.one;
                            currentList[j].dotTopRight.SetActive(true);
                        }
                    }
                    else if (j == 0)
                    {
                        currentList[j].dotLeft.SetActive(true);
                    }
                    else
                    {
                        currentList[j].dotTopRight.SetActive(true);
                    }
                }

                horizontalItemsGroupCount++;
                // Cleared rather than replaced: the items now belong to the row and stay tracked
                // in dungeonsInstances.
                currentList.Clear();
                skip = !skip;
            }
        }
    }

    /// <summary>
    /// Called by each item's click. The item's position in dungeonsInstances is the dungeon index,
    /// and only that item stays highlighted.
    /// </summary>
    public void OnSelectDungeons(DungeonSelectLevelItem item)
    {
        for (int i = 0; i < dungeonsInstances.Count; i++)
        {
            if (dungeonsInstances[i] == item)
            {
                CtrlDungeonSelect.selectedDungeon = i;
                dungeonsInstances[i].ToggleSelection(true);
            }
            else
            {
                dungeonsInstances[i].ToggleSelection(false);
            }
        }

        UpdateSelection();
        RefreshNewDesign();
    }

    /// <summary>
    /// Fills the detail panel for the current bracket and dungeon: title, completion mark, energy
    /// cost, stage count, rewards, play button state and the enemy level range.
    /// </summary>
    private void UpdateSelection()
    {
        // Shown one-based, so index 0 reads as dungeon 1.
        selectedTitle.SetText($"{GameManager.Localization.GetLocalizedValue("dungeon")} {CtrlDungeonSelect.selectedDungeon + 1}");
        bool hasBeenCompleted = GameManager.Data.DungeonIsCompleted(CtrlDungeonSelect.selectedBracket, CtrlDungeonSelect.selectedDungeon);

        isCompleted?.SetActive(hasBeenCompleted);

        playButton.SetInteractionState(true, .5f);

        int cost = GameManager.Instance.Config.ENERGY_PER_DUNGEON;
        tearsUsage.SetText($"{cost}");

        stages.SetText(Database.Sandbox.ActiveDungeon.config.DungeonsList[CtrlDungeonSelect.selectedDungeon].TotalTiles);

        // Dungeon 0 is always open; any other dungeon needs the previous one in the same bracket
        // completed.
        bool isUnlockedPreviousStep = false;
        if (CtrlDungeonSelect.selectedDungeon == 0)
        {
            isUnlockedPreviousStep = true;
        }
        else
        {
            if (GameManager.Data.DungeonIsCompleted(CtrlDungeonSelect.selectedBracket, CtrlDungeonSelect.selectedDungeon - 1))
            {
                isUnlockedPreviousStep = true;
            }
            else
            {
                isUnlockedPreviousStep = false;
            }
        }

        // Old reward widgets are destroyed in reverse order; Destroy takes effect at the end of
        // the frame, so childCount stays stable while looping.
        for (int i = rewardParent.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(rewardParent.transform.GetChild(i).gameObject);
        }
        // The reward preview is the same two items for every dungeon.
        List<Item> rewards = new List<Item>
        {
            new Item(Database.Items.GetItemByType(ItemType.SecondaryCurrency).itemId,"",0),
            new Item(Database.Items.GetItemByType(ItemType.TorvonoEgg).itemId,"",0)
        };

        for (int i = 0; i < rewards.Count; i++)
        {
            UIReward reward = Instantiate(Database.Items.rewardPrefab, rewardParent);
            reward.Initialize(rewards[i]);
        }

        // The lock takes priority over energy: a locked dungeon shows level_locked even when
        // energy is short.
        if (!isUnlockedPreviousStep)
        {
            playButton.SetInteractionState(false, .5f, GameManager.Localization.GetLocalizedValue("level_locked"));
        }
        else if (!GameManager.Data.player.EnoughEnergy())
        {
            playButton.SetInteractionState(false, .5f, GameManager.Localization.GetLocalizedValue("not_enough_energy"));
        }
        else
        {
            playButton.SetInteractionState(true, .5f);
        }

        var bracket = Database.Sandbox.DungeonBrackets[CtrlDungeonSelect.selectedBracket];

        var max = Database.Sandbox.ActiveDungeon.config.DungeonsList[CtrlDungeonSelect.selectedDungeon].predefinedTiles
            .Max(find => find.bracketLevels[CtrlDungeonSelect.selectedBracket]);

        var min = Database.Sandbox.ActiveDungeon.config.DungeonsList[CtrlDungeonSelect.selectedDungeon].predefinedTiles
            .Min(find => find.bracketLevels[CtrlDungeonSelect.selectedBracket]);

        // Enemy levels come from each predefined tile's level for the current bracket. Tiles at 8,
        // 10 and 12 show "8 lvl - 12 lvl", and tiles all at 10 show "10 lvl", with lvl standing
        // for the localized abbreviation.
        if (min == max)
        {
            enemyLevels.SetText($"{min} {GameManager.Localization.GetLocalizedValue("lvl_abbr")}");
        }
        else
        {
            enemyLevels.SetText($"{min} {GameManager.Localization.GetLocalizedValue("lvl_abbr")} - {max} {GameManager.Localization.GetLocalizedValue("lvl_abbr")}");
        }
    }

    /// <summary>
    /// Starts the dungeon animations only once. The guard and the disabled button stop a second
    /// press, and the bracket arrows ignore input until OnOpen runs again.
    /// </summary>
    public void OnPlay()
    {
        if (!_canPress) return;

        _canPress = false;
        playButton.SetInteractionState(false, .5f);
        GameManager.AddSystemMessage(GameManager.Localization.GetLocalizedValue("looking_for_dungeon"),
            SystemMessages.MessageType.info);

        (controller as ControllerDungeonSelect).OnStartDungeonAnimations();
    }

    /// <summary>
    /// Index of the last bracket, e.g. 2 when there are three.
    /// </summary>
    private int MaxBracketIndex => Database.Sandbox.DungeonBrackets.Count - 1;

    /// <summary>
    /// Steps to the next bracket and wraps from the last to 0, so with three brackets 2 goes to 0.
    /// The dungeon is re-picked for the new bracket before any refresh reads it.
    /// </summary>
    public void OnSwitchRight()
    {
        if (!_canPress) return;

        CtrlDungeonSelect.selectedBracket++;
        if (CtrlDungeonSelect.selectedBracket > MaxBracketIndex)
        {
            CtrlDungeonSelect.selectedBracket = 0;
        }

        RefreshLastDungeonSelection();
        RefreshNewDesign();

        RefreshDungeons();

        UpdateSelection();
    }

    /// <summary>
    /// Mirror of OnSwitchRight: stepping left from 0 wraps to the last bracket.
    /// </summary>
    public void OnSwitchLeft()
    {
        if (!_canPress) return;

        CtrlDungeonSelect.selectedBracket--;
        if (CtrlDungeonSelect.selectedBracket < 0)
        {
            CtrlDungeonSelect.selectedBracket = MaxBracketIndex;
        }

        RefreshLastDungeonSelection();
        RefreshNewDesign();

        RefreshDungeons();
        UpdateSelection();
    }

    /// <summary>
    /// Chooses the first dungeon not completed in the current bracket. If all are completed the
    /// last index is kept, and an empty list gives 0: completion [yes, yes, no, no] picks 2, and
    /// four completed picks 3.
    /// </summary>
    private void RefreshLastDungeonSelection()
    {
        int lastUsedDungeon = 0;
        for (int i = 0; i < Database.Sandbox.ActiveDungeon.config.DungeonsList.Count; i++)
        {
            bool hasBeenCompleted = GameManager.Data.DungeonIsCompleted(CtrlDungeonSelect.selectedBracket, i);
            lastUsedDungeon = i;
            if (!hasBeenCompleted)
            {
                lastUsedDungeon = i;
                break;
            }
        }

        CtrlDungeonSelect.selectedDungeon = lastUsedDungeon;
    }

    public override void OnClose()
    {
        base.OnClose();
    }
}
