/*
 * One slot in a character or item grid. It shows a creature card, an item reward, a decoration or
 * an empty background, and keeps the shown creature or item so it can react to selection and
 * clicks. The type field picks which static selection event the slot joins while enabled, and the
 * handler lights its selection marker when the broadcast id equals its own. CharacterGridItem
 * calls one of the Init methods on each slot per refresh, which sets both the visuals and the
 * stored data.
 */
using UnityEngine;

public class CharacterGridItemSubItem : MonoBehaviour
{
    public enum CharacterListType
    {
        Inventory,
        TeamSelection,
        ItemInventory
    }

    public CharacterListType type;

    public GameObject selection;
    public GameObject background;

    public UICharacter character;
    public UIReward reward;

    public GameObject decorationRight;
    public GameObject decorationLeft;

    public NotificationTarget target;

    Item _item;
    CreatureMetadata _meta;

    void OnEnable()
    {
        // Each subscription here must have its match in OnDisable; otherwise a disabled or
        // destroyed slot stays on the static event.
        switch (type)
        {
            case CharacterListType.Inventory:
                ViewCharacterInventory.CharacterSelected += OnSelectedChar;
                NavigationController.ActiveWorldCreatureChanged.AddListener(OnActiveTorvonoChanged);
                break;
            case CharacterListType.TeamSelection:
                UIViewTeamInventory.CharacterSelectedFromAll += OnSelectedChar;
                break;
            case CharacterListType.ItemInventory:
                ViewItemInventory.ItemSelected += OnSelectedChar;
                break;
        }

    }

    void OnDisable()
    {
        switch (type)
        {
            case CharacterListType.Inventory:
                ViewCharacterInventory.CharacterSelected -= OnSelectedChar;
                NavigationController.ActiveWorldCreatureChanged.RemoveListener(OnActiveTorvonoChanged);
                break;
            case CharacterListType.TeamSelection:
                UIViewTeamInventory.CharacterSelectedFromAll -= OnSelectedChar;
                break;
            case CharacterListType.ItemInventory:
                ViewItemInventory.ItemSelected -= OnSelectedChar;
                break;
        }
    }

    void OnActiveTorvonoChanged(string id)
    {
        if (character != null && _meta != null)
        {
            // Marks this slot's creature as the lobby's active one when the broadcast id matches.
            // UICharacter hides the mark unless Init enabled it, and Initialize does enable it.
            character.ToggleActiveInLobby(id == _meta.id);
        }

    }

    void OnSelectedChar(string id)
    {
        // Item lists compare the item's uniqueId and light the reward's own marker. Creature lists
        // compare the creature id and light this slot's selection object. An empty or decoration
        // slot has no data and ignores the broadcast.
        switch (type)
        {
            case CharacterListType.ItemInventory:
                if (_item == null)
                {
                    return;
                }
                reward.Selection.SetActive(_item.uniqueId == id);
                break;
            default:
                if (_meta == null)
                {
                    return;
                }
                selection.SetActive(_meta.id == id);
                break;
        }

    }

    public void Initialize(CreatureMetadata meta)
    {
        _meta = meta;
        reward.gameObject.SetActive(false);
        character.gameObject.SetActive(true);
        character.Init(meta, true);
        decorationLeft.SetActive(false);
        decorationRight.SetActive(false);
        background.SetActive(false);


        // && binds tighter than ||, so the notification shows when the creature can evolve, or
        // when it has enough experience and is below max level.
        target.gameObject.SetActive(meta.EnoughExperienceToLevelUp && meta.HasNotReachedMaxLevel || meta.CanEvolve);
    }

    public void Initialize(Item item)
    {
        _item = item;
        character.gameObject.SetActive(false);
        reward.gameObject.SetActive(true);
        reward.Initialize(item, false);
        decorationLeft.SetActive(false);
        decorationRight.SetActive(false);
        background.SetActive(false);
        target.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clearing both fields makes OnClick and the selection events ignore this slot until it is
    /// filled again.
    /// </summary>
    public void InitAsEmpty()
    {
        _meta = null;
        _item = null;
        character.gameObject.SetActive(false);
        decorationRight.SetActive(false);
        decorationLeft.SetActive(false);
        background.SetActive(true);
        reward.gameObject.SetActive(false);
        target.gameObject.SetActive(false);
    }

    public void InitAsDecorationRight()
    {
        _meta = null;
        _item = null;
        character.gameObject.SetActive(false);
        decorationRight.SetActive(true);
        decorationLeft.SetActive(false);
        background.SetActive(false);
        reward.gameObject.SetActive(false);
        target.gameObject.SetActive(false);
    }

    public void InitAsDecorationLeft()
    {
        _meta = null;
        _item = null;
        character.gameObject.SetActive(false);
        decorationRight.SetActive(false);
        decorationLeft.SetActive(true);
        reward.gameObject.SetActive(false);
        background.SetActive(false);
        target.gameObject.SetActive(false);
    }

    public void OnClick()
    {
        if (_meta == null && _item == null)
        {
            return;
        }

        // Each list type forwards the click to the view of its own popup controller. The two
        // creature lists share one case and branch on type to pick the popup.
        switch (type)
        {
            case CharacterListType.Inventory:
            case CharacterListType.TeamSelection:
                if (type == CharacterListType.Inventory)
                {
                    GameManager.CommonUI.Popups.Get<ControllerCharacterInventory>().ViewInstance<ViewCharacterInventory>().OnSelect(_meta);
                }
                else
                {
                    GameManager.CommonUI.Popups.Get<UIControllerTeamInventory>().ViewInstance<UIViewTeamInventory>().OnSelectCreatureFromAll(_meta);
                }
                break;
            case CharacterListType.ItemInventory:
                GameManager.CommonUI.Popups.Get<ControllerItemInventory>().ViewInstance<ViewItemInventory>().OnSelect(_item);
                break;

        }
    }
}
