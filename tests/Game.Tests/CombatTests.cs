/*
 * Tests the game in two styles. Flow tests drive the running game through TestGame commands and
 * button presses, stepping EngineLoop at 30 frames per simulated second until a condition holds.
 * Rule tests call the sandbox rule classes directly on creatures built by Fighter and User, each
 * with a fresh TorvonoRandomizer. Flow tests share the static lastFight, so StartedFight only
 * accepts a CombatManager newer than the previous test's. Each flow test ends with BackToLobby so
 * the next one starts from the lobby. RunUntil fails the test when its simulated deadline passes
 * rather than waiting forever.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Torvono.Combat;
using Torvono.Stage;
using UnityEngine;
using Xunit;

/// <summary>
/// Fights as the player has them (a match against a bot, a dungeon run), then the rules of the
/// offline server they rest on: effects, types, state effect turns, bot picks, dungeon line-ups
/// and experience.
/// </summary>
public class CombatTests
{
    /// <summary>
    /// xUnit builds a new instance of the class for every test, so TestGame.Start runs before each
    /// one.
    /// </summary>
    public CombatTests()
    {
        TestGame.Start();
    }

    // ---- jobs

    [Fact]
    public void MatchAgainstABotRunsToItsResultAndBackToTheLobby()
    {
        var picks = new List<string>();
        var played = new List<string>();
        // Logs only the local team's turns, as "invoker action target", so they pair one-to-one
        // with the strings PlayMyTurn returns.
        CombatManager.CombatEventHandlerInput record = input =>
        {
            if (CombatManager.CreatureIsFromLocalTeam(input.invokerId))
            {
                played.Add(input.invokerId + " " + input.actionId + " " + input.targetId);
            }
        };
        // TurnStarted is reached through the type, so the handler would outlive this test; the
        // finally below detaches it even when an assert fails.
        CombatManager.TurnStarted += record;
        try
        {
            TestGame.Do("call GameManager.PopupOpen<ControllerMultiplayer>");
            TestGame.Do("call ViewMultiplayer.PlayMultiplayer");

            StartedFight();
            ViewCombatResult result = PlayUntilResult(() => picks.Add(PlayMyTurn()));

            UserGameData bot = CombatManager.Users.Single(user => user.Id != GameManager.Data.player.id);
            Assert.True(bot.Metadata.IsBot);
            Assert.NotEmpty(picks);
            Assert.Equal(picks.Count, played.Count);
            // Assert.StartsWith takes the expected prefix first. A pick made with no marked target
            // ends in a space, e.g. "id direct_attack ". The played line with the server's chosen
            // target, "id direct_attack foeId", still starts with it.
            Assert.All(picks.Zip(played), pick => Assert.StartsWith(pick.First, pick.Second));
            // The title must agree with the winner recorded in CrossSceneData: "Victory" when the
            // player's id won, otherwise "Defeat".
            bool won = CrossSceneData.CombatFinishData.winnerId == GameManager.Data.player.id;
            Assert.Equal(won ? "Victory" : "Defeat", result.title.text);
        }
        finally
        {
            CombatManager.TurnStarted -= record;
        }

        BackToLobby();
    }

    [Fact]
    public void DungeonRunClearsEveryStageRecordsTheDungeonAndGoesOnToTheNextWithItsBoss()
    {
        // The team, completed dungeons and energy are copied here because the test changes all
        // three; the finally block restores them and saves.
        SaveData save = GameManager.Data;
        List<string> team = save.CurrentTeamCreatures.ToList();
        List<DungeonCompletionData> completed = save.completedDungeons.ToList();
        int energy = save.player.energy;
        try
        {
            GiveTeamOfLevel(30);
            // Arguments are read as bracket then dungeon, matching DungeonIsCompleted(0, 1) below.
            // With dungeon 0 done, the select view is expected to land on dungeon 1.
            save.CompleteDungeon(0, 0);
            TestGame.Do("call GameManager.PopupOpen<ControllerDungeonSelect>");
            ViewDungeonSelect select = UnityEngine.Object.FindObjectOfType<ViewDungeonSelect>();
            // Steps left until bracket 0 is shown, whatever bracket the view opened on.
            while (select.SelectedBracket != 0)
            {
                TestGame.Do("call ViewDungeonSelect.OnSwitchLeft");
            }
            Assert.Equal(1, select.SelectedDungeon);
            // The first team creature is kept so its gained experience can be checked against the
            // saved one after the run.
            CreatureMetadata first = save.Team[0];

            TestGame.Do("call ViewDungeonSelect.OnPlay");
            StartedFight();
            // Autoplay plays the player's turns, so PlayUntilResult gets no turn callback here and
            // below.
            TestGame.Do("call UICombat.OnToggleAutoplay");
            ViewCombatResult result = PlayUntilResult(null);

            Assert.Equal("Victory", result.title.text);
            // The stage index ends at the last tile. For example, a dungeon of 3 tiles must finish
            // on stage 2, meaning every stage was fought.
            Assert.Equal(Database.Sandbox.ActiveDungeon.config.DungeonsList[1].TotalTiles - 1, CombatManager.Instance.Stage);
            Assert.True(SaveManager.Load().DungeonIsCompleted(0, 1));
            int gained = CrossSceneData.CombatFinishData.creatures.Single(c => c.Id == first.id).receivedExperience;
            Assert.True(gained > 0);
            // The reloaded save must hold exactly the experience the finish data reports for that
            // creature.
            Assert.Equal(gained, SaveManager.Load().GetCreatureById(first.id).experience);
            Assert.True(result.NextDungeon.gameObject.activeSelf);

            // Playing on from dungeon 1 starts dungeon 2, expected to be the one with a boss,
            // after which no further dungeon is offered.
            TestGame.Do("call ViewCombatResult.OnPlayNext");
            StartedFight();
            TestGame.Do("call UICombat.OnToggleAutoplay");
            result = PlayUntilResult(null);

            Assert.Equal(2, CombatManager.Instance.InitData.dungeonDungeonIndex);
            Assert.Contains(CombatManager.Creatures, c => c.IsBoss && !c.IsAlive);
            Assert.Equal("Victory", result.title.text);
            Assert.True(SaveManager.Load().DungeonIsCompleted(0, 2));
            Assert.False(result.NextDungeon.gameObject.activeSelf);

            BackToLobby();
        }
        finally
        {
            // Clearing and refilling keeps the same list object that GameManager.Data holds;
            // saving afterwards writes the restored state back to disk.
            save.CurrentTeamCreatures.Clear();
            save.CurrentTeamCreatures.AddRange(team);
            save.completedDungeons = completed;
            save.player.energy = energy;
            SaveManager.Save(save);
        }
    }

    [Fact]
    public void LeavingAMatchGivesTheBotTheWin()
    {
        TestGame.Do("call GameManager.PopupOpen<ControllerMultiplayer>");
        TestGame.Do("call ViewMultiplayer.PlayMultiplayer");
        StartedFight();

        // Leaving is confirmed inside Leave, and the bot must be the recorded winner.
        ViewCombatResult result = Leave();

        Assert.Equal("Defeat", result.title.text);
        Assert.True(CombatManager.GetUserById(CrossSceneData.CombatFinishData.winnerId).Metadata.IsBot);
        BackToLobby();
    }

    [Fact]
    public void ASearchWithoutAConnectionFailsAndOnceLoggedInAgainAMatchIsFound()
    {
        // With the connection dropped, the search must end in the "Failed to find match!" system
        // message instead of a fight.
        TestGame.Do("call GameManager.Connection.Disconnect");
        TestGame.Do("call GameManager.PopupOpen<ControllerMultiplayer>");
        TestGame.Do("call ViewMultiplayer.PlayMultiplayer");
        Assert.Contains("Failed to find match!", TestGame.Do("show SystemMessages"));

        // The forced loading screen brings the game back to the lobby within 30 simulated seconds,
        // after which the same search must find a match.
        TestGame.Do("call GameManager.ForceLoadingScreen");
        RunUntil(() => GameManager.Instance.UserIsInLobby, 30);
        TestGame.Do("call GameManager.PopupOpen<ControllerMultiplayer>");
        TestGame.Do("call ViewMultiplayer.PlayMultiplayer");
        StartedFight();
        Leave();
        BackToLobby();
    }

    [Fact]
    public void AChallengeToAUserWhoLeftTheLobbyIsFoughtAgainstABot()
    {
        // Challenges a user id that is not in the lobby; the opponent that turns up must be a bot.
        TestGame.Do("call GameManager.Connection.FindMatch gone-user false");
        StartedFight();

        Assert.True(CombatManager.Users.Single(user => user.Id != GameManager.Data.player.id).Metadata.IsBot);
        Assert.Equal("Defeat", Leave().title.text);
        BackToLobby();
    }

    [Fact]
    public void AWinWithAnEggOpensTheChestBeforeTheResult()
    {
        TestGame.Do("call GameManager.PopupOpen<ControllerMultiplayer>");
        TestGame.Do("call ViewMultiplayer.PlayMultiplayer");
        StartedFight();
        // The finish data is replaced before CombatEnded so the win carries one egg item as its
        // reward.
        CrossSceneData.CombatFinishData = new ContractGameFinish
        {
            winnerId = GameManager.Data.player.id,
            creatures = new List<CreatureGameData>(),
            rewards = new List<Item> { new Item(Database.Items.GetItemByType(ItemType.TorvonoEgg).itemId, Guid.NewGuid().ToString(), 1) }
        };

        CombatManager.Instance.CombatEnded(true, GameManager.Data.player.id);
        EngineLoop.Run(1);
        // One simulated second after the win, the chest on tile 0 is showing and no result popup
        // exists yet; the result only appears after the chest.
        Assert.True(CombatManager.Instance.tileManager.GetTile(0).chest.gameObject.activeSelf);
        Assert.Null(UnityEngine.Object.FindObjectOfType<ViewCombatResult>());
        ViewCombatResult result = PlayUntilResult(null);

        Assert.Equal("Victory", result.title.text);
        BackToLobby();
    }

    [Fact]
    public void AWinShownOutsideAFightOffersNoNextDungeon()
    {
        // Shows a win with no fight behind it, so no dungeon can follow.
        TestGame.Do("call ControllerCombatResult.TestWin");
        ViewCombatResult result = null;
        // The condition assigns result as it checks it, so the popup found on the last check is
        // the one asserted on.
        RunUntil(() => (result = UnityEngine.Object.FindObjectOfType<ViewCombatResult>()) != null && result.returnButton.gameObject.activeSelf, 30);

        Assert.Equal("Victory", result.title.text);
        Assert.False(result.NextDungeon.gameObject.activeSelf);
        BackToLobby();
    }

    [Fact]
    public void FightHudOpensAQueuedCreatureTheSettingsTheLogAndWhatAnEffectDoes()
    {
        TestGame.Do("call GameManager.PopupOpen<ControllerMultiplayer>");
        TestGame.Do("call ViewMultiplayer.PlayMultiplayer");
        StartedFight();

        // Index 1 takes the second portrait in the turn queue.
        UICharacterInQueue queued = UICombat.Instance.turnQueue.GetComponentsInChildren<UICharacterInQueue>()[1];
        TestGame.Press(queued.GetComponent<UIButton>());
        Assert.Contains($"creatureName  \"{queued.Data.CompactName}\"", TestGame.Do("show ViewCharacterInfo"));
        GameManager.PopupCloseAll();
        TestGame.Press("SettingsButton");
        Assert.True(GameManager.CommonUI.Popups.Get<ControllerSettings>().isOpen);
        GameManager.PopupCloseAll();
        TestGame.Press("LogButton");
        Assert.True(UICombat.Instance.actionLog.gameObject.activeSelf);

        UIEffectVisualContainer effects = UICombat.Instance.HitpointSliders[1].Effects;
        // Arguments are id, type, turns and value, as the tooltip text below shows: 2 turns and a
        // value of 1000.
        effects.AddEffectVisual("curse", EffectType.Curse, 2, 1000);
        TestGame.Press(effects.EffectVisuals.Last().GetComponent<UIButton>());
        Assert.Contains("infoText  \"" + GameManager.Localization.GetLocalizedValue("creature_is_cursed") + " by value of 1000 for 2 turns\"", TestGame.Do("show UIBasicInfoTooltip"));

        Leave();
        BackToLobby();
    }

    [Fact]
    public void EachActionLogLineSitsUnderTheOneBeforeAndItsNameOpensItsOwnCreature()
    {
        TestGame.Do("call GameManager.PopupOpen<ControllerMultiplayer>");
        TestGame.Do("call ViewMultiplayer.PlayMultiplayer");
        StartedFight();
        TestGame.Press("autoplay");
        TestGame.Press("LogButton");
        UIActionLogItem[] lines;
        string[] ids;
        // Waits one simulated second at a time until the log names at least two different
        // creatures. The id is the text captured between the quotes after "creature_info:'".
        do
        {
            TestGame.Do("wait 1");
            lines = UICombat.Instance.actionLog.GetComponentsInChildren<UIActionLogItem>();
            ids = lines.Select(line => Regex.Match(line.mainText.text, "creature_info:'([^']+)'").Groups[1].Value).ToArray();
        }
        while (ids.Distinct().Count() < 2);

        // A line's name starts at its top left.
        for (int i = 0; i < lines.Length; i++)
        {
            var rect = (RectTransform)lines[i].mainText.transform;
            // Clicks 5 units in from the left edge and 10 below the top of the line's text. For a
            // position of (100, 500) and a rect of x -50, y -20, height 40, the click lands at
            // (55, 510).
            TestGame.Do($"click {rect.position.x + rect.rect.x + 5} {rect.position.y + rect.rect.y + rect.rect.height - 10}");
            Assert.Contains($"creatureName  \"{CombatManager.GetCreatureById(ids[i]).Metadata.CompactName}\"", TestGame.Do("show ViewCharacterInfo"));
            GameManager.PopupCloseAll();
        }

        Leave();
        BackToLobby();
    }

    // ---- rules

    [Theory]
    [InlineData("damage", "value", "damage", 30, 50 - 30)]
    [InlineData("damage", "percentageOfTarget", "hitpoints", 10, 50 - 5)]
    [InlineData("damage", "percentageOfInvoker", "damage", 150, 50 - 36)]
    [InlineData("damage", "percentageOfInvoker", "hitpoints", 20, 50 - 20)]
    [InlineData("heal", "value", "hitpoints", 40, 5 + 40)]
    [InlineData("heal", "percentageOfInvoker", "hitpoints", 20, 5 + 14)]
    [InlineData("heal", "percentageOfTarget", "hitpoints", 200, 50)]
    public void EffectValuesAreReadInTheirFormat(string effect, string format, string stat, int value, int hitpointsAfter)
    {
        // Level 1: the fire imp target has 50 hitpoints and 3 defense; the fire fox has 100 hitpoints
        // and 24 damage, the grass worm 70 hitpoints. Heals start from 5 hitpoints.
        CreatureGameData invoker = Fighter(effect == "heal" ? "grass_worm" : "fire_fox", TeamType.TeamA);
        CreatureGameData target = Fighter("fire_imp", TeamType.TeamB);
        var item = new CreatureAttackLogDataItem();
        // The format is lower-cased before use. Against the 50-hitpoint imp: value 30 leaves 20,
        // with its 3 defense not taken off. Ten percent of the target's 50 removes 5. 150% of the
        // fox's 24 damage removes 36. 20% of the fox's 100 hitpoints removes 20. Heals from 5: 40
        // gives 45. 20% of the worm's 70 adds 14, giving 19. 200% of the target's 50 would add
        // 100, but the result stays at the 50 maximum.
        EffectConstruction construction = new EffectConstruction { effectId = effect, format = format.ToLower(), targetStat = stat, value = value };

        if (effect == "heal")
        {
            // Takes the target from 50 to 5 hitpoints, so every heal has room to show.
            target.RemoveHitpoints(45);
            SandboxEffectLogic.ApplyHeal(target, construction, invoker, new List<CreatureGameData> { target }, item, Randomizer());
        }
        else
        {
            SandboxEffectLogic.ApplyDamage(target, construction, invoker, new List<CreatureGameData> { target }, item, Randomizer());
        }

        Assert.Equal(hitpointsAfter, target.Hitpoints);
    }

    [Theory]
    [InlineData("grass_worm", true, false)]
    [InlineData("water_slime", false, true)]
    [InlineData("fire_imp", false, false)]
    public void TypeDecidesWhetherABasicAttackIsStrongOrWeak(string targetBody, bool strong, bool weak)
    {
        CreatureGameData fire = Fighter("fire_imp", TeamType.TeamA, 20);
        CreatureGameData target = Fighter(targetBody, TeamType.TeamB, 20);
        // The attack's damage with no type bonus, to compare the real hit against.
        int plain = SandboxLogic.CalculateDamage(fire.GetBaseDamage(), target.Metadata.GetDefense());

        CreatureAttackLogDataItem hit = Act(fire, "direct_attack", target).Items.Single();

        Assert.Equal(strong, hit.damageIsStrong);
        Assert.Equal(weak, hit.damageIsWeak);
        // A strong hit must land above the plain damage, a weak one below it, and a fire-on-fire
        // hit exactly on it.
        Assert.Equal(Math.Sign(strong ? 1 : weak ? -1 : 0), Math.Sign(hit.totalValue - plain));
        // The whole logged total must come off the target's hitpoints.
        Assert.Equal(target.Metadata.GetHitpoints() - hit.totalValue, target.Hitpoints);
    }

    [Theory]
    [InlineData(EffectType.Stun, "action")]
    [InlineData(EffectType.Bless, "round")]
    [InlineData(EffectType.Curse, "round")]
    [InlineData(EffectType.Stealth, "lock-in")]
    public void StateEffectsRunOutAfterTheirTurns(EffectType type, string tick)
    {
        CreatureGameData creature = Fighter("fire_imp", TeamType.TeamA);
        CreatureGameData other = Fighter("grass_worm", TeamType.TeamB);
        var creatures = new List<CreatureGameData> { creature, other };
        // Two turns with a value of 100; the loop below counts them down one tick per iteration.
        creature.AddStateEffect(type, 2, 100);

        for (int turn = 1; turn <= 2; turn++)
        {
            Assert.True(creature.HasEffect(type));
            if (tick == "lock-in")
            {
                // Another creature locking in must leave the effect alone; only the holder's own
                // lock-in counts it down.
                SandboxLogic.OnUsersLockedIn(null, creatures, Randomizer(), out _, other.Id);
                Assert.True(creature.HasEffect(type));
                SandboxLogic.OnUsersLockedIn(null, creatures, Randomizer(), out _, creature.Id);
            }
            else if (tick == "round")
            {
                SandboxLogic.StartNewRound(null, creatures, Randomizer(), out _);
            }
            else
            {
                CreatureAttackLogData logs = Act(creature, "direct_attack", other, creatures);
                // While stunned, the action is logged as stunned and the other creature takes no
                // damage.
                Assert.True(logs.stunned);
                Assert.Equal(other.Metadata.GetHitpoints(), other.Hitpoints);
            }
        }

        Assert.False(creature.HasEffect(type));
        if (tick == "action")
        {
            // Once the stun has run out, the same attack goes through and deals damage.
            Assert.False(Act(creature, "direct_attack", other, creatures).stunned);
            Assert.True(other.Hitpoints < other.Metadata.GetHitpoints());
        }
    }

    [Theory]
    [InlineData(EffectType.Deflect)]
    [InlineData(EffectType.Taunt)]
    [InlineData(EffectType.Bless)]
    [InlineData(EffectType.Curse)]
    public void StateEffectsChangeWhatABasicAttackDoes(EffectType type)
    {
        CreatureGameData attacker = Fighter("fire_imp", TeamType.TeamA, 10);
        CreatureGameData target = Fighter("fire_imp", TeamType.TeamB, 10);
        CreatureGameData taunter = Fighter("fire_imp", TeamType.TeamB, 10);
        var creatures = new List<CreatureGameData> { attacker, target, taunter };
        int plain = SandboxLogic.CalculateDamage(attacker.GetBaseDamage(), target.Metadata.GetDefense());
        int full = target.Hitpoints;
        // Bless and curse values are out of 10000: above it the crit (bless) or the dodge (curse) is sure.
        (type == EffectType.Taunt ? taunter : type == EffectType.Bless ? attacker : target).AddStateEffect(type, 2, 20000);

        CreatureAttackLogData logs = Act(attacker, "direct_attack", target, creatures);

        // Bless doubles the plain damage as a sure crit. Deflect, taunt and curse leave the target
        // untouched. Deflect sends the plain damage back to the attacker, and taunt draws it onto
        // the taunter.
        int expectedTarget = type == EffectType.Bless ? full - 2 * plain : type == EffectType.Taunt || type == EffectType.Deflect || type == EffectType.Curse ? full : full - plain;
        Assert.Equal(expectedTarget, target.Hitpoints);
        Assert.Equal(type == EffectType.Deflect ? full - plain : full, attacker.Hitpoints);
        Assert.Equal(type == EffectType.Taunt ? full - plain : full, taunter.Hitpoints);
        // Only the curse makes the single logged hit a dodge.
        Assert.Equal(type == EffectType.Curse, logs.Items.Single().isDodge);
        if (type == EffectType.Deflect || type == EffectType.Taunt)
        {
            // Deflect and taunt must be used up by one hit, although both were given 2 turns.
            Assert.DoesNotContain(creatures, c => c.HasEffect(type));
        }
    }

    [Theory]
    [InlineData("", "foe")]
    [InlineData("direct_attack", "fallen foe")]
    [InlineData("direct_attack", "friend")]
    [InlineData("direct_attack", "foe")]
    public void ALockedInAttackWithoutALivingFoeAsTargetTakesOne(string action, string chosen)
    {
        CreatureGameData me = Fighter("fire_imp", TeamType.TeamA);
        CreatureGameData friend = Fighter("fire_imp", TeamType.TeamA);
        CreatureGameData fallen = Fighter("fire_imp", TeamType.TeamB);
        CreatureGameData foe = Fighter("fire_imp", TeamType.TeamB);
        fallen.RemoveHitpoints(1000);
        var input = new ContractUserActionInput { invokerId = me.Id, actionId = action, targetId = chosen == "friend" ? friend.Id : chosen == "foe" ? foe.Id : fallen.Id };

        // Every case is valid after rewriting. An empty action becomes direct_attack, and a friend
        // or fallen foe as target is replaced by the one living foe.
        Assert.True(SandboxLogic.ValidateAttackTarget(input, new List<CreatureGameData> { me, friend, fallen, foe }));

        Assert.Equal(("direct_attack", foe.Id), (input.actionId, input.targetId));
    }

    [Fact]
    public void BotAttacksTheCursedThenTheWeakestVisibleFoeUntilItsAbilityIsCharged()
    {
        UserGameData bot = User(TeamType.TeamB, true);
        CreatureGameData imp = Fighter("fire_imp", TeamType.TeamB, 10, bot);
        CreatureGameData strong = Fighter("water_fish", TeamType.TeamA, 10);
        CreatureGameData weak = Fighter("water_fish", TeamType.TeamA, 10);
        CreatureGameData hidden = Fighter("water_fish", TeamType.TeamA, 10);
        // Weak and hidden are both hurt, but hidden is stealthed, so the bot should skip it and
        // pick weak.
        weak.RemoveHitpoints(50);
        hidden.RemoveHitpoints(100);
        hidden.AddStateEffect(EffectType.Stealth, 1);
        var creatures = new List<CreatureGameData> { imp, strong, weak, hidden };

        // No turns are stored, so the ability is not charged and only basic attacks can be picked.
        imp.turnsAmount = 0;
        Assert.Equal((imp.Id, "direct_attack", weak.Id), Pick(bot, imp, creatures));
        // A cursed foe beats the weakest one, even at full hitpoints.
        strong.AddStateEffect(EffectType.Curse, 1, 100);
        Assert.Equal((imp.Id, "direct_attack", strong.Id), Pick(bot, imp, creatures));

        // Storing exactly the ability's cost charges it, so the bot must switch to the imp's
        // ability, still never aimed at the stealthed fish.
        imp.turnsAmount = imp.Metadata.AbilityData.TurnsCost;
        (string invoker, string action, string target) charged = Pick(bot, imp, creatures);
        Assert.Equal((imp.Id, "mob_bite"), (charged.invoker, charged.action));
        Assert.NotEqual(hidden.Id, charged.target);
    }

    [Theory]
    [InlineData(1.0f, "boss_slam")]
    [InlineData(0.5f, "boss_call_worms")]
    public void BossUsesItsAbilityEveryTurnAndCallsHelpAtHalfHealth(float health, string action)
    {
        UserGameData bot = User(TeamType.TeamB, true);
        CreatureGameData boss = Fighter("grass_worm_boss", TeamType.TeamB, 10, bot);
        CreatureGameData player = Fighter("water_fish", TeamType.TeamA, 10);
        // No stored turns, yet the boss is expected to pick its ability, since a boss uses it
        // every turn.
        boss.turnsAmount = 0;
        // Removes the share of hitpoints above the given fraction. For example, 200 hitpoints at
        // 0.5 removes 200 - 100, leaving 100.
        boss.RemoveHitpoints(boss.Hitpoints - (int)(boss.Hitpoints * health));
        var creatures = new List<CreatureGameData> { boss, player };

        Assert.Equal(action, Pick(bot, boss, creatures).action);

        SandboxLogic.PerformAction(boss, new ContractUserActionInput { invokerId = boss.Id, actionId = action }, creatures, new List<UserGameData> { bot }, Randomizer(), out CreatureAttackLogData logs, 0, new List<string>());
        // Calling worms must add exactly 2 non-boss creatures to team B, and the slam must hurt
        // the player.
        Assert.Equal(action == "boss_call_worms" ? 2 : 0, creatures.Count(c => c.Team == TeamType.TeamB && !c.IsBoss));
        Assert.True(action == "boss_slam" ? player.Hitpoints < player.Metadata.GetHitpoints() : player.Hitpoints == player.Metadata.GetHitpoints());
        // After calling help once, the boss goes back to the slam, even when still at half health.
        Assert.Equal("boss_slam", Pick(bot, boss, creatures).action);
    }

    [Fact]
    public void BotHealsItsSideOnlyWhenTwoAreHurt()
    {
        UserGameData bot = User(TeamType.TeamB, true);
        CreatureGameData healer = Fighter("water_fish", TeamType.TeamB, 10, bot);
        CreatureGameData ally = Fighter("water_fish", TeamType.TeamB, 10, bot);
        // Evolution 2 is what gives this fish the water_tide_heal ability the picks below expect.
        healer.Metadata.evolution = 2;
        healer.turnsAmount = healer.Metadata.AbilityData.TurnsCost;
        var creatures = new List<CreatureGameData> { healer, ally, Fighter("fire_imp", TeamType.TeamA) };

        // The heal is charged, yet with nobody hurt, then only one hurt, the bot still attacks.
        Assert.Equal("direct_attack", Pick(bot, healer, creatures).action);
        healer.RemoveHitpoints(100);
        Assert.Equal("direct_attack", Pick(bot, healer, creatures).action);
        ally.RemoveHitpoints(100);
        Assert.Equal("water_tide_heal", Pick(bot, healer, creatures).action);

        // A boss heals on every turn: with a single-target heal and nobody under 75%, the weakest.
        CreatureGameData boss = Fighter("water_fish", TeamType.TeamB, 10, bot);
        boss.Metadata.evolution = 2;
        boss.Metadata.isBoss = true;
        // One hitpoint off leaves the boss just below full and above 75%, with its ally at full,
        // so the weakest is the boss itself.
        boss.RemoveHitpoints(1);
        boss.Metadata.AbilityData.serverData.targetType = "target";
        try
        {
            Assert.Equal((boss.Id, "water_tide_heal", boss.Id), Pick(bot, boss, new List<CreatureGameData> { boss, Fighter("water_fish", TeamType.TeamB, 10, bot), Fighter("fire_imp", TeamType.TeamA) }));
        }
        finally
        {
            // The target type is set back to "all" whether or not the assert passed.
            boss.Metadata.AbilityData.serverData.targetType = "all";
        }
    }

    [Theory]
    [InlineData(0, 0, 0)]
    [InlineData(0, 2, 1)]
    [InlineData(2, 3, 1)]
    public void DungeonStagesLineUpTheirEnemies(int dungeon, int stage, int bracket)
    {
        var settings = new GameModeSettings(new Torvono.ICombatServer.PlayContext { isDungeon = true, bracketIndex = bracket, dungeonIndex = dungeon });
        DungeonInfoPredefined tile = settings.Dungeon.DungeonsList[dungeon].predefinedTiles[stage];
        var bodies = tile.CustomEnemies.Length > 0 ? tile.CustomEnemies.Select(c => c.id).ToList() : settings.Dungeon.enemies;
        // Line-ups are drawn with a new random seed each time, so 20 draws check the rules across
        // different picks.
        for (int i = 0; i < 20; i++)
        {
            List<CreatureMetadata> lineUp = SandboxDungeonLogic.GetDungeonCreatures(settings, stage, Randomizer());

            Assert.InRange(lineUp.Count, tile.minEnemies, tile.maxEnemies);
            Assert.All(lineUp, c => Assert.Equal(tile.bracketLevels[bracket], c.level));
            Assert.Equal(lineUp.Count, lineUp.Select(c => c.id).Distinct().Count());
            // Non-boss enemies come from the tile's custom enemies when it has any, otherwise from
            // the dungeon's pool.
            Assert.All(lineUp.Where(c => !c.IsBoss), c => Assert.Contains(c.BodyId, bodies));
            Assert.All(lineUp.Where(c => !c.IsBoss), c => Assert.Equal(1, c.stats.speed));
            // A tile that names a boss must contain exactly one creature of that body with speed
            // 500; a tile without one must contain none.
            Assert.Equal(string.IsNullOrEmpty(tile.boss) ? 0 : 1, lineUp.Count(c => c.IsBoss && c.BodyId == tile.boss && c.stats.speed == 500));
        }
    }

    [Theory]
    [InlineData(true, 0, 1, 17)]
    [InlineData(true, 1, 2, 42)]
    [InlineData(false, 0, 1, 0)]
    public void DefeatedFoesShareTheDungeonExperienceOnceAmongTheLiving(bool isDungeon, int bracket, int dungeon, int each)
    {
        // Split over the tiles, the others (2 foes and the fallen one of ours) and the 3 living:
        // bracket 0 dungeon 1 gives 450 / 3 / 3 / 3, 17; bracket 1 dungeon 2 gives 1500 / 4 / 3 / 3, 42.
        var own = Enumerable.Range(0, 4).Select(i => Fighter("water_fish", TeamType.TeamA)).ToList();
        var foes = Enumerable.Range(0, 2).Select(i => Fighter("fire_imp", TeamType.TeamB)).ToList();
        // One of ours and one foe are knocked out, leaving 3 of ours alive.
        own[3].RemoveHitpoints(1000);
        foes[0].RemoveHitpoints(1000);
        var creatures = own.Concat(foes).ToList();
        var mode = new SandboxLogic.QuickGameModeMetadata { isDungeon = isDungeon, bracket = bracket, dungeon = dungeon };

        SandboxLogic.CalculateExperience(creatures, isDungeon, mode);
        // The second call must not change what the first gave, so the experience is shared only
        // once.
        SandboxLogic.CalculateExperience(creatures, isDungeon, mode);

        Assert.All(own.Take(3), c => Assert.Equal(each, c.receivedExperience));
        // The fallen creature of ours gets nothing, and outside a dungeon the living get 0 too.
        Assert.Equal(0, own[3].receivedExperience);
    }

    // ---- playing

    /// <summary>
    /// The player's turn as the combat UI's buttons make it: an action, a marked target (a foe if
    /// any), lock in. Without a target the server picks one.
    /// </summary>
    private static string PlayMyTurn()
    {
        UIActionSelectContainer select = UICombat.Instance.actionSelect;
        CreatureGameData me = CombatManager.GetCreatureById(CombatManager.Instance.CurrentTurn);
        // Once the stored turns reach the ability's cost, the ability button is pressed instead of
        // the basic one.
        bool charged = me.turnsAmount >= me.Metadata.AbilityData.TurnsCost;
        TestGame.Press((charged ? select.ability : select.basic).GetComponent<UIButton>());
        // A marked foe is preferred; otherwise any marked creature, such as an ally for a heal. If
        // nothing is marked, the server picks the target.
        CombatCreatureController target = CombatManager.CreatureControllers.FirstOrDefault(c => c.IsMarkedForSelection && c.Data.Team == TeamType.TeamB)
            ?? CombatManager.CreatureControllers.FirstOrDefault(c => c.IsMarkedForSelection);
        if (target != null)
        {
            TestGame.Press(target.Statusbar.GetComponent<UIButton>());
        }
        TestGame.Press("LockInButton");
        return me.Id + " " + select.ActionId + " " + target?.Data.Id;
    }

    /// <summary>
    /// Static, so it survives across tests; it holds the previous fight's manager so a lingering
    /// old scene is not taken for the new fight.
    /// </summary>
    private static CombatManager lastFight;

    /// <summary>Waits for the new fight's scene and the end of its warm-up.</summary>
    private static void StartedFight()
    {
        RunUntil(() => CombatManager.Instance != null && CombatManager.Instance != lastFight && !CombatManager.Instance.IsWarmup, 30);
        lastFight = CombatManager.Instance;
    }

    /// <summary>Runs the fight, playing each of the player's turns, until the result popup has shown everything.</summary>
    private static ViewCombatResult PlayUntilResult(Action playTurn)
    {
        ViewCombatResult result = null;
        RunUntil(() =>
        {
            CombatManager combat = CombatManager.Instance;
            // At most one turn is played per frame, only while the fight runs, input is open and
            // the player's side is to act.
            if (playTurn != null && !combat.GameEnded && combat.IsInputTime && combat.ContextUserIsToAct)
            {
                playTurn();
            }
            result = UnityEngine.Object.FindObjectOfType<ViewCombatResult>();
            // The return button being active marks the popup as done showing everything.
            return combat.GameEnded && result != null && result.returnButton.gameObject.activeSelf;
        }, 900);
        return result;
    }

    /// <summary>Leaves the fight, confirmed, and plays on to its result.</summary>
    private static ViewCombatResult Leave()
    {
        TestGame.Do("call UICombat.OnLeaveMatch");
        // Confirms the leave dialog; without this the fight would go on.
        TestGame.Do("call ControllerValidate.OnPositive");
        return PlayUntilResult(null);
    }

    private static void BackToLobby()
    {
        TestGame.Do("call ViewCombatResult.OpenMain");
        RunUntil(() => GameManager.Instance.UserIsInLobby, 30);
    }

    private static void RunUntil(Func<bool> done, float seconds)
    {
        // Checks before every frame. For 30 seconds that is at most 900 steps of 1/30 s, then one
        // last check decides pass or fail.
        for (int frame = 0; frame < seconds * 30 && !done(); frame++)
        {
            EngineLoop.Step(1f / 30f);
        }
        Assert.True(done(), "still waiting after " + seconds + " s");
    }

    private static void GiveTeamOfLevel(int level)
    {
        List<string> team = GameManager.Data.CurrentTeamCreatures;
        team.Clear();
        foreach (string body in new[] { "water_turtle", "fire_fox", "grass_bunny" })
        {
            // Level 30 and evolution 1 for every team member, with no other fixed build settings.
            var creature = new CreatureMetadata(new CreatureMetadata.CreatureBuildSettings { uniqueId = Guid.NewGuid().ToString(), prefferedCreatureId = body, prefferedLevel = level, prefferedEvolution = 1 });
            GameManager.Data.creatures.Add(creature);
            team.Add(creature.id);
        }
        GameManager.Data.player.energy = 10;
    }

    // ---- rule helpers

    private static TorvonoRandomizer Randomizer() => new TorvonoRandomizer(UnityEngine.Random.Range(0, 9999999));

    /// <summary>
    /// Ids and names are the team's name, so every user built for one team shares an id, such as
    /// "TeamB".
    /// </summary>
    private static UserGameData User(TeamType team, bool bot = false) =>
        new UserGameData(team.ToString(), bot, team, new UserMetadata(team.ToString(), team.ToString(), bot, false, 3));

    /// <summary>A creature without attributes, so without crits or dodges.</summary>
    private static CreatureGameData Fighter(string body, TeamType team, int level = 1, UserGameData owner = null)
    {
        var meta = new CreatureMetadata(new CreatureMetadata.CreatureBuildSettings { uniqueId = Guid.NewGuid().ToString(), prefferedCreatureId = body, prefferedLevel = level, prefferedEvolution = 1, noRandom = true });
        return new CreatureGameData(meta.id, team, meta, owner ?? User(team));
    }

    private static CreatureAttackLogData Act(CreatureGameData invoker, string action, CreatureGameData target, List<CreatureGameData> creatures = null)
    {
        // Without a list, only the invoker and target take part.
        creatures ??= new List<CreatureGameData> { invoker, target };
        var input = new ContractUserActionInput { invokerId = invoker.Id, actionId = action, targetId = target.Id };
        // The action must succeed; every creature's id is passed in the final list.
        Assert.True(SandboxLogic.PerformAction(invoker, input, creatures, new List<UserGameData>(), Randomizer(), out CreatureAttackLogData logs, 0, creatures.Select(c => c.Id).ToList()));
        return logs;
    }

    private static (string invoker, string action, string target) Pick(UserGameData bot, CreatureGameData current, List<CreatureGameData> creatures)
    {
        var input = new ContractUserActionInput();
        // The bot logic fills in the empty input itself and must lock it in.
        SandboxBotLogic.AutopickTarget(bot, current, creatures, input);
        Assert.True(input.isLockedIn);
        return (input.invokerId, input.actionId, input.targetId);
    }
}
