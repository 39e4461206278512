/*
 * Creates and owns the single combat server connection, then runs matchmaking, replays and profile
 * updates through it. Connect builds a new child GameObject that carries either a SandboxServer or
 * a StageServer component. It registers ReceiveNetworkMessage as that server's receiver and starts
 * the connection with the device identifier. The matchmaking entry points store the opponent,
 * dungeon and bracket in shared fields and then fall into FindMatch(), which packs those fields
 * into a PlayContext. A successful match loads the Combat scene. Incoming messages are decoded
 * with JsonUtility and either stored in CrossSceneData or forwarded to CombatManager.Instance.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Torvono;
using Torvono.Sandbox;
using Torvono.Stage;
using Torvono.Combat;

public class ConnectionManager : MonoBehaviour
{
    /// <summary>
    /// This stays null until Connect runs, and most public methods use it without a null check, so
    /// Connect must come first.
    /// </summary>
    ICombatServer CombatServer;


    public bool IsConnected
    {
        // Returns false both before any Connect and while the created server reports no
        // connection.
        get => CombatServer != null && CombatServer.IsConnected;
    }

    /// <summary>
    /// Set while a cancel request is pending, and it makes FindMatch return early until a cancel
    /// callback clears it.
    /// </summary>
    bool _isCancelling;
    /// <summary>
    /// FindMatch sets this and only the cancel callbacks clear it, so it stays true after a failed
    /// or successful match.
    /// </summary>
    bool _canCancel;
    /// <summary>
    /// Passed as the scene-load delay after a match is found; OnSceneLoaded resets it to 0, so only
    /// FightDungeon sets a non-zero delay.
    /// </summary>
    float _extraDelay;
    int _bracketIndex, _dungeonIndex;
    bool _isDungeon;
    string _targetId;
    /// <summary>
    /// Guards every matchmaking entry point against a second request while one is in flight.
    /// </summary>
    bool isFindingMatch;

    /// <summary>
    /// Records the requested enum value, even when an unlisted value falls through to the sandbox
    /// case.
    /// </summary>
    ICombatServer.CombatServerEnum _lastServer;

    public Action OnLookingForMatch;
    public Action OnMatchFound;
    public Action OnNoMatchesFound;
    public Action OnMatchCancelledSuccess;
    public Action OnMatchCancelledFailed;

    public ICombatServer.CombatServerEnum TargetServer => _lastServer;

    /// <summary>
    /// Callbacks from the most recent Connect call, which are handed straight to the server's
    /// Connect.
    /// </summary>
    System.Action _onSuccess;
    Action<ErrorData> _onFail;

    public static Action<UserMetadata> OnPlayerJoinLobby;
    public static Action<UserMetadata> OnPlayerUpdated;
    public static Action<string> OnPlayerLeaveLobby;

    public static Action<string> ContextUserNameChaned;

    public void Breakpoint()
    {
        Debug.LogError("test");
    }

    /// <summary>
    /// Unlike Disconnect, this disconnects whenever a server exists, whatever IsConnected reports.
    /// </summary>
    public void Terminate()
    {
        if (CombatServer != null)
            CombatServer.Disconnect();
    }

    public void Disconnect()
    {
        if (IsConnected)
            CombatServer.Disconnect();
    }

    public void Connect(ICombatServer.CombatServerEnum server, Action onSuccess, Action<ErrorData> onFail)
    {
        _lastServer = server;
        _onSuccess = onSuccess;
        _onFail = onFail;

        ICombatServer combatServer;

        GameObject obj = new GameObject();

        // Offline and any unlisted enum value share the sandbox branch, because default is stacked
        // on the Offline case.
        switch (server)
        {
            case ICombatServer.CombatServerEnum.Offline:
            default:
                obj.name = "|$|[SANDBOX]|$|";
                obj.transform.SetParent(transform);
                SandboxServer sandboxServer = obj.AddComponent<SandboxServer>();
                sandboxServer.SetReceiver(ReceiveNetworkMessage);
                combatServer = sandboxServer;
                break;
            case ICombatServer.CombatServerEnum.Stage:
                obj.name = "|$|[Stage]|$|";
                obj.transform.SetParent(transform);
                StageServer stageServer = obj.AddComponent<StageServer>();

                string stageUrl = "https://game.stage.example/";

                stageServer.SetServer(stageUrl);
                combatServer = stageServer;
                stageServer.SetReceiver(ReceiveNetworkMessage);
                break;

            // Localhost and Stage both reuse the StageServer component and the same object name,
            // and they differ only in the address they pass to SetServer.
            case ICombatServer.CombatServerEnum.Localhost:
                obj.name = "|$|[Stage]|$|";
                obj.transform.SetParent(transform);
                StageServer localHostServer = obj.AddComponent<StageServer>();

                string localHostUrl = "http://localhost:9000";

                localHostServer.SetServer(localHostUrl);
                combatServer = localHostServer;
                localHostServer.SetReceiver(ReceiveNetworkMessage);
                break;
            case ICombatServer.CombatServerEnum.Prod:
                obj.name = "|$|[Production]|$|";
                obj.transform.SetParent(transform);
                StageServer prodServer = obj.AddComponent<StageServer>();

                string prodUrl = "https://game.example/";

                prodServer.SetServer(prodUrl);
                combatServer = prodServer;
                prodServer.SetReceiver(ReceiveNetworkMessage);
                break;
        }

        // Assigned before connecting, so IsConnected and the other methods use the new server
        // right away.
        CombatServer = combatServer;

        if (!combatServer.IsConnected)
        {
            var context = new ICombatServer.ConnectionContext
            {
                deviceId = SystemInfo.deviceUniqueIdentifier
            };

            // The bool only tells whether an attempt started, and the outcome arrives later
            // through the stored callbacks.
            var connecting = combatServer.Connect(_onSuccess, _onFail, context);

            Debug.Log("|CM|: connecting to " + combatServer.GetServerName());

            // A false return posts a system message; this code does not invoke _onFail here.
            if (!connecting)
                GameManager.AddSystemMessage("Failed to try connect!", SystemMessages.MessageType.error);
        }
    }

    public void FindMatch()
    {
        if (isFindingMatch)
            return;

        Debug.Log("|CM|: finding match...");

        if (_isCancelling)
        {
            Debug.Log("|CM|: already canceling previous match...");
            return;
        }

        // Both flags are set before the connection check, and the failure path clears only
        // isFindingMatch.
        isFindingMatch = true;

        _canCancel = true;

        if (!CombatServer.IsConnected)
        {
            Debug.Log("|CM|: failed due to no connection");
            OnMatchmakingFail();
            return;
        }


        // Built from fields left by the last entry point, so calling FindMatch() directly repeats
        // the previous mode. For example, after FightDungeon(2, 3, 0) a plain FindMatch() still
        // sends isDungeon = true, bracket 2 and dungeon 3.
        var meta = GameManager.Data.player;

        var context = new ICombatServer.PlayContext
        {
            name = meta.name,
            userId = meta.id,
            target = _targetId,
            isDungeon = _isDungeon,
            bracketIndex = _bracketIndex,
            dungeonIndex = _dungeonIndex,
        };

        CombatServer.FindMatch(OnMatchmakingSuccess, OnMatchmakingFail, context);
    }



    /// <summary>
    /// Clears the target and the dungeon flag, while the bracket and dungeon indices keep their old
    /// values.
    /// </summary>
    public void FindMatchMultiplayer()
    {
        if (isFindingMatch)
            return;

        _targetId = "";
        _isDungeon = false;

        FindMatch();
    }


    /// <summary>
    /// Skips the server entirely, marks the data as a replay, hands it to the Combat scene through
    /// CrossSceneData and loads that scene.
    /// </summary>
    public void RequestReplay(CombatData data)
    {
        if(isFindingMatch)
            return;

        data.initData.isReplay = true;

        GameManager.CommonUI.Popups.CloseAll();

        CrossSceneData.CombatInitData = data.initData;
        CrossSceneData.ReplayData = data;
        GameManager.LoadScene("Combat");
    }

    public void FightDungeon(int bracket, int dungeon, float extraDelay)
    {
        if (isFindingMatch)
            return;

        _targetId = "";
        _isDungeon = true;
        _bracketIndex = bracket;
        _dungeonIndex = dungeon;
        _extraDelay = extraDelay;

        FindMatch();
    }

    public void FindMatch(string opponentId, bool isDungeon)
    {
        if (isFindingMatch)
            return;

        _targetId = opponentId;
        _isDungeon = isDungeon;

        FindMatch();
    }


    /// <summary>
    /// isFindingMatch is cleared at once, before the server answers, so _isCancelling is what
    /// blocks a new FindMatch until a cancel callback runs.
    /// </summary>
    public void OnCancelMatch()
    {
        if (!_canCancel)
            return;

        _isCancelling = true;
        isFindingMatch = false;

        Debug.Log("|$| ConnectionManager : trying to cancel match...");

        CombatServer.CancelMatch(OnCancelMatchmakingSuccess, OnCancelMatchmakingFail);
    }


    void OnMatchmakingSuccess()
    {
        // Energy is spent only for dungeon fights, and only after the server reports a match.
        if (_isDungeon)
        {
            GameManager.Data.player.UseEnergy();
        }

        OnMatchFound?.Invoke();
        GameManager.Audio.PlayBackgroundMusic(null, false);
        GameManager.Audio.PlayAmbience(null, false);

        // The callback runs after the load and resets the delay, so the next match loads without
        // extra delay unless FightDungeon sets one again.
        GameManager.LoadScene("Combat", OnSceneLoaded, true, _extraDelay);

        isFindingMatch = false;
    }
    
    void OnSceneLoaded()
    {
        _extraDelay = 0;

        GameManager.CommonUI.Popups.CloseAll();
    }

    void OnMatchmakingFail()
    {
        OnNoMatchesFound?.Invoke();
        GameManager.AddSystemMessage("Failed to find match!", SystemMessages.MessageType.error);
        isFindingMatch = false;
    }

    void OnCancelMatchmakingSuccess()
    {
        _isCancelling = false;
        _canCancel = false;

        // Invoked without a null check, so a listener must be attached before a cancel completes;
        // the same holds for OnMatchCancelledFailed.
        OnMatchCancelledSuccess.Invoke();
    }

    void OnCancelMatchmakingFail()
    {
        _canCancel = false;
        _isCancelling = false;

        OnMatchCancelledFailed.Invoke();
        GameManager.AddSystemMessage("Can't cancel match!", SystemMessages.MessageType.error);
    }

    /// <summary>
    /// Unknown keys are ignored. Every key except INIT_DATA calls CombatManager.Instance, so those
    /// keys need the combat scene's manager to exist.
    /// </summary>
    void ReceiveNetworkMessage(string messageKey, string jsonMessage)
    {
        switch (messageKey)
        {
            case "INIT_DATA":
                CrossSceneData.CombatInitData = JsonUtility.FromJson<ContractInitData>(jsonMessage);
                break;

            case "ACTION_INPUT_ENDED":
                ContractUserDecisions content = JsonUtility.FromJson<ContractUserDecisions>(jsonMessage);

                CombatManager.Instance.OnReceivedRoundDecisions(content);
                break;

            case "GAME_RESULT":
                var finishData = JsonUtility.FromJson<ContractGameFinish>(jsonMessage);
                CrossSceneData.CombatFinishData = finishData;

                CombatManager.Instance.OnReceiveGameFinishData(finishData);
                break;


            case "WARMUP_ENDED":
                CombatManager.Instance.OnServerWarmupEnded();
                break;

        }
    }

    public void SendNetworkMessage(string messageKey, ContractBase contract)
    {
        SendNetworkMessage(messageKey, JsonUtility.ToJson(contract));
    }

    public void SendNetworkMessage(string messageKey, string jsonMessage)
    {
        // The message goes into the server's OnMessageReceived, and the server decides how to
        // deliver it.
        CombatServer.OnMessageReceived(messageKey, jsonMessage);
    }

    public void SendChatMessage(string userId, string message)
    {
        CombatServer.SendChatMessage(userId, message);
    }

    public void SendPosition(Vector3 position)
    {
        // The casts truncate toward zero, so (1.9, -1.9, 0.5) is sent and stored as (1, -1, 0).
        CombatServer.SendPosition((int)position.x, (int)position.y, (int)position.z);
        GameManager.Data.userMeta.x = (int)position.x;
        GameManager.Data.userMeta.y = (int)position.y;
        GameManager.Data.userMeta.z = (int)position.z;
    }

    public void UpdateSecondaryCurrency(int amount)
    {
        CombatServer.SendUpdateSecondaryProfile(amount);
    }

    public void UpdatePrimaryCurrency(int amount)
    {
        CombatServer.SendUpdatePrimaryProfile(amount);
    }

    public void UseEnergy()
    {
        CombatServer.UseEnergy();
    }

    /// <summary>
    /// Local data and listeners are updated before the server is told.
    /// </summary>
    public void ChangeUsername(string newUsername)
    {
        GameManager.Data.player.name = newUsername;
        GameManager.Data.userMeta.name = newUsername;
        // The local save happens before the listeners and the server hear of the change, so the
        // new name persists even if the server call fails.
        SaveManager.Save(GameManager.Data);

        ContextUserNameChaned?.Invoke(GameManager.Data.userMeta.name);
        OnPlayerUpdated.Invoke(GameManager.Data.userMeta);

        CombatServer.ChangeUsername(newUsername);
    }

    public void ChangeActiveCreature(string creatureId)
    {
        CombatServer.ChangeActiveCreature(creatureId);
    }

    public void AddInventoryItem(string itemId, int amount, Action<AddInventoryItemContractAcknowledgement> response)
    {
        CombatServer.AddInventoryItem(itemId, amount, response);
    }

    public void CompleteDungeon(int bracketIndex, int dungeonIndex)
    {
        // The server and the local data are told only the first time a dungeon is completed, but
        // every call counts toward the daily quest, repeats included.
        if (!GameManager.Data.DungeonIsCompleted(bracketIndex, dungeonIndex))
        {
            CombatServer.CompleteDungeon(bracketIndex, dungeonIndex);
            GameManager.Data.CompleteDungeon(bracketIndex, dungeonIndex);
        }

        GameManager.DailyQuestsManager.OnCompletedDungeon();
    }

    public void SendUpdateCreature(string id, int exp, int level, int evo)
    {
        CombatServer.UpdateCreature(id, exp, level, evo);
    }
}
