using System;
using System.IO;
using Torvono;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameStartTests
{
    [Fact]
    public void StartingTheGameConnectsOfflineAndSavesThePlayer()
    {
        string path = Path.Combine(Path.GetTempPath(), "game-start-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", path);

        SceneManager.LoadScene("Main");
        EngineLoop.Run(3f);

        Assert.True(GameManager.Connection.IsConnected);
        Assert.Equal(ICombatServer.CombatServerEnum.Offline, GameManager.Connection.TargetServer);
        Assert.True(GameManager.Instance.UserIsInLobby);
        Assert.False(string.IsNullOrEmpty(GameManager.Data.player.id));
        Assert.Equal(GameManager.Data.player.id, SaveManager.Load().player.id);
    }
}
