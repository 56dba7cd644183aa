/*
 * Tests the rules under the jobs, in two groups. Pure checks build pieces, orientations, vectors
 * and leaders directly. The others run inside a TestGame: they set GameState and PieceState by
 * hand, tap keys, and feed XNA pad states built by PadState into the game's GamePadState service
 * through Read. Leaderboard checks seed the file through the TestGame constructor and read it back
 * afterwards with JobTests.ReadBoard.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using ComponentFramework.Modules;
using MTV3D65;
using SuperHyperCube.Forms;
using SuperHyperCube.Services;
using SuperHyperCube.Structure;
using Xunit;
using Pad = Microsoft.Xna.Framework.Input;

namespace SuperHyperCube.Tests
{
	/// <summary>
	/// The rules, branches and error paths that the jobs rest on.
	/// </summary>
	public class RuleTests
	{
		/// <summary>
		/// Builds a pad state from the given buttons, trigger values and left-stick Y, with the
		/// right stick and DPad at rest. With no arguments, nothing is pressed.
		/// </summary>
		private static Pad.GamePadState PadState(Pad.Buttons buttons = 0, float leftTrigger = 0, float rightTrigger = 0, float leftStickY = 0)
		{
			return new Pad.GamePadState(new Pad.GamePadThumbSticks(new Microsoft.Xna.Framework.Vector2(0, leftStickY), new Microsoft.Xna.Framework.Vector2()),
				new Pad.GamePadTriggers(leftTrigger, rightTrigger), new Pad.GamePadButtons(buttons), new Pad.GamePadDPad());
		}

		[Fact]
		public void PieceCell_NeighboursCloseFreeFaces_TheBoundClosesTheRest_AndOpenFacesGetTheirRelief()
		{
			// The bound (2, 1, 1) allows x to be only 0 or 1, so a cell at the origin has one free
			// face, Right, facing the only other place inside the bound.
			var bound = new TV_3DVECTOR(2, 1, 1);
			var cell = new PieceCell(Vector3.Zero, bound);
			var neighbour = new PieceCell(Vector3.Right, bound);
			Assert.Equal(new[] { CubeFace.Right }, cell.FreeFaces.ToArray());
			Assert.True(cell.Orphan);
			Assert.False(cell.VirtualSurrounded);

			// A cell at (1, 1, 0) touches only diagonally, so the cell stays an orphan. The real
			// neighbour on the right closes the last free face.
			cell.IntroduceNeighbor(new PieceCell(new TV_3DVECTOR(1, 1, 0), bound));
			Assert.True(cell.Orphan);
			cell.IntroduceNeighbor(neighbour);
			Assert.Empty(cell.FreeFaces);
			Assert.Equal(new[] { neighbour }, cell.Neighbors.ToArray());
			Assert.True(cell.VirtualSurrounded);
			Assert.False(cell.SolidSurrounded);
			// Five faces are materialized. Left carries "NSEW", while Front carries "NSE".
			var faces = cell.MaterializedFaces;
			Assert.Equal(5, faces.Count);
			Assert.Equal("NSEW", faces[CubeFace.Left]);
			Assert.Equal("NSE", faces[CubeFace.Front]);
		}

		[Fact]
		public void OrientedFace_FromItsOwnVectors_GivesBackEachOfTheTwentyFourOrientations()
		{
			// For every face except None, and every roll, the tangent and bitangent must be
			// perpendicular. Rebuilding the orientation from its three vectors, even scaled by
			// 0.9, 1.1 and 0.8, must give it back. Tangent and bitangent joined as text must give
			// 24 different keys.
			var seen = new HashSet<string>();
			foreach (CubeFace face in Enum.GetValues(typeof(CubeFace)))
			{
				if (face == CubeFace.None) continue;
				foreach (FaceRoll roll in Enum.GetValues(typeof(FaceRoll)))
				{
					var oriented = new OrientedFace(face, roll);
					Assert.Equal(0, oriented.Tangent.Dot(oriented.Bitangent));
					Assert.Equal(oriented, new OrientedFace(oriented.Tangent, oriented.Bitangent, oriented.Normal));
					Assert.Equal(oriented, new OrientedFace(oriented.Tangent * 0.9f, oriented.Bitangent * 1.1f, oriented.Normal * 0.8f));
					seen.Add(string.Join(",", oriented.Tangent.ToArray().Concat(oriented.Bitangent.ToArray())));
				}
			}
			Assert.Equal(24, seen.Count);
		}

		[Fact]
		public void MathHelper_SlerpBetweenUnitVectorsWhoseDotRoundsAboveOne_GivesTheTarget()
		{
			// After normalizing (1, 0, 4) in floats, the vector's dot with itself rounds above 1.
			// A slerp from it to itself must still return it, with x and z compared exactly.
			var unit = new TV_3DVECTOR(1, 0, 4).Normalize();
			Assert.True(unit.Dot(unit) > 1);
			var halfway = MathHelper.Slerp(unit, unit, 0.5f);
			Assert.Equal(unit.x, halfway.x);
			Assert.Equal(unit.z, halfway.z);
		}

		[Fact]
		public void Scoring_ThreePerfectFitsInARowRaiseTheMultiplier_AFitThatIsNotPerfectKeepsTheStreak()
		{
			using (var game = new TestGame())
			{
				game.StartPlaying();
				// The fits run true, false, true, true. The fit that is not perfect keeps the
				// streak, so the third perfect fit raises the multiplier from 1 to 2 and resets
				// the streak to 0. All four pieces pass.
				foreach (var perfect in new[] { true, false, true, true })
				{
					game.PieceState.AcceptedOrientations[new OrientedFace(CubeFace.Back, FaceRoll.None)] = perfect;
					game.DropPiece();
				}
				Assert.Equal(4, game.GameState.PassedWalls);
				Assert.Equal(2, game.GameState.Multiplier);
				Assert.Equal(0, game.GameState.WallsInARow);
			}
		}

		[Fact]
		public void Scoring_APieceThatDoesNotFitCrashes_TheMultiplierDropsByTwoButNotUnderOne()
		{
			using (var game = new TestGame())
			{
				game.StartPlaying();
				game.GameState.Multiplier = 4;
				game.GameState.WallsInARow = 2;
				var piece = game.GameState.CurrentPiece;
				// The piece is turned left and then every orientation is cleared, so nothing fits.
				// Frames run until the crash lowers the multiplier, which must go from 4 to 2. The
				// crash must also reset the streak, shake the camera and start the pad's left low
				// motor.
				game.Tap(Keys.Left);
				game.Frames(10);
				game.PieceState.AcceptedOrientations.Clear();
				game.Tap(Keys.Space);
				while (game.GameState.Multiplier == 4)
					game.Frames(1);
				Assert.Equal(2, game.GameState.Multiplier);
				Assert.Equal(0, game.GameState.WallsInARow);
				Assert.False(game.Service<IViewState>().CamShake.IsEqualTo(Vector3.Zero));
				Assert.True(game.Service<GamePadState>().MotorSpeed(VibrationMotor.LeftLow) > 0);
				game.DropPiece();
				Assert.True(piece.Disposed);
				Assert.Equal(0, game.GameState.PassedWalls);
				Assert.Equal(0, game.GameState.Score);

				// An unturned piece never fits, as Job04 shows, so this drop crashes too. From 2
				// the multiplier must stop at 1.
				game.GameState.Multiplier = 2;
				game.DropPiece();
				Assert.Equal(1, game.GameState.Multiplier);
			}
		}

		[Fact]
		public void Leaders_SortByScoreDescending()
		{
			// Sorting uses Leader's own comparison, which must order the scores 10, 7, 3.
			var leaders = new List<Leader> { new Leader("A", 3), new Leader("B", 10), new Leader("C", 7) };
			leaders.Sort();
			Assert.Equal(new[] { "B", "C", "A" }, leaders.Select(l => l.Name).ToArray());
		}

		[Fact]
		public void NameEntry_LettersWrapAroundTheAlphabet()
		{
			using (var game = new TestGame())
			{
				game.PlayToGameOver(50);
				// Left from the first letter A wraps round to Z, and Up from Z wraps round to A.
				game.Tap(Keys.Left);
				Assert.Equal("Z - 50 pts", game.Texts[1]);
				game.Tap(Keys.Up);
				Assert.Equal("A - 50 pts", game.Texts[1]);
			}
		}

		[Fact]
		public void NameEntry_AScoreBelowTheTenBestEntersNothing()
		{
			// The board holds scores 10 to 100, so a score of 0 is below all ten. Every line under
			// the heading stays BOB, and one Space returns to the title.
			using (var game = new TestGame(null, Enumerable.Range(1, 10).Select(i => new Leader("BOB", i * 10)).ToArray()))
			{
				game.PlayToGameOver(0);
				Assert.All(game.Texts.Skip(1), t => Assert.StartsWith("BOB", t));
				game.Tap(Keys.Space);
				Assert.Equal(GameScreen.PressStart, game.GameState.Screen);
			}
		}

		[Theory]
		[InlineData(null)]
		[InlineData("<Leaderboard><Entries><Leader>")]
		public void Leaderboard_AMissingOrBrokenFileGivesTheDefaultBoard(string file)
		{
			// Both a null file and a file cut off inside an element must end with the default
			// board written out: AAA ten times, scoring 9 down to 0.
			using (new TestGame(file)) { }
			var board = JobTests.ReadBoard().Entries;
			Assert.All(board, l => Assert.Equal("AAA", l.Name));
			Assert.Equal(Enumerable.Range(0, 10).Reverse().ToArray(), board.Select(l => l.Score).ToArray());
		}

		[Fact]
		public void Leaderboard_WritingOverALongerFileLeavesNothingOfIt()
		{
			// Ten entries followed by a 2000-space comment make the file longer than the board
			// written back. Reading ten entries afterwards means the rewrite cut the file short
			// and left none of its old tail.
			var leaders = string.Concat(Enumerable.Range(0, 10).Select(i => "<Leader><Name>BOB</Name><Score>" + i + "</Score></Leader>"));
			using (new TestGame("<Leaderboard><Entries>" + leaders + "<!--" + new string(' ', 2000) + "--></Entries></Leaderboard>")) { }
			Assert.Equal(10, JobTests.ReadBoard().Entries.Count);
		}

		[Fact]
		public void KeyboardState_AKeyIsPressedThenDownThenReleasedThenIdle_HoweverLongItRepeats()
		{
			using (var game = new TestGame())
			{
				var keyboard = game.Service<IKeyboardState>();
				var states = new List<ButtonAction>();
				// A null entry means no key change before that frame. Space goes down, stays down,
				// goes up, then nothing, giving Pressed, Down, Released, Idle.
				foreach (var down in new bool?[] { true, true, false, null })
				{
					if (down.HasValue)
						game.Key(Keys.Space, down.Value);
					game.Frames(1);
					states.Add(keyboard.GetKeyState(CONST_TV_KEY.TV_KEY_SPACE));
				}
				Assert.Equal(new[] { ButtonAction.Pressed, ButtonAction.Down, ButtonAction.Released, ButtonAction.Idle }, states.ToArray());
			}
		}

		[Fact]
		public void InputState_WithAWiiRemoteTheTriggersRollInsteadOfTheBumpers_AndTheKeysStillDo()
		{
			using (var game = new TestGame())
			{
				var pad = game.Service<GamePadState>();
				var input = game.Service<IInputState>();
				// With a Wii remote, the right shoulder must no longer roll right, and a left
				// trigger at 0.5 rolls left. The End key still rolls right.
				game.Service<IViewState>().WiimoteDetected = true;
				pad.Read(PadState(Pad.Buttons.RightShoulder, leftTrigger: 0.5f));
				((Service)input).Update(TimeSpan.Zero);
				Assert.Equal(ButtonAction.Idle, input.RollRight);
				Assert.Equal(ButtonAction.Pressed, input.RollLeft);

				game.Key(Keys.End, true);
				game.Frames(1);
				Assert.Equal(ButtonAction.Pressed, input.RollRight);
			}
		}

		[Fact]
		public void SettingsChooser_FullscreenModeEnablesTheResolutions_AndTheSettingsCarryTheMode()
		{
			using (var chooser = new SettingsChooser())
			{
				var resolutions = (ComboBox)chooser.Controls.Find("ResolutionChoice", true)[0];
				((RadioButton)chooser.Controls.Find("FullscreenChoice", true)[0]).Checked = true;
				Assert.True(resolutions.Enabled);
				var settings = chooser.ChosenSettings;
				Assert.True(settings.Fullscreen);
				Assert.Equal(Screen.PrimaryScreen.Bounds.Width, settings.FullscreenMode.Width);
				Assert.Equal(Screen.PrimaryScreen.Bounds.Height, settings.FullscreenMode.Height);
				Assert.Equal(32, settings.FullscreenMode.Format);
			}
		}

		[Fact]
		public void SurfaceManager_ReusesFreedSurfacesOfTheSameParameters_AndFreesThoseUnusedForTwoSeconds()
		{
			using (var game = new TestGame())
			{
				var manager = game.Service<ISurfaceManager>();
				var parameters = new SurfaceParameters { Width = 64, Height = 64 };
				// Two locks with the same parameters give two different surfaces. A freed surface
				// is not handed out for a 32 x 64 request, but it is for another 64 x 64 one.
				// Full-screen surfaces at ratio 1 match even though their widths are 1 and 2.
				var first = manager.LockSurface(parameters);
				var second = manager.LockSurface(parameters);
				Assert.NotSame(first, second);
				manager.FreeSurface(first);
				Assert.NotSame(first, manager.LockSurface(new SurfaceParameters { Width = 32, Height = 64 }));
				Assert.Same(first, manager.LockSurface(parameters));
				var screenSized = manager.LockSurface(new SurfaceParameters { Fullscreen = true, ViewportSizeRatio = 1, Width = 1 });
				manager.FreeSurface(screenSized);
				Assert.Same(screenSized, manager.LockSurface(new SurfaceParameters { Fullscreen = true, ViewportSizeRatio = 1, Width = 2 }));

				manager.FreeSurface(first);
				// The test sleeps 2.1 s of real time and also passes 2 s to Update. After that,
				// the freed surface must be gone, and a new one is made in its place.
				Thread.Sleep(2100);
				((Service)manager).Update(TimeSpan.FromSeconds(2));
				Assert.NotSame(first, manager.LockSurface(parameters));
			}
		}

		[Fact]
		public void GamePadState_ButtonsTriggersAndSticksGoPressedDownReleasedIdle_AndResetToIdle()
		{
			using (var game = new TestGame())
			{
				var pad = game.Service<GamePadState>();
				// While held, A, the 0.4 right trigger and the stick pushed up all go Pressed,
				// Down, Released, Idle. The 0.3 left trigger stays Idle throughout, so the trigger
				// threshold lies between 0.3 and 0.4.
				var held = PadState(Pad.Buttons.A, 0.3f, 0.4f, 1);
				var seen = new List<ButtonAction[]>();
				foreach (var state in new[] { held, held, PadState(), PadState() })
				{
					pad.Read(state);
					seen.Add(new[] { pad.A.State, pad.RightTrigger, pad.LeftTrigger, pad.LeftStick.Up, pad.LeftStick.Down });
				}
				Assert.Equal(new[] { ButtonAction.Pressed, ButtonAction.Pressed, ButtonAction.Idle, ButtonAction.Pressed, ButtonAction.Idle }, seen[0]);
				Assert.Equal(new[] { ButtonAction.Down, ButtonAction.Down, ButtonAction.Idle, ButtonAction.Down, ButtonAction.Idle }, seen[1]);
				Assert.Equal(new[] { ButtonAction.Released, ButtonAction.Released, ButtonAction.Idle, ButtonAction.Released, ButtonAction.Idle }, seen[2]);
				Assert.All(seen[3], s => Assert.Equal(ButtonAction.Idle, s));

				pad.Read(held);
				// Resetting straight after a read must return A and the right trigger to Idle.
				pad.ResetButtonStates(TimeSpan.Zero);
				pad.ResetTriggerStates();
				Assert.Equal(ButtonAction.Idle, pad.A.State);
				Assert.Equal(ButtonAction.Idle, pad.RightTrigger);
			}
		}

		[Fact]
		public void GamePadState_VibrationFadesAlongItsCurveAndRunsOut()
		{
			using (var game = new TestGame())
			{
				var pad = game.Service<GamePadState>();
				// Halfway through its 0.4 s, LeftLow must be at 0.25, which matches 1.0 × (1 − 0.2
				// / 0.4)². RightHigh, with false and 0, holds 0.8 until its time runs out. Both
				// motors are at 0 after the second 0.2 s update.
				pad.Vibrate(VibrationMotor.LeftLow, 1.0, TimeSpan.FromSeconds(0.4), true, 2);
				pad.Vibrate(VibrationMotor.RightHigh, 0.8, TimeSpan.FromSeconds(0.4), false, 0);
				pad.Update(TimeSpan.FromSeconds(0.2));
				Assert.Equal(0.25f, pad.MotorSpeed(VibrationMotor.LeftLow), 3);
				Assert.Equal(0.8f, pad.MotorSpeed(VibrationMotor.RightHigh), 3);
				pad.Update(TimeSpan.FromSeconds(0.2));
				Assert.Equal(0f, pad.MotorSpeed(VibrationMotor.LeftLow));
				Assert.Equal(0f, pad.MotorSpeed(VibrationMotor.RightHigh));
			}
		}
	}
}
