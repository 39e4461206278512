/*
 * Builds the enemy roster for one stage of the selected dungeon. It reads the predefined tile by
 * dungeon and stage index, the enemy level for the chosen bracket, and a random enemy count. On a
 * boss stage the boss fills one of those slots, goes first in the list and gets speed 500. Each
 * other slot draws a character from the tile's custom enemies or, when there are none, from the
 * dungeon's shared enemy list, with speed 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class SandboxDungeonLogic
{
	public static List<CreatureMetadata> GetDungeonCreatures(GameModeSettings settings, int stageIndex, TorvonoRandomizer randomizer)
	{
		List<CreatureMetadata> creatures = new List<CreatureMetadata>();

		DungeonInfoPredefined predefined = settings.Dungeon.DungeonsList[settings.dungeonDungeonIndex].predefinedTiles[stageIndex];

		string bossId = predefined.boss;
		bool isBossStage = string.IsNullOrEmpty(bossId) == false;

		int enemyLevel = predefined.bracketLevels[settings.dungeonBracketIndex];

		TorvonoData[] bracketEnemies = predefined.CustomEnemies;

		bool optionalList = (bracketEnemies != null && bracketEnemies.Length > 0);

        // Next excludes maxEnemies, so the count runs from minEnemies to maxEnemies - 1.
        int enemies = randomizer.Next(predefined.minEnemies, predefined.maxEnemies);

		if (isBossStage)
		{
			// The boss uses up one slot: with min 2 and max 5 the draw is 2 to 4, giving the boss
			// plus 1 to 3 regular enemies.
			enemies--;

			CreatureMetadata enemy0 = new CreatureMetadata(new CreatureMetadata.CreatureBuildSettings()
			{
				prefferedCreatureId = bossId,
				uniqueId = Guid.NewGuid().ToString(),
				noRandom = true,
				isBot = true
			});

		    enemy0.level = enemyLevel;
		    enemy0.evolution = 1;
		    enemy0.isBoss = true;
		    enemy0.isBot = true;
		    // The name shows the bracket level, for example "BOSS LEVEL 12".
		    enemy0.name = string.Format("BOSS LEVEL {0}", enemy0.level);
		    enemy0.stats.speed = 500;
		    enemy0.attributes = new CreatureMetadata.Attribute[4];
		    creatures.Add(enemy0);
		}

		for (int i = 0; i < enemies; i++)
		{
		    // The pool is rebuilt for every slot with the same contents, so each pick is an
		    // independent draw with repeats allowed.
		    List<TorvonoData> enemiesPool = new List<TorvonoData>();

		    if (optionalList)
		    {
			    for (int j = 0; j < bracketEnemies.Length; j++)
			    {
				    enemiesPool.Add(bracketEnemies[j]);
			    }
		    }
		    else
		    {
			    for (int j = 0; j < settings.Dungeon.enemies.Count; j++)
			    {
				    enemiesPool.Add(Database.Characters.GetCharacter(settings.Dungeon.enemies[j]));
			    }
		    }

		    // The upper bound is exclusive, so every pool index can be drawn; the pool must not be
		    // empty.
		    TorvonoData currentEnemy = enemiesPool[randomizer.Next(0, enemiesPool.Count)];

		    CreatureMetadata enemy = new CreatureMetadata(new CreatureMetadata.CreatureBuildSettings()
		    {
			    includeDungeonMobs = true,
			    onlyDistributables = false,
			    prefferedCreatureId = currentEnemy.id,
			    uniqueId = Guid.NewGuid().ToString(),
			    noRandom = true,
			    isBot = true
		    });

		    enemy.level = enemyLevel;
		    enemy.evolution = 1;
		    enemy.isBoss = false;
		    enemy.isBot = true;
            enemy.stats.speed = 1;
		    enemy.attributes = new CreatureMetadata.Attribute[4];
		    creatures.Add(enemy);
		}

		return creatures;
	}
}
