/*
 * Connects to a Socket.IO server with the MsgPack parser, sends an AUTHORIZE fingerprint once the
 * socket connects, and reports the connection as ready only when the server's PROFILE event
 * arrives and becomes the cross-scene save data. Server events keep LobbyUsers in sync, cache
 * profile, lobby and chat data in CrossSceneData, and forward chat and movement to RoomManager.
 * Matches run locally: FindMatch creates or resets a SandboxGame component on this GameObject.
 * Client messages reach the game through OnMessageReceived, and the game's replies go out through
 * SendMessageToClient to the receiver given to SetReceiver. SetServer must run before Connect, and
 * the emit methods need Connect to have created Manager.
 */
using BestHTTP;
using BestHTTP.SocketIO3;
using BestHTTP.SocketIO3.Events;
using BestHTTP.SocketIO3.Parsers;
using GameAnalyticsSDK;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Torvono.Sandbox;
using Torvono.Sandbox.Contracts;

namespace Torvono.Stage
{
    public class StageServer : MonoBehaviour, ICombatServer
    {
        /// <summary>
        /// Rebuilt from each LOBBY snapshot, appended on PLAYER_CONNECTED, edited on PLAYER_UPDATED
        /// and pruned on PLAYER_DISCONNECTED; each handler creates the list if it is still null.
        /// </summary>
        public List<UserMetadata> LobbyUsers { get; set; }
        /// <summary>
        /// Set true by the socket's Connect event and false by its Disconnect event, before any
        /// profile has arrived.
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// Null until Connect runs; every method that emits or reads Uri dereferences it.
        /// </summary>
        private SocketManager Manager;

        /// <summary>
        /// These serialized flags are shown in the Inspector and are set by FindMatch and its
        /// delayed callback.
        /// </summary>
        [SerializeField]
        private bool _canCancelLookForMatch;
        [SerializeField]
        private bool _isConnecting;
        [SerializeField]
        private bool _isLookingForMatch;
        [SerializeField]
        private bool _matchFound;

        /// <summary>
        /// Created on the first found match and reused afterwards through Reset; OnMessageReceived
        /// and LeaveMatch forward to it.
        /// </summary>
        private SandboxGame game;

        /// <summary>
        /// Connect builds its Uri from this value, so it has to be set first.
        /// </summary>
        public void SetServer(string server)
        {
            _server = server;
        }

        string _server;
        /// <summary>
        /// Invoked by SendMessageToClient with a message key and its JSON body.
        /// </summary>
        Action<string, string> clientMessageReceiver;
        private Action _onConnected;
        private Action<ErrorData> _onError;

        public void SetReceiver(Action<string, string> receiver)
        {
            clientMessageReceiver = receiver;
        }

