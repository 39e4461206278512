/// <summary>
/// The stat an effect's percentage is taken from. The damage stat is the creature's base damage.
/// </summary>
public enum AbilityStat
{
    Damage,
    Hitpoints,
    BaseDamage = Damage
}
