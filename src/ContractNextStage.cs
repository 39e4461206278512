/*
 * Serializable payload carrying a stage number and a list of creature metadata.
 */
using System.Collections.Generic;

[System.Serializable]
public class ContractNextStage : ContractBase
{
   public int stage;
   public List<CreatureMetadata> creatures;
}
