using UnityEngine;
using Torvono.Lists;
using static ConnectionManager;
using UnityEngine.Events;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Lists all teams and the current creature collection
/// </summary>
/// <remarks>
/// [Capabilities]
/// Set State to entries (Selection)
/// Set State to entries (Edit)
/// 
/// [Events]
/// Toggle Edit (enable/disable UI states), 
/// Select an item
/// </remarks>
public class UIViewTeamInventory : PopupView
{
	/* 	·	 · 	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	  ·  ·  ·  ·	 ·	 ·	 ·	 ·	 ·	 · 	·	 ·
	 * 
	 * 	I n s p e c t o r   V a r i a b l e s
	 * 
	 * ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	 ·	  ·  ·  ·  ·	 ·	 ·	 */
	public RectTransform scrollRect;
	public UITeamInventoryItem scrollItem;

	private List<UITeamInventoryItem> _teams;

	public static UnityEngine.Events.UnityAction<string> CharacterSelectedFromAll;

	[SerializeField]	// 	- Custom Scrolling List -
	private CharacterGridListAdapter charGridAdapter;

	public override void OnOpen()
	{
		base.OnOpen();

		_teams = new List<UITeamInventoryItem>();
		// One row per saved team; the list is rebuilt on every open.
		foreach (TeamData x in GameManager.Data.teams)
		{
			CreateItem(x);
		}

		// Passing 1 sets the grid to a normalized scroll position of 1.
		Initialize(1);
	}

	private void CreateItem(TeamData data)
	{
		var item = Instantiate(scrollItem, scrollRect);
		item.Init(data.id, OnSelectionChange, OnEditStateChange, OnRemoveItem, OnSetPrimaryTeam);
		_teams.Add(item);
	}

	private void OnRemoveItem(UITeamInventoryItem item)
	{
		// Removes the team from saved data as well as from the UI list.
		GameManager.Data.teams.Remove(item.Data);
		_teams.Remove(item);
		SaveManager.Save(GameManager.Data);
	}

	private void OnEditStateChange(string id)
	{
		foreach (var x in _teams)
		{
			x.SetEditState(id);
		}
	}

	private void OnSelectionChange(string id)
	{
		foreach (var x in _teams)
		{
			x.SetSelectionState(id);
		}
	}

	private void OnSetPrimaryTeam(string id)
	{
		GameManager.Data.teamId = id;

		foreach (var x in _teams)
		{
			x.SetPrimaryTeam();
		}

		// Set UI Team
		UIMain.Instance.team.Init(GameManager.Data.Team, true);
		SaveManager.Save(GameManager.Data);
	}

	public void CreateNewTeam()
	{
		// The new team gets a fresh GUID id and a shallow copy of the current team's members.
		var data = new TeamData(System.Guid.NewGuid().ToString())
		{	// Copy current team
			team = GameManager.Data.GetTeamData(GameManager.Data.teamId).team.Select(x => x).ToList(),
		};

		GameManager.Data.teams.Add(data);
		CreateItem(data);
		SaveManager.Save(GameManager.Data);
	}

	public void Initialize(double scrollPosition)
	{
		// Fill grid with current collection data
		charGridAdapter.Init();

		// Rows alternate between 3 and 2 creatures, starting with 3; the last row holds whatever
		// is left. With 7 creatures the rows are 3, 2, 2.
		var odd = true;
		int totalGroups = 0;
		var groupedCreatures = new List<CreatureMetadata>();

		for (var index = 0; index < GameManager.Data.creatures.Count; index++)
		{
			groupedCreatures.Add(GameManager.Data.creatures[index]);

			if (groupedCreatures.Count >= (odd ? 3 : 2) || index == GameManager.Data.creatures.Count - 1)
			{
				var items = new List<CharacterGridListItemData>();
				var item = new CharacterGridListItemData(groupedCreatures);
				items.Add(item);

				// New rows are always appended at the end of the adapter's data.
				var startingIndex = charGridAdapter.Data == null || charGridAdapter.Data.Count == 0 ? 0 : charGridAdapter.Data.Count;
				charGridAdapter.AddItemsAt(startingIndex, items);

				totalGroups++;
				groupedCreatures = new List<CreatureMetadata>();
				odd = !odd;

			}
		}

		// Any value below -0.5 skips setting the scroll position.
		if (scrollPosition >= -0.5f)
		{
			charGridAdapter.SetNormalizedPosition(scrollPosition);
		}
	}

	// Used as function Call back from CharacterGridListItem
	public void OnSelectCreatureFromAll(CreatureMetadata meta)
	{
		// Throws if nothing has subscribed to the static event.
		UIViewTeamInventory.CharacterSelectedFromAll.Invoke(meta.id);
	}
}
