/// <summary>
/// The lowercased name is also the effect's localization key.
/// </summary>
public enum EffectType
{
    None,
    Damage,
    Heal,
    Stun,
    Curse,
    Bless,
    Deflect,
    Stealth,
    Taunt,
    Spawn
}
