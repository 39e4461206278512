/*
 * Fills a ContractUserActionInput with a bot's move for the current creature: the invoker, an
 * action id, a target and the lock-in flag. AutopickTarget sends BotLevel 0 to EasyBot and every
 * other level to HardBot, and SmartPickForUser always goes to HardBot. Both strategies first
 * settle which ability applies. The creature's own ability is replaced by the character's
 * low-health action when that trigger is due and its server stats have one. Allies and enemies are
 * gathered alive and not stealthed. Bosses always use the ability; other creatures fall back to
 * "direct_attack" on an enemy when the ability is not ready, or in HardBot when it is not judged
 * worth using.
 */
using System.Collections.Generic;
using System.Linq;

public static class SandboxBotLogic
{
	/// <summary>
	/// Chooses the strategy from the owning user's bot level, so a user with a nonzero level, such
	/// as 1 or 2, gets the same HardBot logic.
	/// </summary>
	public static void AutopickTarget(UserGameData user, CreatureGameData current, List<CreatureGameData> creatures, ContractUserActionInput userRoundInputs)
	{
	    if (user.Metadata.BotLevel == 0)
	    {
	        EasyBot(user, current, creatures, userRoundInputs);
	    }
	    else
	    {
	        HardBot(user, current, creatures, userRoundInputs);
	    }
	}

  /// <summary>
  /// Always uses the hard strategy, whatever the user's BotLevel is.
  /// </summary>
  public static void SmartPickForUser(UserGameData user, CreatureGameData current, List<CreatureGameData> creatures, ContractUserActionInput userRoundInputs) {
    HardBot(user, current, creatures, userRoundInputs);
  }

	/// <summary>
	/// Uses the ability as soon as it is charged and targets at random; otherwise it hits a random
	/// enemy.
	/// </summary>
	private static void EasyBot(UserGameData user, CreatureGameData current, List<CreatureGameData> creatures, ContractUserActionInput userRoundInputs)
	{
	    List<CreatureGameData> myCreatures = creatures.Where(find =>
	    {
	        // Stealthed allies are left out as well, so they can never be chosen as targets for
	        // same-team abilities.
	        return find.Team == user.TeamType && find.IsAlive && find.HasEffect(EffectType.Stealth) == false;
	    }).ToList();

	    List<CreatureGameData> availableCreatures = creatures.Where(find =>
	    {
	        return find.Team != user.TeamType && find.IsAlive && find.HasEffect(EffectType.Stealth) == false;
	    }).ToList();

	    // A shuffle by random keys; health plays no part in the order.
	    List<CreatureGameData> shuffledAvailableCreatures = availableCreatures.OrderBy(order =>
	    {
	        return UnityEngine.Random.Range(0, 1000);
	    }).ToList();

	    // This low-health swap matches HardBot's, so both strategies judge readiness against the
	    // same action's TurnsCost.
	    CombatAction ultimate = current.Metadata.AbilityData;

	    TorvonoData data = Database.Characters.GetCharacter(current.Metadata.BodyId);

	    if (current.ShouldTriggerLowHealthAbility && data.serverStats.hasLowHealthTrigger)
	    {
		    ultimate = Database.Characters.GetCombatAction(data.serverStats.lowHealthTrigger);
	    }

	    // Bosses skip the turn check. For others, turnsAmount 2 against a TurnsCost of 3 falls
	    // through to a direct attack.
	    if (current.IsBoss || current.turnsAmount >= ultimate.TurnsCost)
	    {
	        // Attack
	        userRoundInputs.invokerId = current.Id;
	        userRoundInputs.actionId = ultimate.serverData.id;
	        // The ability is locked in before the selectability check, so a non-selectable ability
	        // returns here with no target written by this method.
	        userRoundInputs.isLockedIn = true;

            if (ultimate.IsSelectable() == false)
                return;

	        if (ultimate.TargetTeam == TeamType.Same)
	        {
	            // The upper bound is exclusive for integer Random.Range, so any ally may be chosen.
	            int random = UnityEngine.Random.Range(0, myCreatures.Count);
	            // This needs at least one visible, living ally in myCreatures.
	            userRoundInputs.targetId = myCreatures[random].Id;
	        }
	        else
	        {
	            TeamType oppositeTeam = SandboxLogic.OppositeTeam(user.TeamType);

	            int random = UnityEngine.Random.Range(0, availableCreatures.Count);
	            userRoundInputs.targetId = availableCreatures[random].Id;
	        }
	    }
	    else
	    {
	        // Direct attack
	        userRoundInputs.invokerId = current.Id;
	        userRoundInputs.actionId = "direct_attack";

	        // The first element of the randomly ordered list is a uniformly random visible enemy;
	        // at least one must exist.
	        userRoundInputs.targetId = shuffledAvailableCreatures[0].Id;
	        userRoundInputs.isLockedIn = true;
	    }
	}

