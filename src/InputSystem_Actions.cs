/*
 * Builds the game's Player action map in code: seven actions, each bound to keyboard or mouse
 * controls and to gamepad controls. Move reads two 2DVector composites (WASD and the arrow keys)
 * plus the left stick. Enable and Disable on the outer class pass to PlayerActions, which switches
 * every action in its All list. Scripts subscribe to an action's performed and canceled events,
 * and nothing reaches them until Enable has been called.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions, as generated from the input actions asset: the Player map.
/// </summary>
public class InputSystem_Actions
{
    public PlayerActions Player { get; } = new PlayerActions();

    public void Enable() => Player.Enable();
    public void Disable() => Player.Disable();

    public class PlayerActions
    {
        /// <summary>
        /// Move and Look keep the default Value type and report each change; the Button actions
        /// report a press once, then its release.
        /// </summary>
        public InputAction Move { get; } = new InputAction("Move");
        public InputAction Look { get; } = new InputAction("Look");
        public InputAction Attack { get; } = new InputAction("Attack", InputActionType.Button);
        public InputAction Interact { get; } = new InputAction("Interact", InputActionType.Button);
        public InputAction Sprint { get; } = new InputAction("Sprint", InputActionType.Button);
        public InputAction Mask { get; } = new InputAction("Mask", InputActionType.Button);
        public InputAction Pause { get; } = new InputAction("Pause", InputActionType.Button);

        public PlayerActions()
        {
            // Holding two keys of a composite gives a normalized vector: W with D reads (0.71,
            // 0.71), not (1, 1).
            Move.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w").With("Down", "<Keyboard>/s")
                .With("Left", "<Keyboard>/a").With("Right", "<Keyboard>/d");
            Move.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/upArrow").With("Down", "<Keyboard>/downArrow")
                .With("Left", "<Keyboard>/leftArrow").With("Right", "<Keyboard>/rightArrow");
            Move.AddBinding("<Gamepad>/leftStick");
            Look.AddBinding("<Mouse>/delta");
            Look.AddBinding("<Gamepad>/rightStick");
            Attack.AddBinding("<Mouse>/leftButton");
            Attack.AddBinding("<Gamepad>/buttonWest");
            Interact.AddBinding("<Keyboard>/e");
            Interact.AddBinding("<Gamepad>/buttonNorth");
            Sprint.AddBinding("<Keyboard>/leftShift");
            Sprint.AddBinding("<Gamepad>/leftStickPress");
            Mask.AddBinding("<Keyboard>/q");
            Mask.AddBinding("<Gamepad>/leftShoulder");
            Pause.AddBinding("<Keyboard>/escape");
            Pause.AddBinding("<Gamepad>/start");
        }

        /// <summary>
        /// All builds a new array on each read, and an action missing from it is never enabled.
        /// </summary>
        InputAction[] All => new[] { Move, Look, Attack, Interact, Sprint, Mask, Pause };

        public void Enable() { foreach (var a in All) a.Enable(); }
        public void Disable() { foreach (var a in All) a.Disable(); }
    }
}
