/*
 * Serializable setup payload with seed, dungeon indices and flags, replay flag and stage count;
 * users starts as an empty list.
 */
using System.Collections.Generic;


[System.Serializable]
public class ContractInitData : ContractBase
{
   public int seed;
   public bool isDungeon;
   public string dungeonId;
   public int dungeonDungeonIndex;
   public int dungeonBracketIndex;
   public bool isInfinityDungeon;
   public bool isReplay;
   public List<UserMetadata> users = new List<UserMetadata>();
   public int totalStages;
}
