/*
 * Keeps a list of spawned UIEffectVisual icons under EffectList. AddEffectVisual always spawns a
 * new icon from the prefab, so each call adds its own entry even for a type already shown. Removal
 * by unique id destroys that icon outright. Removal by type decrements the first matching icon
 * while its count is above one, and destroys it otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using Torvono.Combat;

public class UIEffectVisualContainer : MonoBehaviour
{
    public Transform EffectList = null;
    public GameObject EffectPrefab = null;
    /// <summary>
    /// Created on the first add if it is still null.
    /// </summary>
    public List<UIEffectVisual> EffectVisuals = null;

    CreatureMetadata _data;

    void OnEnable()
    {
        CombatManager.RoundStarted += OnRoundStarted;
    }

    void OnDisable()
    {
        CombatManager.RoundStarted -= OnRoundStarted;
    }

    public void Initialize(CreatureMetadata data)
    {
        _data = data;
    }

    void OnRoundStarted()
    {

    }

    public void AddEffectVisual(string uniqueId, EffectType effect, int amount = 1, float effectValue = 0)
    {
        if (EffectVisuals == null)
        {
            EffectVisuals = new List<UIEffectVisual>();
        }
        var visual = Instantiate(EffectPrefab, EffectList).GetComponent<UIEffectVisual>();
        EffectVisuals.Add(visual);
        visual.Initialize(uniqueId, effect, amount, effectValue);
    }

    /// <summary>
    /// Destroys every icon and empties the list; the list must already exist.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < EffectVisuals.Count; i++)
        {
            Destroy(EffectVisuals[i].gameObject);
        }
        EffectVisuals.Clear();
    }

    /// <summary>
    /// Removes only the first icon whose id matches; if none matches, nothing happens. Returning
    /// right after the removal stops the loop from continuing over the changed list.
    /// </summary>
    public void RemoveEffectVisual(string id)
    {
        for (int i = 0; i < EffectVisuals.Count; i++)
        {
            if (EffectVisuals[i].UniqueId == id)
            {
                var element = EffectVisuals[i];
                EffectVisuals.Remove(element);
                Destroy(element.gameObject);
                return;
            }
        }
    }

    /// <summary>
    /// Returns early if no icon was ever added. For example, a matching icon at count 3 drops to 2,
    /// while one at count 1 is destroyed.
    /// </summary>
    public void RemoveEffectVisual(EffectType effect)
    {
        if (EffectVisuals == null)
            return;

        if (EffectVisuals.Exists(find => find.Type == effect))
        {
            var element = EffectVisuals.First(find => find.Type == effect);
            if (element.Amount > 1)
            {
                element.Remove();
                return;
            }
            var e = EffectVisuals.First(find => find.Type == effect);
            EffectVisuals.Remove(e);
            Destroy(e.gameObject);
        }
    }
}
