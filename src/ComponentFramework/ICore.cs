using ComponentFramework.Modules;
using MTV3D65;

namespace ComponentFramework
{
	/// <summary>
	/// The game core as its modules see it: the engine objects and the running components.
	/// </summary>
	public interface ICore
	{
		TVEngine Engine { get; }
		TVScene Scene { get; }
		TVTextureFactory TextureFactory { get; }
		TVMaterialFactory MaterialFactory { get; }
		TVLightEngine LightEngine { get; }
		TVInputEngine InputEngine { get; }
		TVScreen2DImmediate Screen2DImmediate { get; }
		TVScreen2DText Screen2DText { get; }
		TVAtmosphere Atmosphere { get; }
		TVCameraFactory CameraFactory { get; }
		TVMathLibrary MathLibrary { get; }
		TVGlobals Globals { get; }

		void LoadComponent(Component component);
		T CreateAndLoadComponent<T>() where T : Component;
		void UnloadComponent(Component component);
		void ReDraw();
		void Exit();
	}
}