        /// <summary>
        /// Returns false and opens nothing when a socket is already open, but the callbacks are
        /// replaced even then. Success is reported later through _onConnected, after the connect,
        /// authorize and PROFILE round trip.
        /// </summary>
        public bool Connect(System.Action OnConnectedCallback, System.Action<ErrorData> OnError, ICombatServer.ConnectionContext connectionContext)
        {
            _onConnected = OnConnectedCallback;
            _onError = OnError;

            if (Manager != null && Manager.Socket.IsOpen)
            {
                return false;
            }

            // The wallet is captured once here for the request headers; Authorize reads it again
            // when the socket connects.
            string wallet = Web3Controller.Account == null ? "" : Web3Controller.Account;

            // AutoConnect is off, so nothing connects until Manager.Open is called.
            SocketOptions options = new SocketOptions
            {
                AutoConnect = false,
                HTTPRequestCustomizationCallback = (SocketManager manager, HTTPRequest request) =>
                {
                    request.AddHeader("device-id", GameManager.Instance.OnGetUserDeviceID());

                    if (!string.IsNullOrEmpty(wallet))
                    {
                        request.AddHeader("wallet", wallet);
                    }

                    request.AddHeader("version", GameManager.Instance.connectionProfile.GetVersionForBackend());
                }
            };

            Manager = new SocketManager(new Uri(_server), options);

            Manager.Parser = new MsgPackParser();

            var defaultNamespaceSocket = Manager.Socket;
            var aChatNamespace = Manager.GetSocket("/my_namespace");

            Manager.Open();

            // The Connect event leads to OnConnected, then Authorize, and the server's PROFILE
            // reply is handled in OnProfileEvent.
            Manager.Socket.On<ConnectResponse>(SocketIOEventTypes.Connect, OnConnected);
            Manager.Socket.On(SocketIOEventTypes.Disconnect, OnDisconnect);
            Manager.Socket.On<CustomError>(SocketIOEventTypes.Error, OnServerError);
            // The TimeSpan arguments are days, hours, minutes and seconds, so the timeout is 10
            // seconds.
            Manager.Options.Timeout = new System.TimeSpan(0, 0, 0, 10);

            Manager.Socket.On<ProfileContract>("PROFILE", OnProfileEvent);
            Manager.Socket.On<ConnectedContract>("PLAYER_CONNECTED", OnUserConnected);
            Manager.Socket.On<ConnectedContract>("PLAYER_UPDATED", OnUserUpdated);
            Manager.Socket.On<DisconnectedContract>("PLAYER_DISCONNECTED", OnUserDisconnected);
            Manager.Socket.On<LobbyContract>("LOBBY", OnLobbyDataReceived);
            Manager.Socket.On<ChatMessageContract>("CHAT_MESSAGE", OnChatMessageReceived);
            Manager.Socket.On<ChatMessagesContract>("CHAT_MESSAGES", OnChatMessagesReceived);
            Manager.Socket.On<MovedContract>("MOVED", MovedReceived);

            return true;
        }

        /// <summary>
        /// The error callback fires at most once per Connect call. Clearing it means later errors
        /// are only logged until Connect supplies a new callback.
        /// </summary>
        private void OnServerError(CustomError args)
        {
            UnityEngine.Debug.Log(string.Format("Error: {0}", args));

            if (_onError != null)
            {
                _onError(args.data);
                _onError = null;
            }
        }

        /// <summary>
        /// Destroying the GameObject also removes the SandboxGame component that FindMatch added to
        /// it.
        /// </summary>
        public void Disconnect()
        {
            Manager.Socket.Disconnect();
            GameObject.Destroy(gameObject);
        }


        /// <summary>
        /// Replaces any earlier temporary save with a fresh one built entirely from the server
        /// profile.
        /// </summary>
        private void OnProfileEvent(ProfileContract data)
        {
            CrossSceneData.tempSaveData = new SaveData(null);
            CrossSceneData.profileContract = data;
            CrossSceneData.tempSaveData.selectedCreature = data.lobbyCreatureId;
            // The game plays as the server's player, as SandboxServer makes the same of the save:
            // its creatures, inventory and completed dungeons, and its lobby creature as its team.
            CrossSceneData.tempSaveData.player = new PlayerData(data.id, data.name)
            {
                primaryCurrency = data.primaryCurrency,
                secondaryCurrency = data.secondaryCurrency,
                energy = data.energy,
                energyRefreshTime = data.energyRefreshTime
            };
            CrossSceneData.tempSaveData.creatures = data.creatures;
            CrossSceneData.tempSaveData.inventory = data.inventory;
            CrossSceneData.tempSaveData.completedDungeons = data.completedDungeons;
            // The save gets a single team, using the starting team id and holding only the lobby
            // creature, and teamId points at that team.
            TeamData team = new TeamData(SaveManager.StartingTeamId);
            team.team.Add(data.lobbyCreatureId);
            CrossSceneData.tempSaveData.teams.Add(team);
            CrossSceneData.tempSaveData.teamId = team.id;
            // Ties analytics events to the server's player id.
            GameAnalytics.SetCustomId(data.id);
            // Connected once the player is known.
            _onConnected?.Invoke();
        }

        /// <summary>
        /// LOBBY is a full snapshot: the list is cleared and then refilled, raising a join event
        /// for each entry. If items is null, the list stays empty.
        /// </summary>
        private void OnLobbyDataReceived(LobbyContract data)
        {
            if (LobbyUsers == null)
            {
                LobbyUsers = new List<UserMetadata>();
            }

            LobbyUsers.Clear();

            if (data.items != null)
            {
                for (int i = 0; i < data.items.Count; i++)
                {
                    ConnectionManager.OnPlayerJoinLobby?.Invoke(data.items[i]);
                    LobbyUsers.Add(data.items[i]);
                }
            }

            CrossSceneData.lobbyContract = data;

        }

