using System;
using Torvono.Combat;
using UnityEngine;

/// <summary>
/// The player's pick of an action and its target during their turn: a pending pick waits for a
/// target clicked in the world, an instant pick comes with its target.
/// </summary>
public class CombatActionManager : MonoBehaviour
{
    public static bool IsSelectingTarget;
    public static Action<ContractUserActionInput> OnTargetSelectionStarted;
    public static Action OnTargetDeselected;

    private ContractUserActionInput _pending;

    public void Initialize()
    {
        _pending = null;
        IsSelectingTarget = false;
    }

    /// <summary>
    /// The action becomes the turn's decision at once; the creatures it may target are marked.
    /// </summary>
    public void CreatePendingSelection(ContractUserActionInput input)
    {
        _pending = input;
        IsSelectingTarget = true;

        CombatManager.Instance.SetDecisions(input);
        OnTargetSelectionStarted?.Invoke(input);
    }

    public void InstantSelection(ContractUserActionInput input)
    {
        _pending = null;
        IsSelectingTarget = false;

        CombatManager.Instance.SetDecisions(input);
        UICombat.TargetSelected?.Invoke(input);
    }

    /// <summary>
    /// Only a creature marked as a possible target is taken; choosing again changes the target.
    /// </summary>
    public void OnWorldTargetSelected(string creatureId)
    {
        if (!IsSelectingTarget || _pending == null)
        {
            return;
        }

        CombatCreatureController target = CombatManager.GetCharacterControllerById(creatureId);

        if (target == null || !target.IsMarkedForSelection)
        {
            return;
        }

        bool hadTarget = !string.IsNullOrEmpty(_pending.targetId);
        _pending.targetId = creatureId;
        CombatManager.Instance.SetDecisions(_pending);

        if (hadTarget)
        {
            UICombat.TargetUpdated?.Invoke(_pending);
        }
        else
        {
            UICombat.TargetSelected?.Invoke(_pending);
        }
    }

    public void OnCancel()
    {
        _pending = null;
        IsSelectingTarget = false;
        OnTargetDeselected?.Invoke();
    }
}