	/// <summary>
	/// Judges whether the ability is worth using, picks the target by the ability's first effect,
	/// and direct-attacks the most exposed enemy otherwise.
	/// </summary>
	private static void HardBot(UserGameData user, CreatureGameData current, List<CreatureGameData> creatures, ContractUserActionInput userRoundInputs)
	{
	    CombatAction ultimate = current.Metadata.AbilityData;

	    TorvonoData data = Database.Characters.GetCharacter(current.Metadata.BodyId);

	    if (current.ShouldTriggerLowHealthAbility && data.serverStats.hasLowHealthTrigger)
	    {
		    ultimate = Database.Characters.GetCombatAction(data.serverStats.lowHealthTrigger);
	    }

	    // Allies are sorted by current hitpoints with random tie-breaks, so index 0 is the ally
	    // with the fewest absolute hitpoints, not the lowest percentage.
	    List<CreatureGameData> myCreatures = creatures.Where(find =>
	    {
	        return find.Team == user.TeamType && find.IsAlive && find.HasEffect(EffectType.Stealth) == false;
	    }).OrderBy(order =>
	    {
	        return order.Hitpoints;
	    }).ThenBy(order =>
	    {
	        return UnityEngine.Random.Range(0, 1000);
	    }).ToList();

	    List<CreatureGameData> availableCreatures = creatures.Where(find =>
	    {
	        return find.Team != user.TeamType && find.IsAlive && find.HasEffect(EffectType.Stealth) == false;
	    }).ToList();

	    // OrderByDescending on a bool puts true first, so any cursed enemy leads; for example, a
	    // cursed enemy at 300 HP comes before an uncursed one at 50.
	    List<CreatureGameData> availableCreaturesOrderedByWeakest = availableCreatures.OrderByDescending(order =>
	    {
	        return order.IsCursed();
	    }).ThenBy(order =>
	    {
	        return order.Hitpoints;
	    }).ThenBy(order =>
	    {
	        return UnityEngine.Random.Range(0, 1000);
	    }).ToList();

	    bool isAbilityAvailable = current.turnsAmount >= ultimate.TurnsCost;

	    // 1 - Decide creature
	    bool isCreatureTarget = ultimate.TargetTeam == TeamType.Same;

	    // 2 - Evaluate is worth using ability

	    bool isWorthIt = false;

	    // Only the first effect of the ability is weighed. Effect types not listed here leave
	    // isWorthIt false, so a non-boss then direct-attacks.
	    switch (ultimate.serverData.effects[0].EffectId)
	    {
		    case EffectType.Bless:
		    {
			    isWorthIt = true;
			    break;
		    }
		    case EffectType.Stealth:
		    {
			    isWorthIt = true;
			    break;
		    }
		    case EffectType.Taunt:
		    {
			    isWorthIt = true;
			    break;
		    }
		    case EffectType.Deflect:
		    {
			    isWorthIt = true;
			    break;
		    }
		    case EffectType.Stun:
		    {
			    isWorthIt = true;
			    break;
		    }
		    case EffectType.Curse:
		    {
			    isWorthIt = true;
			    break;
		    }
		    case EffectType.Heal:
		    {
			    // Area heal is worth it once two or more allies are at or below 85% of their
			    // own maximum hitpoints; for example, a max of 200 gives a cutoff of 170.
			    if (ultimate.TargetType == TargetType.All)
			    {
				    int amount = 0;

				    for (int i = 0; i < myCreatures.Count; i++)
				    {
					    int maxHp = UnityEngine.Mathf.CeilToInt(myCreatures[i].Metadata.GetHitpoints() * 0.85f);

					    if (myCreatures[i].Hitpoints <= maxHp)
					    {
						    amount++;
					    }
				    }

				    if (amount >= 2)
				    {
					    isWorthIt = true;
				    }
			    }
			    else if (ultimate.TargetType == TargetType.Target)
			    {
				    // A single-target heal is worth it when at least one ally is below 75% health.
				    int amount = 0;

				    for (int i = 0; i < myCreatures.Count; i++)
				    {
					    if (myCreatures[i].HasLessThan75PercentHealth)
					    {
						    amount++;
					    }
				    }

				    if (amount >= 1)
				    {
					    isWorthIt = true;
				    }
			    }
			    else if (ultimate.TargetType == TargetType.Invoker)
			    {
				    // The cutoff is rounded up and the test is strict: a max of 101 gives 76, so
				    // 75 qualifies and 76 does not.
				    int minimumHp = UnityEngine.Mathf.CeilToInt(current.Metadata.GetHitpoints() * 0.75f);
				    isWorthIt = current.Hitpoints < minimumHp;
			    }

			    break;
		    }
		    case EffectType.Damage:
		    {
			    isWorthIt = true;
			    break;
		    }
	    }

	    // A boss enters this branch even when the ability is not charged or not judged worth it.
	    if (current.IsBoss || (isAbilityAvailable && isWorthIt))
	    {
	        // Attack
	        userRoundInputs.invokerId = current.Id;
	        userRoundInputs.actionId = ultimate.serverData.id;
	        userRoundInputs.isLockedIn = true;

            if (ultimate.IsSelectable() == false)
                return;

	        if (isCreatureTarget)
	        {
		        switch (ultimate.serverData.effects[0].EffectId)
		        {
			        case EffectType.Heal:
			        {
						// A boss reaches here without the worth check passing; with no ally under
						// 75% health it heals the ally with the lowest hitpoints.
						CreatureGameData needsHealing = myCreatures.Where(find => find.HasLessThan75PercentHealth).OrderBy(find => find.Hitpoints).FirstOrDefault() ?? myCreatures[0];
						userRoundInputs.targetId = needsHealing.Id;
				        break;
			        }
			        case EffectType.Damage:
			        {
				        // Pick lowest health creature
						CreatureGameData lowestHealth = myCreatures.OrderBy(find => find.Hitpoints).First();
						userRoundInputs.targetId = lowestHealth.Id;
				        break;
			        }
			        default:
			        {
						// Index 0 is the lowest-hitpoint ally because of the sort above.
						userRoundInputs.targetId = myCreatures[0].Id;
				        break;
			        }
		        }

	        }
	        else
	        {
		        switch (ultimate.serverData.effects[0].EffectId)
		        {
			        case EffectType.Stun:
			        {
				        // Pick slowest creature
				        var slowestCreatures = availableCreatures.OrderBy(order => order.Metadata.GetSpeed()).ToList();
						// Ascending speed puts the slowest enemy at index 0.
						userRoundInputs.targetId = slowestCreatures[0].Id;
						break;
			        }
			        case EffectType.Curse:
			        {
				        // Pick last creature
				        userRoundInputs.targetId = availableCreatures[availableCreatures.Count - 1].Id;
						break;
			        }
			        default:
			        {
				        // Pick a random creature
				        int random = UnityEngine.Random.Range(0, availableCreatures.Count);
						userRoundInputs.targetId = availableCreatures[random].Id;
						break;
			        }
		        }
	        }
	    }
	    else
	    {
	        // Direct attack
	        userRoundInputs.invokerId = current.Id;

            userRoundInputs.actionId = "direct_attack";
	        // Uses the cursed-first, lowest-hitpoints ordering, with ties broken at random.
	        userRoundInputs.targetId = availableCreaturesOrderedByWeakest[0].Id;

	        userRoundInputs.isLockedIn = true;
	    }
	}
}
