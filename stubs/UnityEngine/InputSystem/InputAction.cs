// Stand-in for the Input System package's UnityEngine.InputSystem.InputAction: no devices here; the host sets the value and triggers the action.
using System;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        private object currentValue;

        public InputAction(string name = null)
        {
        }

        public bool enabled { get; private set; }

        public event Action<CallbackContext> performed;

        public void Enable()
        {
            enabled = true;
        }

        public void Disable()
        {
            enabled = false;
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            return currentValue is TValue v ? v : default;
        }

        // Host side: the value the action reads from now on (a pointer position, a stick...).
        public void SetValue<TValue>(TValue value) where TValue : struct
        {
            currentValue = value;
        }

        // Host side: the action fires (a click, a key press); an action that is not enabled does nothing.
        public void Trigger()
        {
            if (enabled) performed?.Invoke(new CallbackContext());
        }

        public struct CallbackContext
        {
        }
    }
}
