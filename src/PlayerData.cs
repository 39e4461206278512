using System;
using GameAnalyticsSDK;

/// <summary>
/// The player's account: id, name, the two currencies and energy. Changes are told to the
/// connected server and to the screens listening on the static events.
/// </summary>
[Serializable]
public class PlayerData
{
    /// <summary>
    /// Raised when energy (a tear) is spent.
    /// </summary>
    public static Action OnTearUsed;
    public static Action<ItemType, int> ResourceChanged;

    public string id;
    public string name;
    public int primaryCurrency;
    public int secondaryCurrency;
    public int energy;
    /// <summary>
    /// When spent energy refills, in milliseconds since 1970; zero while none is spent.
    /// </summary>
    public long energyRefreshTime;

    public PlayerData(string id, string name)
    {
        this.id = id;
        this.name = name;
    }

    private static int EnergyPerDungeon => GameManager.Instance.Config.ENERGY_PER_DUNGEON;

    public bool EnoughEnergy()
    {
        return energy >= EnergyPerDungeon;
    }

    public void UseEnergy()
    {
        energy -= EnergyPerDungeon;

        if (energyRefreshTime <= 0)
        {
            energyRefreshTime = TimeUtility.StartOfNextDateTimestamp();
        }

        if (GameManager.Connection.IsConnected)
        {
            GameManager.Connection.UseEnergy();
        }

        OnTearUsed?.Invoke();
        ResourceChanged?.Invoke(ItemType.Energy, energy);
    }

    /// <summary>
    /// The reason and id say what the currency went to or came from, e.g. "level_up" and the
    /// creature.
    /// </summary>
    public void SpendSecondary(int amount, string reason, string id)
    {
        ChangeSecondary(-amount, GAResourceFlowType.Sink, reason, id);
    }

    public void AddSecondary(int amount, string reason, string id)
    {
        ChangeSecondary(amount, GAResourceFlowType.Source, reason, id);
    }

    private void ChangeSecondary(int change, GAResourceFlowType flow, string reason, string id)
    {
        secondaryCurrency += change;
        GameAnalytics.NewResourceEvent(flow, "secondary", Math.Abs(change), reason, id);

        if (GameManager.Connection.IsConnected)
        {
            GameManager.Connection.UpdateSecondaryCurrency(secondaryCurrency);
        }

        ResourceChanged?.Invoke(ItemType.SecondaryCurrency, secondaryCurrency);
    }

    public void AddPrimaryCurrency(int amount, string reason, string id)
    {
        primaryCurrency += amount;
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "primary", amount, reason, id);

        if (GameManager.Connection.IsConnected)
        {
            GameManager.Connection.UpdatePrimaryCurrency(primaryCurrency);
        }

        ResourceChanged?.Invoke(ItemType.PrimaryCurrency, primaryCurrency);
    }
}
