/// <summary>
/// Holds the game's one set of input actions.
/// </summary>
public static class InputHandler
{
    public static TorvonoInputActions torvonoActions = new TorvonoInputActions();
}