        /// <summary>
        /// Nothing checks for an existing entry, so a repeated id adds a second entry.
        /// </summary>
        private void OnUserConnected(ConnectedContract data)
        {
            if (LobbyUsers == null)
            {
                LobbyUsers = new();
            }

            LobbyUsers.Add(data);
            ConnectionManager.OnPlayerJoinLobby?.Invoke(data);
        }

        /// <summary>
        /// The update event is raised even for a user who is not in the list. Only the creature and
        /// the name are copied onto the stored entry.
        /// </summary>
        private void OnUserUpdated(ConnectedContract data)
        {
            if (LobbyUsers == null)
            {
                LobbyUsers = new();
            }

            ConnectionManager.OnPlayerUpdated?.Invoke(data);

            UserMetadata foundUser = LobbyUsers.FirstOrDefault(find => find.id == data.id);
            if (foundUser != null)
            {
                foundUser.creature = data.creature;
                foundUser.name = data.name;
            }
        }

        /// <summary>
        /// A null contract is logged and ignored, as is an empty id. RemoveAll drops every entry
        /// with that id, including duplicates.
        /// </summary>
        private void OnUserDisconnected(DisconnectedContract data)
        {
            if (data == null)
            {
                Debug.LogError("OnUserDisconnected null");
                return;
            }

            if (!string.IsNullOrEmpty(data.id))
            {
                ConnectionManager.OnPlayerLeaveLobby?.Invoke(data?.id);
                LobbyUsers?.RemoveAll(find => find.id == data.id);
            }
        }

        private void OnChatMessageReceived(ChatMessageContract data)
        {
            IncomingChatMessageWrapper msg = null;
            // Outside the lobby the message is only queued in CrossSceneData and is not shown, so
            // the lobby can display it later.
            if (GameManager.Instance.UserIsInLobby == false)
            {
                // Just save the message to display in the lobby later
                ChatMessage msgTemp = new ChatMessage()
                {
                    message = data.message,
                    playerId = data.playerId,
                };

                if (CrossSceneData.chatMesssages == null)
                {
                    CrossSceneData.chatMesssages = new ChatMessagesContract();
                }

                if (CrossSceneData.chatMesssages.items == null)
                {
                    CrossSceneData.chatMesssages.items = new();
                }

                CrossSceneData.chatMesssages.items.Add(msgTemp);
                return;
            }

            // A message without a playerId is treated as a system message with no sender.
            if (string.IsNullOrEmpty(data.playerId))
            {
                msg = new IncomingChatMessageWrapper()
                {
                    message = data.message,
                    isSystemMessage = true,
                    color = "DC143C"
                };
            }
            else
            {
                // The sender's metadata comes from the room manager's creature with that player
                // id.
                var userMetadata = GameManager.RoomManager.GetCreatureById(data.playerId).User;
                msg = new IncomingChatMessageWrapper()
                {
                    message = data.message,
                    isSystemMessage = false,
                    color = "DC143C",
                    sender = userMetadata
                };
            }

            // The prefix picks the channel. For example, "<emoji>:smile" goes to NewEmojiMessage,
            // "/anim wave" goes to ShowAnimation, and any other text goes to NewChatMessage.
            if (data.message.StartsWith("<emoji>:"))
            {
                RoomManager.NewEmojiMessage?.Invoke(msg, false);
            }
            else if (data.message.StartsWith("/anim "))
            {
                RoomManager.ShowAnimation?.Invoke(msg, false);
            }
            else
            {
                RoomManager.NewChatMessage?.Invoke(msg, false);
            }
        }

        /// <summary>
        /// Replaces the whole cached list, including any messages queued by OnChatMessageReceived.
        /// </summary>
        private void OnChatMessagesReceived(ChatMessagesContract data)
        {
            CrossSceneData.chatMesssages = data;
        }

