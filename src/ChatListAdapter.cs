/*
 * Drives a recycling chat list whose items live in a data helper; each visible row is filled from
 * its message when the row is created or recycled. Start creates the data helper unless AddItemsAt
 * already did, starts the base list, and after half a second inserts two localized welcome
 * messages at the top. Callers add, remove or replace messages through the public wrappers, which
 * pass them on to the data helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;
using Com.TheFallenGames.OSA.DataHelpers;
using UnityEngine;
using UnityEngine.UI;

public class ChatListAdapter : OSA<BaseParamsWithPrefab, MyListItemViewsHolder>
{
	public SimpleDataHelper<IncomingChatMessageWrapper> Data { get; private set; }
	private bool didInit;

	/// <summary>
	/// Data is created lazily both here and in AddItemsAt because items may be added before Start
	/// runs.
	/// </summary>
	protected override void Start()
	{
		if (!didInit)
		{
			Data = new SimpleDataHelper<IncomingChatMessageWrapper>(this);
			didInit = true;
		}

		base.Start();

		RetrieveDataAndUpdate(500);
	}

	protected override MyListItemViewsHolder CreateViewsHolder(int itemIndex)
	{
		var instance = new MyListItemViewsHolder();
		instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex, true, true);
		return instance;
	}

	protected override void UpdateViewsHolder(MyListItemViewsHolder newOrRecycled)
	{
		IncomingChatMessageWrapper model = Data[newOrRecycled.ItemIndex];

		// A message with no sender is treated as a system message, and the flag is written back to
		// the stored model.
		if (model.sender == null)
        {
			model.isSystemMessage = true;
        }

		if (model.isSystemMessage)
        {
			string messager = GameTextUtility.GetStringInColor(GameManager.Localization.GetLocalizedValue("system"), "FFD3FF");

			DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, 0);
			// System times are read from milliseconds since 1970 without conversion, so the clock
			// shows UTC; user messages below are converted to local time. Example: 50,700,000 ms
			// gives "14:05".
			time = time.AddMilliseconds(model.timestamp);

			// Hours and minutes on the 24-hour clock, e.g. "14:05".
			newOrRecycled.chatItemReferences.Init(time.ToString("HH:mm"), messager, model.message);
		}
        else
        {

			string messager = "";

			if (model.sender != null)
            {
				// The sender's chat color is set up before it is read, and the name is then
				// wrapped as a lobby character link in that color.
				model.sender.CreateColor();
				messager += GameTextUtility.GetStringInColor(GameTextUtility.GetCharacterLinkLobby(model.sender.id), model.sender.ChatColor);
			}
			else
            {
				Debug.LogError("message without sender!");
			}

			DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, 0);
			time = time.AddMilliseconds(model.timestamp).ToLocalTime();

			newOrRecycled.chatItemReferences.Init(time.ToString("HH:mm"), messager, model.message);
		}
    }

    public void AddItemsAt(int index, IList<IncomingChatMessageWrapper> items)
    {
		if (!didInit)
		{
			Data = new SimpleDataHelper<IncomingChatMessageWrapper>(this);
			didInit = true;
		}

		Data.InsertItems(index, items);
	}

	public void RemoveItemsFrom(int index, int count)
	{
		Data.RemoveItems(index, count);
	}

	public void SetItems(IList<IncomingChatMessageWrapper> items)
	{
		Data.ResetItems(items);
	}

	private void RetrieveDataAndUpdate(int count)
	{
		StartCoroutine(FetchMoreItemsFromDataSourceAndUpdate(count));
	}

	private IEnumerator FetchMoreItemsFromDataSourceAndUpdate(int count)
	{
		yield return new WaitForSeconds(0.5f);

		string welcome1 = GameManager.Localization.GetLocalizedValue("welcome_to_chat1");
		string welcome2 = GameManager.Localization.GetLocalizedValue("welcome_to_chat2");

		// Both welcome lines are system messages stamped with the current time, so they render
		// under the localized system label.
		var w1 = new IncomingChatMessageWrapper { isSystemMessage = true, message = welcome1, ignoreLobby = true, color = "4d1c7c", timestamp = TimeUtility.GetCurrentTimestamp() };
		var w2 = new IncomingChatMessageWrapper { isSystemMessage = true, message = welcome2, ignoreLobby = true, color = "4d1c7c", timestamp = TimeUtility.GetCurrentTimestamp() };

		List<IncomingChatMessageWrapper> list = new List<IncomingChatMessageWrapper>();
		list.Add(w1);
		list.Add(w2);

		OnDataRetrieved(list.ToArray());
	}

	private void OnDataRetrieved(IncomingChatMessageWrapper[] newItems)
	{
		// Inserting at the start puts the welcome lines above any chat messages already added.
		Data.InsertItemsAtStart(newItems, false);
	}
}
