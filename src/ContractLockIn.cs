/// <summary>
/// Payload pairing a player id, round and turn with one chosen action.
/// </summary>
public class ContractLockIn:ContractBase
{
   public string playerId;
   public int round;
   public int turn;
   public ContractUserActionInput action;
}
