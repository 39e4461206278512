/*
 * Runs one turn-based fight on the client, from the start data through each turn's animations to
 * the result window. Start data builds the users, the creatures, the world tiles and the creature
 * controllers, then waits for both sides to be ready. Each turn, StartUserActions picks the next
 * living creature in the turn queue. Decisions from the server, or from a replay, are applied
 * through SandboxLogic and then animated. After the animations, SwitchTurn ends the fight, moves
 * to the next stage or starts the next turn. The state is static and shared with other code
 * through Instance, the lookup helpers and the static events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameAnalyticsSDK;
using Torvono.Sandbox.Contracts;
using UnityEngine;
using Torvono.Sandbox;

namespace Torvono.Combat
{
    /// <summary>
    /// Only the last started instance is reachable through Instance, and most static helpers read
    /// that instance's state.
    /// </summary>
    public class CombatManager : MonoBehaviour
    {
        public static CombatManager Instance { get; private set; }
        
        /// <summary>
        /// The live list owned by the creature list controller, so creatures added or removed there
        /// show up here at once.
        /// </summary>
        public static List<CombatCreatureController> CreatureControllers => Instance.combatCreatureListController.CombatCreatures;
        public static List<UserGameData> Users => Instance.users;
        /// <summary>
        /// Set from the start data and never rebuilt, so the static lookups only work after
        /// OnReceivedInitData has run.
        /// </summary>
        public static List<UserMetadata> UserMetadatas { get; private set; }
        public static List<CreatureGameData> Creatures { get; private set; }
        
        /// <summary>
        /// Linear search by creature id; returns null when the creature has no controller, for
        /// example after its game object was removed at a stage change.
        /// </summary>
        public static CombatCreatureController GetCharacterControllerById(string id)
        {
            for (int i = 0; i < CreatureControllers.Count; i++)
            {
                if (CreatureControllers[i].Data.Id == id) return CreatureControllers[i];
            }

            return null;
        }

        /// <summary>
        /// True when the creature acting this turn belongs to the local player, whose id is matched
        /// in GetContextUser.
        /// </summary>
        public bool ContextUserIsToAct => UserToAct == GetContextUser().Id;

        /// <summary>
        /// The local player's entry, found by comparing each user id with the logged-in player's
        /// id; null if that player is not in the fight.
        /// </summary>
        public static UserGameData GetContextUser()
        {
            for (int i = 0; i < Users.Count; i++)
            {
                if (Users[i].Id == GameManager.Data.player.id) return Users[i];
            }

            return null;
        }

        public static UserGameData GetUserById(string id)
        {
            for (int i = 0; i < Users.Count; i++)
            {
                if (Users[i].Id == id) return Users[i];
            }

            return null;
        }

        public static UserMetadata GetUserMetadataById(string id)
        {
            for (int i = 0; i < UserMetadatas.Count; i++)
            {
                if (UserMetadatas[i].id == id) return UserMetadatas[i];
            }

            return null;
        }
        
        public static CreatureGameData GetCreatureById(string id)
        {
            for (int i = 0; i < Creatures.Count; i++)
            {
                if (Creatures[i].Id == id) return Creatures[i];
            }

            return null;
        }

        /// <summary>
        /// Builds a new list on every call, so callers may change it without touching Creatures.
        /// </summary>
        public static List<CreatureGameData> GetCreaturesByTeam(TeamType team)
        {
            List<CreatureGameData> result = new List<CreatureGameData>();
            for (int i = 0; i < Creatures.Count; i++)
            {
                if (Creatures[i].Team == team) result.Add(Creatures[i]);
            }

            return result;
        }

        /// <summary>
        /// TeamA always means the local player's side, because OnReceivedInitData gives TeamA to
        /// the user whose id matches the player and TeamB to everyone else; an unknown id returns
        /// false.
        /// </summary>
        public static bool CreatureIsFromLocalTeam(string id)
        {
            for (int i = 0; i < Creatures.Count; i++)
            {
                if (Creatures[i].Id == id) return Creatures[i].Team == TeamType.TeamA;
            }

            return false;
        }

        /// <summary>
        /// Static, so it outlives the scene; Start resets it to false for every new fight.
        /// </summary>
        public static bool AutoPlay;

        public CombatActionManager combatActionManager;
        public CombatCreatureListController combatCreatureListController;
        public WorldTileManager tileManager;
        public CombatInputManager combatInputManager;
        public GameCamera mainCamera;
        public Light SunLight;
        
        /// <summary>
        /// Reset to zero when the start data arrives.
        /// </summary>
        public int coinsEarned;

        private ContractInitData _initData;
        
        /// <summary>
        /// Holds the same list object as Creatures after initialisation, so every creature added to
        /// or removed from Creatures appears here too.
        /// </summary>
        [SerializeField] private List<CreatureGameData> _creatures;
        /// <summary>
        /// Seconds this component has been enabled, summed each frame in Update and reported as a
        /// whole number on disable.
        /// </summary>
        private float timer = 0f;
        
        private ContractUserDecisions _decisions;
        
        /// <summary>
        /// Guards the result window so that only one of CombatEnded and OnReceiveGameFinishData
        /// opens it.
        /// </summary>
        private bool victoryPopupOpened;

        /// <summary>
        /// Finish data left over from an earlier fight is cleared before a new fight starts. The
        /// fight is initialised only if another scene left start data; otherwise OnReceivedInitData
        /// must be called from outside.
        /// </summary>
        private void Start()
        {
            Instance = this;
            AutoPlay = false;
            CrossSceneData.CombatFinishData = null;

            if (CrossSceneData.CombatInitData != null)
            {
                OnReceivedInitData(CrossSceneData.CombatInitData);
            }

            InitWithoutData();
            tileManager.EnsureTiles();
        }
        
        public ContractInitData InitData => _initData;
        
        private void OnDisable()
        {
            // The elapsed time is truncated to whole seconds, so 12.9 is sent as 12.
            GameAnalytics.NewDesignEvent("combat_time", (int)timer);
        }

        private void OnEnable()
        {
            timer = 0;
        }

        private void Update()
        {
            timer += Time.deltaTime;
        }

        /// <summary>
        /// Rebuilds all fight state from the start data and must run before any turn logic, because
        /// the static lists, the turn queue and the randomizer are all created here.
        /// </summary>
        public void OnReceivedInitData(ContractInitData initData)
        {
            // The recorded decisions are cleared so that the replay saved at the end, and the
            // replay index in StartUserActions, count only this fight's turns.
            ReplayData.DecisionInitData = null;
            ReplayData.GeneratedCreatureData = null;

            this._initData = initData;
            UICombat.Instance.UIIsLocked = false;
            // Every SandboxLogic call in this fight draws from this single randomizer, so the
            // order of those calls decides the values each one gets.
            randomizer = new TorvonoRandomizer(initData.seed);
            IsDungeon = initData.isDungeon;
            IsReplay = initData.isReplay;
            // A replay ends with its recorded finish, as if the server had sent it.
            if (IsReplay) CrossSceneData.CombatFinishData = CrossSceneData.ReplayData.finishData;
            
            if (IsDungeon)
            {
                // Only dungeons earn coins, and only a dungeon loads a stage config.
                Dungeon = Database.Sandbox.GetDungeonData(initData.dungeonId).config;
                CanEarnCoins = true;
            }
            else
            {
                CanEarnCoins = false;
            }
            
            IsInfinity = initData.isInfinityDungeon;
            UserMetadatas = initData.users;
            users = new List<UserGameData>();
            Creatures = new List<CreatureGameData>();

            for (int i = 0; i < UserMetadatas.Count; i++)
            {
                // Each user is created not ready. The local player goes to TeamA and every other
                // user to TeamB, so with two players each side holds one user.
                Users.Add(new UserGameData(UserMetadatas[i].id, false, UserMetadatas[i].id == GameManager.Data.player.id ? TeamType.TeamA : TeamType.TeamB, UserMetadatas[i]));
            }

            for (int i = 0; i < Users.Count; i++)
            {
                UserGameData user = Users[i];
                // Each creature keeps its owning user, whose id later becomes UserToAct when that
                // creature's turn comes.
                for (int j = 0; j < user.Metadata.creatures.Count; j++)
                {
                    CreatureGameData creatureGameData = new CreatureGameData(user.Metadata.creatures[j].id, user.TeamType, user.Metadata.creatures[j], user);
                    Creatures.Add(creatureGameData);
                }
            }

            _creatures = Creatures;

            // Round and Turn start at -1 so that the first StartUserActions call moves them to
            // round 0, turn 0.
            Round = -1;
            coinsEarned = 0;
            Turn = -1;
            TurnQueue = new List<string>();
            Stage = 0;
            IsWarmup = true;
            GameEnded = false;
            // The first queue is built only for display and for UserToAct; StartUserActions builds
            // it again when round 0 begins.
            TurnQueue = SandboxLogic.GetTurnQueueForRound(Creatures).Select(i => i.Id).ToList();
            // First throws if the creature at the head of the queue is missing from the list.
            UserToAct = _creatures.First(find => find.Id == TurnQueue[0]).OwnerId;

            UICombat.Instance.turnQueue.RecheckQueue();
            
            // A dungeon lays out the first stage's level from the config, while a multiplayer
            // fight builds a fixed world.
            if (IsDungeon)
            {
                tileManager.ClearTiles();
                tileManager.AddDungeonLevel(false, Stage, IsInfinity, Dungeon, initData);
            }
            else
            {
                tileManager.CreateMultiplayerWorld();
            }
    
            combatCreatureListController.Reset();

            for (int i = 0; i < UserMetadatas.Count; i++)
            {
                UserMetadata metadata = UserMetadatas[i];
                // The team is read from the first new controller, so each user must bring at least
                // one creature. Order then places that team's living creatures on the current
                // stage tile.
                List<CombatCreatureController> controllers = combatCreatureListController.Add(metadata.creatures);
                TeamType team = controllers[0].GameData.Team;
                List<CombatCreatureController> players = CreatureControllers.Where(find => find.GameData.Team == team && find.GameData.IsAlive).ToList();
                combatCreatureListController.Order(players, tileManager.Tiles[Stage], IsDungeon, tileManager.positionCurve);
            }

            CombatActionManager.IsSelectingTarget = false;
            OnManageNotifications();

            CombatInit?.Invoke();

            // Waits until every creature model has loaded before the ready button is shown; the
            // turns only begin after the warmup ends.
            WaitForUserToBeReady();
        }

        public void ClearTarget()
        {
        }

        /// <summary>
        /// Stores the player's pending choice from the UI; it is only sent when LockIn runs.
        /// </summary>
        public void SetDecisions(ContractUserActionInput newInputDecisions)
        {
            roundInput = newInputDecisions;
        }

        public void SmartLockIn()
        {
            // The bot writes its choice for the current creature into roundInput, which LockIn
            // then sends.
            SandboxBotLogic.SmartPickForUser(GetContextUser(), GetCreatureById(CurrentTurn), Creatures, roundInput);
            LockIn();
        }

        /// <summary>
        /// Sends the chosen action with the current round and turn so the server can match it.
        /// Closing the input window stops the UI and autoplay from sending a second lock-in.
        /// </summary>
        public void LockIn()
        {
            ContractLockIn contractLockIn = new ContractLockIn();
            contractLockIn.playerId = GetContextUser().Id;
            contractLockIn.round = Round;
            contractLockIn.turn = Turn;
            contractLockIn.action = roundInput;
            GameManager.Connection.SendNetworkMessage("LOCK_IN", contractLockIn);
            IsInputTime = false;
        }

        public void WaitingForOpponent()
        {
            // Tells the server the local client is idle because the other side is choosing.
            GameManager.Connection.SendNetworkMessage("WAITING_FOR_OPPONENT", new ContractBase());
        }

        public void Ready()
        {
            for (int i = 0; i < Users.Count; i++)
            {
                if (Users[i].Id == GameManager.Data.player.id)
                {
                    Users[i].SetReady();
                }
            }

            // The local user is marked ready before the message is sent, without waiting for the
            // server. A replay sends nothing and ends its warmup itself.
            if (IsReplay) OnServerWarmupEnded();
            else GameManager.Connection.SendNetworkMessage("READY", string.Empty);
        }

        /// <summary>
        /// Applies one turn's decided action, whether it came from the server or from a recorded
        /// replay. Decisions that arrive after the fight has ended are dropped.
        /// </summary>
        public void OnReceivedRoundDecisions(ContractUserDecisions decisions)
        {
            if (GameEnded) return;

            _decisions = decisions;
            
            // Every applied decision is recorded in order; this list becomes the replay file and
            // the replay cursor.
            if (ReplayData.DecisionInitData == null) ReplayData.DecisionInitData = new List<ContractUserDecisions>();
            ReplayData.DecisionInitData.Add(decisions);
            
            // A round mismatch is only logged, and the decision is still applied.
            if (Round != decisions.round) Debug.LogError("Round - out of sync!");
            roundInput = decisions.roundInput;
            // Marking the input as locked in is what makes ValidRoundInput true.
            roundInput.isLockedIn = true;
            SandboxLogic.OnUsersLockedIn(users, Creatures, randomizer, out RoundEndStateData stateData, roundInput.invokerId);
            StartAnimations();
        }

        /// <summary>
        /// The window opens here only if the fight has already ended locally and nothing has opened
        /// it yet.
        /// </summary>
        public void OnReceiveGameFinishData(ContractGameFinish gameFinish)
        {
            if (!victoryPopupOpened && GameEnded)
            {
                victoryPopupOpened = true;
                ShowFinishWindow(gameFinish);
            }
        }
        
        /// <summary>
        /// Every user is marked ready, but the warmup only ends once, because OnWarmupEnd clears
        /// IsWarmup.
        /// </summary>
        public void OnServerWarmupEnded()
        {
            for (int i = 0; i < Users.Count; i++)
            {
                Users[i].SetReady();
            }

            if (IsWarmup)
            {
                OnWarmupEnd();
            }
        }

        private void OnWarmupEnd()
        {
            IsWarmup = false;
            SwitchTurn();
        }


        /// <summary>
        /// Plays each round-start result on its creature's controller; entries whose creature has
        /// no controller are skipped.
        /// </summary>
        private void ProcessRoundEndLogs(RoundEndStateData stateData)
        {
            for (int i = 0; i < stateData.Items.Count; i++)
            {
                CombatCreatureController controller = GetCharacterControllerById(stateData.Items[i].creatureId);

                if (controller != null)
                {
                    controller.OnExecuteRoundEndAnimations(stateData.Items[i]);
                }
            }
        }

        /// <summary>
        /// The action is only run once every model is loaded, and AnimationPhaseStarted fires just
        /// before it.
        /// </summary>
        private void StartAnimations()
        {
            StartCoroutine(combatCreatureListController.WaitForModels(() =>
            {
                AnimationPhaseStarted.Invoke();
                InvokeAction();
            }));
        }

        private void WaitForUserToBeReady()
        {
            StartCoroutine(combatCreatureListController.WaitForModels(() =>
            {
                UICombat.Instance.OnReadyButton();
            }));
        }

        /// <summary>
        /// Outside a replay, the server is told the animations for this turn, round and stage have
        /// ended before the next turn is chosen.
        /// </summary>
        private void OnTurnEnded()
        {
            if (!IsReplay) GameManager.Connection.SendNetworkMessage("ANIMATIONS_ENDED", new Torvono.Sandbox.Contracts.ContractAnimationsEnded()
                {turn = Turn, round = Round, stage = Stage});
            SwitchTurn();
        }

        /// <summary>
        /// Decides what follows a finished turn: the end of the fight, a move to the next dungeon
        /// stage, or the next turn.
        /// </summary>
        private void SwitchTurn()
        {
            if (GameEnded)
            {
                return;
            }
            // A winner ends the fight if this was the last stage of a dungeon that is not
            // infinite, if TeamB won, or if this is not a dungeon. For example, with 3 stages and
            // TeamA winning on stage 1, 1+1 < 3, so the fight moves on to stage 2; a TeamA win on
            // stage 2 ends it.
            if (HasWinnerTeam(out TeamType winnerTeam) && (Stage + 1 >= this._initData.totalStages && !IsInfinity || winnerTeam == TeamType.TeamB || !IsDungeon))
            {
                UserGameData user = GetUserById(GameManager.Data.player.id);                
                string winnerUser = "";
                // If a team holds several users, the last one found is reported as the winner.
                for (int i = 0; i < Users.Count; i++)
                {
                    if (Users[i].TeamType == winnerTeam) winnerUser = Users[i].Id;
                }
                CombatEnded(user.TeamType == winnerTeam, winnerUser);
            }
            else if (HasWinnerTeam(out winnerTeam))
            {
                OnMoveToNextStage();
            }
            else
            {
                StartUserActions(false);
            }
        }

        /// <summary>
        /// Moves a dungeon fight to its next stage. It builds the next level, brings in the enemies
        /// listed in the last decisions, fades out the dead, and resumes the turns after the camera
        /// move.
        /// </summary>
        private void OnMoveToNextStage()
        {
            UICombat.Instance.turnQueue.RecheckQueue();
            
            MoveToNextStageStarted?.Invoke();

            Stage++;

            // Experience is worked out for TeamA with the stage just cleared already counted.
            SandboxLogic.CalculateExperience(_creatures, IsDungeon, new SandboxLogic.QuickGameModeMetadata()
            {
                isDungeon = Instance.InitData.isDungeon,
                bracket = Instance.InitData.dungeonBracketIndex,
                dungeon = Instance.InitData.dungeonDungeonIndex
            }, TeamType.TeamA);

            // The boss flag and the new enemies come from the last decisions received, so those
            // decisions must already hold the next stage's data.
            tileManager.AddDungeonLevel(_decisions.ContainsBoss, Stage, IsInfinity, Dungeon, _initData);
            float animTime = tileManager.MoveFromStageToStage(Stage, mainCamera, _decisions.ContainsBoss);

            for (int i = 0; i < _decisions.creatures.Count; i++)
            {
                // New enemies are given to the second user in Users, and take that user's team.
                CreatureGameData newCreature = new CreatureGameData(_decisions.creatures[i].id, Users[1].TeamType, _decisions.creatures[i], Users[1]);
                Creatures.Add(newCreature);
            }

            for (int i = 0; i < combatCreatureListController.CombatCreatures.Count; i++)
            {
                CombatCreatureController controller = combatCreatureListController.CombatCreatures[i];
                if (!controller.Data.IsAlive)
                {
                    // Dead controllers only fade out here; WaitForStageMovement destroys them
                    // after the move.
                    controller.MakeDissapear(1f, 0);
                }
            }

            List<CombatCreatureController> newTeam = combatCreatureListController.Add(_decisions.creatures);
            TeamType team = newTeam[0].GameData.Team;

            combatCreatureListController.Order(CreatureControllers.Where(find => find.GameData.Team == team && find.GameData.IsAlive).ToList(),
                tileManager.Tiles[Stage],
                IsDungeon,
                tileManager.positionCurve
            );

            for (int i = 0; i < newTeam.Count; i++)
            {
                CombatCreatureController foe = newTeam[i];
                UICombat.Instance.turnQueue.AddItemToQueue(foe.MetaData);
            }
            

            // The turns only resume after the camera and tile move has had its full time.
            StartCoroutine(WaitForStageMovement(animTime));
        }
        
        /// <summary>
        /// Adds controllers for creatures that have data but no controller yet. Ids that are
        /// unknown, dead or already shown are skipped, and a null list does nothing.
        /// </summary>
        public void AddNewControllers(List<string> creatures)
        {
            List<CreatureMetadata> validCreatures = new List<CreatureMetadata>();
            if (creatures == null)
            {
                return;
            }
            for (int i = 0; i < creatures.Count; i++)
            {
                CreatureGameData creature = GetCreatureById(creatures[i]);
                if (creature == null || !creature.IsAlive || GetCharacterControllerById(creature.Id) != null) continue;
                validCreatures.Add(creature.Metadata);
            }

            List<CombatCreatureController> newTeam = combatCreatureListController.Add(validCreatures);
            // The team is read from the first added controller, so at least one id must pass the
            // filter.
            TeamType team = newTeam[0].GameData.Team;

            combatCreatureListController.Order(CreatureControllers.Where(find => find.GameData.Team == team && find.GameData.IsAlive).ToList(),
                tileManager.Tiles[Stage],
                IsDungeon,
                tileManager.positionCurve
            );

            // The turn queue is rebuilt so that the new creatures take turns.
            TurnQueue = SandboxLogic.GetTurnQueueForRound(Creatures).Select(i => i.Id).ToList();

            for (int i = 0; i < newTeam.Count; i++)
            {
                UICombat.Instance.turnQueue.AddItemToQueue(newTeam[i].MetaData);
            }
            UICombat.Instance.turnQueue.RecheckQueue();
        }

        /// <summary>
        /// Runs after the stage move: it destroys the dead creatures' objects and drops dead foes
        /// from the data.
        /// </summary>
        private IEnumerator WaitForStageMovement(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            
            for (int i = 0; i < combatCreatureListController.CombatCreatures.Count; i++)
            {
                if (combatCreatureListController.CombatCreatures[i] == null) continue;
                CreatureGameData creature = combatCreatureListController.CombatCreatures[i].GameData;
                if (creature == null || !creature.IsAlive)
                {
                    Destroy(combatCreatureListController.CombatCreatures[i].gameObject);
                }
            }
            
            // Dead TeamA creatures stay in the data lists, while dead creatures of any other team
            // are removed from both the controllers and Creatures.
            combatCreatureListController.CombatCreatures.RemoveAll(find => find == null || find.GameData == null || (!find.GameData.IsAlive && find.GameData.Team != TeamType.TeamA));
            Creatures.RemoveAll(find => !find.IsAlive && find.Team != TeamType.TeamA);
            
            MoveToNextStageEnded?.Invoke();

            // Passing true forces a new round, so the next stage starts with a fresh turn queue.
            StartUserActions(true);
        }

        private bool HasWinnerTeam(out TeamType team)
        {
            return SandboxLogic.TeamHasWon(out team, Creatures);
        }

        /// <summary>
        /// True once the current input has been marked locked in, which happens when decisions
        /// arrive.
        /// </summary>
        private bool HasTurnData()
        {
            if (!roundInput.isLockedIn) return false;

            return true;
        }

        /// <summary>
        /// Moves to the next living creature's turn, starting a new round when the queue runs out
        /// or a stage begins, and then either waits for input or replays the recorded decision.
        /// </summary>
        private void StartUserActions(bool isNextStage)
        {
            CreatureGameData nextCreature;
            do
            {
                // A new round starts on a stage change, on the first call (Round -1), or past the
                // queue's end. With a queue of 4, the call after turn 3 moves Turn to 4, which
                // starts the next round at turn 0.
                Turn++;
                if (isNextStage || Round == -1 || (TurnQueue.Count > 0 && Turn >= TurnQueue.Count))
                {
                    Round++;
                    Turn = 0;

                    // Each new round rebuilds the queue from the current creatures and runs the
                    // round-start logic, whose results are animated at once.
                    TurnQueue = SandboxLogic.GetTurnQueueForRound(Creatures).Select(i => i.Id).ToList();
                    UserToAct = _creatures.First(find => find.Id == CurrentTurn).OwnerId;
                    UICombat.Instance.turnQueue.RecheckQueue();
                    SandboxLogic.StartNewRound(Users, Creatures, randomizer, out RoundEndStateData endState);
                    ProcessRoundEndLogs(endState);
                }

                nextCreature = GetCreatureById(CurrentTurn);
            } while (nextCreature == null || !nextCreature.IsAlive);

            UserToAct = nextCreature.OwnerId;
            SetExecutor();

            // A fresh input that names only the acting creature; the action is filled in by the
            // UI, the bot or the server's decisions.
            roundInput = new ContractUserActionInput()
            {
                invokerId = CurrentTurn,
            };
            
            TurnInputStarted(CurrentTurn);
            
            RoundStarted?.Invoke();

            if (IsReplay)
            {
                // A replay takes each turn's recorded decisions in order where it would wait for the
                // server's, on a later frame as the server's answer comes; a fight that was left ends
                // where its decisions end.
                List<ContractUserDecisions> recorded = CrossSceneData.ReplayData.decisions;
                // The number of decisions applied so far is the index of the next recorded one.
                // After two turns it is 2, so recorded[2] is applied next.
                int next = ReplayData.DecisionInitData?.Count ?? 0;
                if (next < recorded.Count) LeanTween.delayedCall(0f, () => OnReceivedRoundDecisions(recorded[next]));
                else CombatEnded(false, "");
                return;
            }

            IsInputTime = true;

            // Plays the selection sound of the character's body only when a local TeamA creature
            // is about to act.
            if (nextCreature.Team == TeamType.TeamA)
            {
                Database.Characters.GetCharacter(GetCharacterControllerById(nextCreature.Id).MetaData.BodyId).OnSelect?.Play();
            }

            if (!GetCreatureById(CurrentTurn).IsAlive)
            {
                LockIn();
                return;
            }
            else if (ContextUserIsToAct)
            {
                // With autoplay on, the bot chooses and locks in at once, so the status bars below
                // are not refreshed on this path.
                if (AutoPlay)
                {
                    SmartLockIn();
                    return;
                }
            }
            else
            {
                WaitingForOpponent();
            }
            
            // Status bars are shown only for creatures that are still alive.
            for (int i = 0; i < combatCreatureListController.CombatCreatures.Count; i++)
            {
                CombatCreatureController controller = combatCreatureListController.CombatCreatures[i];
                controller.Statusbar.ToggleVisibility(controller.Data.IsAlive);
            }
        }

        /// <summary>
        /// Lets autoplay take over a turn that is already waiting for the local player. It only
        /// locks in when it is not a replay, the fight is running, the warmup is over, input is
        /// open and the local user is to act.
        /// </summary>
        public void CheckIfAutoplayShouldStart()
        {
            if (AutoPlay && !IsReplay)
            {
                if (!GameEnded)
                {
                    if (!IsWarmup)
                    {
                        if (IsInputTime && ContextUserIsToAct)
                        {
                            SmartLockIn();
                        }
                    }
                }
            }
        }

        private void InitWithoutData()
        {
        }

        private void OnManageNotifications()
        {
            // Runs only if a combat notification was scheduled; the call arguments are passed
            // through as they are.
            if (GameManager.NotificationRegistry.didScheduleCombatNotification)
                GameManager.NotificationRegistry.RemoveFromSequence("first_battle", 1, -1, "");
        }

        #region Turn stuff
        
        /// <summary>
        /// The last tile reached is the current stage index, and the finish window uses it to find
        /// the chest tile.
        /// </summary>
        public int LastTile => Stage;

        [field:NonSerialized] public string UserToAct { get; private set; }
        [field:NonSerialized] public List<string> TurnQueue { get; private set; }
        [field:NonSerialized] public bool IsDungeon { get; private set; }
        [field:NonSerialized] public bool IsReplay { get; private set; }
        [field:NonSerialized] public int Stage { get; private set; }
        [field:NonSerialized] public DungeonConfig Dungeon { get; private set; }
        [field:NonSerialized] public bool IsInfinity { get; private set; }
        [field:NonSerialized] public int Round { get; private set; }
        [field:NonSerialized] public int Turn { get; private set; }
        [field:NonSerialized] public List<UserGameData> users { get; private set; }
        [field:NonSerialized] public TorvonoRandomizer randomizer { get; private set; }
        [field:NonSerialized] public ContractUserActionInput roundInput { get; private set; }
        [field:NonSerialized] public bool IsWarmup { get; private set; }
        [field:NonSerialized] public bool GameEnded { get; private set; }
        [field:NonSerialized] public bool IsInputTime { get; private set; }
        [field:NonSerialized] public bool CanEarnCoins { get; private set; }

        public bool ValidRoundInput => HasTurnData();

        /// <summary>
        /// The id of the creature acting now; it relies on Turn being a valid index into TurnQueue.
        /// </summary>
        public string CurrentTurn => TurnQueue[Turn];

        #endregion

        /// <summary>
        /// Static events stay attached across fights, so a subscriber from an old scene keeps
        /// receiving them until it unsubscribes.
        /// </summary>
        public static CombatEventHandler CombatInit;
        public static CombatEventHandler RoundStarted;
        public static CombatEventHandlerInput TurnStarted;
        public static CombatEventHandler AnimationPhaseStarted;
        public static ActionEventHandler ActionInvoked;
        public static ActionEventHandler ActionAfterReset;
        public static CombatEventHandler MoveToNextStageStarted;
        public static CombatEventHandler MoveToNextStageEnded;
        public static EffectRemoved EffectRemove;
        public static EffectRemoved TurnInputStarted;

        public delegate void ActionEventHandler(ActionPassData actionData);
        public delegate void CombatEventHandler();
        public delegate void CombatEventHandlerInput(ContractUserActionInput roundInput);

        public delegate void EffectRemoved(string uniqueId);

        /// <summary>
        /// Bundles an action's definition, the input that chose it and the computed result, for
        /// ActionInvoked and ExecuteAction.
        /// </summary>
        [Serializable]
        public class ActionPassData
        {
            public CombatAction combatActions;
            public ContractUserActionInput inputData;
            public CreatureAttackLogData logData;
        }

        /// <summary>
        /// Each controller is given the current creature's id so that the acting creature can be
        /// highlighted.
        /// </summary>
        protected void SetExecutor()
        {
            foreach (CombatCreatureController controller in CreatureControllers)
            {
                if (controller != null) controller.ToggleExecutorSelection(CurrentTurn);
            }
        }

        /// <summary>
        /// Resolves the locked-in action through SandboxLogic and starts its animation; the turn
        /// ends right away if the acting creature is dead or no input exists.
        /// </summary>
        public void InvokeAction()
        {
            ClearTarget();

            if (!GetCreatureById(CurrentTurn).IsAlive)
            {
                OnTurnEnded();
                return;
            }

            if (roundInput == null)
            {
                Debug.LogError(IsReplay ? "incomplete replay!" : "incomplete data!");
                OnTurnEnded();
                return;
            }
            
            TurnStarted?.Invoke(roundInput);

            // A failed calculation is only logged; the animation still runs with whatever log data
            // came back.
            if (!SandboxLogic.PerformAction(GetCreatureById(roundInput.invokerId), roundInput, Creatures, users, randomizer, out CreatureAttackLogData attackData, Round, TurnQueue))
            {
                Debug.LogError("Failed to calculate attack!");
            }

            SandboxLogic.CalculateExperience(_creatures, IsDungeon, new SandboxLogic.QuickGameModeMetadata()
            {
                isDungeon = Instance.InitData.isDungeon,
                bracket = Instance.InitData.dungeonBracketIndex,
                dungeon = Instance.InitData.dungeonDungeonIndex
            }, TeamType.TeamA);

            CombatAction combatActions = Database.Characters.GetCombatAction(roundInput.actionId);
            ActionPassData actionData = new ActionPassData
            {
                combatActions = combatActions, inputData = roundInput, logData = attackData
            };

            ActionInvoked?.Invoke(actionData);
            StartCoroutine(ExecuteAction(actionData));
        }

        public int GetOrderIndex(string creatureId)
        {
            return TurnQueue.IndexOf(creatureId);
        }

        /// <summary>
        /// Waits for the action's effects to finish before ending the turn. For effects lasting 0.8
        /// and 0.5 seconds, that is 1.3 seconds plus the fixed 0.33, or about 1.63 seconds.
        /// </summary>
        private IEnumerator ExecuteAction(ActionPassData action)
        {
            // A hit on a target that is already dead skips the effects and waits only 0.1 seconds.
            if (action.logData.targetIsDead)
            {
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                float time = 0;
                for (int i = 0; i < action.combatActions.vfxList.Count; i++)
                {
                    time += action.combatActions.vfxList[i].TotalTime;
                }
                
                // If the first effect entry is empty, a fixed one second is used in place of the
                // summed time.
                yield return new WaitForSeconds(action.combatActions.vfxList[0] == null ? 1 : time);
            }
            
            yield return new WaitForSeconds(0.33f);
            
            OnTurnEnded();
        }
        
        /// <summary>
        /// Locks the UI and marks the fight over, which stops further decisions and turn switches.
        /// The result window opens here only when finish data is already held or the fight is a
        /// replay.
        /// </summary>
        public void CombatEnded(bool victory, string winnerUser, bool aborted = false)
        {
            UICombat.Instance.UIIsLocked = true;
            GameEnded = true;
            if (!victoryPopupOpened)
            {
                if (CrossSceneData.CombatFinishData != null || IsReplay)
                {
                    victoryPopupOpened = true;
                    ShowFinishWindow(CrossSceneData.CombatFinishData, aborted);
                }
            }
        }
        
        /// <summary>
        /// Kept so that OnAnimationsDone can open the result window later with the same finish
        /// data.
        /// </summary>
        private ContractGameFinish _gameFinish;

        /// <summary>
        /// Saves the replay unless this is one. A chest is opened on the last tile when an egg is
        /// rewarded and the fight was not aborted. Otherwise the result popup opens, at once if
        /// aborted or else after 2.5 seconds.
        /// </summary>
        private void ShowFinishWindow(ContractGameFinish gameFinish, bool aborted = false)
        {
            _gameFinish = gameFinish;
            if (!IsReplay)
            {
                // The fight is kept as a replay file: its start data, every round's decisions, its
                // finish and the time in milliseconds.
                CombatData data = new CombatData { initData = _initData, decisions = ReplayData.DecisionInitData, finishData = gameFinish, timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
                Directory.CreateDirectory(Application.persistentDataPath + "/Combat");
                // The file name is the finish time in milliseconds, so each fight gets its own
                // file unless two finish in the same millisecond.
                File.WriteAllText(Application.persistentDataPath + "/Combat/" + data.timestamp + ".json", JsonUtility.ToJson(data));
            }
            bool shouldOpenChest = false;
            for (int i = 0; i < gameFinish.rewards.Count; i++)
            {
                // A chest is needed when any reward is the egg item with an amount above zero.
                if (gameFinish.rewards[i].itemId == Database.Items.GetItemByType(ItemType.TorvonoEgg).itemId && gameFinish.rewards[i].amount > 0)
                {
                    shouldOpenChest = true;
                }
            }

            if (shouldOpenChest && !aborted)
            {
                tileManager.GetTile(Instance.LastTile).OnOpenChest(gameFinish);
                
            }
            else if (aborted)
            {
                GameManager.PopupOpen<ControllerCombatResult>().Initialize(gameFinish);
            }
            else
            {
                LeanTween.delayedCall(2.5f, () =>
                {
                    GameManager.PopupOpen<ControllerCombatResult>().Initialize(gameFinish);
                });
            }
        }

        public void OnAnimationsDone()
        {
            // Opens the result popup with the finish data that ShowFinishWindow stored.
            GameManager.PopupOpen<ControllerCombatResult>().Initialize(_gameFinish);
        }
    }
}
