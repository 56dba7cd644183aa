using Microsoft.Xna.Framework.Input;

namespace SuperHyperCube.Structure
{
    /// <summary>
    /// Represents a gamepad button state at a given time.
    /// </summary>
    public struct GamePadButtonState
    {
        public readonly ButtonAction State;

        internal GamePadButtonState(ButtonState current, GamePadButtonState lastState)
        {
            // The previous frame's state must be passed in, or every hold reads as a fresh
            // Pressed.
            State = lastState.State.NextState(current);
        }
    }
}
