/*
 * Applies one effect of an action to a target and records the result in the log item. Heal and
 * damage turn the effect into an integer amount. That amount is the flat value, or a percentage of
 * the target's or invoker's damage or hitpoints, rounded up. A random 5–19% class adjustment then
 * applies. The state effects add an effect lasting at least one turn and store its unique id.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class SandboxEffectLogic
{
	public static void ApplyHeal(CreatureGameData target, EffectConstruction effect, CreatureGameData invoker, List<CreatureGameData> creatures, CreatureAttackLogDataItem logItem, TorvonoRandomizer randomness)
	{
		int amount = 0;

		// A format or valueTarget not handled below leaves the amount at 0.
		if (effect.Format == EffectValueType.Flat)
		{
			amount = Mathf.CeilToInt(effect.value);
		}
		else if (effect.Format == EffectValueType.PercentageOfTarget)
		{
			switch (effect.valueTarget)
			{
				case AbilityStat.Damage:
				{
					amount = Mathf.CeilToInt(target.Metadata.GetDamage() / 100f * effect.value);
					break;
				}
				case AbilityStat.Hitpoints:
				{
					// For example, 400 max hitpoints with a value of 25 heals 100.
					amount = Mathf.CeilToInt(target.Metadata.GetHitpoints() / 100f * effect.value);
					break;
				}
			}
		}
		else if (effect.Format == EffectValueType.PercentageOfInvoker)
		{
			switch (effect.valueTarget)
			{
				case AbilityStat.Damage:
				{
					amount = Mathf.CeilToInt(invoker.Metadata.GetDamage() / 100f * effect.value);
					break;
				}
				case AbilityStat.Hitpoints:
				{
					amount = Mathf.CeilToInt(invoker.Metadata.GetHitpoints() / 100f * effect.value);
					break;
				}
			}
		}

		// Only a same-class ally other than the invoker gets the bonus; a self-heal never does.
		if (SandboxLogic.IsInvokerFromSameClass(invoker.Metadata.CharacterTypeData, target.Metadata.CharacterTypeData) && target != invoker)
		{
			// Next(5, 20) gives 5 to 19; for an amount of 100 and a multiplier of 12, the bonus is
			// 12 and the total 112.
			int multipler = randomness.Next(5, 20);
			int bonus = Mathf.CeilToInt(amount * (multipler / 100f));
			amount += bonus;
		}

		logItem.effectType = effect.EffectId;
		logItem.baseValue = amount;
		logItem.totalValue = amount;

		target.AddHitpoints(amount);
	}

	public static void ApplyDamage(CreatureGameData target, EffectConstruction effect, CreatureGameData invoker, List<CreatureGameData> creatures, CreatureAttackLogDataItem logItem, TorvonoRandomizer randomness)
	{
		int damage = 0;
		int totalDamage = 0;

		if (effect.Format == EffectValueType.Flat)
		{
			totalDamage = Mathf.CeilToInt(effect.value);
		}
		else if (effect.Format == EffectValueType.PercentageOfTarget)
		{
			switch (effect.valueTarget)
			{
				case AbilityStat.Damage:
				{
					// This case uses the target's own base damage against its own defense.
					int rawDamage = SandboxLogic.CalculateDamage(target.GetBaseDamage(), target.Metadata.GetDefense());
					totalDamage = Mathf.CeilToInt(rawDamage / 100f * effect.value);

					break;
				}
				case AbilityStat.Hitpoints:
				{
					totalDamage = Mathf.CeilToInt(target.Metadata.GetHitpoints() / 100f * effect.value);
					break;
				}
			}
		}
		else if (effect.Format == EffectValueType.PercentageOfInvoker)
		{
			switch (effect.valueTarget)
			{
				case AbilityStat.Damage:
				{
					int rawDamage = SandboxLogic.CalculateDamage(invoker.GetBaseDamage(), target.Metadata.GetDefense());
					totalDamage = Mathf.CeilToInt(rawDamage / 100f * effect.value);
					break;
				}
				case AbilityStat.Hitpoints:
				{
					totalDamage = Mathf.CeilToInt(invoker.Metadata.GetHitpoints() / 100f * effect.value);
					break;
				}
			}
		}

		// The strong and weak checks run independently, and each one draws its own random
		// percentage.
		if (SandboxLogic.IsInvokerStrongAgainst(invoker.Metadata.CharacterTypeData, target.Metadata.CharacterTypeData))
		{
			int multiplier = randomness.Next(5, 20);
			int bonus = Mathf.CeilToInt(totalDamage * (multiplier / 100f));

			logItem.damageIsStrong = true;

			totalDamage += bonus;
		}
		if (SandboxLogic.IsInvokerWeakAgainst(invoker.Metadata.CharacterTypeData, target.Metadata.CharacterTypeData))
		{
			int multiplier = randomness.Next(5, 20);
			int reduction = Mathf.CeilToInt(totalDamage * (multiplier / 100f));

			logItem.damageIsWeak = true;

			totalDamage -= reduction;
		}

		// The floor of 1 means every damage effect removes at least one hitpoint, even a flat
		// value of 0.
		totalDamage = Mathf.Max(totalDamage, 1);

		damage += totalDamage;

		logItem.effectType = effect.EffectId;
		// damage starts at 0, so baseValue and totalValue hold the same number.
		logItem.baseValue = totalDamage;
		logItem.totalValue = damage;

		target.RemoveHitpoints(damage);

		// The killing blow is flagged only when this hit leaves the target dead.
		if (target.IsAlive == false)
		{
		    logItem.killingBlow = true;
		}
	}

	public static void ApplyTaunt(CreatureGameData target, EffectConstruction effect, CreatureGameData invoker, List<CreatureGameData> creatures, CreatureAttackLogDataItem logItem)
	{
	    // Zero or negative turns become 1. Taunt and stun pass a value of 0, while the other state
	    // effects pass effect.value.
	    logItem.uniqueEffectId = target.AddStateEffect(EffectType.Taunt, Mathf.Max(effect.turns, 1), 0);
	}

	public static void ApplyStun(CreatureGameData target, EffectConstruction effect, CreatureGameData invoker, List<CreatureGameData> creatures, CreatureAttackLogDataItem logItem)
	{
	    logItem.uniqueEffectId = target.AddStateEffect(EffectType.Stun, Mathf.Max(effect.turns, 1), 0);
	}

	public static void ApplyBless(CreatureGameData target, EffectConstruction effect, CreatureGameData invoker, List<CreatureGameData> creatures, CreatureAttackLogDataItem logItem)
	{
	    logItem.uniqueEffectId = target.AddStateEffect(EffectType.Bless, Mathf.Max(effect.turns, 1), effect.value);
	}

	public static void ApplyCurse(CreatureGameData target, EffectConstruction effect, CreatureGameData invoker, List<CreatureGameData> creatures, CreatureAttackLogDataItem logItem)
	{
	    logItem.uniqueEffectId = target.AddStateEffect(EffectType.Curse, Mathf.Max(effect.turns, 1), effect.value);
	}

	public static void ApplyDeflect(CreatureGameData target, EffectConstruction effect, CreatureGameData invoker, List<CreatureGameData> creatures, CreatureAttackLogDataItem logItem)
	{
	    logItem.uniqueEffectId = target.AddStateEffect(EffectType.Deflect, Mathf.Max(effect.turns, 1), effect.value);
	}

	public static void ApplyStealth(CreatureGameData target, EffectConstruction effect, CreatureGameData invoker, List<CreatureGameData> creatures, CreatureAttackLogDataItem logItem)
	{
	    logItem.uniqueEffectId = target.AddStateEffect(EffectType.Stealth, Mathf.Max(effect.turns, 1), effect.value);
	}
}
