/*
 * Links the early access popup to Web3Controller events while it is open. OnOpen subscribes the
 * view's handlers plus Reset for sign-in errors, and signs in right away when an account is
 * already stored. OnClose removes the same handlers before closing. Reset deletes the stored
 * account preference and runs the close and open steps again.
 */
using UnityEngine;

public class ControllerEarlyAccess : PopupController
{

    public override void OnOpen(PopupController previous = null, int layer = 0)
    {
        base.OnOpen(previous, layer);
        Web3Controller.invokedRequest += view.As<ViewEarlyAccess>().OnRequestInvoked;
        Web3Controller.signedIn += view.As<ViewEarlyAccess>().OnSignedIn;
        Web3Controller.receivedNFTs += view.As<ViewEarlyAccess>().OnNFTsReceived;
        Web3Controller.signInErrorEncountered += Reset;
        if (!string.IsNullOrEmpty(Web3Controller.Account))
        {
            // With an account present, signing in starts without waiting for the user to press the
            // sign-in button.
            Web3Controller.SignIn();
        }
    }

    public void OpenOpensea()
    {
        Application.OpenURL("https://opensea.io/collection/mask-of-torvono");
    }

    public void MetamaskSignIn()
    {
        Web3Controller.SignIn();
    }

    public void Reset()
    {
        PlayerPrefs.DeleteKey("web3_account");
        // Closing before reopening unsubscribes the handlers first, so reopening does not add them
        // a second time.
        OnClose();
        OnOpen();
    }

    public override void OnClose()
    {
        Web3Controller.invokedRequest -= view.As<ViewEarlyAccess>().OnRequestInvoked;
        Web3Controller.signedIn -= view.As<ViewEarlyAccess>().OnSignedIn;
        Web3Controller.receivedNFTs -= view.As<ViewEarlyAccess>().OnNFTsReceived;
        Web3Controller.signInErrorEncountered -= Reset;
        base.OnClose();
    }
}
