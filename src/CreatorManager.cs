/*
 * Makes and evolves creatures for the creator screen, charging the player's secondary currency for
 * each. Create builds random metadata with a fresh GUID, shows it, stores it, charges createPrice
 * and saves. Evolve raises the evolution and one random attribute's rarity, charges evolvePrice,
 * saves and redraws.
 */
using System;
using static Database;
using UnityEngine;
using UnityEngine.Serialization;

public class CreatorManager : MonoBehaviour
{
    /// <summary>
    /// Set in every Awake with no duplicate check, so the last instance to wake wins.
    /// </summary>
    public static CreatorManager Instance { get; private set; }

    [FormerlySerializedAs("character")] public CreatureController creature;
    
    private void Awake()
    {
        Instance = this;
    }
    
    public void Create()
    {
        var metadata = new CreatureMetadata(new CreatureMetadata.CreatureBuildSettings()
        {
            onlyDistributables = false,
            includeDungeonMobs = false,
            prefferedEvolution = 1,
            prefferedLevel = 1,
            prefferedType = "",
            uniqueId = Guid.NewGuid().ToString()
        });
        
        // The new creature is shown before it is added to the data and paid for, and the single
        // save comes after the UI is set up.
        creature.Init(metadata, 0);
 
        GameManager.Data.creatures.Add(metadata);
        GameManager.Data.player.SpendSecondary(Sandbox.Settings.createPrice, "unknown", "unknown");

        UICreator.Instance.InitForCreate(metadata);
        SaveManager.Save(GameManager.Data);
        UIMain.Instance.TorvonoCoins.Refresh();
    }

    public void Evolve(CreatureMetadata data)
    {
        // Incremented first, so the success message shows the new value, for example 1 becoming 2.
        data.evolution++;

        // Random.Range with ints excludes the upper bound, so any attribute may be raised.
        data.attributes[UnityEngine.Random.Range(0, data.attributes.Length)].rarity++;
        
        GameManager.Data.player.SpendSecondary(Sandbox.Settings.evolvePrice, "unknown", "unknown");
        SaveManager.Save(GameManager.Data);

        // A creature already showing this metadata is replaced, since Init would keep its old body.
        if (creature.MetaData == data)
            creature.Replace(data);
        else
            creature.Init(data, 0);
        
        UICreator.Instance.InitForEvolve(data);
        
        UIMain.Instance.TorvonoCoins.Refresh();
        GameManager.AddSystemMessage($"Torvono evolved to evolution {data.evolution}!", SystemMessages.MessageType.success);
    }
}
