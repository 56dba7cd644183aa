/*
 * Start builds the engine objects and calls Initialize, then by reflection constructs every
 * non-abstract Service and every non-abstract Component marked AutoLoad in the subclass's
 * assembly, each through a constructor taking the core. Services are put in dependency order, get
 * their ServiceDependency properties filled and are initialized in that order, and then the
 * auto-loaded components are loaded. Run repeats Frame until Exit or the window's FormClosed event
 * clears running, and then Stop unloads every component still loaded; services are never unloaded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ComponentFramework.Modules;
using MTV3D65;

namespace ComponentFramework
{
	/// <summary>
	/// Starts the engine, creates the game's services and auto-loaded components, joins them
	/// and runs their frames until the game exits or its window is closed.
	/// </summary>
	public abstract class Core : ICore
	{
		/// <summary>
		/// Kept in dependency order by AddAfterDependencies, and services are updated in this order
		/// each frame.
		/// </summary>
		internal readonly List<Service> services = new List<Service>();
		/// <summary>
		/// Kept in load order; each pass sorts a copy by Order, and OrderBy keeps load order for
		/// equal Orders.
		/// </summary>
		internal readonly List<Component> components = new List<Component>();
		private bool running;

		public TVEngine Engine { get; private set; }
		public TVScene Scene { get; private set; }
		public TVTextureFactory TextureFactory { get; private set; }
		public TVMaterialFactory MaterialFactory { get; private set; }
		public TVLightEngine LightEngine { get; private set; }
		public TVInputEngine InputEngine { get; private set; }
		public TVScreen2DImmediate Screen2DImmediate { get; private set; }
		public TVScreen2DText Screen2DText { get; private set; }
		public TVAtmosphere Atmosphere { get; private set; }
		public TVCameraFactory CameraFactory { get; private set; }
		public TVMathLibrary MathLibrary { get; private set; }
		public TVGlobals Globals { get; private set; }
		protected TVDeviceInfo DeviceInfo { get; private set; }

		/// <summary>
		/// Sets the engine up once it has started, before the services and components are created.
		/// </summary>
		protected abstract void Initialize();

		public void Run(EngineSettings settings)
		{
			Start(settings);
			var clock = Stopwatch.StartNew();
			var last = TimeSpan.Zero;
			// Each delta spans the starts of two frames, for example about 0.0167 s at 60 frames a
			// second.
			while (running)
			{
				var now = clock.Elapsed;
				Frame(now - last);
				last = now;
			}
			Stop();
		}

		internal void Start(EngineSettings settings)
		{
			Engine = new TVEngine();
			if (settings.Fullscreen)
				Engine.Init3DFullscreen(settings.FullscreenMode.Width, settings.FullscreenMode.Height, settings.FullscreenMode.Format, settings.WindowedHandle);
			else
				Engine.Init3DWindowed(settings.WindowedHandle);
			Engine.SetVSync(settings.VSync);

			Scene = new TVScene();
			TextureFactory = new TVTextureFactory();
			MaterialFactory = new TVMaterialFactory();
			LightEngine = new TVLightEngine();
			InputEngine = new TVInputEngine();
			Screen2DImmediate = new TVScreen2DImmediate();
			Screen2DText = new TVScreen2DText();
			Atmosphere = new TVAtmosphere();
			CameraFactory = new TVCameraFactory();
			MathLibrary = new TVMathLibrary();
			Globals = new TVGlobals();
			DeviceInfo = new TVDeviceInfo();
			// Runs once every engine object exists but before any module is constructed.
			Initialize();

			var types = GetType().Assembly.GetTypes().Where(t => !t.IsAbstract).ToList();
			// These are constructed before any dependency is filled, so a constructor sees its
			// ServiceDependency properties still unset.
			var created = types.Where(t => t.IsSubclassOf(typeof(Service))).Select(t => (Service)Activator.CreateInstance(t, this)).ToList();
			var autoLoaded = types.Where(t => t.IsSubclassOf(typeof(Component)) && t.IsDefined(typeof(AutoLoadAttribute), false))
				.Select(t => (Component)Activator.CreateInstance(t, this)).ToList();

			var seen = new HashSet<Service>();
			foreach (var service in created)
				AddAfterDependencies(service, created, seen);
			foreach (var service in services)
			{
				FillDependencies(service);
				service.Initialize();
			}
			foreach (var component in autoLoaded)
				LoadComponent(component);

			// The handle must belong to a Form of this process, or this cast or the next line
			// throws.
			var window = (Form)Control.FromHandle(settings.WindowedHandle);
			window.FormClosed += (sender, e) => running = false;
			window.Show();
			running = true;
		}

		/// <summary>
		/// Puts a service after the services that it depends on.
		/// </summary>
		private void AddAfterDependencies(Service service, List<Service> created, HashSet<Service> seen)
		{
			if (!seen.Add(service))
				return;
			foreach (var dependency in Dependencies(service))
				AddAfterDependencies(created.First(dependency.PropertyType.IsInstanceOfType), created, seen);
			services.Add(service);
		}

		private static IEnumerable<PropertyInfo> Dependencies(object module)
		{
			return module.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(p => p.IsDefined(typeof(ServiceDependencyAttribute), true));
		}

		private void FillDependencies(object module)
		{
			foreach (var dependency in Dependencies(module))
				dependency.SetValue(module, services.First(dependency.PropertyType.IsInstanceOfType));
		}

		/// <summary>
		/// Runs one frame: window events, updates, then the drawing passes.
		/// </summary>
		internal void Frame(TimeSpan elapsed)
		{
			Application.DoEvents();
			foreach (var service in services)
				service.Update(elapsed);
			ForEachComponent(c => c.Update(elapsed));
			Engine.Clear();
			ForEachComponent(c => c.PreDraw());
			ReDraw();
			ForEachComponent(c => c.PostDraw());
			Engine.RenderToScreen();
		}

		internal void Stop()
		{
			foreach (var component in components.ToList())
				UnloadComponent(component);
		}

		/// <summary>
		/// Walks a copy of the components by Order, so that they can load and unload others.
		/// </summary>
		private void ForEachComponent(Action<Component> action)
		{
			// A component loaded during a pass is first called in the next pass, and one unloaded
			// during it is skipped through Disposed.
			foreach (var component in components.OrderBy(c => c.Order).ToList())
				if (component.Enabled && !component.Disposed)
					action(component);
		}

		public void LoadComponent(Component component)
		{
			// Initialize runs before the component joins the list, and loading one instance twice
			// lists it twice.
			FillDependencies(component);
			component.Initialize();
			components.Add(component);
		}

		public T CreateAndLoadComponent<T>() where T : Component
		{
			var component = (T)Activator.CreateInstance(typeof(T), this);
			LoadComponent(component);
			return component;
		}

		public void UnloadComponent(Component component)
		{
			// Unload runs only for a component that was in the list.
			if (components.Remove(component))
				component.Unload();
		}

		public void ReDraw()
		{
			ForEachComponent(c => c.Draw());
		}

		public void Exit()
		{
			running = false;
		}
	}
}
