/// <summary>
/// Shared base for the contract payloads; timestamp defaults to the string "-1".
/// </summary>
[System.Serializable]
public class ContractBase
{
   public string timestamp = "-1";
}
