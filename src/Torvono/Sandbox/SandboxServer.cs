/*
 * Stands in for a network combat server on the local machine. Connection, matchmaking and message
 * delivery are simulated with LeanTween delayed calls whose latency range is zero. Connect must
 * complete before the lobby exists; FindMatch then creates or reuses a SandboxGame and starts it,
 * and client messages received afterwards are forwarded to that game. SetReceiver must be called
 * before any message is sent back. The connection and match flags are shared between the delayed
 * callbacks and CancelMatch, which clears them to suppress a pending callback, while Update
 * animates the lobby bots with random moves and chat lines.
 */
using System.Collections.Generic;
using UnityEngine;

using Debug = UnityEngine.Debug;
using System;
using System.Linq;
using Torvono.Stage;

namespace Torvono.Sandbox
{
    public class SandboxServer : MonoBehaviour, ICombatServer
    {
        [SerializeField] bool _canCancelLookForMatch;
        [SerializeField] bool _isConnecting;
        /// <summary>
        /// True only while a match search is pending; cleared when the match is found or the search
        /// is cancelled.
        /// </summary>
        [SerializeField] bool _isLookingForMatch;
        [SerializeField] bool _matchFound;

        /// <summary>
        /// Set by SetReceiver; every outgoing message is passed to it.
        /// </summary>
        Action<string, string> clientMessageReceiver;
        /// <summary>
        /// Created on the first found match and reused for later matches.
        /// </summary>
        SandboxGame game;
        ICombatServer.ConnectionContext _connectionContext;

        /// <summary>
        /// Messages may go to the client only after connecting and finding a match.
        /// </summary>
        public bool CanSendMessageToClient => IsConnected && _matchFound;
        public List<UserMetadata> LobbyUsers { get; set; }

        /// <summary>
        /// Sets the first lobby tick to 5 seconds and makes sure LobbyUsers exists before Update
        /// runs.
        /// </summary>
        private void Awake()
        {
            movementTimer = 5;
            LobbyUsers = new List<UserMetadata>();
        }

        public void SetReceiver(Action<string, string> receiver)
        {
            clientMessageReceiver = receiver;
        }

        public void Breakpoint()
        {
            Debug.LogError("test");
        }

        /// <summary>
        /// Seconds until the next lobby tick: 5 for the first tick, 7 after each later one.
        /// </summary>
        private float movementTimer = 5f;
        /// <summary>
        /// Chat lines that lobby bots pick from at random.
        /// </summary>
        string[] randomtext = { "Hello!", "How are you!", "yes?", "Wanna join party?", "Lets raid together!", "Lets duel?", "Buy my Torvono's!", "Selling some Torvono's!", "Whats up?",
            "I really like this game!", "How can I sell my torvono?", "Have you heard about Colizeum?", "Looking for some friends!",
            "Looking to group for LVL50 DUNGEON ASAP!", "How much torvono's do you have?", "Group?", "Add me to friend",
            "Selling torvono's, PM for details", "Selling NFT's",
            "Looking to buy LVL50+ water torvono", "Looking to buy LVL30+ grass torvono", "Looking to buy LVL10+ fire torvono",
            "😂", "😇", "😍", "😋", "😎"};
        /// <summary>
        /// On each tick, every lobby bot rolls 0..99: a roll of 0..10 (11%) moves it, 11..20 (10%)
        /// sends a random chat line, and any other roll does nothing.
        /// </summary>
        void Update()
        {
            movementTimer -= Time.deltaTime;
            if (movementTimer <= 0)
            {
                movementTimer = 7;

                for (int i = 0; i < LobbyUsers.Count; i++)
                {
                    int rng = UnityEngine.Random.Range(0, 100);
                    if (rng <= 10)
                    {
                        Vector3 point = Database.Sandbox.spawnPoints[UnityEngine.Random.Range(0, Database.Sandbox.spawnPoints.Count)];
                        // The new position lies within 6 units of a random spawn point on the x/z
                        // plane, and all three coordinates are then multiplied by 100. A point (1,
                        // 0, 2) offset by (0.5, -1) becomes (150, 0, 100).
                        var randomPosition = UnityEngine.Random.insideUnitCircle * 6;
                        point.x += randomPosition.x;
                        point.z += randomPosition.y;
                        point.x *= 100;
                        point.y *= 100;
                        point.z *= 100;
                        GameManager.RoomManager.OnMoveCharacter(LobbyUsers[i].id, point.x, point.y, point.z);
                    }
                    else if (rng <= 20)
                    {
                        SendChatMessage(LobbyUsers[i].id, randomtext[UnityEngine.Random.Range(0, randomtext.Length)]);
                    }
                }
            }
        }

        public bool IsConnected { get; set; }

        /// <summary>
        /// Reports success at once; the connection completes in a delayed call that only takes
        /// effect if CancelMatch has not cleared _isConnecting in the meantime.
        /// </summary>
        public bool Connect(Action OnConnected, Action<ErrorData> OnError, ICombatServer.ConnectionContext connectionContext)
        {
            _isConnecting = true;
            _connectionContext = connectionContext;

            LeanTween.delayedCall(UnityEngine.Random.Range(GetMinLatency(), GetMaxLatency()), delegate ()
            {
                if (_isConnecting)
                {
                    _isConnecting = false;
                    IsConnected = true;
                    OnConnected.Invoke();
                    OnConnectionEstablished();
                }
            });

            return true;
        }

