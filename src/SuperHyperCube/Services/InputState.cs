/*
 * Turns gamepad and keyboard input into one set of game actions, recomputed on every Update. For
 * each action, MathHelper.Coalesce combines a gamepad control and a keyboard key into one
 * ButtonAction, so either device can trigger it. Up, down, left and right also read the D-pad and
 * left stick. The values persist until the next Update, so other code reads the state from the
 * most recent frame.
 */
using ComponentFramework;
using ComponentFramework.Modules;
using System;
using SuperHyperCube.Structure;
using MTV3D65;

namespace SuperHyperCube.Services
{
	class InputState : Service, IInputState
	{
		[ServiceDependency]
		public IViewState ViewState { private get; set; }

		[ServiceDependency]
		public IGamePadState GamePadState { private get; set; }

		[ServiceDependency]
        public IKeyboardState KeyboardState { private get; set; }

		public InputState(ICore core) : base(core)
        {
        }

		public ButtonAction RollForwards { get; private set; }
		public ButtonAction RollBackwards { get; private set; }
		public ButtonAction RotateLeft { get; private set; }
		public ButtonAction RotateRight { get; private set; }
		public ButtonAction RollLeft { get; private set; }
		public ButtonAction RollRight { get; private set; }
		public ButtonAction Start { get; private set; }
		public ButtonAction Back { get; private set; }
		public ButtonAction Drop { get; private set; }

		public override void Update(TimeSpan elapsedTime)
        {
			RollForwards = MathHelper.Coalesce(
				GamePadState.DPad.Up,
				GamePadState.LeftStick.Up,
				KeyboardState.GetKeyState(CONST_TV_KEY.TV_KEY_UP)
			);

			RollBackwards = MathHelper.Coalesce(
				GamePadState.DPad.Down,
				GamePadState.LeftStick.Down,
				KeyboardState.GetKeyState(CONST_TV_KEY.TV_KEY_DOWN)
			);

			RotateLeft = MathHelper.Coalesce(
				GamePadState.DPad.Left,
				GamePadState.LeftStick.Left,
				KeyboardState.GetKeyState(CONST_TV_KEY.TV_KEY_LEFT)
			);

			RotateRight = MathHelper.Coalesce(
				GamePadState.DPad.Right,
				GamePadState.LeftStick.Right,
				KeyboardState.GetKeyState(CONST_TV_KEY.TV_KEY_RIGHT)
			);

			// With a Wiimote detected, the roll actions come from the triggers. Otherwise they
			// come from the bumpers. The End and Right Control keys work in both cases.
			if (ViewState.WiimoteDetected)
			{
				RollRight = MathHelper.Coalesce(
					GamePadState.RightTrigger,
					KeyboardState.GetKeyState(CONST_TV_KEY.TV_KEY_END)
				);

				RollLeft = MathHelper.Coalesce(
					GamePadState.LeftTrigger,
					KeyboardState.GetKeyState(CONST_TV_KEY.TV_KEY_RIGHTCONTROL)
				);
			}
			else
			{
				RollRight = MathHelper.Coalesce(
					GamePadState.RightBumper,
					KeyboardState.GetKeyState(CONST_TV_KEY.TV_KEY_END)
				);

				RollLeft = MathHelper.Coalesce(
					GamePadState.LeftBumper,
					KeyboardState.GetKeyState(CONST_TV_KEY.TV_KEY_RIGHTCONTROL)
				);
			}

			Start = MathHelper.Coalesce(
				GamePadState.Start,
				KeyboardState.GetKeyState(CONST_TV_KEY.TV_KEY_RETURN)
			);

			Back = MathHelper.Coalesce(
				GamePadState.Back,
				KeyboardState.GetKeyState(CONST_TV_KEY.TV_KEY_ESCAPE)
			);

			// Drop reads the A button through its State member, unlike the other gamepad inputs,
			// which are passed directly.
			Drop = MathHelper.Coalesce(
				GamePadState.A.State,
				KeyboardState.GetKeyState(CONST_TV_KEY.TV_KEY_SPACE)
			);
		}
	}
}
