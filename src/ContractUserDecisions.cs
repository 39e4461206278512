/*
 * Serializable per-turn payload holding round, turn, stage, one round input and creature metadata,
 * plus a nested type for per-user action lists.
 */
using System.Collections.Generic;

[System.Serializable]
public class ContractUserDecisions : ContractBase
{
   [System.Serializable]
   public class ContractUserDecisionsUserData
   {
      public string userId;
      public List<ContractUserActionInput> actions;
   }

   public int round = 0;
   public int turn = 0;
   public ContractUserActionInput roundInput;
   public bool ContainsBoss
   {
      get
      {
         // creatures is not initialised in this class, so it must be set before this property is
         // read.
         for (int i = 0; i < creatures.Count; i++)
         {
            if (creatures[i].isBoss)
            {
               return true;
            }
         }

         return false;
      }
   }
   public int stage;
   public List<CreatureMetadata> creatures;

   public ContractUserDecisions()
   {
      // roundInput is created here, so it is not null after construction, unlike creatures.
      roundInput = new ContractUserActionInput();
   }
}
