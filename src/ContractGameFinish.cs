/*
 * Serializable end-of-game payload with winner and loser ids, creature data and reward items.
 */
using System.Collections.Generic;

[System.Serializable]
public class ContractGameFinish : ContractBase
{
   public string winnerId;
   public string looserId;
   public List<CreatureGameData> creatures;
   public List<Item> rewards;
}
