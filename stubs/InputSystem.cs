// Stand-in for the Input System package (UnityEngine.InputSystem): actions bound to control
// paths, with 1DAxis and 2DVector composites and the scale processor. The host moves the
// devices' controls with InputSystem.Set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button }

    public abstract class InputControl
    {
        public string name { get; protected set; }
    }

    sealed class Control : InputControl
    {
        public Control(string path) => name = path.Substring(path.LastIndexOf('/') + 1);
    }

    /// <summary>Host side: the devices' controls.</summary>
    public static class InputSystem
    {
        static readonly Dictionary<string, Vector2> values = new Dictionary<string, Vector2>();
        internal static readonly List<InputAction> actions = new List<InputAction>();

        internal static Vector2 Read(string path) => values.TryGetValue(path, out var v) ? v : Vector2.zero;

        /// <summary>A button or axis control changes, e.g. "&lt;Keyboard&gt;/space" to 1 then 0.</summary>
        public static void Set(string controlPath, float value) => Set(controlPath, new Vector2(value, 0f));

        /// <summary>A stick or pointer-delta control changes.</summary>
        public static void Set(string controlPath, Vector2 value)
        {
            values[controlPath] = value;
            foreach (var a in actions.ToList()) a.Changed(controlPath);
        }

        internal static void Clear()
        {
            values.Clear();
            actions.Clear();
        }
    }

    /// <summary>One binding, or a composite whose parts each name a control.</summary>
    sealed class Binding
    {
        public string composite;
        public readonly List<(string part, string path)> parts = new List<(string, string)>();
        public float scale = 1f;

        public IEnumerable<string> Paths => parts.Select(p => p.path);
        public bool Actuated => Paths.Any(p => InputSystem.Read(p).sqrMagnitude > 0f);

        float Part(string name) => parts.Where(p => p.part == name).Select(p => InputSystem.Read(p.path).x).DefaultIfEmpty(0f).Max();

        public Vector2 Value()
        {
            Vector2 v;
            if (composite == "1DAxis") v = new Vector2(Part("Positive") - Part("Negative"), 0f);
            else if (composite == "2DVector") v = new Vector2(Part("Right") - Part("Left"), Part("Up") - Part("Down")).normalized;
            else v = InputSystem.Read(parts[0].path);
            return v * scale;
        }
    }

    public sealed class InputAction
    {
        readonly InputActionType type;
        internal readonly List<Binding> bindings = new List<Binding>();
        bool enabled, actuated;
        Vector2 value;

        public string name { get; }
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction(string name = null, InputActionType type = default)
        {
            this.name = name;
            this.type = type;
        }

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            InputSystem.actions.Add(this);
        }

        /// <summary>Disabling an action mid-press cancels it.</summary>
        public void Disable()
        {
            if (!enabled) return;
            enabled = false;
            InputSystem.actions.Remove(this);
            if (actuated) Cancel(null);
        }

        internal void Changed(string path)
        {
            var binding = bindings.FirstOrDefault(b => b.Paths.Contains(path));
            if (binding == null) return;
            bool wasActuated = actuated;
            var driver = binding.Actuated ? binding : bindings.FirstOrDefault(b => b.Actuated);
            actuated = driver != null;
            if (!actuated) { if (wasActuated) Cancel(new Control(path)); return; }
            // A Button action here performs on any nonzero value and cancels only when every bound
            // control reads 0. The Input System uses a press point, 0.5 by default, and a lower
            // release threshold.
            if (type == InputActionType.Button && wasActuated) return;
            var control = InputSystem.Read(path).sqrMagnitude > 0f ? path : driver.Paths.First(p => InputSystem.Read(p).sqrMagnitude > 0f);
            value = driver.Value();
            performed?.Invoke(new CallbackContext(new Control(control), value));
        }

        void Cancel(InputControl control)
        {
            actuated = false;
            value = Vector2.zero;
            canceled?.Invoke(new CallbackContext(control, Vector2.zero));
        }

        public struct CallbackContext
        {
            readonly Vector2 value;

            internal CallbackContext(InputControl control, Vector2 value)
            {
                this.control = control;
                this.value = value;
            }

            public InputControl control { get; }

            /// <summary>A float reads the first axis; a Vector2 both.</summary>
            public TValue ReadValue<TValue>() where TValue : struct
            {
                if (typeof(TValue) == typeof(float)) return (TValue)(object)value.x;
                if (typeof(TValue) == typeof(Vector2)) return (TValue)(object)value;
                // Any other type gives default here, where the Input System throws an
                // InvalidOperationException for a type the control does not produce.
                return default;
            }
        }
    }

    public static class InputActionSetupExtensions
    {
        public static BindingSyntax AddBinding(this InputAction action, string path)
        {
            var b = new Binding();
            b.parts.Add((null, path));
            action.bindings.Add(b);
            return new BindingSyntax(b);
        }

        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite)
        {
            var b = new Binding { composite = composite };
            action.bindings.Add(b);
            return new CompositeSyntax(b);
        }

        public struct BindingSyntax
        {
            readonly Binding binding;
            internal BindingSyntax(Binding binding) => this.binding = binding;

            /// <summary>Only scale(factor=F) is known.</summary>
            public BindingSyntax WithProcessor(string processor)
            {
                // Other processor strings are skipped silently here, while the Input System
                // applies each processor named in the string.
                if (processor.StartsWith("scale(factor="))
                    binding.scale *= float.Parse(processor.Substring(13).TrimEnd(')'), CultureInfo.InvariantCulture);
                return this;
            }
        }

        public struct CompositeSyntax
        {
            readonly Binding binding;
            internal CompositeSyntax(Binding binding) => this.binding = binding;

            public CompositeSyntax With(string name, string binding)
            {
                this.binding.parts.Add((name, binding));
                return this;
            }
        }
    }
}
