/*
 * Shows the action choices for the creature whose turn input is in progress: the direct attack and
 * the invoker's ability. Turn start hides the panel; input start opens it with the direct attack
 * preselected; target selection, update or deselection reopen it without preselecting. Each open
 * re-reads the invoker, target and action from CombatManager's round input and rebuilds the
 * two-item list. Picking an item creates a pending selection and highlights only that item;
 * locking in submits the round input when it is the context user's turn.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Torvono.Combat;

public class UIActionSelectContainer : MonoBehaviour
{
    public GameObject Content;
    public ActionSelectTooltipItem basic;
    public ActionSelectTooltipItem ability;
    public CanvasGroup SelectionBackgroundGraphics;

    private string _id;
    private CreatureMetadata _creatureData;

    private string _targetId;
    private CreatureMetadata _targetCreatureData;

    private string _actionId;

    private List<ActionSelectTooltipItem> actions;

    private bool isOpen = false;

    public string ActionId
    {
        get { return _actionId; }
    }

    public CreatureMetadata Invoker
    {
        get { return _creatureData; }
    }

    private void OnEnable()
    {
        UICombat.TargetSelected += OnTargetAssigned;
        UICombat.TargetUpdated += OnTargetAssigned;
        CombatManager.TurnStarted += OnTurnStarted;
        CombatManager.TurnInputStarted += OnTurnInputStarted;
        CombatActionManager.OnTargetDeselected += OnTargetDeselected;
    }

    private void OnDisable()
    {
        CombatManager.TurnStarted -= OnTurnStarted;
        CombatManager.TurnInputStarted -= OnTurnInputStarted;
        UICombat.TargetSelected -= OnTargetAssigned;
        UICombat.TargetUpdated -= OnTargetAssigned;
        CombatActionManager.OnTargetDeselected -= OnTargetDeselected;
    }

    private void OnTurnStarted(ContractUserActionInput input)
    {
        ToggleActionTarget(false, false);
    }

    public void OnTargetAssigned(ContractUserActionInput input)
    {
        ToggleActionTarget(true, false);
    }

    private void OnTargetDeselected()
    {
        ToggleActionTarget(true, false);
    }

    private void OnTurnInputStarted(string uniqueId)
    {
        ToggleActionTarget(true, true);
    }

    private void ToggleActionTarget(bool show, bool preselect)
    {
        // Nothing happens while the round input has no invoker, and a TeamB invoker always closes
        // the panel instead of showing choices.
        string invokerId = CombatManager.Instance.roundInput.invokerId;
        if (string.IsNullOrEmpty(invokerId))
            return;
        if (CombatManager.GetCreatureById(invokerId).Team == TeamType.TeamB)
        {
            Close();
            return;
        }

        if (show)
        {
            Initialize(invokerId, CombatManager.Instance.roundInput.targetId, CombatManager.Instance.roundInput.actionId, preselect).Open();
        }
        else
        {
            Close();
        }
    }

    /// <summary>
    /// Returns early while open, so repeated target events don't restart the fade. The background
    /// fades from 0 to 1 over 0.33s, and item i fades over 0.15s after 0.2 + 0.1·i seconds, so the
    /// second item starts at 0.3s.
    /// </summary>
    public void Open()
    {
        if (isOpen) return;
        isOpen = true;
        Content.SetActive(true);
        LeanTween.cancel(SelectionBackgroundGraphics.gameObject);
        SelectionBackgroundGraphics.alpha = 0f;
        LeanTween.alphaCanvas(SelectionBackgroundGraphics, 1f, 0.33f).setEaseOutSine();

        for (int i = 0; i < actions.Count; i++)
        {
            LeanTween.alphaCanvas(actions[i].group, 1f, 0.15f).setDelay(0.2f + i * 0.1f).setEaseOutSine();
        }
    }

    /// <summary>
    /// Only clears the flag and hides the content; running tweens are not cancelled.
    /// </summary>
    public void Close()
    {
        isOpen = false;
        Content.SetActive(false);
    }

    /// <summary>
    /// Target metadata is resolved only for the direct attack with a non-empty target, otherwise it
    /// is null. The list is reused, so afterwards it holds the basic item and then the ability
    /// item. Returns this so the caller can chain Open.
    /// </summary>
    public UIActionSelectContainer Initialize(string id, string target, string actionId, bool preselect)
    {
        _id = id;
        _creatureData = CombatManager.GetCreatureById(_id).Metadata;
        _targetId = target;
        _actionId = actionId;

        if (_actionId == "direct_attack" && !string.IsNullOrEmpty(_targetId))
        {
            _targetCreatureData = CombatManager.GetCreatureById(_targetId).Metadata;
        }
        else
        {
            _targetCreatureData = null;
        }

        if (actions == null)
        {
            actions = new List<ActionSelectTooltipItem>();
        }
        else
        {
            actions.Clear();
        }

        //default 
        var defaultSelector = CreateAbility("direct_attack", basic);
        CreateAbility(_creatureData.Ability, ability);

        if (preselect)
        {
            OnClick(defaultSelector, true);
        }

        return this;

        // Marks the item selected when its id matches the current action. Items start transparent
        // only while the panel is closed, so Open's fade reveals them and an already open panel is
        // not blanked.
        ActionSelectTooltipItem CreateAbility(string actionId, ActionSelectTooltipItem item)
        {
            actions.Add(item);
            item.Initialize(actionId, _actionId == actionId, this);
            if (!isOpen)
                item.group.alpha = 0f;
            return item;
        }
    }

    /// <summary>
    /// Stores the chosen id, shows its description unless the call came from preselect, then
    /// creates the pending selection.
    /// </summary>
    public void OnClick(ActionSelectTooltipItem item, bool fromPreselect = false)
    {
        string action = item.ActionId;
        _actionId = item.ActionId.ToString();
        var combatAction = Database.Characters.GetCombatAction(action);
        if (!fromPreselect)
            UICombat.Instance.ToggleAbilityDescriptionContainer(combatAction);
        CreateSelection(item.ActionId);
    }

    /// <summary>
    /// The pending selection carries an empty target, so the target is picked later. Every item is
    /// toggled, so only an item with a matching id stays highlighted; if none matches, all are
    /// unhighlighted.
    /// </summary>
    public void CreateSelection(string type)
    {
        ContractUserActionInput input = new ContractUserActionInput()
        {
            invokerId = _id,
            targetId = string.Empty,
            actionId = type.ToString()
        };

        CombatManager.Instance.combatActionManager.CreatePendingSelection(input);

        for (int i = 0; i < actions.Count; i++)
        {
            if (actions[i].ActionId == type)
            {
                actions[i].ToggleSelection(true);
            }
            else
            {
                actions[i].ToggleSelection(false);
            }
        }
    }

    /// <summary>
    /// Commits the target at once, highlights the item whose id equals targetType, closes the last
    /// tooltip, cancels the pending selection and locks in.
    /// </summary>
    private void OnInstantFinishTargetSelection(ActionSelectTooltipItem item, string targetId, string targetType)
    {
        ContractUserActionInput input = new ContractUserActionInput()
        {
            invokerId = _id,
            targetId = targetId,
            actionId = _actionId.ToString()
        };

        CombatManager.Instance.combatActionManager.InstantSelection(input);

        for (int i = 0; i < actions.Count; i++)
        {
            if (actions[i].ActionId == targetType)
            {
                actions[i].ToggleSelection(true);
            }
            else
            {
                actions[i].ToggleSelection(false);
            }
        }

        UICommon.Instance.CloseLastTooltip();
        CombatManager.Instance.combatActionManager.OnCancel();
        OnLockIn();
    }

    /// <summary>
    /// Off-turn, this only posts an info message; otherwise it cancels the pending selection, then
    /// sets the round input as the decisions before locking in.
    /// </summary>
    public void OnLockIn()
    {
        if (!CombatManager.Instance.ContextUserIsToAct)
        {
            GameManager.AddSystemMessage("not your turn!", SystemMessages.MessageType.info);
            return;
        }

        var input = CombatManager.Instance.roundInput;
        CombatManager.Instance.combatActionManager.OnCancel();
        CombatManager.Instance.SetDecisions(input);
        CombatManager.Instance.LockIn();
    }
}
