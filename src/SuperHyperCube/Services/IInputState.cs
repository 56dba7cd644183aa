/*
 * Game commands (rolling, rotating, start, back, drop), each reported as a ButtonAction rather
 * than as a raw key or pad button.
 */
using Microsoft.Xna.Framework.Input;
using ComponentFramework.Modules;
using SuperHyperCube.Structure;
using MTV3D65;

namespace SuperHyperCube.Services
{
	internal interface IInputState : IService
	{
		ButtonAction RollForwards { get; }
		ButtonAction RollBackwards { get; }
		ButtonAction RotateLeft { get; }
		ButtonAction RotateRight { get; }
		ButtonAction RollLeft { get; }
		ButtonAction RollRight { get; }
		ButtonAction Start { get; }
		ButtonAction Back { get; }
		ButtonAction Drop { get; }
	}
}
