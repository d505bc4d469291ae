// Stand-in for the Unity engine: the Input System's InputAction and Mouse.current.delta. The host
// performs actions by control path through EngineHost.Press and sets the delta through
// EngineHost.Look.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputAction : IDisposable
    {
        internal static readonly List<InputAction> all = new List<InputAction>();
        readonly string binding;

        /// <summary>
        /// Unlike the Input System's CallbackContext, this one is empty: it offers no ReadValue,
        /// phase or control.
        /// </summary>
        public struct CallbackContext
        {
        }

        public InputAction(string name = null, string binding = null)
        {
            this.binding = binding;
        }

        public bool enabled { get; private set; }
        public event Action<CallbackContext> performed;

        public void Enable()
        {
            enabled = true;
            if (!all.Contains(this)) all.Add(this);
        }

        public void Dispose()
        {
            enabled = false;
            all.Remove(this);
        }

        internal static void Perform(string binding)
        {
            foreach (InputAction action in all.Where(a => a.enabled && a.binding == binding).ToList())
            {
                try
                {
                    action.performed?.Invoke(new CallbackContext());
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }
    }

    public class Vector2Control
    {
        internal Vector2 value;
        public Vector2 ReadValue() => value;
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public Vector2Control delta { get; } = new Vector2Control();
    }
}
