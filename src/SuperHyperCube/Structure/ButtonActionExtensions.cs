using Microsoft.Xna.Framework.Input;

namespace SuperHyperCube.Structure
{
    /// <summary>
    /// Provides methods for <see cref="ButtonAction"/>.
    /// </summary>
    public static class ButtonActionExtensions
    {
        /// <summary>
        /// The threshold for trigger values to count as pressed.
        /// </summary>
        public const float TriggerThreshold = 0.4f;


        /// <summary>
        /// Calculates the next state based on a condition.
        /// </summary>
        /// <param name="last">The last state.</param>
        /// <param name="value">The trigger value.</param>
        /// <returns>The new state based on the value.</returns>
        public static ButtonAction NextState(this ButtonAction last, float value)
        {
            // A value exactly at the threshold counts as pressed.
            return last.NextState(value >= TriggerThreshold);
        }

        /// <summary>
        /// Calculates the next state based on a condition.
        /// </summary>
        /// <param name="last">The last state.</param>
        /// <param name="down">Whether the button is presently pressed.</param>
        /// <returns>The new state based on the value.</returns>
        public static ButtonAction NextState(this ButtonAction last, bool down)
        {
            // Pressed lasts one call and becomes Down while still held. A press right after
            // Released goes straight back to Pressed.
            if (last == ButtonAction.Pressed && down) return ButtonAction.Down;
            if (MathHelper.In(last, ButtonAction.Down, ButtonAction.Pressed) && !down) return ButtonAction.Released;
            if (last == ButtonAction.Released && !down) return ButtonAction.Idle;
            if (MathHelper.In(last, ButtonAction.Idle, ButtonAction.Released) && down) return ButtonAction.Pressed;
            // Reached for Down while held and for Idle while not held, which are the stable
            // states.
            return last;
        }

        /// <summary>
        /// Calculates the next state based on a condition.
        /// </summary>
        /// <param name="old">The old state.</param>
        /// <param name="current">The current state.</param>
        /// <returns>The new state based on the value.</returns>
        public static ButtonAction NextState(this ButtonAction old, ButtonState current)
        {
            // This gives the same transitions as the bool overload. Any unknown value is treated
            // like Idle.
            switch (old)
            {
                #region Released States
                case ButtonAction.Pressed:
                case ButtonAction.Down:
                    return current == ButtonState.Pressed ? ButtonAction.Down : ButtonAction.Released;
                #endregion
                #region Idle States
                case ButtonAction.Released:
                case ButtonAction.Idle:
                default:
                    return current == ButtonState.Pressed ? ButtonAction.Pressed : ButtonAction.Idle;
                #endregion
            }
        }

        /// <summary>
        /// Determines whether a button is presently in a pressed state.
        /// </summary>
        /// <param name="state">The state of the button.</param>
        /// <returns><c>true</c> if pressed, else <c>false</c>.</returns>
        public static bool IsDown(this ButtonAction state)
        {
            // This is true on the first frame, which is Pressed, as well as while held.
            return state == ButtonAction.Down || state == ButtonAction.Pressed;
        }
    }
}
