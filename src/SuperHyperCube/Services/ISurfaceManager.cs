/*
 * Hands out render surfaces that match the given parameters and takes them back when they are
 * freed.
 */
using ComponentFramework;
using ComponentFramework.Modules;
using MTV3D65;
using SuperHyperCube.Structure;

namespace SuperHyperCube.Services
{
	interface ISurfaceManager : IService
	{
		TVRenderSurface LockSurface(SurfaceParameters parameters);
		void FreeSurface(TVRenderSurface surface);
	}
}
