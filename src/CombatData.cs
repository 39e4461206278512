using System;
using System.Collections.Generic;

/// <summary>
/// A recorded match, kept as a replay file.
/// </summary>
[Serializable]
public class CombatData
{
    public ContractInitData initData;
    public List<ContractUserDecisions> decisions;
    public ContractGameFinish finishData;
    public long timestamp;
}
