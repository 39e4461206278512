using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions, in the shape of an Input System generated wrapper: one map,
/// "TorvonoActionMap", with the pointer position, the world click and the cart booster.
/// </summary>
public class TorvonoInputActions
{
    public TorvonoActionMapActions TorvonoActionMap { get; }

    public TorvonoInputActions()
    {
        TorvonoActionMap = new TorvonoActionMapActions();
    }

    public class TorvonoActionMapActions
    {
        public InputAction Point { get; } = new InputAction("Point");
        public InputAction WorldClick { get; } = new InputAction("WorldClick");
        public InputAction CartBooster { get; } = new InputAction("CartBooster");

        public void Enable()
        {
            Point.Enable();
            WorldClick.Enable();
        }
    }
}
