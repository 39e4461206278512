/// <summary>
/// Serializable record of one action: invoker, action and target ids, plus a lock-in flag.
/// </summary>
[System.Serializable]
public class ContractUserActionInput
{
   public string invokerId;
   public string actionId;
   public string targetId;
   public bool isLockedIn;
}
