/*
 * Runs the game against a local game server and opens raw Socket.IO clients that act as other
 * users on their own devices. Join connects a socket, sends AUTHORIZE once connected and turns
 * each server event into a text line in a list, so the tests assert on those lines in arrival
 * order. EngineLoop.Run advances the engine so that the sockets connect and events arrive before
 * the next step.
 */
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
    public void OnLocalhostTheGamePlaysAsItsProfileAndItsUsersHearAndSeeEachOtherChatAndWalk()
    {
        TestGame.Start();
        var heard = new List<string>();
        // The other user joins before the game switches server, so it is already in the lobby the
        // game receives.
        Socket other = Join("device-in-lobby", heard);
        EngineLoop.Run(1f);
        ConnectionProfile profile = GameManager.Instance.connectionProfile;
        // The default server is saved here and restored in finally, followed by a reload, so later
        // tests run on the server they started with.
        ICombatServer.CombatServerEnum before = profile.DefaultServer;
        try
        {
            profile.SetDefaultServer(ICombatServer.CombatServerEnum.Localhost);
            GameManager.Instance.ForceLoadingScreen();
            TestGame.Do("wait 5");

            Assert.True(GameManager.Connection.IsConnected);
            Assert.Equal(ICombatServer.CombatServerEnum.Localhost, GameManager.Connection.TargetServer);
            Assert.Equal(1, GameManager.Instance.Config.ENERGY_PER_DUNGEON);
            // Substring(8) drops the eight characters of "profile " and leaves the other user's
            // id.
            string otherId = heard.Find(line => line.StartsWith("profile ")).Substring(8);
            Assert.Contains(CrossSceneData.lobbyContract.items, user => user.id == otherId);
            // The game's player is the one the server and the other user know.
            Assert.Contains("joined " + GameManager.Data.player.id, heard);
            // The creatures the game holds must equal those in the profile the server sent.
            Assert.Equal(CrossSceneData.profileContract.creatures, GameManager.Data.creatures);

            TestGame.Do("set UIChatInputContainer.InputField.text Hello server");
            TestGame.Do("wait 1");
            Assert.Contains(GameManager.Data.player.name + "</link></color>: Hello server", TestGame.Do("show UIChatroom"));
            // The server must relay the game's chat to the other socket under the game player's
            // id.
            Assert.Contains($"chat {GameManager.Data.player.id} Hello server", heard);

            other.Emit("CHAT_MESSAGE", new ChatMessageContract { playerId = otherId, message = "Hello game" });
            other.Emit("ON_MOVE", new OnMoveContract { x = 5, y = 0, z = 3 });
            // The five-second wait lets both the relayed chat line and the walk reach the game.
            TestGame.Do("wait 5");
            Assert.Contains(GameManager.RoomManager.GetCreatureById(otherId).User.name + "</link></color>: Hello game", TestGame.Do("show UIChatroom"));
            // A walker stands one unit above the point it walks to.
            Assert.Equal(new Vector3(5, 1, 3), GameManager.RoomManager.GetCreatureById(otherId).transform.position);
        }
        finally
        {
            // The extra user disconnects before the game reloads on its previous server.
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
        // Each Run gives the server time to handle one step, so the first socket records the
        // second joining, moving and leaving in that order.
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
        // With the profile and lobby lines filtered out, exactly these three must remain, in
        // order. The move sent as 5, 0, 3 arrives in MOVED as 500, 0, 300.
        Assert.Equal(new[] { "joined " + secondId, $"moved {secondId} 500 0 300", "left " + secondId },
            first.FindAll(line => !line.StartsWith("profile ") && !line.StartsWith("lobby ")));
    }

    /// <summary>A user on its own device: it signs in once connected and notes what the server tells it.</summary>
    private static Socket Join(string deviceId, List<string> heard)
    {
        // Each call builds its own manager, so every user has a separate connection.
        var manager = new SocketManager(new Uri("http://localhost:9000"), new SocketOptions());
        Socket socket = manager.Socket;
        // Authorization is sent only after the Connect event, with the device id in the
        // fingerprint.
        socket.On<ConnectResponse>(SocketIOEventTypes.Connect, response => socket.Emit("AUTHORIZE", new StageServer.AuthFingerprint(deviceId, "", "0.1.0.1")));
        // Each handler appends one line per event (one per listed user for LOBBY) in the order the
        // events arrive.
        socket.On<ProfileContract>("PROFILE", profile => heard.Add("profile " + profile.id));
        socket.On<LobbyContract>("LOBBY", lobby => heard.AddRange(lobby.items.ConvertAll(user => "lobby " + user.id)));
        socket.On<ConnectedContract>("PLAYER_CONNECTED", user => heard.Add("joined " + user.id));
        socket.On<ChatMessageContract>("CHAT_MESSAGE", chat => heard.Add($"chat {chat.playerId} {chat.message}"));
        socket.On<MovedContract>("MOVED", move => heard.Add($"moved {move.id} {move.x} {move.y} {move.z}"));
        socket.On<DisconnectedContract>("PLAYER_DISCONNECTED", user => heard.Add("left " + user.id));
        return socket;
    }
}
