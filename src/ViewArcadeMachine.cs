/*
 * Popup view that, on open, fills three text fields with links built from the connection profile's
 * arcade URLs. It writes an empty string when a built link is null.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ViewArcadeMachine : PopupView
{
	[field: SerializeField]
	public TMP_Text Discord { get; private set; }
	[field: SerializeField]
	public TMP_Text Twitter { get; private set; }
	[field: SerializeField]
	public TMP_Text Website { get; private set; }

	public override void OnOpen()
	{
		base.OnOpen();
		Discord.SetText(GameTextUtility.GetApplicationOpenLink(GameManager.Instance.connectionProfile.arcadeDiscordUrl) ?? "");
		Twitter.SetText(GameTextUtility.GetApplicationOpenLink(GameManager.Instance.connectionProfile.arcadeTwitterUrl) ?? "");
		Website.SetText(GameTextUtility.GetApplicationOpenLink(GameManager.Instance.connectionProfile.arcadeWebsiteUrl) ?? "");
	}
}
