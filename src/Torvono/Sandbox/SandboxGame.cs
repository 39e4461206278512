/*
 * Runs a local combat match for the sandbox server. It builds both sides' metadata and game data,
 * then steps through turns, rounds and stages, and reports each step to the client through the
 * injected ICombatServer. InjectServer must come before StartNewGame, and OnUserReady starts the
 * first turn. After that, each lock-in or wait-timeout runs OnActionTimeEnded, which applies the
 * current action, checks for a winner, advances the stage or the turn and sends
 * ACTION_INPUT_ENDED. The randomizers, the turn queue, the turn input and the creature list are
 * shared state changed along this path. When a team has won on the last stage, or on an abort,
 * FinishGame sends GAME_RESULT with rewards and stops further turn handling.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Torvono.Sandbox.Contracts;
using System;
using Torvono.Combat;

namespace Torvono.Sandbox
{
    public class SandboxGame : MonoBehaviour
    {
        /// <summary>
        /// Set by InjectServer; every message to the client goes through it.
        /// </summary>
        public ICombatServer _server;
        /// <summary>
        /// Match time in seconds, advanced in Update until the game ends and reset by StartNewGame.
        /// </summary>
        float seconds = 0;

        [SerializeField] List<UserMetadata> userMetadatas;
        [SerializeField] List<UserGameData> users;
        [SerializeField] List<CreatureGameData> creatures;

        [SerializeField] int stage;
        [SerializeField] int round;

        /// <summary>
        /// Combat seed, regenerated for each game and sent to the client in INIT_DATA; randomizer
        /// is built from it.
        /// </summary>
        [SerializeField] int seed = 0;
        TorvonoRandomizer randomizer;
        /// <summary>
        /// Separate randomizer used only for dungeon enemy generation.
        /// </summary>
        TorvonoRandomizer dungeonRandomizer;

        [SerializeField] GameModeSettings settings;

        [SerializeField] int turn;
        /// <summary>
        /// Id of the user who owns the creature acting this turn.
        /// </summary>
        [SerializeField] string userToAct;

        /// <summary>
        /// Creature ids in acting order for the current round; turn is an index into this list.
        /// </summary>
        [SerializeField] List<string> turnQueue;
        /// <summary>
        /// Action for the current turn; replaced at each turn switch and filled by a lock-in or a
        /// bot pick.
        /// </summary>
        [SerializeField] ContractUserActionInput turnInput;

        /// <summary>
        /// Secondary coins from defeated dungeon enemies, paid out as a reward in FinishGame.
        /// </summary>
        int secondaryCoinsEarned = 0;

        /// <summary>
        /// True from StartNewGame until the first READY message.
        /// </summary>
        [field: SerializeField] private bool IsWarmup { get; set; }
        /// <summary>
        /// Set by FinishGame; stops Update, further aborts and turn resolution.
        /// </summary>
        [field: SerializeField] private bool GameEnded { get; set; }

        /// <summary>
        /// Ends the match with the team opposite the local user (users[0]) as winner, flagged as
        /// aborted so no egg can drop; ignored once the game has ended.
        /// </summary>
        public void OnAbortGame()
        {
            if (GameEnded)
            {
                return;
            }

            TeamType team = SandboxLogic.OppositeTeam(users[0].TeamType);
            FinishGame(team, true);
        }

        public void InjectServer(ICombatServer contextServer)
        {
            _server = contextServer;
        }

        void Update()
        {
            if (GameEnded)
            {
                return;
            }

            seconds += Time.deltaTime;
        }

        /// <summary>
        /// Resets all per-match state and builds metadata before sending INIT_DATA. The order
        /// matters: settings, stage 0 and the dungeon randomizer must be set before CreateMetaData,
        /// because dungeon enemies are generated from them. Int Random.Range excludes its upper
        /// bound, so each seed lies in 0..9999998.
        /// </summary>
        public void StartNewGame(ICombatServer.PlayContext userCtx)
        {
            seed = UnityEngine.Random.Range(0, 9999999);
            randomizer = new TorvonoRandomizer(seed);
            dungeonRandomizer = new TorvonoRandomizer(UnityEngine.Random.Range(0, 9999999));
            stage = 0;
            seconds = 0;
            settings = new GameModeSettings(userCtx);
            stageHistory = new Dictionary<int, List<CreatureMetadata>>();

            // Round and turn start at -1, so the first SwitchTurn moves to turn 0 and opens round
            // 0.
            round = -1;
            turn = -1;
            turnQueue = new List<string>();

            GameEnded = false;
            // Warmup stays on until the client first reports READY.
            IsWarmup = true;

            secondaryCoinsEarned = 0;

            CreateMetaData(userCtx);
            CreateGameData();

            ContractInitData initData = new ContractInitData()
            {
                seed = seed,
                users = userMetadatas,
                isDungeon = settings.IsDungeon,
                isInfinityDungeon = settings.IsInfinity,
            };

            if (settings.IsDungeon)
            {
                initData.dungeonId = settings.GetDungeonId();
                initData.dungeonBracketIndex = settings.dungeonBracketIndex;
                initData.dungeonDungeonIndex = settings.dungeonDungeonIndex;
                // The stage count sent to the client comes from the active dungeon config at the
                // selected dungeon index.
                initData.totalStages = Database.Sandbox.ActiveDungeon.config.DungeonsList[settings.dungeonDungeonIndex].TotalTiles;
            }

            _server.SendMessageToClient("INIT_DATA", initData);

            // Analytics labels are 1-based: bracket index 0 and dungeon index 2 give difficulty_1
            // and dungeon_3.
            string analytic = $"difficulty_{settings.dungeonBracketIndex + 1}";
            string analyticDungeon = $"dungeon_{settings.dungeonDungeonIndex + 1}";
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, analytic, analyticDungeon);
        }

        /// <summary>
        /// Fills userMetadatas with the local user at index 0 and one opponent at index 1;
        /// CreateGameData relies on this order to assign teams. The local user only receives
        /// creatures when its id matches the stored player id.
        /// </summary>
        void CreateMetaData(ICombatServer.PlayContext userCtx)
        {
            userMetadatas = new List<UserMetadata>();

            UserMetadata mainUser = new UserMetadata(userCtx.userId, "LocalUser", false, false, 3);
            userMetadatas.Add(mainUser);

            // A match is PvP only when it is not a dungeon and a target id of a lobby user is given.
            // In PvP the local user brings only the single profile creature, not the whole team.
            bool isPvp = !userCtx.isDungeon && !string.IsNullOrEmpty(userCtx.target) && _server.LobbyUsers.Any(find => find.id == userCtx.target);

            if (userCtx.userId == GameManager.Data.player.id)
            {
                if (isPvp)
                {
                    CreatureMetadata player = GameManager.Data.userMeta.creature;
                    mainUser.creatures.Add(player);
                }
                else
                {
                    // Outside PvP, the whole current team is added, each creature looked up by id.
                    foreach (var id in GameManager.Data.CurrentTeamCreatures)
                    {
                        var creature = GameManager.Data.GetCreatureById(id);
                        mainUser.creatures.Add(creature);
                    }
                }
            }

            UserMetadata enemyUser = null;

            if (settings.IsDungeon)
            {
                // The dungeon opponent is copied without creatures, then given the creatures for
                // the current stage, which is 0 at game start. The early return skips the PvP and
                // bot branches.
                enemyUser = settings.GetDungeonUserMetadata().CopyWithoutCreatures();

                if (enemyUser.creatures == null)
                {
                    enemyUser.creatures = new List<CreatureMetadata>();
                }

                enemyUser.creatures.AddRange(GenerateNextDungeonCreatures());
                userMetadatas.Add(enemyUser);
                return;
            }

            if (isPvp)
            {
                UserMetadata enemy = null;
                // The target was already confirmed to be in LobbyUsers, so this search finds it,
                // and that lobby user's metadata becomes the opponent.
                for (int i = 0; i < _server.LobbyUsers.Count; i++)
                {
                    if (_server.LobbyUsers[i].id == userCtx.target)
                    {
                        enemy = _server.LobbyUsers[i];
                        break;
                    }
                }

                userMetadatas.Add(enemy);
            }
            else
            {
                // Bot opponents are scaled to the local team, using the rounded-up average level
                // of its creatures.
                int totalLevel = 0;
                int totalEvolution = 0;
                for (int i = 0; i < mainUser.creatures.Count; i++)
                {
                    var creature = mainUser.creatures[i];
                    totalLevel += creature.level;
                    totalEvolution += creature.evolution;
                }

                // For example, levels 10, 12 and 15 give 37 / 3 = 12.33, rounded up to 13.
                int averageLevel = Mathf.CeilToInt((float)totalLevel / mainUser.creatures.Count);

                enemyUser = new UserMetadata(Guid.NewGuid().ToString(), "The " + SandboxHelper.GetRandomBotName(), true, false, 3);

                if (enemyUser.creatures == null)
                {
                    enemyUser.creatures = new List<CreatureMetadata>();
                }

                // The bot always receives three creatures.
                for (int i = 0; i < 3; i++)
                {
                    // Int Random.Range excludes the max, so the level lies in average-5..average+5
                    // and is then clamped to 1..99. An average of 3 gives 1..8 after clamping.
                    int aimedLevel = Mathf.Clamp(UnityEngine.Random.Range(averageLevel - 5, averageLevel + 6), 1, 99);
                    int aimedEvolution = 1;
                    // Evolution rises to 2 and then 3 as the level reaches each evolve threshold
                    // from the sandbox settings; the second check overrides the first.
                    if (aimedLevel >= Database.Sandbox.Settings.evolveTarget1)
                    {
                        aimedEvolution = 2;
                    }
                    if (aimedLevel >= Database.Sandbox.Settings.evolveTarget2)
                        aimedEvolution = 3;

                    CreatureMetadata randomCreature = new CreatureMetadata(new CreatureMetadata.CreatureBuildSettings()
                    {
                        onlyDistributables = false,
                        prefferedEvolution = aimedEvolution,
                        prefferedLevel = aimedLevel,
                        prefferedType = "",
                        uniqueId = System.Guid.NewGuid().ToString()
                    });

                    enemyUser.creatures.Add(randomCreature);
                }

                userMetadatas.Add(enemyUser);
            }
        }

        /// <summary>
        /// Builds game data from userMetadatas: index 0 becomes TeamA and every later user TeamB.
        /// Each creature is owned by its user and takes that user's team.
        /// </summary>
        void CreateGameData()
        {
            users = new List<UserGameData>();
            creatures = new List<CreatureGameData>();

            for (int i = 0; i < userMetadatas.Count; i++)
            {
                users.Add(new UserGameData(userMetadatas[i].id, userMetadatas[i].IsBot, (i == 0) ? TeamType.TeamA : TeamType.TeamB, userMetadatas[i]));

                for (int j = 0; j < userMetadatas[i].creatures.Count; j++)
                {
                    CreatureGameData creature = new CreatureGameData(userMetadatas[i].creatures[j].id, users[i].TeamType, userMetadatas[i].creatures[j], users[i]);
                    creatures.Add(creature);
                }
            }
        }

        /// <summary>
        /// Only clears users; StartNewGame rebuilds all other match state.
        /// </summary>
        public void Reset()
        {
            users.Clear();
        }

        /// <summary>
        /// Takes the client's chosen action for the current turn, marks it locked and resolves the
        /// turn at once.
        /// </summary>
        public void OnUserLockedIn(ContractLockIn decisionContract)
        {
            turnInput = decisionContract.action;
            turnInput.isLockedIn = true;
            OnActionTimeEnded();
        }

        /**
        * Autopick and timeout the action selection
        */
        public void OnWaitingForOpponent()
        {
            // Schedules a bot pick if a bot is to act, then resolves the turn with whatever input
            // is current.
            AutoPickForBots();
            OnActionTimeEnded();
        }

        /**
        * The player entered the arena stage
        */
        public void OnUserReady()
        {
            // Only the first READY clears warmup and marks the local user ready; every call still
            // sends WARMUP_ENDED and advances a turn.
            if (IsWarmup)
            {
                IsWarmup = false;
                users[0].SetReady();
            }

            OnWarmupEnd();
        }

        /**
        * The player has finished all the animations
        */
        public void AnimationsEndedForClient(ContractAnimationsEnded animsEnded)
        {
        }

        /// <summary>
        /// Tells the client warmup is over and moves to the next turn within the current stage.
        /// </summary>
        void OnWarmupEnd()
        {
            _server.SendMessageToClient("WARMUP_ENDED", "");

            SwitchTurn(false);
        }

        /// <summary>
        /// Advances to the next living creature in the turn queue, then makes its owner the user to
        /// act, resets the turn input for that creature and lets a bot auto-pick.
        /// </summary>
        void SwitchTurn(bool isNextStage)
        {
            CreatureGameData searchCreature;

            do
            {
                turn++;

                // A new round starts on a stage change, on the very first call (round -1), or when
                // the turn index passes the end of the queue. The queue is then rebuilt from the
                // current creatures and the round-start logic runs.
                if (isNextStage || round == -1 || (turnQueue.Count > 0 && turn >= turnQueue.Count))
                {
                    round++;
                    turn = 0;
                    // Cleared so that later passes of this loop only start a new round when the
                    // queue runs out.
                    isNextStage = false;

                    turnQueue = SandboxLogic.GetTurnQueueForRound(creatures).Select(i=>i.Id).ToList();
                    userToAct = creatures.First(find => find.Id == turnQueue[turn]).OwnerId;
                    SandboxLogic.StartNewRound(users, creatures, randomizer, out RoundEndStateData startRoundData);
                }

                // Ids of creatures removed after death give null here and are skipped, along with
                // dead creatures, by the loop condition.
                string attackerId = turnQueue[turn];
                searchCreature = GetCreatureById(attackerId);
            } while (searchCreature == null || !searchCreature.IsAlive);

            userToAct = searchCreature.OwnerId;
            turnInput = new ContractUserActionInput()
            {
                invokerId = turnQueue[turn]
            };

            AutoPickForBots();
        }

        /// <summary>
        /// Resolves the current turn. The target is validated first, and nothing more happens if
        /// the game has ended. Round and turn are captured before the calculation, so the message
        /// describes the action just taken; stage and spawned creatures are read afterwards, so a
        /// stage advance is included.
        /// </summary>
        void OnActionTimeEnded()
        {
            AutoLock();

            if (GameEnded)
            {
                return;
            }

            ContractUserDecisions data = new ContractUserDecisions()
            {
                round = round,
                turn = turn,
                roundInput = turnInput,
            };

            OnUsersHaveLockedInAndReady();

            List<CreatureMetadata> newSpawnCreatures = OnCalculateTurn();

            data.stage = stage;
            data.creatures = newSpawnCreatures;

            _server.SendMessageToClient("ACTION_INPUT_ENDED", data);

            // After a turn switch, this fresh unlocked input belongs to the next acting creature.
            turnInput = new ContractUserActionInput()
            {
                invokerId = turnQueue[turn],
                isLockedIn = false,
            };
        }

        /// <summary>
        /// Applies the current action and decides what follows: finish the game, advance to the
        /// next stage with freshly spawned enemies, or switch to the next turn. Returns the spawned
        /// creatures on a stage advance and null otherwise.
        /// </summary>
        public List<CreatureMetadata> OnCalculateTurn()
        {
            List<CreatureMetadata> stageResult = null;
            string attackerId = turnQueue[turn];
            CreatureGameData attackerGameData = creatures.First(find => find.Id == attackerId);
            // Counted before the action, so enemies killed by it are still included; the count
            // divides the per-creature coin reward.
            int countAttackerEnemies = creatures.Count(find => find.Team != attackerGameData.Team);

            SandboxLogic.PerformAction(attackerGameData, turnInput, creatures, users, randomizer, out CreatureAttackLogData attackData, round, turnQueue);

            var teamHasWon = SandboxLogic.TeamHasWon(out TeamType aliveTeam, creatures);
            // lastStage is true outside dungeons, when TeamB is the survivor, or on the final
            // stage of a non-infinity dungeon. With 5 total stages, that final stage is stage 4.
            var lastStage = (settings.TotalStages - 1 <= stage && !settings.IsInfinity) || aliveTeam == TeamType.TeamB || !settings.IsDungeon;

            // On a TeamA win, experience is granted, and each defeated TeamB creature adds coins
            // before the dead enemies are removed.
            if (teamHasWon && aliveTeam == TeamType.TeamA)
            {
                SandboxLogic.CalculateExperience(creatures, settings.IsDungeon, new SandboxLogic.QuickGameModeMetadata() { isDungeon = settings.IsDungeon, bracket = settings.dungeonBracketIndex, dungeon = settings.dungeonDungeonIndex }, TeamType.TeamA);

                for (int i = 0; i < creatures.Count; i++)
                {
                    if (creatures[i].Team == TeamType.TeamB && !creatures[i].IsAlive)
                    {
                        int value = 0;
                        if (settings.IsDungeon)
                        {
                            int dungeonTiles = Database.Sandbox.ActiveDungeon.config.DungeonsList[CombatManager.Instance.InitData.dungeonDungeonIndex].predefinedTiles.Count;
                            // Dungeon coins are the bracket's secondary amount for this dungeon,
                            // divided by the dungeon's predefined tile count and then by the enemy
                            // count, rounded up. With 100 coins, 7 tiles and 3 enemies: 100 / 7 =
                            // 14 in integer division, and 14 / 3 = 4.67, rounded up to 5. Outside
                            // dungeons the value stays 0.
                            value = Mathf.CeilToInt(Mathf.Ceil(Mathf.Ceil((float)(Database.Sandbox.DungeonBrackets[CombatManager.Instance.InitData.dungeonBracketIndex].secondary[CombatManager.Instance.InitData.dungeonDungeonIndex] / dungeonTiles)) / countAttackerEnemies));
                        }

                        secondaryCoinsEarned += value;
                    }
                }

                // Dead enemies are dropped so the rebuilt queue of the next stage lists only
                // survivors and new spawns.
                creatures.RemoveAll(find => !find.IsAlive && find.Team == TeamType.TeamB);
            }

            // A win on the last stage, or any TeamB win, ends the match here, and no turn switch
            // follows.
            if (teamHasWon && lastStage)
            {
                FinishGame(aliveTeam);
                return null;
            }

            if (stageHistory == null)
            {
                stageHistory = new();
            }

            bool nextStage = false;
            // Reached only in a dungeon with stages left. The stage counter moves on, new enemies
            // are generated, recorded under that stage and given to the opponent at users[1].
            // Dictionary.Add throws if the stage key already exists.
            if (teamHasWon && aliveTeam == TeamType.TeamA)
            {
                stage++;
                stageResult = GenerateNextDungeonCreatures();
                stageHistory.Add(stage, stageResult);
                SpawnCreatures(stageResult, users[1].Id);

                nextStage = true;
            }

            // nextStage forces SwitchTurn to open a new round with a rebuilt queue.
            SwitchTurn(nextStage);

            return stageResult;
        }

        /// <summary>
        /// Enemy creatures generated for each stage, keyed by stage number; recreated on each new
        /// game.
        /// </summary>
        Dictionary<int, List<CreatureMetadata>> stageHistory;

        /// <summary>
        /// Enemy creatures for the current stage, drawn from the dungeon randomizer, which is
        /// separate from the combat randomizer.
        /// </summary>
        List<CreatureMetadata> GenerateNextDungeonCreatures()
        {
            return SandboxDungeonLogic.GetDungeonCreatures(settings, stage, dungeonRandomizer);
        }

        void SpawnCreatures(List<CreatureMetadata> metas, string owner)
        {
            for (int i = 0; i < metas.Count; i++)
            {
                SpawnCreature(metas[i], owner);
            }
        }

        /// <summary>
        /// Adds the creature to both the owner's metadata and the combat list; an unknown owner id
        /// adds nothing.
        /// </summary>
        void SpawnCreature(CreatureMetadata meta, string owner)
        {
            var user = users.FirstOrDefault( find => find.Id == owner);
            if ( user == null )
            {
                return;
            }

            user.Metadata.creatures.Add(meta);
            CreatureGameData creature = new CreatureGameData(meta.id, user.TeamType, meta, user);
            creatures.Add(creature);
        }

        /// <summary>
        /// Builds and sends GAME_RESULT. Users on the given team become the winner and the others
        /// the loser; experience is calculated for TeamA, dungeon completion is recorded and
        /// rewards are attached. GameEnded is set before sending, so later turn handling and aborts
        /// return early.
        /// </summary>
        void FinishGame(TeamType team, bool aborted = false)
        {
            ContractGameFinish contract = new ContractGameFinish();

            for (int i = 0; i < users.Count; i++)
            {
                if (users[i].TeamType == team)
                    contract.winnerId = users[i].Id;
                else
                    contract.looserId = users[i].Id;
            }

            SandboxLogic.CalculateExperience(creatures, settings.IsDungeon, new SandboxLogic.QuickGameModeMetadata() { isDungeon = settings.IsDungeon, bracket = settings.dungeonBracketIndex, dungeon = settings.dungeonDungeonIndex }, TeamType.TeamA);

            GameManager.Data.DungeonIsCompleted(settings.dungeonBracketIndex, settings.dungeonDungeonIndex);

            // Server-side completion is only requested for a dungeon won by the local player.
            if ( settings.IsDungeon && contract.winnerId == GameManager.Data.player.id )
            {
                GameManager.Connection.CompleteDungeon(settings.dungeonBracketIndex, settings.dungeonDungeonIndex);
            }

            contract.creatures = creatures;

            // The coin reward always holds the secondary coins earned across all stages, even when
            // that total is zero.
            List<Item> rewards = new List<Item>()
            {
                new Item(Database.Items.GetItemByType(ItemType.SecondaryCurrency).itemId, string.Empty, secondaryCoinsEarned)
            };

            // Int Random.Range(1, 101) yields 1..100, so a value below 6 gives a 5% egg chance,
            // and only for a non-aborted win by the local player.
            if ( !aborted && GameManager.Data.player.id == contract.winnerId && UnityEngine.Random.Range(1, 101) < 6)
            {
                Item egg = new Item()
                {
                    amount = 1,
                    itemId = Database.Items.GetItemByType(ItemType.TorvonoEgg).itemId,
                    uniqueId = System.Guid.NewGuid().ToString(),
                };

                rewards.Add(egg);
            }

            contract.rewards = rewards;

            // Send finish game packet
            GameEnded = true;
            _server.SendMessageToClient("GAME_RESULT", contract);

            bool isVictory = contract.winnerId == userMetadatas[0].id;
            // Score is the share of dungeon tiles cleared, counting the current stage on a
            // victory. Stage 2 won out of 5 tiles gives 3 / 5, reported as 60.
            float score = (float)(stage + (isVictory ? 1 : 0)) / Database.Sandbox.ActiveDungeon.config.DungeonsList[settings.dungeonDungeonIndex].TotalTiles;

            string analytic = $"difficulty_{settings.dungeonBracketIndex + 1}";
            string analyticDungeon = $"dungeon_{settings.dungeonDungeonIndex + 1}";
            if (isVictory)
            {
                GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, analytic, analyticDungeon, (int)(score * 100f));
            }
            else
            {
                GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, analytic, analyticDungeon, (int)(score * 100f));
            }
        }

        /// <summary>
        /// Runs the lock-in logic for the creature whose input is current, before the action is
        /// performed.
        /// </summary>
        private void OnUsersHaveLockedInAndReady()
        {
            SandboxLogic.OnUsersLockedIn(users, creatures, randomizer, out RoundEndStateData roundEndData, turnInput.invokerId);
        }

        /// <summary>
        /// Checks the chosen target against the current creatures before the turn is resolved.
        /// </summary>
        private void AutoLock()
        {
            SandboxLogic.ValidateAttackTarget(turnInput, creatures);
        }

        /// <summary>
        /// Only the user whose turn it is gets a target picked, and only if that user is a bot not
        /// already locked in. The pick runs after a 0.5 second delay and writes into whichever turn
        /// input is current at that moment.
        /// </summary>
        void AutoPickForBots()
        {
            for (int i = 0; i < users.Count; i++)
            {
                var user = users[i];
                if (userToAct == user.Id && user.Metadata.IsBot)
                {
                    if (turnInput != null && turnInput.isLockedIn)
                    {
                        continue;
                    }

                    var creature = creatures.First(find => find.Id == turnQueue[turn]);
                    LeanTween.delayedCall(0.5f, delegate () {
                        SandboxBotLogic.AutopickTarget(user, creature, creatures, turnInput);
                    });
                }
            }
        }

        /// <summary>
        /// Linear search by id; returns null when no creature has that id, which SwitchTurn uses to
        /// skip removed creatures.
        /// </summary>
        public CreatureGameData GetCreatureById(string id)
        {
            for (int i = 0; i < creatures.Count; i++)
            {
                if (creatures[i].Id == id)
                {
                    return creatures[i];
                }
            }

            return null;
        }
    }
}
