using System;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Game-wide pointer input: where the pointer is and when the world is clicked.
/// </summary>
public static class GlobalInputManager
{
    public static event Action<InputAction.CallbackContext> WorldClick;

    static GlobalInputManager()
    {
        TorvonoInputActions.TorvonoActionMapActions map = InputHandler.torvonoActions.TorvonoActionMap;
        map.WorldClick.performed += context => WorldClick?.Invoke(context);
        map.Enable();
    }

    public static Vector3 GetScreenPosition()
    {
        return InputHandler.torvonoActions.TorvonoActionMap.Point.ReadValue<Vector2>();
    }
}
