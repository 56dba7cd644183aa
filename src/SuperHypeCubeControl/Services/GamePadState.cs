using SuperHyperCube.Structure;
using System;
using ComponentFramework.Modules;
using MTV3D65;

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
}
