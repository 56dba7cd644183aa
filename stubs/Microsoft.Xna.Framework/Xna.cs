// Stand-in for XNA's Microsoft.Xna.Framework, which is not served for .NET Framework: the vector and
// gamepad types that the game reads. The pad is a device that can't be had here, so GamePad answers
// as XNA does with no pad plugged in: every button released, sticks and triggers at rest, and no
// vibration taken (see README.md).
using System;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// XNA's Vector2 has many operators, constants and methods; this one has only the constructor
	/// and subtraction.
	/// </summary>
	public struct Vector2
	{
		public float X, Y;

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}

		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
	}

	public enum PlayerIndex { One, Two, Three, Four }
}

namespace Microsoft.Xna.Framework.Input
{
	public enum ButtonState { Released, Pressed }

	[Flags]
	public enum Buttons
	{
		/// <summary>
		/// These values match XNA's flags, but LeftStick, RightStick and BigButton are left out,
		/// here and in GamePadButtons below.
		/// </summary>
		DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, Start = 16, Back = 32,
		LeftShoulder = 256, RightShoulder = 512, A = 4096, B = 8192, X = 16384, Y = 32768
	}

	public static class GamePad
	{
		public static GamePadState GetState(PlayerIndex playerIndex) { return new GamePadState(); }

		public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor) { return false; }
	}

	/// <summary>
	/// Unlike XNA's GamePadState, this one has no IsConnected, IsButtonDown or PacketNumber, so
	/// callers cannot tell a missing pad from one at rest.
	/// </summary>
	public struct GamePadState
	{
		public GamePadState(GamePadThumbSticks thumbSticks, GamePadTriggers triggers, GamePadButtons buttons, GamePadDPad dPad)
			: this()
		{
			ThumbSticks = thumbSticks;
			Triggers = triggers;
			Buttons = buttons;
			DPad = dPad;
		}

		public GamePadThumbSticks ThumbSticks { get; private set; }
		public GamePadTriggers Triggers { get; private set; }
		public GamePadButtons Buttons { get; private set; }
		public GamePadDPad DPad { get; private set; }
	}

	public struct GamePadButtons
	{
		private readonly Buttons buttons;

		public GamePadButtons(Buttons buttons) { this.buttons = buttons; }

		public ButtonState A { get { return Get(Input.Buttons.A); } }
		public ButtonState B { get { return Get(Input.Buttons.B); } }
		public ButtonState X { get { return Get(Input.Buttons.X); } }
		public ButtonState Y { get { return Get(Input.Buttons.Y); } }
		public ButtonState Start { get { return Get(Input.Buttons.Start); } }
		public ButtonState Back { get { return Get(Input.Buttons.Back); } }
		public ButtonState LeftShoulder { get { return Get(Input.Buttons.LeftShoulder); } }
		public ButtonState RightShoulder { get { return Get(Input.Buttons.RightShoulder); } }

		private ButtonState Get(Buttons button) { return (buttons & button) != 0 ? ButtonState.Pressed : ButtonState.Released; }
	}

	public struct GamePadDPad
	{
		public GamePadDPad(ButtonState up, ButtonState down, ButtonState left, ButtonState right)
			: this()
		{
			Up = up;
			Down = down;
			Left = left;
			Right = right;
		}

		public ButtonState Up { get; private set; }
		public ButtonState Down { get; private set; }
		public ButtonState Left { get; private set; }
		public ButtonState Right { get; private set; }
	}

	public struct GamePadThumbSticks
	{
		public GamePadThumbSticks(Vector2 left, Vector2 right)
			: this()
		{
			Left = left;
			Right = right;
		}

		public Vector2 Left { get; private set; }
		public Vector2 Right { get; private set; }
	}

	public struct GamePadTriggers
	{
		public GamePadTriggers(float left, float right)
			: this()
		{
			Left = left;
			Right = right;
		}

		public float Left { get; private set; }
		public float Right { get; private set; }
	}
}
