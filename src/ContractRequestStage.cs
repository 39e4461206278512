/// <summary>
/// Payload carrying only a stage number on top of the inherited timestamp.
/// </summary>
public class ContractRequestStage : ContractBase
{
   public int stage;
}
