/*
 * Checks how the framework core starts and runs a frame inside a TestGame. The first test reads
 * the core's service and component lists right after start. The other two disable every component
 * the game loaded, add Probe components that log into one shared list, run a single frame and
 * compare the log with the expected call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ComponentFramework;
using ComponentFramework.Modules;
using SuperHyperCube.Components;
using SuperHyperCube.Services;
using Xunit;

namespace SuperHyperCube.Tests
{
	public class FrameworkTests
	{
		/// <summary>A component that writes down what the core asks of it.</summary>
		private class Probe : Component
		{
			private readonly int order;
			public readonly List<string> Log;
			public Action OnUpdate = () => { };
			public int Disposals;

			public Probe(ICore core, int order, List<string> log) : base(core)
			{
				this.order = order;
				Log = log;
			}

			public override int Order { get { return order; } }
			public override void Update(TimeSpan elapsedTime) { Log.Add("update " + order); OnUpdate(); }
			public override void PreDraw() { Log.Add("predraw " + order); }
			public override void Draw() { Log.Add("draw " + order); }
			public override void PostDraw() { Log.Add("postdraw " + order); }
			protected override void DisposeInternal() { Disposals++; }
		}

		[Fact]
		public void Start_CreatesEachServiceOnceAndAutoLoadedComponents_AndJoinsThem()
		{
			using (var game = new TestGame())
			{
				var services = game.Core.services;
				Assert.Equal(8, services.Count);
				// The count matching the count of distinct types means no service type was created
				// twice.
				Assert.Equal(services.Count, services.Select(s => s.GetType()).Distinct().Count());
				var gameState = game.Service<GameState>();
				Assert.Same(game.Service<IInputState>(), gameState.InputState);
				Assert.Same(game.Service<IPieceState>(), gameState.PieceState);
				// The services must be listed with KeyboardState before InputState, and InputState
				// before GameState.
				Assert.True(services.IndexOf(game.Service<KeyboardState>()) < services.IndexOf(game.Service<InputState>()));
				Assert.True(services.IndexOf(game.Service<InputState>()) < services.IndexOf(gameState));

				var types = game.Core.components.Select(c => c.GetType()).ToList();
				foreach (var type in new[] { typeof(IntroLogo), typeof(Lighting), typeof(PieceSpawner), typeof(RoamingCamera), typeof(Components.Environment),
					typeof(OnScreenText), typeof(Stereoscopy), typeof(LeaderboardEditor), typeof(WiimoteCamera) })
					Assert.Single(types, type);
				Assert.DoesNotContain(typeof(MovingPiece), types);
				Assert.Equal(384, types.Count(t => t == typeof(Debris)));
			}
		}

		[Fact]
		public void Frame_UpdatesThenDrawsEnabledComponentsByOrder_EqualOrdersInLoadOrder()
		{
			using (var game = new TestGame())
			{
				// Disabling the game's own components keeps them out of the log, so only the
				// probes write to it.
				game.Core.components.ForEach(c => c.Enabled = false);
				var log = new List<string>();
				game.Core.LoadComponent(new Probe(game.Core, 5, log));
				game.Core.LoadComponent(new Probe(game.Core, -3, log));
				// The disabled probe must write nothing. Each step therefore shows two "5"
				// entries, from the first and fourth probes in load order, and -3 comes first
				// although it was loaded second.
				game.Core.LoadComponent(new Probe(game.Core, 5, log) { Enabled = false });
				game.Core.LoadComponent(new Probe(game.Core, 5, log));
				game.Frames(1);
				Assert.Equal(new[] { "update -3", "update 5", "update 5", "predraw -3", "predraw 5", "predraw 5",
					"draw -3", "draw 5", "draw 5", "postdraw -3", "postdraw 5", "postdraw 5" }, log);
			}
		}

		[Fact]
		public void Components_LoadAndUnloadOthersDuringAFrame_UnloadingOnceOnly()
		{
			using (var game = new TestGame())
			{
				game.Core.components.ForEach(c => c.Enabled = false);
				var log = new List<string>();
				var first = new Probe(game.Core, 1, log);
				var second = new Probe(game.Core, 2, log);
				var loaded = new Probe(game.Core, 0, log);
				// During its own update, first unloads itself and second, which has order 2 and
				// has not updated yet, then loads a probe of order 0. The log must show that
				// second never runs, and that the new probe skips this frame's update but still
				// draws.
				first.OnUpdate = () =>
				{
					game.Core.UnloadComponent(first);
					game.Core.UnloadComponent(second);
					game.Core.LoadComponent(loaded);
				};
				game.Core.LoadComponent(first);
				game.Core.LoadComponent(second);
				game.Frames(1);
				Assert.Equal(new[] { "update 1", "predraw 0", "draw 0", "postdraw 0" }, log);
				Assert.True(first.Disposed && second.Disposed && !loaded.Disposed);

				// A second unload of an already unloaded component must not call DisposeInternal
				// again.
				game.Core.UnloadComponent(first);
				Assert.Equal(1, first.Disposals);
			}
		}
	}
}
