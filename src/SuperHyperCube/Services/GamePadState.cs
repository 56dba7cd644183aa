/*
 * Polls the first XNA gamepad once per frame. It turns the raw D-pad, sticks, face buttons,
 * bumpers, triggers, Start and Back into state objects built from both the new reading and the
 * previous state. It also drives both rumble motors from timed vibration requests: Vibrate
 * replaces a motor's request, and Update counts requests down and sends the current speeds. The
 * reset methods put buttons or triggers back to idle until the next Update reads the pad again.
 */
using SuperHyperCube.Structure;
using System;
using ComponentFramework.Modules;
using MTV3D65;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XnaGamePadState = Microsoft.Xna.Framework.Input.GamePadState;

namespace SuperHyperCube.Services
{
    internal interface IGamePadState : IService
    {
        DirectionalPadState DPad { get; }
        ThumbstickState LeftStick { get; }
        ThumbstickState RightStick { get; }
        GamePadButtonState A { get; }
        GamePadButtonState B { get; }
        GamePadButtonState X { get; }
        GamePadButtonState Y { get; }
        ButtonAction RightBumper { get; }
        ButtonAction LeftBumper { get; }
        ButtonAction RightTrigger { get; }
        ButtonAction LeftTrigger { get; }
        ButtonAction Start { get; }
        ButtonAction Back { get; }
        void Vibrate(VibrationMotor motor, double amount, TimeSpan duration, bool fadeOut, double fadeOutCurve);
        void ResetButtonStates(TimeSpan elapsed);
		void ResetTriggerStates();
    }
	
    internal enum VibrationMotor
    {
        LeftLow,
        RightHigh
    };

    internal class GamePadState : Service, IGamePadState
    {
        /// <summary>
        /// One timed request per motor. Amount is the full speed, Remaining counts down from
        /// Duration, and FadeOut with FadeOutCurve shapes the drop-off.
        /// </summary>
        private class Vibration
        {
            public double Amount;
            public TimeSpan Duration;
            public TimeSpan Remaining;
            public bool FadeOut;
            public double FadeOutCurve;
        }

        /// <summary>
        /// Indexed by the VibrationMotor value cast to int, so LeftLow is slot 0 and RightHigh is
        /// slot 1; the enum order must match this array.
        /// </summary>
        private readonly Vibration[] vibrations = { new Vibration(), new Vibration() };

        public GamePadState(ComponentFramework.ICore core) : base (core)
        {
        }

        public DirectionalPadState DPad { get; private set; }
        public ThumbstickState LeftStick { get; private set; }
        public ThumbstickState RightStick { get; private set; }
        public GamePadButtonState A { get; private set; }
        public GamePadButtonState B { get; private set; }
        public GamePadButtonState X { get; private set; }
        public GamePadButtonState Y { get; private set; }
        public ButtonAction RightBumper { get; private set; }
        public ButtonAction LeftBumper { get; private set; }
        public ButtonAction RightTrigger { get; private set; }
        public ButtonAction LeftTrigger { get; private set; }
        public ButtonAction Start { get; private set; }
        public ButtonAction Back { get; private set; }

        public override void Update(TimeSpan elapsedTime)
        {
            Read(GamePad.GetState(PlayerIndex.One));
            // Remaining keeps falling below zero after a request expires; MotorSpeed treats any
            // non-positive value as stopped.
            foreach (var vibration in vibrations)
                vibration.Remaining -= elapsedTime;
            // Speeds are sent every frame, even when they are zero, so an expired request stops
            // its motor on the next update.
            GamePad.SetVibration(PlayerIndex.One, MotorSpeed(VibrationMotor.LeftLow), MotorSpeed(VibrationMotor.RightHigh));
        }

        internal void Read(XnaGamePadState pad)
        {
            // Each new state is built from the raw reading plus its previous value. Bumpers,
            // triggers, Start and Back instead advance through ButtonAction.NextState.
            DPad = new DirectionalPadState(pad.DPad.Up == ButtonState.Pressed, pad.DPad.Down == ButtonState.Pressed,
                pad.DPad.Left == ButtonState.Pressed, pad.DPad.Right == ButtonState.Pressed, DPad);
            LeftStick = new ThumbstickState(pad.ThumbSticks.Left, LeftStick);
            RightStick = new ThumbstickState(pad.ThumbSticks.Right, RightStick);
            A = new GamePadButtonState(pad.Buttons.A, A);
            B = new GamePadButtonState(pad.Buttons.B, B);
            X = new GamePadButtonState(pad.Buttons.X, X);
            Y = new GamePadButtonState(pad.Buttons.Y, Y);
            RightBumper = RightBumper.NextState(pad.Buttons.RightShoulder);
            LeftBumper = LeftBumper.NextState(pad.Buttons.LeftShoulder);
            RightTrigger = RightTrigger.NextState(pad.Triggers.Right);
            LeftTrigger = LeftTrigger.NextState(pad.Triggers.Left);
            Start = Start.NextState(pad.Buttons.Start);
            Back = Back.NextState(pad.Buttons.Back);
        }

        /// <summary>
        /// The speed of a motor now: its amount until its time runs out, fading out along the curve when asked.
        /// </summary>
        internal float MotorSpeed(VibrationMotor motor)
        {
            var vibration = vibrations[(int)motor];
            if (vibration.Remaining <= TimeSpan.Zero)
                return 0;
            // Fraction of time left. For example, with Duration 2 s, Remaining 0.5 s, Amount 0.8
            // and curve 2, the speed is 0.8 × 0.25² = 0.05. Without fade-out the full 0.8 holds
            // until time runs out. A zero Duration returns 0 at the check above, before this
            // division.
            var left = vibration.Remaining.TotalSeconds / vibration.Duration.TotalSeconds;
            return (float)(vibration.FadeOut ? vibration.Amount * Math.Pow(left, vibration.FadeOutCurve) : vibration.Amount);
        }

        public void Vibrate(VibrationMotor motor, double amount, TimeSpan duration, bool fadeOut, double fadeOutCurve)
        {
            // A fresh object replaces any running request on that motor; the other motor is
            // untouched.
            vibrations[(int)motor] = new Vibration
            {
                Amount = amount,
                Duration = duration,
                Remaining = duration,
                FadeOut = fadeOut,
                FadeOutCurve = fadeOutCurve
            };
        }

        public void ResetButtonStates(TimeSpan elapsed)
        {
            // Face buttons, bumpers, Start and Back are cleared, but the D-pad and sticks are not.
            // The next Read uses these cleared values as the previous state.
            A = B = X = Y = new GamePadButtonState();
            RightBumper = LeftBumper = Start = Back = ButtonAction.Idle;
        }

        public void ResetTriggerStates()
        {
            // Triggers are cleared separately from the buttons.
            RightTrigger = LeftTrigger = ButtonAction.Idle;
        }
    }
}
