/*
 * A tooltip that lists the creatures not already in the given team, grouped into water, fire and
 * grass sections; each entry passes a selection to the callback given to Open. Sections with no
 * matching creatures are hidden. Closing destroys every spawned entry, so each Open builds a fresh
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UICreatureInvneotryTooltip : UITooltip
{
    public RectTransform waterRect;
    public RectTransform fireRect;
    public RectTransform grassRect;
    public UICharacterSelect scrollItem;
    private System.Action<string> _onSelect;
    private List<GameObject> _items;
    List<CreatureMetadata> _filteredCreatureData;

    public void Open(string teamId, Action<string> onSelect)
    {
        base.Open();
        _onSelect = onSelect;
        TeamData selctedTeam = GameManager.Data.GetTeamData(teamId);

        // Creatures whose type is none of the three section types are filtered in here but get no
        // entry.
        _filteredCreatureData = GameManager.Data.creatures.FindAll(i => !selctedTeam.team.Contains(i.id)).ToList();
        
        _items = new List<GameObject>();
        CreateItemsOfType("water", waterRect);
        CreateItemsOfType("fire", fireRect);
        CreateItemsOfType("grass", grassRect);
    }

    private void CreateItemsOfType(string type, RectTransform parentRect)
    {
        var filteredData = _filteredCreatureData.FindAll(i=>i.type == type);
        foreach (var item in filteredData)
        {
            var templateClone = Instantiate(scrollItem, parentRect);
            templateClone.Init(item, _onSelect);
            _items.Add(templateClone.gameObject);
        }
        
        parentRect.gameObject.SetActive(filteredData.Count > 0);
    }

    public override void OnClose()
    {
        base.OnClose();
        foreach (var s in _items)
        {
            Destroy(s);
        }
        _items.Clear();
    }
}
