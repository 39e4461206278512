/// <summary>
/// A combat side: TeamA is the player's, TeamB the opponent's. The same enum names the side an
/// ability targets, seen from its invoker: Same, Self and Friends are the invoker's own side (as
/// TeamA is the player's), Other the opposing one.
/// </summary>
public enum TeamType
{
    TeamA,
    TeamB,
    Same = TeamA,
    Self = TeamA,
    Friends = TeamA,
    Other = TeamB
}
