/*
 * Popup whose two buttons open the social links stored in the connection profile through
 * Application.OpenURL.
 */
using UnityEngine;

public class ViewGameDisabled : PopupView
{
    public void OpenTwitter()
    {
        Application.OpenURL(GameManager.Instance.connectionProfile.twitterUrl);
    }

    public void OpenDiscord()
    {
        Application.OpenURL(GameManager.Instance.connectionProfile.discoordUrl);
    }
}
