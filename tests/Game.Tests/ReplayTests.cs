/*
 * Plays one dungeon fight on autoplay, returns to the lobby and takes the save as JSON, then opens
 * the recorded fight from the replays list. RunUntil steps the engine frame by frame until a
 * condition holds, and FinishedFight uses it to wait for the result screen. The replay must end
 * with the same winner and title, and the saved data's JSON must be string-equal to the snapshot
 * afterwards.
 */
using System;
using System.Linq;
using Torvono.Combat;
using UnityEngine;
using Xunit;

/// <summary>
/// Watching a replay of a finished fight from the replays list. A dungeon fight, because it pays
/// coins and experience that its replay must not pay again.
/// </summary>
public class ReplayTests
{
    [Fact]
    public void ARecordedDungeonFightReplaysToTheSameWinnerWithTheSaveUnchanged()
    {
        TestGame.Start();
        TestGame.Do("call GameManager.PopupOpen<ControllerDungeonSelect>");
        TestGame.Do("call ViewDungeonSelect.OnPlay");
        RunUntil(() => CombatManager.Instance != null && !CombatManager.Instance.IsWarmup);
        TestGame.Do("call UICombat.OnToggleAutoplay");
        string title = FinishedFight().title.text;
        string winner = CrossSceneData.CombatFinishData.winnerId;
        TestGame.Do("call ViewCombatResult.OpenMain");
        RunUntil(() => GameManager.Instance.UserIsInLobby);
        // This JSON, taken after the rewarded fight, is the baseline; any coins or experience the
        // replay paid again would change it.
        string save = JsonUtility.ToJson(GameManager.Data);

        TestGame.Do("call GameManager.PopupOpen<ControllerReplays>");
        TestGame.Do("call ReplayListItem.OnClick");
        ViewCombatResult result = FinishedFight();

        Assert.True(CombatManager.Instance.IsReplay);
        Assert.True(SandboxLogic.TeamHasWon(out TeamType team, CombatManager.Creatures));
        Assert.Equal(winner, CombatManager.Users.Single(user => user.TeamType == team).Id);
        Assert.Equal(title, result.title.text);
        // Calling Initialize with null gives the replay-completed title, as the next assert
        // checks.
        TestGame.Do("call ControllerCombatResult.Initialize null");
        Assert.Equal("Replay completed!", result.title.text);
        TestGame.Do("call ViewCombatResult.OpenMain");
        RunUntil(() => GameManager.Instance.UserIsInLobby);
        Assert.Equal(save, JsonUtility.ToJson(GameManager.Data));
    }

    private static ViewCombatResult FinishedFight()
    {
        ViewCombatResult result = null;
        // The condition assigns result as a side effect, so the view found on the frame where
        // every part holds is the one returned.
        RunUntil(() => CombatManager.Instance != null && CombatManager.Instance.GameEnded
            && (result = UnityEngine.Object.FindObjectOfType<ViewCombatResult>()) != null && result.returnButton.gameObject.activeSelf);
        return result;
    }

    private static void RunUntil(Func<bool> done)
    {
        // At most 30 * 600 = 18000 steps of 1/30 second, ten minutes of game time. The assert
        // after the loop fails the test if the condition never held.
        for (int frame = 0; frame < 30 * 600 && !done(); frame++)
        {
            EngineLoop.Step(1f / 30f);
        }
        Assert.True(done());
    }
}
