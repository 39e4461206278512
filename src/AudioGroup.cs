/// <summary>
/// Sound categories: background music, effects and ambiance.
/// </summary>
public enum AudioGroup
{
    Background,
    Effect,
    Ambiance
}
