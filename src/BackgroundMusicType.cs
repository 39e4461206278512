/// <summary>
/// Kinds of background music, including a None value.
/// </summary>
public enum BackgroundMusicType
{
    None,
    Lobby,
    DungeonViewBackground,
    Loading,
    CharacterBackground
}
