/*
 * Gives services and components protected shortcuts to the core's engine objects, and each
 * shortcut goes through Core on every access instead of keeping its own reference. Core.Start
 * builds all of these objects before it constructs any module. There is no shortcut for the engine
 * itself, which modules reach as Core.Engine.
 */
using MTV3D65;

namespace ComponentFramework.Modules
{
	/// <summary>
	/// What services and components share: their core and, from their constructor on, its engine objects.
	/// </summary>
	public abstract class Module
	{
		protected Module(ICore core)
		{
			Core = core;
		}

		public ICore Core { get; private set; }

		protected TVScene Scene { get { return Core.Scene; } }
		protected TVTextureFactory TextureFactory { get { return Core.TextureFactory; } }
		protected TVMaterialFactory MaterialFactory { get { return Core.MaterialFactory; } }
		protected TVLightEngine LightEngine { get { return Core.LightEngine; } }
		protected TVInputEngine InputEngine { get { return Core.InputEngine; } }
		protected TVScreen2DImmediate Screen2DImmediate { get { return Core.Screen2DImmediate; } }
		protected TVScreen2DText Screen2DText { get { return Core.Screen2DText; } }
		protected TVAtmosphere Atmosphere { get { return Core.Atmosphere; } }
		protected TVCameraFactory CameraFactory { get { return Core.CameraFactory; } }
		protected TVMathLibrary MathLibrary { get { return Core.MathLibrary; } }
		protected TVGlobals Globals { get { return Core.Globals; } }
	}
}
