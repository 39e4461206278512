/*
 * Keeps a row of portraits in step with CombatManager's turn order. Init destroys every portrait,
 * and AddItemToQueue appends one per creature. RecheckQueue drops creatures that are missing or
 * dead and reorders the rest to match CombatManager.Instance.TurnQueue. SetCurrentTurn highlights
 * one creature, and RefreshDeadState tints the dead ones.
 */
using System.Collections.Generic;
using UnityEngine;
using Torvono.Combat;

/// <summary>
/// Row of portraits in turn order. Dead creatures stay tinted until the next recheck removes them.
/// </summary>
public class UITurnQueue : MonoBehaviour
{
    public UICharacterInQueue itemPrefab;
    public Transform itemParent;

    private List<UICharacterInQueue> _items = new List<UICharacterInQueue>();

    public void Init()
    {
        foreach (var item in _items)
        {
            Destroy(item.gameObject);
        }
        _items.Clear();
    }

    public void AddItemToQueue(CreatureMetadata creature)
    {
        UICharacterInQueue item = Instantiate(itemPrefab, itemParent);
        item.gameObject.SetActive(true);
        _items.Add(item.Init(creature));
    }

    /// <summary>
    /// Drops the dead and orders the rest as CombatManager's turn queue; entries not yet in that
    /// queue go last.
    /// </summary>
    public void RecheckQueue()
    {
        // Walks backwards so that RemoveAt(i) does not shift the entries still to be visited.
        for (int i = _items.Count - 1; i >= 0; i--)
        {
            CreatureGameData creature = CombatManager.GetCreatureById(_items[i].Data.id);
            if (creature == null || !creature.IsAlive)
            {
                Destroy(_items[i].gameObject);
                _items.RemoveAt(i);
            }
        }

        List<string> queue = CombatManager.Instance.TurnQueue;
        List<UICharacterInQueue> ordered = new List<UICharacterInQueue>();
        foreach (string id in queue)
        {
            // FindAll keeps portraits that share an id together. For example, queue [b, a] with
            // items [a, b, c] gives [b, a, c].
            ordered.AddRange(_items.FindAll(find => find.Data.id == id));
        }
        ordered.AddRange(_items.FindAll(find => !queue.Contains(find.Data.id)));
        _items = ordered;

        // Sets each sibling index from the new list, so the row shows the new order.
        for (int i = 0; i < _items.Count; i++)
        {
            _items[i].transform.SetSiblingIndex(i);
        }
    }

    public void SetCurrentTurn(string creatureId)
    {
        // Every portrait is updated, so the previous turn's highlight is cleared.
        foreach (var item in _items)
        {
            item.SetTurn(item.Data.id == creatureId);
        }
    }

    public void RefreshDeadState()
    {
        foreach (var item in _items)
        {
            item.SetDead(!CombatManager.GetCreatureById(item.Data.id).IsAlive);
        }
    }
}
