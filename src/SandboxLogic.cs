/*
 * Runs turn-based combat over shared lists of CreatureGameData. Each PerformAction call first
 * ticks the invoker's stun, then resolves either a basic attack or a database-defined ability. It
 * changes hitpoints, effects, the creature list and the turn queue in place while filling a
 * CreatureAttackLogData. Round-start and lock-in hooks tick the Bless, Curse and Stealth
 * durations, TeamHasWon checks for a wiped-out team, and CalculateExperience hands out dungeon
 * experience for fallen opponents. Attack rolls use the seeded TorvonoRandomizer, while
 * ValidateAttackTarget normalises action input and picks fallback targets with Unity's RNG.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

public static class SandboxLogic
{
    /// <summary>
    /// Returns false only when the invoker is already dead. A stunned invoker returns true with
    /// logs.stunned set and no action taken. The log is created before any check, so callers always
    /// get a log carrying the invoker id.
    /// </summary>
    public static bool PerformAction(CreatureGameData invoker, ContractUserActionInput roundInput, List<CreatureGameData> creatures, List<UserGameData> users, TorvonoRandomizer randomness, out CreatureAttackLogData logs, int round, List<string> turnQueue)
    {
        logs = new CreatureAttackLogData{ invokerId = invoker.Id };

        if (invoker.IsAlive == false) {
            return false;
        }

        if (ReduceStateEffectsOnAction(invoker, logs) == false) {
            return true;
        }

        if (roundInput.actionId == "direct_attack") {
            return PerformBasicAttack(invoker, roundInput, creatures, randomness, logs);
        }

        return PerformAbility(invoker, roundInput, creatures, randomness, logs, round, users, turnQueue);
    }

    private static bool PerformBasicAttack(CreatureGameData invoker, ContractUserActionInput roundInput, List<CreatureGameData> creatures, TorvonoRandomizer randomness, CreatureAttackLogData logs)
    {
        // A missing or dead chosen target ends the attack with targetIsDead set and no damage,
        // before any taunt is considered.
        CreatureGameData target = creatures.FirstOrDefault(first => first.Id == roundInput.targetId);

        if (target == null || target.IsAlive == false) {
            logs.targetIsDead = true;
            return true;
        }

        // Living members of the opposing team. The first one in list order that carries Taunt
        // replaces the chosen target.
        List<CreatureGameData> teamMembers = creatures.Where(teamMember => teamMember.Team == OppositeTeam(invoker.Team) && teamMember.IsAlive == true).ToList();

        CreatureGameData.StateEffect tauntEffect = null;

        // Prioritize targeting taunted classes...
        for (int i = 0; i < teamMembers.Count; i++) {
            CreatureGameData.StateEffect taunt = teamMembers[i].GetEffect(EffectType.Taunt);

            if (taunt != null) {
                target = teamMembers[i];
                logs.isTaunted = true;
                logs.tauntTarget = target.Id;
                tauntEffect = taunt;
                break;
            }
        }

        // When target has died after taunt?
        if (target.IsAlive == false) {
            return true;
        }

        CreatureAttackLogDataItem item = new CreatureAttackLogDataItem {
            targetId = target.Id
        };
        logs.AddItem(item);

        // finalDamage gathers the defended damage once, and once more on a critical hit, so a crit
        // exactly doubles it.
        int finalDamage = 0;

        // Apply global attack logic:
        int damage = invoker.GetBaseDamage();

        // Type advantage shifts damage by a random 5 to 19 percent, rounded up. Example: base 40
        // with a roll of 10 adds ceil(4.0) = 4 for 44; a weak matchup with the same roll gives 36.
        if (IsInvokerStrongAgainst(invoker.Metadata.CharacterTypeData, target.Metadata.CharacterTypeData) == true) {
            int percentage = randomness.Next(5, 20);
            int percentToUse = Mathf.CeilToInt(damage * (percentage / 100f));
            damage += percentToUse;
            item.damageIsStrong = true;
        } else if (IsInvokerWeakAgainst(invoker.Metadata.CharacterTypeData, target.Metadata.CharacterTypeData) == true) {
            int percentage = randomness.Next(5, 20);
            int percentToUse = Mathf.CeilToInt(damage * (percentage / 100f));
            damage -= percentToUse;
            item.damageIsWeak = true;
        }

        // Apply Defense
        damage = CalculateDamage(damage, target.Metadata.GetDefense());

        finalDamage += damage;
        int invokerKarma = invoker.Metadata.GetKarma();
        int targetKarma = target.Metadata.GetKarma();

        // Each Bless on the invoker adds its value to the invoker's karma and each Curse subtracts
        // it. On the target, each Bless lowers the target's karma and each Curse raises it.
        int karmaMultiplierInvoker = 0;
        int karmaMultiplierReceiver = 0;

        if (invoker.stateEffects != null) {
            for (int i = 0; i < invoker.stateEffects.Count; i++) {
                if (invoker.stateEffects[i].type == EffectType.Bless) {
                    karmaMultiplierInvoker += invoker.stateEffects[i].value;
                } else if (invoker.stateEffects[i].type == EffectType.Curse) {
                    karmaMultiplierInvoker -= invoker.stateEffects[i].value;
                }
            }
        }

        if (target.stateEffects != null) {
            for (int i = 0; i < target.stateEffects.Count; i++) {
                if (target.stateEffects[i].type == EffectType.Bless) {
                    karmaMultiplierReceiver -= target.stateEffects[i].value;
                } else if (target.stateEffects[i].type == EffectType.Curse) {
                    karmaMultiplierReceiver += target.stateEffects[i].value;
                }
            }
        }

        invokerKarma += karmaMultiplierInvoker;
        targetKarma += karmaMultiplierReceiver;

        // Apply Karma
        if (invokerKarma > 0) {
            // Karma works as a chance out of 10001: the roll runs from 0 to 10000 inclusive, and a
            // crit happens when the roll is below karma. Example: karma 500 crits on rolls 0 to
            // 499, about 5 percent. Zero or negative karma never crits.
            int invokerRoll = randomness.Next(0, 10000 + 1);

            if (invokerRoll < invokerKarma) {
                item.isCritical = true;
                finalDamage += damage;
            }
        }

        // Dodge uses the same scale with the target's karma. A dodged hit still logs its full
        // damage but removes no hitpoints.
        if (targetKarma > 0) {
            int receiverRoll = randomness.Next(0, 10000 + 1);

            if (receiverRoll < Mathf.Abs(targetKarma)) {
                item.isDodge = true;
            }
        }

        item.effectType = EffectType.Damage;
        item.baseValue = damage;
        item.totalValue = finalDamage;

        // With Deflect on the target, the whole hit lands on the invoker instead, and killingBlow
        // then means the invoker died. The deflect is used up by this one hit, dodged or not.
        CreatureGameData.StateEffect deflect = target.GetEffect(EffectType.Deflect);

        if (deflect != null) {
            if (item.isDodge == false) {
                invoker.RemoveHitpoints(finalDamage);
            }

            if (invoker.IsAlive == false) {
                item.killingBlow = true;
            }
            logs.isDeflected = true;
            logs.removedEffects.Add(deflect);
            target.RemoveEffect(deflect.uniqueId);
        } else {
            if (item.isDodge == false) {
                target.RemoveHitpoints(finalDamage);
            }

            if (target.IsAlive == false) {
                item.killingBlow = true;
            }
        }

        // Taunt lasts for a single basic attack: after the taunting creature is hit, the taunt is
        // logged as removed and stripped from it.
        if (tauntEffect != null) {
            logs.removedEffects.Add(tauntEffect);
            target.RemoveEffect(tauntEffect.uniqueId);
        }

        // Each basic attack raises the turn counter by one.
        invoker.turnsAmount += 1;
        return true;
    }

    private static bool PerformAbility(CreatureGameData invoker, ContractUserActionInput roundInput, List<CreatureGameData> creatures, TorvonoRandomizer randomness, CreatureAttackLogData logs, int round, List<UserGameData> users, List<string> turnQueue)
    {
        CombatAction decision = Database.Characters.GetCombatAction(roundInput.actionId);
        List<CreatureGameData> creatureTargets = null;

        // TargetType decides the targets: all living members of the chosen team, the invoker
        // alone, or the single living creature with the given id on the chosen team. Any other
        // type yields no targets.
        switch (decision.TargetType)
        {
            case TargetType.All:
                TeamType team = decision.TargetTeam == TeamType.Self ? invoker.Team : OppositeTeam(invoker.Team);
                creatureTargets = creatures.FindAll(find => find.Team == team && find.IsAlive == true);
                break;
            case TargetType.Self:
                creatureTargets = creatures.FindAll(find => find.Id == invoker.Id);
                break;
            case TargetType.Target:
                TeamType teamType = decision.TargetTeam == TeamType.Self ? invoker.Team : OppositeTeam(invoker.Team);
                creatureTargets = creatures.FindAll(find => find.Team == teamType && find.Id == roundInput.targetId && find.IsAlive == true);
                break;
            default:
                creatureTargets = new List<CreatureGameData>();
                break;
        }

        if (creatureTargets.Count == 1)
        {
            if (creatureTargets[0] == null || creatureTargets[0].IsAlive == false)
            {
                logs.targetIsDead = true;
                return true;
            }
        }

        // Effects are applied in their listed order. Spawn runs even when there are no targets,
        // while every other effect is skipped without targets. Spawned creatures are not added to
        // creatureTargets, which was fixed above.
        for (int i = 0; i < decision.serverData.effects.Count; i++)
        {
            if (decision.serverData.effects[i].EffectId == EffectType.Spawn)
            {
                SpawnCreatures(decision.serverData.effects[i], invoker, creatures, logs, randomness, decision, round, users, turnQueue);
                continue;
            }

            if (creatureTargets.Count <= 0)
            {
                continue;
            }

            ApplyToCreatures(decision.serverData.effects[i], invoker, creatureTargets, logs, randomness);
        }

        // Using an ability resets the turn counter. If this action is the body's low-health
        // trigger, the creature is marked so that trigger is not offered again.
        invoker.turnsAmount = 0;

        if (invoker.Metadata.Body.serverStats.hasLowHealthTrigger == true && invoker.Metadata.Body.serverStats.lowHealthTrigger == roundInput.actionId) {
            invoker.SetLowHealthActionAsTriggered();
        }
        
        return true;
    }
    
    /// <summary>
    /// Walks the effects backwards because RemoveEffect shrinks the list during the loop. Only Stun
    /// is ticked here, one turn per attempted action, and a positive Stun blocks the action.
    /// Example: Stun 2 blocks two actions and is removed after the second. An effect already at
    /// zero or below only logs an error and stays in the list.
    /// </summary>
    private static bool ReduceStateEffectsOnAction(CreatureGameData invoker, CreatureAttackLogData logs)
    {
        bool allowExecutionOfAction = true;
        
        if (invoker.stateEffects != null) {
            for (int i = invoker.stateEffects.Count - 1; i >= 0; i--) {

                if (invoker.stateEffects[i].duration > 0) {
                
                    switch (invoker.stateEffects[i].type) {
                        // If effect is not on invoker, means can't do anything!
                        case EffectType.Stun:
                            logs.stunned = true;
                            allowExecutionOfAction = false;
                            invoker.stateEffects[i].duration -= 1;
                            break;
                    }
                
                    if (invoker.stateEffects[i].duration <= 0) {
                        invoker.RemoveEffect(invoker.stateEffects[i].uniqueId);
                    }
                } else {
                    Debug.LogError("should have value");
                }
            }
        }

        return allowExecutionOfAction;
    }

    /// <summary>
    /// Living creatures, fastest first. OrderByDescending is a stable sort, so creatures with equal
    /// speed keep their order from the creatures list.
    /// </summary>
    public static List<CreatureGameData> GetTurnQueueForRound(List<CreatureGameData> creatures)
    {
        return creatures.Where(creature => creature.IsAlive == true).OrderByDescending(i => i.Metadata.GetSpeed()).ToList();
    }

    /// <summary>
    /// Creates effect.value creatures of the first listed spawn id at the invoker's level. Their
    /// build ids join "spawn", the invoker id, the round and the loop index: invoker c1 in round 3
    /// spawning two gives spawnc130 and spawnc131.
    /// </summary>
    private static void SpawnCreatures(EffectConstruction effect, CreatureGameData invoker, List<CreatureGameData> creatures, CreatureAttackLogData logs, TorvonoRandomizer randomness, CombatAction action, int round, List<UserGameData> users, List<string> turnQueue)
    {
        // Replaced on every spawn effect, so if an ability has several spawn effects only the last
        // one's ids stay in the log.
        logs.spawnedCreatures = new List<string>();
        
        for (int i = 0; i < effect.value; i++)
        {
            CreatureMetadata.CreatureBuildSettings settings = new()
            {
                uniqueId = "spawn" + invoker.Id + round.ToString() + i.ToString(),
                onlyDistributables = false,
                includeDungeonMobs = true,
                prefferedCreatureId = effect.spawnCreatures[0],
                noRandom = true,
                isBot = true,
                prefferedLevel = invoker.Metadata.level
            };
            CreatureMetadata metadata = new(settings);
            
            TeamType team = invoker.Team;
            UserGameData user = invoker.Owner;
            
            // For TargetTeam Other, the new creatures join the opposing team and belong to the
            // first user on that team, which is null when there is no such user.
            if (action.TargetTeam == TeamType.Other)
            {
                team = OppositeTeam(invoker.Team);
                user = users.FirstOrDefault(find => find.TeamType == OppositeTeam(invoker.Team));
            }
            
            CreatureGameData newCreature = new(metadata.id, team, metadata, user);
            creatures.Add(newCreature);
            logs.spawnedCreatures.Add(newCreature.Id);
        }
        
        // The shared turn queue is cleared and refilled in place, sorted by speed over every
        // living creature including the new ones, so the caller's list reference stays valid.
        List<string> replacementQueue = GetTurnQueueForRound(creatures).Select(i => i.Id).ToList();

        turnQueue.Clear();
        turnQueue.AddRange(replacementQueue);
    }

    /// <summary>
    /// Builds one log item per target from the effect's settings and passes it to the matching
    /// SandboxEffectLogic handler. Effect types without a case, such as Spawn, still get a logged
    /// item but no handler call. Each handler also receives the full target list.
    /// </summary>
    private static void ApplyToCreatures(EffectConstruction effect, CreatureGameData invoker, List<CreatureGameData> creatureTargets, CreatureAttackLogData logs, TorvonoRandomizer randomness)
    {
        foreach (var target in creatureTargets)
        {
            CreatureAttackLogDataItem item = new ()
            {
                targetId = target.Id,
                effectType = effect.EffectId,
                effectTurns = effect.turns,
                effectValue = effect.value,
                effectValueType = effect.Format
            };

            switch (effect.EffectId)
            {
                case EffectType.Heal:
                    SandboxEffectLogic.ApplyHeal(target, effect, invoker, creatureTargets, item, randomness);
                    break;
                case EffectType.Damage:
                    SandboxEffectLogic.ApplyDamage(target, effect, invoker, creatureTargets, item, randomness);
                    break;
                case EffectType.Bless:
                    SandboxEffectLogic.ApplyBless(target, effect, invoker, creatureTargets, item);
                    break;
                case EffectType.Curse:
                    SandboxEffectLogic.ApplyCurse(target, effect, invoker, creatureTargets, item);
                    break;
                case EffectType.Deflect:
                    SandboxEffectLogic.ApplyDeflect(target, effect, invoker, creatureTargets, item);
                    break;
                case EffectType.Stealth:
                    SandboxEffectLogic.ApplyStealth(target, effect, invoker, creatureTargets, item);
                    break;
                case EffectType.Stun:
                    SandboxEffectLogic.ApplyStun(target, effect, invoker, creatureTargets, item);
                    break;
                case EffectType.Taunt:
                    SandboxEffectLogic.ApplyTaunt(target, effect, invoker, creatureTargets, item);
                    break;
            }
            
            logs.AddItem(item);
        }
    }

    public static bool IsInvokerStrongAgainst(CharacterType invoker, CharacterType target)
    {
       return invoker.IsStrongAgainst(target.id);
    }

    public static bool IsInvokerWeakAgainst(CharacterType invoker, CharacterType target)
    {
        return invoker.IsWeakAgainst(target.id);
    }

    public static bool IsInvokerFromSameClass(CharacterType invoker, CharacterType target)
    {
        return invoker.IsISame(target);
    }

    /// <summary>
    /// Heal and Damage are instant; every other effect type, Spawn included, counts as a state
    /// effect.
    /// </summary>
    public static bool IsStateEffect(EffectType effect)
    {
        switch (effect)
        {
            case EffectType.Heal:
            case EffectType.Damage:
                return false;
        }
        
        return true;
    }

    /// <summary>
    /// Normalises the decision in place. Returns false only when the invoker id is unknown or, for
    /// a direct attack that needs a new target, no opponent is alive. An empty action becomes a
    /// direct attack with its target cleared.
    /// </summary>
    public static bool ValidateAttackTarget(ContractUserActionInput decision, List<CreatureGameData> creatures)
    {
        CreatureGameData invoker = creatures.FirstOrDefault(find => find.Id == decision.invokerId);
        if (invoker == null)
        {
            Debug.LogError("Data error - no user data!");
            return false;
        }
        
        UserGameData attackUser = invoker.Owner;

        if (string.IsNullOrEmpty(decision.actionId))
        {
            decision.actionId = "direct_attack";
            decision.targetId = "";
        }
        
        // A direct-attack target that is missing, dead or on the invoker's own team is cleared, so
        // the random pick below replaces it.
        if (decision.actionId == "direct_attack"
            && string.IsNullOrEmpty(decision.targetId) == false)
        {
            // Ensure this target is alive.
            CreatureGameData targetCreature = creatures.FirstOrDefault(find => find.Id == decision.targetId);
            if (targetCreature == null
                || targetCreature.IsAlive == false
                || targetCreature.Team == invoker.Team)
            {
                decision.targetId = string.Empty;
            }
        }

        if (decision.actionId == "direct_attack"
            && string.IsNullOrEmpty(decision.targetId) == true)
        {
            // Acquire random target that is alive.
            List<CreatureGameData> creaturesThatAreAlive = creatures.Where(find => find.Team != attackUser.TeamType && find.IsAlive).ToList();
            
            if (creaturesThatAreAlive.Count == 0)
            {
                Debug.LogError("Error - all opponents are dead");
                return false;
            }
            
            // This uses Unity's global RNG, not the seeded TorvonoRandomizer, so random target picks
            // do not repeat for a given seed.
            int rndCreatureNumber = UnityEngine.Random.Range(0, creaturesThatAreAlive.Count);
            decision.targetId = creaturesThatAreAlive[rndCreatureNumber].Id;
        }

        return true;
    }

    /// <summary>
    /// Only ticks Bless and Curse durations. The returned RoundEndStateData is a new object that
    /// this method does not fill.
    /// </summary>
    public static void StartNewRound(List<UserGameData> users, List<CreatureGameData> creatures, TorvonoRandomizer randomness, out RoundEndStateData logs)
    {
        RoundEndStateData logData = new RoundEndStateData();
        
        ReduceStateEffectsOnRoundStart(users, creatures, randomness);

        logs = logData;
    }
    
    public static void OnUsersLockedIn(List<UserGameData> users, List<CreatureGameData> creatures, TorvonoRandomizer randomness, out RoundEndStateData logs, string currentTurn)
    {
        RoundEndStateData logData = new RoundEndStateData();
        
        ReduceStateEffectsOnLockIn(users, creatures, randomness, currentTurn);

        logs = logData;
    }

    /// <summary>
    /// Loops backwards so removals do not skip entries. Bless and Curse lose one turn per round, so
    /// a Curse with 1 turn left is removed at this round start. An effect of any other type whose
    /// duration is already zero or below is also removed here.
    /// </summary>
    private static void ReduceStateEffectsOnRoundStart(List<UserGameData> users, List<CreatureGameData> creatures, TorvonoRandomizer randomness)
    {
        for (int i = 0; i < creatures.Count; i++) {
            CreatureGameData creature = creatures[i];
            
            if (creature.IsAlive == false) {
                continue;
            }
            
            if (creature.stateEffects == null) {
                continue;
            }
            
            for (int stateEffectIndex = creature.stateEffects.Count - 1; stateEffectIndex >= 0; stateEffectIndex--) {
                CreatureGameData.StateEffect effect = creature.stateEffects[stateEffectIndex];

                switch (effect.type)
                {
                    case EffectType.Bless:
                    case EffectType.Curse:
                        effect.duration -= 1;
                        break;
                }

                if (effect.duration <= 0) {
                    creature.RemoveEffect(effect.uniqueId);
                }
            }
        }
    }
    
    /// <summary>
    /// Only the Stealth of the creature whose id equals currentTurn loses a turn, so stealth counts
    /// down on its owner's turns. As on round start, any effect at zero or below is removed.
    /// </summary>
    private static void ReduceStateEffectsOnLockIn(List<UserGameData> users, List<CreatureGameData> creatures, TorvonoRandomizer randomness, string currentTurn)
    {
        for (int i = 0; i < creatures.Count; i++) {
            CreatureGameData creature = creatures[i];
            
            if (creature.IsAlive == false) {
                continue;
            }
            
            if (creature.stateEffects == null) {
                continue;
            }
            
            for (int stateEffectIndex = creature.stateEffects.Count - 1; stateEffectIndex >= 0; stateEffectIndex--) {
                CreatureGameData.StateEffect effect = creature.stateEffects[stateEffectIndex];
                if (effect.type == EffectType.Stealth && creature.Id == currentTurn) {
                    effect.duration -= 1;
                }

                if (effect.duration <= 0) {
                    creature.RemoveEffect(effect.uniqueId);
                }
            }
        }
    }

    /// <summary>
    /// Groups creatures by team, in order of first appearance, and finds the first team whose
    /// members are all dead; the opposite team is reported as the winner. When false is returned,
    /// team is TeamA.
    /// </summary>
    public static bool TeamHasWon(out TeamType team, List<CreatureGameData> creatures)
    {
        List<IGrouping<TeamType, CreatureGameData>> allGroups = creatures.GroupBy(group => group.Team).ToList();

        for (int i = 0; i < allGroups.Count; i++) {
            List<CreatureGameData> aliveTeam = allGroups[i].ToList();
            int creaturesDead = 0;

            for (int a = 0; a < aliveTeam.Count; a++) {
                if (aliveTeam[a].IsAlive == false) {
                    creaturesDead += 1;
                }
            }

            if (creaturesDead >= aliveTeam.Count) {
                team = OppositeTeam(allGroups[i].Key);
                return true;
            }
        }

        team = TeamType.TeamA;
        return false;
    }

    /// <summary>
    /// Only TeamA and TeamB swap; any other team value maps to TeamA.
    /// </summary>
    public static TeamType OppositeTeam(TeamType teamType)
    {
        switch (teamType) {
            case TeamType.TeamA:
                return TeamType.TeamB;
            case TeamType.TeamB:
                return TeamType.TeamA;
        }
        
        return TeamType.TeamA;
    }

    [Serializable]
    public class QuickGameModeMetadata
    {
        public bool isDungeon;
        public int bracket;
        public int dungeon;
    }

    /// <summary>
    /// Outside dungeons no experience is given. Dungeon experience is the bracket's value for this
    /// dungeon divided by the dungeon's predefined tile count, then by the opponent count, then by
    /// the own team size, rounding up at each step. Example: 100 exp, 4 tiles, 3 opponents, 2 own
    /// gives 25, then 9, then 5.
    /// </summary>
    public static int GetTargetExperience(CreatureGameData receiver, CreatureGameData source, int ownTeamSize, int opponentTeamSize, bool isDungeon, int bracket, int dungeon)
    {
        if (!isDungeon) {
            return 0;
        }

        int tilesAmount = Database.Sandbox.ActiveDungeon.config.DungeonsList[dungeon].predefinedTiles.Count;
        return Mathf.CeilToInt(Mathf.Ceil(Mathf.Ceil((float)Database.Sandbox.DungeonBrackets[bracket].exp[dungeon] / tilesAmount) / opponentTeamSize) / ownTeamSize);
    }
    
    /// <summary>
    /// Scales damage by 100 / (100 + defense), rounded up. Example: 50 damage against defense 25
    /// gives 40; defense 0 or below counts as 1, so 50 damage gives ceil(49.5) = 50.
    /// </summary>
    public static int CalculateDamage(int damage, int defense)
    {
        // Damage zero division.
        if (defense == 0 || defense < 0) {
            defense = 1;
        }
        
        return Mathf.CeilToInt(damage * (100f / (100f + defense)));
    }

    /// <summary>
    /// Each dead opponent not yet marked expExtracted gets marked, so repeated calls pay for each
    /// kill only once, and every counted own creature gains one GetTargetExperience share for it.
    /// The isDungeon argument decides which own creatures are counted, while settings.isDungeon
    /// decides whether any experience is paid. The opponent count is every creature not counted as
    /// own.
    /// </summary>
    public static void CalculateExperience(List<CreatureGameData> creatures, bool isDungeon, QuickGameModeMetadata settings, TeamType team = TeamType.TeamA)
    {
        List<CreatureGameData> playerCreatures = null;

        if (isDungeon == false) {
            playerCreatures = creatures.Where(find => find.Team == team).ToList(); // Include dead creatures to get 0 exp instead of full exp.
        } else {
            playerCreatures = creatures.Where(find => find.Team == team && find.IsAlive == true).ToList();
        }

        int ownTeamSize = playerCreatures.Count;
        int opponentTeamSize = creatures.Count - ownTeamSize;

        for (int i = 0; i < creatures.Count; i++) {
            if (creatures[i].IsAlive == false && creatures[i].Team == OppositeTeam(team) && creatures[i].expExtracted == false) {
                creatures[i].expExtracted = true;

                for (int a = 0; a < playerCreatures.Count; a++) {
                    int getAmount = GetTargetExperience(playerCreatures[a], creatures[i], ownTeamSize, opponentTeamSize, settings.isDungeon, settings.bracket, settings.dungeon);
                    playerCreatures[a].receivedExperience += getAmount;
                }
            }
        }
    }
}

/// <summary>
/// Seeded wrapper over System.Random: the same seed with the same order of calls replays the same
/// rolls. Next excludes max, so Next(5, 20) gives 5 to 19.
/// </summary>
[Serializable]
public class TorvonoRandomizer
{
    public System.Random random;

    public TorvonoRandomizer(int seed)
    {
        random = new System.Random(seed);
    }

    public int Next(int min, int max)
    {
        return random.Next(min, max);
    }
}
