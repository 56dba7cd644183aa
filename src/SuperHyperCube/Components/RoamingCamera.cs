/*
 * On the game-over screen only, moves the engine camera along a looping path driven by accumulated
 * time. On other screens the clock does not advance, so the path resumes where it stopped.
 */
using ComponentFramework.Modules;
using MTV3D65;
using SuperHyperCube.Services;
using SuperHyperCube.Structure;
using System;

namespace SuperHyperCube.Components
{
	[AutoLoad]
	class RoamingCamera : Component
	{
		private TVCamera camera;
		private TimeSpan accumulator;
		private TV_3DVECTOR roam;

		public RoamingCamera(ComponentFramework.ICore core)
			: base (core)
		{
		}

		public override void Initialize()
		{
			camera = Core.Engine.GetCamera();
		}

		#region IGameState

		[ServiceDependency]
		public IGameState GameState { private get; set; }

		#endregion

		public override void Update(TimeSpan elapsed)
		{
			if (GameState.Screen != GameScreen.GameOver) return;

            accumulator += elapsed;

            // The x position swings within ±15 over about 12.6 s. The y position stays between -5
            // and 55, and z within ±40, both over about 25.1 s.
            roam.x = (float)System.Math.Sin(accumulator.TotalSeconds * 0.5) * 15f;
            roam.y = (float)System.Math.Sin(accumulator.TotalSeconds * 0.25) * 30f + 25f;
            roam.z = (float)System.Math.Cos(accumulator.TotalSeconds * 0.25) * 40f;
            camera.SetPosition(roam.x, roam.y, roam.z);
        }
	}
}
