/// <summary>
/// How an effect's value is read. A plain value is the flat amount itself.
/// </summary>
public enum EffectValueType
{
    Value,
    Flat = Value,
    PercentageOfTarget,
    PercentageOfInvoker
}
