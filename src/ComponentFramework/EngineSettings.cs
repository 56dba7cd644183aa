using System;
using MTV3D65;

namespace ComponentFramework
{
	/// <summary>
	/// How the engine is started: on which window, windowed or full screen at which mode.
	/// </summary>
	public class EngineSettings
	{
		public bool Fullscreen { get; set; }
		public TV_MODEFORMAT FullscreenMode { get; set; }
		public IntPtr WindowedHandle { get; set; }
		public bool VSync { get; set; }
	}
}