        private void MovedReceived(MovedContract data)
        {
            GameManager.RoomManager.OnMoveCharacter(data.id, data.x, data.y, data.z);
        }

        /// <summary>
        /// Authorization is sent on every socket connect.
        /// </summary>
        void OnConnected(ConnectResponse resp)
        {
            IsConnected = true;
            Debug.Log("Sid through parameter: " + resp.sid);
            Debug.Log("Sid through socket: " + Manager.Socket.Id);
            Debug.Log("|$| Connected to " + Manager.Uri);
            Authorize();
        }

        /// <summary>
        /// Carries the same three values as the request headers, as a serializable payload for
        /// AUTHORIZE.
        /// </summary>
        [System.Serializable]
        public class AuthFingerprint
        {
            public string deviceId;
            public string wallet;
            public string version;

            public AuthFingerprint(string deviceId, string wallet, string version)
            {
                this.deviceId = deviceId;
                this.wallet = wallet;
                this.version = version;
            }
        }

        /// <summary>
        /// The values are read again at connect time, so a wallet set after Connect appears here
        /// even though the headers captured the earlier value.
        /// </summary>
        void Authorize()
        {
            string deviceId = GameManager.Instance.OnGetUserDeviceID();
            string wallet = Web3Controller.Account == null ? "" : Web3Controller.Account;
            string version = GameManager.Instance.connectionProfile.GetVersionForBackend();

            Manager.Socket.Emit("AUTHORIZE", new AuthFingerprint(deviceId, wallet, version));
        }

        /// <summary>
        /// Only the flag changes; LobbyUsers and the cached CrossSceneData stay as they were.
        /// </summary>
        public void OnDisconnect()
        {
            Debug.Log("Sockets OnDisconnect");
            IsConnected = false;
        }

        /// <summary>
        /// Marks the search as active, then after 0.5 seconds succeeds if the flag is still set and
        /// fails otherwise. OnSuccess runs before the game is created or reset and before
        /// StartNewGame.
        /// </summary>
        public void FindMatch(Action OnSuccess, Action OnFail, ICombatServer.PlayContext playContext)
        {
            _isLookingForMatch = true;
            _canCancelLookForMatch = true;
            LeanTween.delayedCall(0.5f, () =>
            {
                if (_isLookingForMatch)
                {
                    _canCancelLookForMatch = false;
                    _isLookingForMatch = false;
                    _matchFound = true;
                    OnSuccess();
                    if (game == null)
                    {
                        // The game lives on this server's GameObject, and InjectServer hands it
                        // this server.
                        game = gameObject.AddComponent<SandboxGame>();
                        game.InjectServer(this);
                    }
                    else
                    {
                        game.Reset();
                    }

                    game.StartNewGame(playContext);
                }
                else
                {
                    OnFail();
                }
            });

        }

        public void CancelMatch(Action OnSuccess, Action OnFail)
        {
        }

        /// <summary>
        /// Aborts the running game but keeps the component, so the next FindMatch resets it rather
        /// than adding another.
        /// </summary>
        public void LeaveMatch()
        {
            if (game != null)
            {
                game.OnAbortGame();
            }
        }

        /// <summary>
        /// The dispatch is deferred through a LeanTween delayed call rather than run inline. Bodies
        /// are parsed with JsonUtility, unknown keys are ignored, and every key but FINISH_GAME
        /// needs game to exist.
        /// </summary>
        public void OnMessageReceived(string key, string json)
        {
            LeanTween.delayedCall(UnityEngine.Random.Range(0, 0), () =>
            {
                switch (key)
                {
                    case "LOCK_IN":
                        ContractLockIn lockInContract = JsonUtility.FromJson<ContractLockIn>(json);
                        game.OnUserLockedIn(lockInContract);
                        break;

                    case "READY":
                        game.OnUserReady();
                        break;

                    case "ANIMATIONS_ENDED":
                        ContractAnimationsEnded animationsEndedContract = JsonUtility.FromJson<ContractAnimationsEnded>(json);
                        game.AnimationsEndedForClient(animationsEndedContract);
                        break;

                    case "WAITING_FOR_OPPONENT":
                        game.OnWaitingForOpponent();
                        break;

                    case "FINISH_GAME":
                        LeaveMatch();
                        break;
                }
            });
        }

