// Stand-in for TrueVision3D 6.5 (MTV3D65), which can't be had here: the constants and records that
// the game uses, under TV3D's names; the keys keep DirectInput's scan codes (see README.md).
namespace MTV3D65
{
	/// <summary>
	/// This enum lists only 24 keys, far fewer than TV3D defines, and the enums below hold one to
	/// three members each, where TV3D's own lists are longer.
	/// </summary>
	public enum CONST_TV_KEY
	{
		TV_KEY_ESCAPE = 1,
		TV_KEY_MINUS = 12,
		TV_KEY_EQUALS = 13,
		TV_KEY_Q = 16,
		TV_KEY_W = 17,
		TV_KEY_E = 18,
		TV_KEY_O = 24,
		TV_KEY_P = 25,
		TV_KEY_LEFTBRACKET = 26,
		TV_KEY_RIGHTBRACKET = 27,
		TV_KEY_RETURN = 28,
		TV_KEY_A = 30,
		TV_KEY_S = 31,
		TV_KEY_D = 32,
		TV_KEY_K = 37,
		TV_KEY_L = 38,
		TV_KEY_LEFTSHIFT = 42,
		TV_KEY_SPACE = 57,
		TV_KEY_RIGHTCONTROL = 157,
		TV_KEY_UP = 200,
		TV_KEY_LEFT = 203,
		TV_KEY_RIGHT = 205,
		TV_KEY_END = 207,
		TV_KEY_DOWN = 208
	}

	public enum CONST_TV_LIGHTINGMODE { TV_LIGHTING_MANAGED }

	public enum CONST_TV_BLENDINGMODE { TV_BLEND_DISABLE, TV_BLEND_ALPHA, TV_BLEND_ADD }

	public enum CONST_TV_RENDERMODE { TV_SOLID, TV_RENDER_WITH_SHADERS }

	public enum CONST_TV_CULLING { TV_BACK_CULL }

	public enum CONST_TV_TEXTUREFILTER { TV_FILTER_NONE, TV_FILTER_NEAREST, TV_FILTER_ANISOTROPIC }

	public enum CONST_TV_RENDERSURFACEFORMAT { TV_FORMAT_A8R8G8B8 }

	public enum CONST_TV_SHADEMODE { TV_SHADEMODE_GOURAUD }

	public enum CONST_TV_FOG { TV_FOG_EXP }

	public enum CONST_TV_FOGTYPE { TV_FOGTYPE_PIXEL }

	public enum CONST_TV_WATERMARKPLACE { TV_WATERMARK_BOTTOMRIGHT }

	public struct TV_MODEFORMAT
	{
		public int Width;
		public int Height;
		public int Format;
	}

	public struct TV_KEYDATA
	{
		public int Key;
		public int Pressed;
		public int Released;
	}
}
