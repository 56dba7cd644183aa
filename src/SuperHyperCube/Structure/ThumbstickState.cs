/*
 * Snapshots a thumbstick at each poll, built from the previous snapshot. It stores the position
 * and its change since the last poll. Each half-axis is treated as a trigger, which gives Up,
 * Down, Left and Right press states.
 */
using SuperHyperCube.Services;
using Microsoft.Xna.Framework;

namespace SuperHyperCube.Structure
{
    /// <summary>
    /// Represents a thumbstick state at a given time.
    /// </summary>
    public struct ThumbstickState
    {
        public readonly Vector2 Position;
        public readonly Vector2 Movement;
        public readonly ButtonAction Up;
        public readonly ButtonAction Down;
        public readonly ButtonAction Left;
        public readonly ButtonAction Right;
        
        internal ThumbstickState(Vector2 position, ThumbstickState lastState)
        {
            Position = position;
            Movement = position - lastState.Position;
            // Each direction sees only its own half of the axis, clamped to 0–1, and counts as
            // down at 0.4 or more. Y = −0.6 gives Down 0.6, which is down, and Up 0, which is not.
            this.Up = lastState.Up.NextState(MathHelper.Saturate(position.Y));
            this.Down = lastState.Down.NextState(MathHelper.Saturate(-position.Y));
            this.Left = lastState.Left.NextState(MathHelper.Saturate(-position.X));
            this.Right = lastState.Right.NextState(MathHelper.Saturate(position.X));
        }
    }
}
