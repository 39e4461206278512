/*
 * Starts the game through TestGame and checks the offline connection, the lobby state and that the
 * player was saved.
 */
using Torvono;
using Xunit;

public class GameStartTests
{
    [Fact]
    public void StartingTheGameConnectsOfflineAndSavesThePlayer()
    {
        TestGame.Start();

        Assert.True(GameManager.Connection.IsConnected);
        Assert.Equal(ICombatServer.CombatServerEnum.Offline, GameManager.Connection.TargetServer);
        Assert.True(GameManager.Instance.UserIsInLobby);
        Assert.False(string.IsNullOrEmpty(GameManager.Data.player.id));
        // A fresh Load must return the same player id.
        Assert.Equal(GameManager.Data.player.id, SaveManager.Load().player.id);
    }
}
