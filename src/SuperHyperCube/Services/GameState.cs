/*
 * Holds the shared score, timer, screen and current piece and wall for a round, and drives the
 * screen flow. On press-start, Escape exits the game. During play the countdown runs and the
 * allowed piece sizes grow as time runs out. Once time reaches zero and the current piece is
 * disposed, the screen becomes game over and the wall is unloaded. Initialize needs PieceState
 * already injected.
 */
using ComponentFramework.Modules;
using SuperHyperCube.Components;
using SuperHyperCube.Structure;
using System;

namespace SuperHyperCube.Services
{
	internal interface IGameState : IService
	{
		int Multiplier { get; set; }
		int Score { get; set; }
		int PassedWalls { get; set; }
		int Difficulty { get; set; }
		TimeSpan TimeLeft { get; set; }
		int WallsInARow { get; set; }
		GameScreen Screen { get; set; }
		MovingPiece CurrentPiece { get; set; }
		WallHole CurrentWall { get; set; }
	}

	internal enum GameScreen
	{
		PressStart,
		Playing,
		GameOver
	}

    internal class GameState : Service, IGameState
    {
        #region IGameState

		public int Multiplier { get; set; }
		public int Score { get; set; }
		public int PassedWalls { get; set; }	
		public int Difficulty { get; set; }
		public TimeSpan TimeLeft { get; set; }
		public int WallsInARow { get; set; }

		public GameScreen Screen { get; set; }
		
		public MovingPiece CurrentPiece { get; set; }

		public WallHole CurrentWall { get; set; }

		#endregion
		#region IInputState

		[ServiceDependency]
		public IInputState InputState { get; set; }

		#endregion
		#region IPieceState

		[ServiceDependency]
		public IPieceState PieceState { get; set; }

		#endregion
		#region IKeyboardState

		[ServiceDependency]
		public IKeyboardState KeyboardState { get; set; }

		#endregion

		/// <summary>
		/// Each round starts with two and a half minutes.
		/// </summary>
		private readonly TimeSpan InitialTime = new TimeSpan(0, 2, 30);
		private const int MinPieceSize = 2;

		#region Constructor

		public GameState(ComponentFramework.ICore core)
			: base(core)
		{

		}

		#endregion

		#region ComponentFramework.Modules.Service Members

		public override void Initialize()
		{
			this.TimeLeft = InitialTime;
			this.Multiplier = 1;
			this.Screen = GameScreen.PressStart;
			this.Score = 0;
			this.WallsInARow = 0;
			this.PassedWalls = 0;
			this.PieceState.MaximumSize = 2;
			this.PieceState.MinimumSize = 1;
		}

		public override void Update(TimeSpan elapsedTime)
		{
			switch (this.Screen)
			{
				case GameScreen.PressStart:
					if (this.KeyboardState.GetKeyState(MTV3D65.CONST_TV_KEY.TV_KEY_ESCAPE) == ButtonAction.Pressed)
					{
						this.Core.Exit();
					}
					break;
				case GameScreen.Playing:
					// distance = 1 - (TimeLeft / InitialTime)². At 150 s it is 0, giving sizes 1
					// to 2, the same as Initialize. At 75 s it is 0.75, so max = round(3) + 2 = 5
					// and min = 2. At 0 s it is 1, giving sizes 3 to 6. The sizes use the time
					// from before this frame's subtraction.
					double distance = this.TimeLeft.TotalSeconds / this.InitialTime.TotalSeconds;
					distance = 1f - distance * distance;
					this.PieceState.MaximumSize = (int)System.Math.Round(distance * 4) + MinPieceSize;
					this.PieceState.MinimumSize = System.Math.Max(1, this.PieceState.MaximumSize - 3);

					this.TimeLeft -= elapsedTime;
                    // Clamping at zero lets the equality test below hold for as long as the last
                    // piece is still in play.
                    if (this.TimeLeft.TotalSeconds < 0)
						this.TimeLeft = TimeSpan.FromSeconds(0);
                    if (this.TimeLeft.TotalSeconds == 0 && this.CurrentPiece.Disposed)
					{
						this.TimeLeft = TimeSpan.FromSeconds(0);
						this.Screen = GameScreen.GameOver;
						// The wall is unloaded here because PieceSpawner stops acting once the
						// screen leaves Playing.
						this.Core.UnloadComponent(this.CurrentWall);
					}
					break;
				case GameScreen.GameOver:
					break;
			}
		}

		#endregion
    }
}
