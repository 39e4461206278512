/*
 * Popup that shows progress while a sign-in or ownership check runs and reacts to its result.
 * OnRequestInvoked hides the description and buttons, shows the matching loading text and starts a
 * stopwatch, which Update uses to animate the indicator while Web3Controller awaits a response. On
 * a successful check the popup closes; on a failed one it shows a message and the reset button.
 * The last three methods only forward presses to the controller.
 */
using System.Diagnostics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class ViewEarlyAccess : PopupView
{
    public Image loadingIndicator;

    public TMP_Text description;
    public TMP_Text loadingInfo;
    public GameObject[] buttons;
    public GameObject resetButton;


    /// <summary>
    /// Created in OnRequestInvoked and read by Update whenever a response is awaited, so a request
    /// must have been invoked first.
    /// </summary>
    private Stopwatch _EVMInteractionTimer;

    public override void OnOpen()
    {
        base.OnOpen();
        description.gameObject.SetActive(true);
        loadingInfo.gameObject.SetActive(false);
        resetButton.SetActive(false);

        foreach (var btn in buttons)
        {
            btn.SetActive(true);
        }
    }

    private void Update()
    {
        if (Web3Controller.IsAwaitingResponse)
        {
            // Each second the fill direction flips and the clock restarts, so the fill shrinks
            // from 1 to 0 over one second, then grows from 0 to 1 over the next.
            if (_EVMInteractionTimer.ElapsedMilliseconds >= 1000)
            {
                loadingIndicator.fillClockwise = !loadingIndicator.fillClockwise;
                _EVMInteractionTimer.Restart();
            }

            loadingIndicator.fillAmount = loadingIndicator.fillClockwise ? 1 - (_EVMInteractionTimer.ElapsedMilliseconds / 1000.0f) : (_EVMInteractionTimer.ElapsedMilliseconds / 1000.0f);
        }
    }

    public void OnRequestInvoked(string id)
    {
        description.gameObject.SetActive(false);
        loadingInfo.gameObject.SetActive(true);
        foreach (var btn in buttons)
        {
            btn.SetActive(false);
        }

        // Ids other than these two leave the loading text unchanged.
        switch (id)
        {
            case "sign_in":
                loadingInfo.Translate("signing_in");
                break;
            case "get_nfts":
                loadingInfo.Translate("checking_nfts");
                break;
        }

        _EVMInteractionTimer = new Stopwatch();
        _EVMInteractionTimer.Start();
    }

    public void OnSignedIn(string obj)
    {
        loadingInfo.gameObject.SetActive(false);
        foreach (var btn in buttons)
        {
            btn.SetActive(false);
        }
    }

    public void OnNFTsReceived(bool success)
    {
        loadingInfo.gameObject.SetActive(false);
        if (success)
        {
            controller.OnClose();
        }
        else
        {
            description.gameObject.SetActive(true);
            description.Translate("you_need_nft");
            resetButton.SetActive(true);
        }
    }

    public void OpenOpensea()
    {
        controller.As<ControllerEarlyAccess>().OpenOpensea();
    }

    public void MetamaskSignIn()
    {
        controller.As<ControllerEarlyAccess>().MetamaskSignIn();
    }

    public void Reset()
    {
        controller.As<ControllerEarlyAccess>().Reset();
    }
}
