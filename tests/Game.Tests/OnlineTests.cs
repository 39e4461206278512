using System;
using System.Collections.Generic;
using BestHTTP.SocketIO3;
using BestHTTP.SocketIO3.Events;
using Torvono;
using Torvono.Stage;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing online: the game on the Localhost server choice, and users of the game server's
/// stand-in seeing each other.
/// </summary>
public class OnlineTests
{
    [Fact]
    public void OnLocalhostTheGameGetsItsProfileAndTheLobbyAndItsChatComesBackFromTheServer()
    {
        TestGame.Start();
        var heard = new List<string>();
        Socket other = Join("device-in-lobby", heard);
        EngineLoop.Run(1f);
        ConnectionProfile profile = GameManager.Instance.connectionProfile;
        ICombatServer.CombatServerEnum before = profile.DefaultServer;
        try
        {
            profile.SetDefaultServer(ICombatServer.CombatServerEnum.Localhost);
            GameManager.Instance.ForceLoadingScreen();
            TestGame.Do("wait 5");

            Assert.True(GameManager.Connection.IsConnected);
            Assert.Equal(ICombatServer.CombatServerEnum.Localhost, GameManager.Connection.TargetServer);
            Assert.Equal(1, GameManager.Instance.Config.ENERGY_PER_DUNGEON);
            Assert.Contains(CrossSceneData.lobbyContract.items, user => heard.Contains("profile " + user.id));

            TestGame.Do("set UIChatInputContainer.InputField.text Hello server");
            TestGame.Do("wait 1");
            Assert.Contains(GameManager.Data.player.name + "</link></color>: Hello server", TestGame.Do("show UIChatroom"));
        }
        finally
        {
            other.Disconnect();
            profile.SetDefaultServer(before);
            GameManager.Instance.ForceLoadingScreen();
            TestGame.Do("wait 5");
        }
    }

    [Fact]
    public void TwoUsersSeeEachOtherJoinMoveAndLeave()
    {
        var first = new List<string>();
        var second = new List<string>();
        Socket firstSocket = Join("device-first", first);
        EngineLoop.Run(1f);
        Socket secondSocket = Join("device-second", second);
        EngineLoop.Run(1f);
        string secondId = second.Find(line => line.StartsWith("profile ")).Substring(8);

        secondSocket.Emit("ON_MOVE", new OnMoveContract { x = 5, y = 0, z = 3 });
        EngineLoop.Run(1f);
        secondSocket.Disconnect();
        EngineLoop.Run(1f);
        firstSocket.Disconnect();

        Assert.Contains("lobby " + first.Find(line => line.StartsWith("profile ")).Substring(8), second);
        Assert.Equal(new[] { "joined " + secondId, $"moved {secondId} 5 0 3", "left " + secondId },
            first.FindAll(line => !line.StartsWith("profile ") && !line.StartsWith("lobby ")));
    }

    /// <summary>A user on its own device: it signs in once connected and notes what the server tells it.</summary>
    private static Socket Join(string deviceId, List<string> heard)
    {
        var manager = new SocketManager(new Uri("http://localhost:9000"), new SocketOptions());
        Socket socket = manager.Socket;
        socket.On<ConnectResponse>(SocketIOEventTypes.Connect, response => socket.Emit("AUTHORIZE", new StageServer.AuthFingerprint(deviceId, "", "0.1.0.1")));
        socket.On<ProfileContract>("PROFILE", profile => heard.Add("profile " + profile.id));
        socket.On<LobbyContract>("LOBBY", lobby => heard.AddRange(lobby.items.ConvertAll(user => "lobby " + user.id)));
        socket.On<ConnectedContract>("PLAYER_CONNECTED", user => heard.Add("joined " + user.id));
        socket.On<MovedContract>("MOVED", move => heard.Add($"moved {move.id} {move.x} {move.y} {move.z}"));
        socket.On<DisconnectedContract>("PLAYER_DISCONNECTED", user => heard.Add("left " + user.id));
        return socket;
    }
}
