/*
 * Recyclable chat row holder; CollectViews caches the row's ChatItem for UpdateViewsHolder to
 * fill.
 */
using Com.TheFallenGames.OSA.Core;
using UnityEngine;

public class MyListItemViewsHolder : BaseItemViewsHolder
{
	public ChatItem chatItemReferences;

	public override void CollectViews()
	{
		base.CollectViews();

		chatItemReferences = root.GetComponent<ChatItem>();
	}
}
