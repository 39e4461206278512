/// <summary>
/// The name is the item's fly-target id; lowercased, it is part of its localization keys.
/// </summary>
public enum ItemType
{
    Unknown,
    PrimaryCurrency,
    SecondaryCurrency,
    Energy,
    TorvonoEgg,
    Experience,
    Gold,
    Gem
}
