using System;

/// <summary>
/// A recorded match, kept as a replay file.
/// </summary>
[Serializable]
public class CombatData
{
    public ContractInitData initData;
    public long timestamp;
}
