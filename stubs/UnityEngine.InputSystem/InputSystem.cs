// Stand-in for Unity's Input System package: actions bound to keyboard controls the host presses, and a host-set pointer.
using System;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    /// <summary>While enabled, a host key press whose control path matches the binding raises performed.</summary>
    public sealed class InputAction
    {
        public struct CallbackContext
        {
            public InputAction action { get; internal set; }
        }

        private readonly string binding;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            this.type = type;
            this.binding = binding;
        }

        public string name { get; }
        public InputActionType type { get; }
        public bool enabled { get; private set; }
        public event Action<CallbackContext> performed;

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            EngineHost.KeyPressed += OnKey;
        }

        public void Disable()
        {
            if (!enabled) return;
            enabled = false;
            EngineHost.KeyPressed -= OnKey;
        }

        private void OnKey(string key)
        {
            if (string.Equals(binding, "<Keyboard>/" + key, StringComparison.OrdinalIgnoreCase))
                performed?.Invoke(new CallbackContext { action = this });
        }
    }

    public class Vector2Control
    {
        /// <summary>Host side: the value the control reads.</summary>
        public Vector2 value { get; set; }
        public Vector2 ReadValue() => value;
    }

    public class Pointer
    {
        /// <summary>The one pointer; the host sets Pointer.current.position.value.</summary>
        public static Pointer current { get; } = new Pointer();
        public Vector2Control position { get; } = new Vector2Control();
    }
}