        /// <summary>
        /// Needs Manager, so it is only valid after Connect.
        /// </summary>
        public string GetServerName()
        {
            return Manager.Uri.ToString();
        }

        /// <summary>
        /// The contract is serialized with JsonUtility and then sent the same way as a raw JSON
        /// body.
        /// </summary>
        public void SendMessageToClient(string key, ContractBase contract)
        {
            SendMessageToClient(key, JsonUtility.ToJson(contract));
        }

        /// <summary>
        /// SetReceiver must have been called first, or the delegate is null here.
        /// </summary>
        public void SendMessageToClient(string key, string json)
        {
            clientMessageReceiver(key, json);
        }

        public void SendChatMessage(string userId, string message)
        {
            ChatMessageContract contract = new ChatMessageContract()
            {
                message = message,
                playerId = userId
            };

            Manager.Socket.Emit("CHAT_MESSAGE", contract);
        }

        /// <summary>
        /// Sends integer coordinates; the server's MOVED events come back through MovedReceived.
        /// </summary>
        public void SendPosition(int x, int y, int z)
        {
            OnMoveContract contract = new OnMoveContract()
            {
                x = x,
                y = y,
                z = z,
            };

            Manager.Socket.Emit("ON_MOVE", contract);
        }

        private void Callback()
        {
        }

        /// <summary>
        /// UPDATE_PROFILE is shared by several methods here, each sending a contract that carries
        /// one field: primary currency, secondary currency, name or lobby creature.
        /// </summary>
        public void SendUpdatePrimaryProfile(int amount)
        {
            UpdateProfilePrimaryContract contract = new UpdateProfilePrimaryContract()
            {
                primaryCurrency = amount
            };

            Manager.Socket.Emit("UPDATE_PROFILE", contract);
        }

        public void SendUpdateSecondaryProfile(int amount)
        {
            UpdateProfileSecondaryCurrencyContract contract = new UpdateProfileSecondaryCurrencyContract()
            {
                secondaryCurrency = amount
            };

            Manager.Socket.Emit("UPDATE_PROFILE", contract);
        }

        public void UpdateCreature(string id, int exp, int level, int evo)
        {
            UpdateCreatureContract contract = new UpdateCreatureContract()
            {
                id = id,
                evolution = evo,
                experience = exp,
                level = level
            };

            Manager.Socket.Emit("UPDATE_CREATURE", contract);
        }

        /// <summary>
        /// Sent with no payload.
        /// </summary>
        public void UseEnergy()
        {
            Manager.Socket.Emit("DECREASE_ENERGY");
        }

        public void ChangeUsername(string username)
        {
            UpdateProfileNameContract contract = new UpdateProfileNameContract()
            {
                name = username
            };

            Manager.Socket.Emit("UPDATE_PROFILE", contract);
        }

        public void ChangeActiveCreature(string creatureId)
        {
            UpdateProfileActiveCreatureContract contract = new UpdateProfileActiveCreatureContract()
            {
                lobbyCreatureId = creatureId
            };

            Manager.Socket.Emit("UPDATE_PROFILE", contract);
        }

        /// <summary>
        /// The response callback is registered as the acknowledgement handler for this emit, so it
        /// receives the server's typed reply to this single request.
        /// </summary>
        public void AddInventoryItem(string id, int amount, Action<AddInventoryItemContractAcknowledgement> response)
        {
            AddInventoryItemContract contract = new AddInventoryItemContract()
            {
                itemId = id,
                amount = amount
            };


            Manager.Socket.ExpectAcknowledgement<AddInventoryItemContractAcknowledgement>(response).Emit("ADD_INVENTORY_ITEM", contract);
        }

        public void CompleteDungeon(int bracketIndex, int dungeonIndex)
        {
            // The bracket index is sent as difficultyIndex.
            CompleteMissionContract contract = new CompleteMissionContract()
            {
                difficultyIndex = bracketIndex,
                dungeonIndex = dungeonIndex
            };

            Manager.Socket.Emit("COMPLETED_DUNGEON", contract);
        }
    }
}
