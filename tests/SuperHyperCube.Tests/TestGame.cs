using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using ComponentFramework;
using SuperHyperCube.Forms;
using SuperHyperCube.Services;
using SuperHyperCube.Structure;

namespace SuperHyperCube.Tests
{
	/// <summary>
	/// The game as Program.Main starts it, on the stand-ins, in a folder of its own, stepped frame by frame.
	/// </summary>
	internal sealed class TestGame : IDisposable
	{
		public readonly SuperHyperCubeGame Core = new SuperHyperCubeGame();
		public readonly Window Window = new Window();

		public TestGame(string leaderboard = null, params Leader[] leaders)
		{
			// Each game runs in a new folder, so the relative Leaderboard.xml of one test never
			// reaches another.
			Directory.SetCurrentDirectory(NewFolder());
			if (leaderboard != null)
				File.WriteAllText("Leaderboard.xml", leaderboard);
			// Given leaders overwrite any raw leaderboard text.
			if (leaders.Length > 0)
				using (var stream = File.Create("Leaderboard.xml"))
					new XmlSerializer(typeof(Leaderboard)).Serialize(stream, new Leaderboard { Entries = leaders.ToList() });
			// The engine draws into the test window, and keys are sent to that window.
			Core.Start(new EngineSettings { WindowedHandle = Window.Handle });
		}

		public static string NewFolder()
		{
			var folder = Path.Combine(Path.GetTempPath(), "SuperHyperCube.Tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// Single throws unless exactly one service has the type.
		/// </summary>
		public T Service<T>() { return Core.services.OfType<T>().Single(); }

		public IGameState GameState { get { return Service<IGameState>(); } }

		public IPieceState PieceState { get { return Service<IPieceState>(); } }

		public string[] Texts { get { return Core.Engine.Texts.Select(t => t.Item1).ToArray(); } }

		/// <summary>
		/// At the default 0.1 s per frame, ten frames are one second.
		/// </summary>
		public void Frames(int count, double seconds = 0.1)
		{
			for (int i = 0; i < count; i++)
				Core.Frame(TimeSpan.FromSeconds(seconds));
		}

		public void Key(Keys key, bool down)
		{
			// OnKeyDown and OnKeyUp are protected, so reflection raises them without focus or a
			// message loop.
			var method = typeof(Control).GetMethod(down ? "OnKeyDown" : "OnKeyUp", BindingFlags.Instance | BindingFlags.NonPublic);
			method.Invoke(Window, new object[] { new KeyEventArgs(key) });
		}

		/// <summary>Presses a key for one frame and lets it go in the next.</summary>
		public void Tap(Keys key)
		{
			Key(key, true);
			Frames(1);
			Key(key, false);
			Frames(1);
		}

		/// <summary>From the title screen, Enter half a second in starts a game a second later.</summary>
		public void StartPlaying()
		{
			Frames(6);
			Tap(Keys.Enter);
			Frames(10);
		}

		/// <summary>Drops the current piece and plays until it is gone and the next frame has run.</summary>
		public void DropPiece()
		{
			var piece = GameState.CurrentPiece;
			Tap(Keys.Space);
			// Capped at 200 frames (20 s) so a piece that never goes cannot hang the test.
			for (int i = 0; i < 200 && !piece.Disposed; i++)
				Frames(1);
			// One more frame lets what follows the piece's removal take effect.
			Frames(1);
		}

		/// <summary>Plays a game that ends with this score once its first piece is gone.</summary>
		public void PlayToGameOver(int score)
		{
			StartPlaying();
			// With no time left, the game ends as soon as the first piece is gone.
			GameState.TimeLeft = TimeSpan.Zero;
			GameState.Score = score;
			DropPiece();
		}

		public T Private<T>(object instance, string field)
		{
			return (T)instance.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(instance);
		}

		public void Dispose()
		{
			// The engine stops before the window its handle points to is disposed.
			Core.Stop();
			Window.Dispose();
		}
	}
}
