/*
 * Shows a countdown until energy refills while the player's refresh timestamp is positive, and
 * hides it otherwise; each tear-use event refreshes the amount display. When the timer finishes,
 * energy is set to the configured maximum, the next refresh is scheduled for the start of the next
 * date, and the display is re-evaluated.
 */
using UnityEngine;
using UnityEngine.UI;

public class TorvonoEnergyCounter : MonoBehaviour
{
    public SimpleUITimer timer;
    public UIResourceBox Amount;

    public GameObject Container;

    private void OnEnable()
    {
        // The subscription is removed in OnDisable, so a disabled counter receives no tear events.
        PlayerData.OnTearUsed += OnTearUsed;
        Refresh();
    }

    private void Refresh()
    {
        if (GameManager.Data.player.energyRefreshTime > 0)
        {
            Container.SetActive(true);
            timer.Initialize(GameManager.Data.player.energyRefreshTime);
        }
        else
        {
            Container.SetActive(false);
        }
    }

    private void OnDisable()
    {
        PlayerData.OnTearUsed -= OnTearUsed;
    }

    private void OnTearUsed()
    {
        Amount.Refresh();
    }

    public void OnTimerFinished()
    {
        GameManager.Data.player.energyRefreshTime = TimeUtility.StartOfNextDateTimestamp();
        GameManager.Data.player.energy = GameManager.Instance.Config.MAX_ENERGY;
        Refresh();
    }
}