        /// <summary>
        /// Fills the cross-scene profile from the local save and the saved dungeon completions,
        /// with fixed energy values. It then adds 20 bot users to the lobby, each holding one
        /// random creature that is also its active creature, placed near a random spawn point.
        /// </summary>
        void OnConnectionEstablished()
        {
            CrossSceneData.profileContract = new ProfileContract();
            var save = SaveManager.Load();
            var dungeonSave = FileSaveManager.LoadSettings<OpponentDataSave>("DungeonData");
            CrossSceneData.tempSaveData = save;
            CrossSceneData.profileContract.creatures = save.creatures;
            CrossSceneData.profileContract.id = save.player.id;
            CrossSceneData.profileContract.name = save.player.name;
            if (dungeonSave == null)
            {
                dungeonSave = new OpponentDataSave();
            }
            if(dungeonSave.Items == null)
            {
                dungeonSave.Items = new List<DungeonCompletionData>();
            }
            // A missing dungeon save or item list yields an empty completion list.
            CrossSceneData.profileContract.completedDungeons = dungeonSave.Items.ToList();
            CrossSceneData.profileContract.energy = 10;
            CrossSceneData.profileContract.config = new ProfileConfig()
            {
                ENERGY_PER_DUNGEON = 1,
                MAX_ENERGY = 10,
            };

            if (LobbyUsers == null)
            {
                LobbyUsers = new List<UserMetadata>();
            }

            List<UserMetadata> dummyUsers = new List<UserMetadata>();
            for (int u = 0; u < 20; u++)
            {
                UserMetadata dummy = new UserMetadata(Guid.NewGuid().ToString(), SandboxHelper.GetRandomBotName(), true, false, 3);
                for (int i = 0; i < 1; i++)
                {
                    // Level 0..99, with evolution set by the same thresholds as bot opponents;
                    // experience is then set to a random amount up to the creature's target.
                    int aimedLevel = UnityEngine.Random.Range(0, 100);
                    int aimedEvolution = 1;
                    if (aimedLevel >= Database.Sandbox.Settings.evolveTarget1)
                    {
                        aimedEvolution = 2;
                    }
                    if (aimedLevel >= Database.Sandbox.Settings.evolveTarget2)
                    {
                        aimedEvolution = 3;
                    }

                    CreatureMetadata randomCreature = new CreatureMetadata(new CreatureMetadata.CreatureBuildSettings()
                    {
                        onlyDistributables = false,
                        uniqueId = Guid.NewGuid().ToString(),
                        prefferedEvolution = aimedEvolution,
                        prefferedLevel = aimedLevel,
                        includeDungeonMobs = false,
                    });

                    randomCreature.experience = UnityEngine.Random.Range(0, randomCreature.TargetExperience);

                    dummy.creatures.Add(randomCreature);
                }

                dummy.creature = dummy.creatures[0];

                Vector3 point = Database.Sandbox.spawnPoints[UnityEngine.Random.Range(0, Database.Sandbox.spawnPoints.Count)];
                dummy.x = point.x + UnityEngine.Random.Range(0, 6);
                dummy.y = point.y + 0;
                dummy.z = point.z + UnityEngine.Random.Range(-1, -9);
                dummyUsers.Add(dummy);

                // Bots are kept in LobbyUsers, where PvP targets are looked up by id, as well as
                // in the lobby contract.
                LobbyUsers.Add(dummy);
            }
            CrossSceneData.lobbyContract = new LobbyContract()
            {
                items = dummyUsers,
            };
        }

        /// <summary>
        /// Aborts a running game, which makes the local user lose, then clears the lobby and every
        /// connection and match flag.
        /// </summary>
        public void Disconnect()
        {
            if (game != null)
            {
                game.OnAbortGame();
            }

            IsConnected = false;
            LobbyUsers.Clear();
            _isLookingForMatch = false;
            _isConnecting = false;
            _matchFound = false;
        }

        /// <summary>
        /// Leaving counts as an abort; with no game it does nothing.
        /// </summary>
        public void LeaveMatch()
        {
            if (game != null)
            {
                game.OnAbortGame();
            }
        }

