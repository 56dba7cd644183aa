/*
 * While the game is playing, keeps a moving piece and a wall hole built around it in the shared
 * game state. It spawns a first pair when there is no piece, and replaces both once the current
 * piece has been disposed.
 */
using ComponentFramework;
using ComponentFramework.Modules;
using MTV3D65;
using SuperHyperCube.Services;
using SuperHyperCube.Structure;

namespace SuperHyperCube.Components
{
	[AutoLoad]
	class PieceSpawner : Component
	{
		#region IGameState

		[ServiceDependency]
		public IGameState GameState { private get; set; }

		#endregion

		public PieceSpawner(ICore core) : base (core)
		{
		}

		private void Spawn()
		{
			GameState.CurrentPiece = Core.CreateAndLoadComponent<MovingPiece>();
			// The wall is built from the new piece, so the piece must be created and stored first.
			Core.LoadComponent(GameState.CurrentWall = new WallHole(Core, GameState.CurrentPiece));
		}

		public override void Update(System.TimeSpan elapsedTime)
		{
			if (GameState.Screen != GameScreen.Playing) return;

			if (GameState.CurrentPiece == null)
				this.Spawn();
			// A disposed piece is still non-null, so its wall is unloaded here before the pair is
			// replaced.
			if (GameState.CurrentPiece != null && GameState.CurrentPiece.Disposed)
			{
				Core.UnloadComponent(GameState.CurrentWall);
				this.Spawn();
			}
		}
	}
}
