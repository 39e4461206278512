using System.Collections.Generic;

/// <summary>
/// What a replay needs besides its start data: the decisions of each turn and the creatures the
/// match generated.
/// </summary>
public static class ReplayData
{
    public static List<ContractUserDecisions> DecisionInitData;
    public static List<CreatureMetadata> GeneratedCreatureData;
}
