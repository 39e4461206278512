/*
 * Opens the combat result popup from a game finish contract, closing open tooltips before the view
 * is filled. TestWin and TestLoose build a ContractGameFinish locally instead of receiving one:
 * they mark the current player as winner or loser against a fixed placeholder opponent id, give
 * each team creature a random experience amount and attach three fixed rewards. They then open
 * this popup through GameManager and initialize it with that contract.
 */
using System.Collections.Generic;
using UnityEngine;

public class ControllerCombatResult : PopupController
{

    public void Initialize(ContractGameFinish contract)
    {
        // Tooltips are closed before the view is filled so none from the previous screen stay on
        // top of the result.
        GameManager.CommonUI.CloseAllTooltips();
        view.As<ViewCombatResult>().Initialize(contract);
    }


    /// <summary>
    /// Builds a fake win with random experience and fixed rewards, then opens the result popup.
    /// </summary>
    public void TestWin()
    {
        ContractGameFinish gameFinish = new ContractGameFinish();

        gameFinish.winnerId = GameManager.Data.player.id;
        gameFinish.looserId = "asdasfdas";

        gameFinish.creatures = new List<CreatureGameData>();

        List<CreatureMetadata> team = GameManager.Data.Team;
        for (int i = 0; i < team.Count; i++)
        {
            CreatureGameData gameData = new CreatureGameData(
            team[i].id,
               TeamType.TeamA,
                team[i],
               new UserGameData(GameManager.Data.player.id, false, TeamType.TeamA, GameManager.Data.userMeta));
            // Random.Range with int arguments excludes the upper bound, so each creature gets
            // between 100 and 9999 experience.
            gameData.receivedExperience = Random.Range(100, 10000);
            gameFinish.creatures.Add(gameData);
        }

        gameFinish.rewards = new List<Item>();
        // The egg reward gets a fresh GUID string and quantity 1, while both currencies get an
        // empty string and quantity 10.
        gameFinish.rewards.Add(new Item(Database.Items.GetItemByType(ItemType.TorvonoEgg).itemId, System.Guid.NewGuid().ToString(),1));
        gameFinish.rewards.Add(new Item(Database.Items.GetItemByType(ItemType.PrimaryCurrency).itemId, "",10));
        gameFinish.rewards.Add(new Item(Database.Items.GetItemByType(ItemType.SecondaryCurrency).itemId, "", 10));

        // Goes through GameManager.PopupOpen, so the fake contract travels the same Initialize
        // path as a real one.
        GameManager.PopupOpen<ControllerCombatResult>().Initialize(gameFinish);
    }

    /// <summary>
    /// Same as TestWin with winner and loser swapped; the rewards list is built with a collection
    /// initializer but holds the same three items.
    /// </summary>
    public void TestLoose()
    {
        ContractGameFinish gameFinish = new ContractGameFinish();

        gameFinish.looserId = GameManager.Data.player.id;
        gameFinish.winnerId = "asdasfdas";

        gameFinish.creatures = new List<CreatureGameData>();

        List<CreatureMetadata> team = GameManager.Data.Team;
        for (int i = 0; i < team.Count; i++)
        {
            CreatureGameData gameData = new CreatureGameData(
          team[i].id,
             TeamType.TeamA,
              team[i],
             new UserGameData(GameManager.Data.player.id, false, TeamType.TeamA, GameManager.Data.userMeta));
            gameData.receivedExperience = Random.Range(100, 10000);
            gameFinish.creatures.Add(gameData);
        }

        gameFinish.rewards = new List<Item>
            {
            new Item(Database.Items.GetItemByType(ItemType.TorvonoEgg).itemId,System.Guid.NewGuid().ToString(),1),
            new Item(Database.Items.GetItemByType(ItemType.PrimaryCurrency).itemId,"",10),
             new Item(Database.Items.GetItemByType(ItemType.SecondaryCurrency).itemId,"",10)
        };

        GameManager.PopupOpen<ControllerCombatResult>().Initialize(gameFinish);
    }

}
