/*
 * Drives each player-facing job of the game from start to end. Most tests host the game in a
 * TestGame, send it key taps and fixed numbers of frames, then read its GameState, PieceState,
 * services and drawn texts. Two tests run the real SuperHyperCubeGame on a Window through
 * RunUntil, and two open the SettingsChooser dialog on its own. The leaderboard checks read
 * Leaderboard.xml back from the current directory after the game ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using ComponentFramework;
using MTV3D65;
using SuperHyperCube.Components;
using SuperHyperCube.Forms;
using SuperHyperCube.Services;
using SuperHyperCube.Structure;
using Xunit;
using Pad = Microsoft.Xna.Framework.Input;

namespace SuperHyperCube.Tests
{
	/// <summary>
	/// One test for each job of shared/JOBS.md, through the game as the framework joins it.
	/// </summary>
	public class JobTests
	{
		/// <summary>
		/// Deserializes Leaderboard.xml from the current directory. RuleTests also calls this, to
		/// check the file a game left behind.
		/// </summary>
		internal static Leaderboard ReadBoard()
		{
			using (var stream = File.OpenRead("Leaderboard.xml"))
				return (Leaderboard)new XmlSerializer(typeof(Leaderboard)).Deserialize(stream);
		}

		/// <summary>
		/// RunUntil first moves into a new folder from TestGame.NewFolder, so each run gets its own
		/// leaderboard file. Both callers end the game inside the action, by closing the window or
		/// sending Escape. After Run returns, every component the core still lists must be
		/// disposed.
		/// </summary>
		private static void RunUntil(Action<Window, SuperHyperCubeGame> action, bool fullscreen = false)
		{
			Directory.SetCurrentDirectory(TestGame.NewFolder());
			var core = new SuperHyperCubeGame();
			using (var window = new Window())
			using (var timer = new Timer { Interval = 300 })
			{
				// The timer is stopped before the action runs, so the action fires only once even
				// if it runs longer than the 300 ms interval.
				timer.Tick += (sender, e) => { timer.Stop(); action(window, core); };
				timer.Start();
				// The 640 x 480 mode matters only in full screen, where Job02 expects the window
				// to take exactly that size.
				core.Run(new EngineSettings { WindowedHandle = window.Handle, Fullscreen = fullscreen,
					FullscreenMode = new TV_MODEFORMAT { Width = 640, Height = 480, Format = 32 } });
				Assert.All(core.components, c => Assert.True(c.Disposed));
			}
		}

		[Fact]
		public void Job01_SettingsChooser_OffersTheScreenModeAndWindowedPlay()
		{
			using (var chooser = new SettingsChooser())
			{
				var resolutions = (ComboBox)chooser.Controls.Find("ResolutionChoice", true)[0];
				var screen = Screen.PrimaryScreen.Bounds;
				// The preselected resolution must be the primary screen's own size, written as
				// "width x height". The list stays disabled while windowed play is checked.
				Assert.Equal("{0} x {1}".Fmt(screen.Width, screen.Height), resolutions.SelectedItem);
				Assert.True(((RadioButton)chooser.Controls.Find("WindowedChoice", true)[0]).Checked);
				Assert.False(resolutions.Enabled);
				Assert.Equal(DialogResult.OK, ((Button)chooser.AcceptButton).DialogResult);
				Assert.Equal(DialogResult.Cancel, ((Button)chooser.CancelButton).DialogResult);
				Assert.False(chooser.ChosenSettings.Fullscreen);
			}
		}

		[Fact]
		public void Job02_GameWindow_RunsFullScreenUntilClosed_ThenUnloadsEverything()
		{
			RunUntil((window, core) =>
			{
				// In full screen the window must cover exactly the requested 640 x 480 at the
				// origin, with no border.
				Assert.Equal(new Rectangle(0, 0, 640, 480), window.Bounds);
				Assert.Equal(FormBorderStyle.None, window.FormBorderStyle);
				window.Close();
			}, true);
		}

		[Fact]
		public void Job03_TitleScreen_EnterHalfASecondIn_StartsANewGameASecondLater()
		{
			using (var game = new TestGame())
			{
				// Score and multiplier are set to other values first, so the checks below prove
				// that a new game resets them to 0 and 1.
				game.GameState.Score = 5;
				game.GameState.Multiplier = 3;
				// An Enter tapped at once is ignored, since the title is still shown 10 frames
				// later. A second Enter, tapped after those frames, switches to Playing on the
				// eighth frame after it, not the seventh.
				game.Tap(Keys.Enter);
				game.Frames(10);
				Assert.Equal(GameScreen.PressStart, game.GameState.Screen);
				game.Tap(Keys.Enter);
				game.Frames(7);
				Assert.Equal(GameScreen.PressStart, game.GameState.Screen);
				game.Frames(1);
				Assert.Equal(GameScreen.Playing, game.GameState.Screen);
				Assert.Equal(0, game.GameState.Score);
				Assert.Equal(1, game.GameState.Multiplier);
				Assert.Equal(TimeSpan.FromSeconds(150), game.GameState.TimeLeft);
			}
		}

		[Fact]
		public void Job04_PieceAndWall_AConnectedClusterAndAHoleItFitsOnlyTurned_NextOnesWhenItIsGone()
		{
			using (var game = new TestGame())
			{
				game.StartPlaying();
				var piece = game.GameState.CurrentPiece;
				var wall = game.GameState.CurrentWall;
				var cells = piece.Cells.Keys.ToList();
				// The set grows from the first cell by adding every cell at distance exactly 1
				// from a cell already reached. Each pass adds at least one cell while the cluster
				// is connected, so one pass per cell is enough. Equal counts at the end mean all
				// cells form one face-connected cluster.
				var reached = new HashSet<TV_3DVECTOR> { cells[0] };
				for (int i = 0; i < cells.Count; i++)
					foreach (var cell in cells.Where(c => reached.Any(r => Vector3.Distance(r, c) == 1)).ToList())
						reached.Add(cell);
				Assert.Equal(cells.Count, reached.Count);
				// The minimum of the cell positions must equal Vector3.Zero.
				Assert.True(Vector3.Min(cells).IsEqualTo(Vector3.Zero));
				// At least one orientation must be accepted, but the unturned Back/None
				// orientation must not be a key at all, so the piece fits only after a turn.
				Assert.Contains(true, game.PieceState.AcceptedOrientations.Values);
				Assert.False(game.PieceState.AcceptedOrientations.ContainsKey(new OrientedFace(CubeFace.Back, FaceRoll.None)));

				// Dropping must dispose the passed wall and bring in a new piece with a live wall.
				game.DropPiece();
				Assert.True(wall.Disposed);
				Assert.NotSame(piece, game.GameState.CurrentPiece);
				Assert.False(game.GameState.CurrentWall.Disposed);
			}
		}

		[Fact]
		public void Job05_RotatingAndDropping_KeysTurnThePieceAboutTheirAxes_SpaceDropsIt()
		{
			using (var game = new TestGame())
			{
				game.StartPlaying();
				var piece = game.GameState.CurrentPiece;
				// turn taps a key, waits 10 frames for the turn to finish, then reads the piece's
				// private currentFace through game.Private.
				Func<Keys, OrientedFace> turn = key =>
				{
					game.Tap(key);
					game.Frames(10);
					return game.Private<OrientedFace>(piece, "currentFace");
				};
				var start = new OrientedFace(CubeFace.Back, FaceRoll.None);
				// Each key pair turns the piece and back again. Left must bring a side face to the
				// front and Right must undo it. Up and Down do the same for the top and bottom
				// faces. End rolls the Back face a quarter turn in either direction, and Right
				// Control rolls it back.
				Assert.Contains(turn(Keys.Left).Face, new[] { CubeFace.Left, CubeFace.Right });
				Assert.Equal(start, turn(Keys.Right));
				Assert.Contains(turn(Keys.Up).Face, new[] { CubeFace.Top, CubeFace.Down });
				Assert.Equal(start, turn(Keys.Down));
				var rolled = turn(Keys.End);
				Assert.Equal(CubeFace.Back, rolled.Face);
				Assert.Contains(rolled.Roll, new[] { FaceRoll.QuarterTurn, FaceRoll.ThreeQuartersTurn });
				Assert.Equal(start, turn(Keys.ControlKey));

				// Space drops the piece: within 3 frames its depth must grow by more than 5.
				var depth = game.PieceState.Depth;
				game.Tap(Keys.Space);
				game.Frames(3);
				Assert.True(game.PieceState.Depth - depth > 5);
			}
		}

		[Fact]
		public void Job06_Scoring_APieceTheHoleAcceptsPasses_AndAPerfectFitMakesTheWallGlow()
		{
			using (var game = new TestGame())
			{
				game.StartPlaying();
				game.GameState.Multiplier = 2;
				var piece = game.GameState.CurrentPiece;
				var glowed = false;
				piece.OnPerfectFit += () => glowed = true;
				// Marking Back/None as accepted with the value true makes the unturned piece a
				// perfect fit. The value false would give a pass that is not perfect, as RuleTests
				// shows.
				game.PieceState.AcceptedOrientations[new OrientedFace(CubeFace.Back, FaceRoll.None)] = true;
				game.DropPiece();
				Assert.True(glowed);
				Assert.Equal(1, game.GameState.PassedWalls);
				Assert.Equal(1, game.GameState.WallsInARow);
				// The points gained are one per cell times the multiplier 2.
				Assert.Equal(piece.Cells.Count * 2, game.GameState.Score);
			}
		}

		[Fact]
		public void Job07_ClockAndScreenText_TheTimeCountsDownInTheCorner_AndPiecesGrowAsItRunsOut()
		{
			using (var game = new TestGame())
			{
				game.StartPlaying();
				// Right after play starts, the largest piece size is 2 and the clock already shows
				// 02:29, just under the full 150 seconds.
				Assert.Equal(2, game.PieceState.MaximumSize);
				Assert.Equal(new[] { "SCORE:", "0", "TIME LEFT:", "02:29" }, game.Texts);
				// After one frame with 15.05 s left, pieces range from 3 to 6 cells. The clock
				// text "00:14" must be drawn in yellow: its packed ARGB colour, read back through
				// Color.FromArgb, has red 255, green 255 and blue 0.
				game.GameState.TimeLeft = TimeSpan.FromSeconds(15.05);
				game.Frames(1);
				Assert.Equal(6, game.PieceState.MaximumSize);
				Assert.Equal(3, game.PieceState.MinimumSize);
				var time = Color.FromArgb(game.Core.Engine.Texts.Single(t => t.Item1 == "00:14").Item3);
				Assert.Equal(new[] { 255, 255, 0 }, new int[] { time.R, time.G, time.B });
			}
		}

		[Fact]
		public void Job08_GameOver_OnceThePieceIsGone_TheWallGoesAndTheCameraRoamsOverTheBestTen()
		{
			using (var game = new TestGame())
			{
				game.StartPlaying();
				// With 0.05 s left, two frames bring the clock to zero, yet the screen stays
				// Playing until the current piece is dropped. Only then does GameOver come, with
				// the wall disposed.
				game.GameState.TimeLeft = TimeSpan.FromSeconds(0.05);
				game.Frames(2);
				Assert.Equal(TimeSpan.Zero, game.GameState.TimeLeft);
				Assert.Equal(GameScreen.Playing, game.GameState.Screen);
				game.DropPiece();
				Assert.Equal(GameScreen.GameOver, game.GameState.Screen);
				Assert.True(game.GameState.CurrentWall.Disposed);
				// The camera position must change within one frame, which shows it roams.
				var camera = game.Core.Engine.GetCamera().GetPosition();
				game.Frames(1);
				Assert.False(camera.IsEqualTo(game.Core.Engine.GetCamera().GetPosition()));
				Assert.Equal("MASTERS OF ROTATION!", game.Texts[0]);
				Assert.Equal(10, game.Texts.Count(t => t.EndsWith(" pts")));
			}
		}

		[Fact]
		public void Job09_EnteringInitials_ThreeLettersForATopTenScore_ThenBackToTheTitle()
		{
			using (var game = new TestGame())
			{
				// A 50-point game ends, then the taps enter initials. Right turns A into B and
				// Space confirms it. Down turns A back round to Z and Space confirms it. Up then
				// Left leave A, and the last Space confirms it. This gives "BZA", shown in the
				// first board line, right under the heading.
				game.PlayToGameOver(50);
				foreach (var key in new[] { Keys.Right, Keys.Space, Keys.Down, Keys.Space, Keys.Up, Keys.Left, Keys.Space })
					game.Tap(key);
				Assert.Equal("BZA - 50 pts", game.Texts[1]);
				Assert.Equal(GameScreen.GameOver, game.GameState.Screen);
				game.Tap(Keys.Enter);
				Assert.Equal(GameScreen.PressStart, game.GameState.Screen);
			}
		}

		[Fact]
		public void Job10_LeaderboardFile_IsReadAtStartAndWrittenWhenTheGameEnds()
		{
			// The board starts full, with BOB at 100 down to 10. A score of 55 falls between 60
			// and 50, so it takes sixth place and pushes 10 off the end. Three Spaces confirm the
			// starting letter A each time, giving AAA.
			using (var game = new TestGame(null, Enumerable.Range(0, 10).Select(i => new Leader("BOB", 100 - i * 10)).ToArray()))
			{
				game.PlayToGameOver(55);
				foreach (var key in new[] { Keys.Space, Keys.Space, Keys.Space })
					game.Tap(key);
			}
			// The file is read only after the game is disposed, so this checks what was written
			// when the game ended.
			var written = ReadBoard().Entries;
			Assert.Equal(new[] { 100, 90, 80, 70, 60, 55, 50, 40, 30, 20 }, written.Select(l => l.Score).ToArray());
			Assert.Equal("AAA", written[5].Name);
		}

		[Fact]
		public void Job11_Quit_EscOnTheTitleScreenEndsTheGameAndWritesTheLeaderboard()
		{
			// OnKeyDown is protected on Form, so it is called through reflection with an Escape
			// key event, as if the key were pressed on the window.
			RunUntil((window, core) => window.GetType().GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.Invoke(window, new object[] { new KeyEventArgs(Keys.Escape) }));
			// Finding ten entries shows the leaderboard file was written when the game quit.
			Assert.Equal(10, ReadBoard().Entries.Count);
		}

		[Fact]
		public void Job12_StereoscopicView_EqualsAndMinusSetTheEyeSeparationWithinItsBounds()
		{
			using (var game = new TestGame())
			{
				var view = game.Service<IViewState>();
				// Holding = for 30 frames must stop the separation at its upper bound of 0.3.
				// Holding - for 10 frames brings it to 0.2, about 0.01 per frame, and 30 more
				// frames stop it at the lower bound of 0.01.
				game.Key(Keys.Oemplus, true);
				game.Frames(30);
				Assert.Equal(0.3f, view.EyeSeparation);
				game.Key(Keys.Oemplus, false);
				game.Key(Keys.OemMinus, true);
				game.Frames(10);
				Assert.Equal(0.2f, view.EyeSeparation, 3);
				game.Frames(30);
				Assert.Equal(0.01f, view.EyeSeparation);
			}
		}

		[Fact]
		public void Job13_HeadTrackedCamera_WithoutAWiiRemoteTheKeysMoveTheViewAndChangeTheFieldOfView()
		{
			using (var game = new TestGame())
			{
				var view = game.Service<IViewState>();
				// No Wii remote is detected here, so the keys drive the view.
				Assert.False(view.WiimoteDetected);
				game.StartPlaying();
				var camera = game.Core.Engine.GetCamera();
				var fieldOfView = view.FieldOfView;
				// step waits 40 frames for the motion to settle, then measures how far the camera
				// moves along x in one frame.
				Func<float> step = () =>
				{
					game.Frames(40);
					var x = camera.GetPosition().x;
					game.Frames(1);
					return camera.GetPosition().x - x;
				};
				// Holding D must move the camera towards +x, while [ must narrow the field of
				// view.
				game.Key(Keys.D, true);
				game.Key(Keys.OemOpenBrackets, true);
				var slow = step();
				Assert.True(slow > 0);
				Assert.True(view.FieldOfView < fieldOfView);
				game.Key(Keys.ShiftKey, true);
				// With Shift held, the move per frame must double, checked to two decimal places.
				Assert.Equal(2 * slow, step(), 2);
			}
		}

		[Fact]
		public void Job14_Gamepad_ThePadsDPadAndButtonsDriveTheGamesInput()
		{
			using (var game = new TestGame())
			{
				var pad = game.Service<GamePadState>();
				var input = game.Service<IInputState>();
				var released = Pad.ButtonState.Released;
				// The pad state is fed straight into the pad service with A, Start, RightShoulder
				// and DPad up pressed. After one input update, RollForwards, Drop, Start and
				// RollRight must read Pressed, while RotateLeft stays Idle.
				pad.Read(new Pad.GamePadState(new Pad.GamePadThumbSticks(), new Pad.GamePadTriggers(),
					new Pad.GamePadButtons(Pad.Buttons.A | Pad.Buttons.Start | Pad.Buttons.RightShoulder),
					new Pad.GamePadDPad(Pad.ButtonState.Pressed, released, released, released)));
				((ComponentFramework.Modules.Service)input).Update(TimeSpan.FromSeconds(0.1));
				Assert.Equal(ButtonAction.Pressed, input.RollForwards);
				Assert.Equal(ButtonAction.Pressed, input.Drop);
				Assert.Equal(ButtonAction.Pressed, input.Start);
				Assert.Equal(ButtonAction.Pressed, input.RollRight);
				Assert.Equal(ButtonAction.Idle, input.RotateLeft);
			}
		}

		[Fact]
		public void Job15_Scenery_DebrisAndTheMultiplierTextsShowWhilePlaying()
		{
			using (var game = new TestGame())
			{
				// The first two AttachedText components are the multiplier texts. They stay
				// disabled on the title screen and turn on during play, where one frame later
				// their last line shows the multiplier 4. All 384 Debris must still be loaded.
				var multiplierTexts = game.Core.components.OfType<AttachedText>().Take(2).ToList();
				game.Frames(1);
				Assert.All(multiplierTexts, t => Assert.False(t.Enabled));
				game.StartPlaying();
				game.GameState.Multiplier = 4;
				game.Frames(1);
				Assert.All(multiplierTexts, t => Assert.True(t.Enabled));
				Assert.All(multiplierTexts, t => Assert.Equal(4, t.LastLine));
				Assert.Equal(384, game.Core.components.OfType<Debris>().Count());
			}
		}
	}
}