        /// <summary>
        /// Marks a search as pending. The delayed callback completes it only if it was not
        /// cancelled, and reports failure otherwise. On success, the SandboxGame component is added
        /// and given this server on first use, or reset when reused, and a new game is started with
        /// the play context.
        /// </summary>
        public void FindMatch(Action OnSuccess, Action OnFail, ICombatServer.PlayContext playContext)
        {
            _isLookingForMatch = true;
            _canCancelLookForMatch = true;

            // The returned tween's delay is then set to 0.5 seconds by setDelay.
            LeanTween.delayedCall(UnityEngine.Random.Range(GetMinLatency(), GetMaxLatency()), delegate ()
            {
                if (_isLookingForMatch)
                {
                    _canCancelLookForMatch = false;
                    _isLookingForMatch = false;
                    _matchFound = true;
                    OnSuccess.Invoke();

                    if (game == null)
                    {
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
                    OnFail.Invoke();
                }

            }).setDelay(0.5f);
        }

        /// <summary>
        /// Cancelling works while connecting or while a search can still be cancelled; once a match
        /// is found, _canCancelLookForMatch is false and the call fails. When both apply, the
        /// pending connect is the one cancelled.
        /// </summary>
        public void CancelMatch(Action OnSuccess, Action OnFail)
        {
            if (_canCancelLookForMatch || _isConnecting)
            {
                if (_isConnecting)
                {
                    _isConnecting = false;
                    OnSuccess.Invoke();
                }
                else if (_isLookingForMatch)
                {
                    _isLookingForMatch = false;
                    OnSuccess.Invoke();
                }
                else
                {
                    OnFail.Invoke();
                }
            }
            else
            {
                OnFail.Invoke();
            }
        }

        /// <summary>
        /// Dispatches client messages to the game after a simulated latency. A game must already
        /// exist for the game-bound keys; FINISH_GAME aborts the match, and unknown keys are
        /// ignored.
        /// </summary>
        public void OnMessageReceived(string key, string json)
        {
            LeanTween.delayedCall(UnityEngine.Random.Range(GetMinLatency(), GetMaxLatency()), delegate ()
            {
                switch (key)
                {
                    case "LOCK_IN":
                        ContractLockIn lockInResult = JsonUtility.FromJson<ContractLockIn>(json);
                        game.OnUserLockedIn(lockInResult);
                        break;
                    case "READY":
                        game.OnUserReady();
                        break;
                    case "ANIMATIONS_ENDED":
                        Torvono.Sandbox.Contracts.ContractAnimationsEnded animationsResults = JsonUtility.FromJson<Sandbox.Contracts.ContractAnimationsEnded>(json);
                        game.AnimationsEndedForClient(animationsResults);
                        break;
                    case "WAITING_FOR_OPPONENT":
                        game.OnWaitingForOpponent();
                        break;
                    case "FINISH_GAME":
                        LeaveMatch();
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Contracts are serialized with JsonUtility, so only fields it can serialize reach the
        /// client.
        /// </summary>
        public void SendMessageToClient(string key, ContractBase contract)
        {
            SendMessageToClient(key, JsonUtility.ToJson(contract));
        }

        /// <summary>
        /// Delivers directly to the receiver registered with SetReceiver.
        /// </summary>
        public void SendMessageToClient(string key, string json)
        {
            clientMessageReceiver.Invoke(key, json);
        }

        public string GetServerName()
        {
            return "Sandbox Server";
        }

        public void SendChatMessage(string userId, string message)
        {
            GameManager.RoomManager.NewMessageReceived(userId, message);
        }

        /// <summary>
        /// Position, profile, energy, name and creature updates are accepted and have no effect
        /// here.
        /// </summary>
        public void SendPosition(int x, int y, int z)
        {
        }

        public void SendUpdatePrimaryProfile(int amount)
        {
        }

        public void SendUpdateSecondaryProfile(int amount)
        {
        }

        public void UseEnergy()
        {
        }

        public void ChangeUsername(string username)
        {
        }

        public void ChangeActiveCreature(string creatureId)
        {
        }

        /// <summary>
        /// Acknowledges at once with ok and the requested item under a new unique id, without
        /// storing anything.
        /// </summary>
        public void AddInventoryItem(string id, int amount, Action<AddInventoryItemContractAcknowledgement> response)
        {
            response.Invoke(new AddInventoryItemContractAcknowledgement()
            {
                ok = true,
                item = new Item()
                {
                    itemId = id,
                    amount = amount,
                    uniqueId = Guid.NewGuid().ToString()
                }
            }
            );
        }

        /// <summary>
        /// Records a completed dungeon in the local DungeonData save, adding an entry only when
        /// that bracket and dungeon pair is not already present, then writes the file back.
        /// </summary>
        public void CompleteDungeon(int bracketIndex, int dungeonIndex)
        {
            var dungeons = FileSaveManager.LoadSettings<OpponentDataSave>("DungeonData");
            if (dungeons == null)
            {
                dungeons = new OpponentDataSave();
            }

            var result = dungeons.GetData(bracketIndex, dungeonIndex);
            if (result == null)
            {
                dungeons.Items.Add(new DungeonCompletionData()
                {
                    difficultyIndex = bracketIndex,
                    dungeonIndex = dungeonIndex
                });
            }

            FileSaveManager.SaveSettings(JsonUtility.ToJson(dungeons), "DungeonData");
        }

        public void UpdateCreature(string id, int exp, int level, int evo)
        {
        }

        /// <summary>
        /// Both latency bounds are 0, so every random latency drawn here is 0.
        /// </summary>
        float GetMaxLatency()
        {
            return 0f;
        }

        float GetMinLatency()
        {
            return 0f;
        }
    }
}
