// Stand-in for TrueVision3D 6.5 (MTV3D65), which can't be had here: the engine runs on the game's
// window, reads its keys and draws the screen texts into it; nothing 3D is drawn (see README.md).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace MTV3D65
{
	public class TVEngine
	{
		private static readonly TimeSpan FrameTime = TimeSpan.FromSeconds(1.0 / 60);

		/// <summary>The engine that was started last: TV3D's objects all work on the one engine.</summary>
		internal static TVEngine Current;
		internal static int LastHandle;

		internal Form Window;
		internal readonly List<Tuple<string, PointF, int>> Texts = new List<Tuple<string, PointF, int>>();
		internal readonly HashSet<CONST_TV_KEY> HeldKeys = new HashSet<CONST_TV_KEY>();
		internal readonly Queue<TV_KEYDATA> KeyBuffer = new Queue<TV_KEYDATA>();

		private TVCamera camera = new TVCamera();
		private TVViewport viewport;
		private bool vsync;
		private Bitmap backBuffer;
		private readonly Stopwatch sinceShown = new Stopwatch();

		public bool Init3DWindowed(IntPtr windowHandle)
		{
			Window = (Form)Control.FromHandle(windowHandle);
			Window.BackColor = Color.Black;
			viewport = new TVViewport(this);
			Current = this;
			return true;
		}

		/// <summary>
		/// TV3D switches the display to a full-screen mode of this size and depth, but this stub
		/// only makes the window borderless and sizes it, and it ignores bpp.
		/// </summary>
		public bool Init3DFullscreen(int width, int height, int bpp, IntPtr windowHandle)
		{
			Init3DWindowed(windowHandle);
			Window.FormBorderStyle = FormBorderStyle.None;
			Window.StartPosition = FormStartPosition.Manual;
			Window.Bounds = new Rectangle(0, 0, width, height);
			return true;
		}

		public void SetVSync(bool enable) { vsync = enable; }

		public void AddSearchDirectory(string path) { }

		/// <summary>
		/// Does nothing in this stub, whereas TV3D draws a frame-rate counter on the screen.
		/// </summary>
		public void DisplayFPS(bool enable) { }

		public void SetWatermarkParameters(CONST_TV_WATERMARKPLACE place, float opacity) { }

		public TVCamera GetCamera() { return camera; }

		public void SetCamera(TVCamera camera) { this.camera = camera; }

		public TVViewport GetViewport() { return viewport; }

		public void Clear()
		{
			Texts.Clear();
		}

		/// <summary>Shows the frame: the screen texts over black; with VSync, at 60 frames a second at most.</summary>
		public void RenderToScreen()
		{
			var size = Window.IsDisposed ? Size.Empty : Window.ClientSize;
			if (size.Width > 0 && size.Height > 0)
			{
				if (backBuffer == null || backBuffer.Size != size)
					backBuffer = new Bitmap(size.Width, size.Height);
				using (var graphics = Graphics.FromImage(backBuffer))
				{
					graphics.Clear(Color.Black);
					foreach (var text in Texts)
						using (var brush = new SolidBrush(Color.FromArgb(text.Item3)))
							graphics.DrawString(text.Item1, TVScreen2DText.Font, brush, text.Item2);
				}
				using (var graphics = Window.CreateGraphics())
					graphics.DrawImageUnscaled(backBuffer, 0, 0);
			}
			if (vsync && sinceShown.IsRunning && sinceShown.Elapsed < FrameTime)
				Thread.Sleep(FrameTime - sinceShown.Elapsed);
			sinceShown.Restart();
		}
	}

	public class TVViewport
	{
		private readonly TVEngine engine;

		internal TVViewport(TVEngine engine) { this.engine = engine; }

		public int GetWidth() { return engine.Window.ClientSize.Width; }

		public int GetHeight() { return engine.Window.ClientSize.Height; }
	}

	/// <summary>Lists the machine's screens' sizes as 32-bit display modes.</summary>
	public class TVDeviceInfo
	{
		private readonly TV_MODEFORMAT[] modes = Screen.AllScreens
			.Select(s => new TV_MODEFORMAT { Width = s.Bounds.Width, Height = s.Bounds.Height, Format = 32 })
			.ToArray();

		public int GetDisplayModeCount() { return modes.Length; }

		public TV_MODEFORMAT GetDisplayMode(int index) { return modes[index]; }

		/// <summary>
		/// Fixed at 16 in this stub, whereas TV3D asks the graphics device.
		/// </summary>
		public int GetMaxAnisotropy() { return 16; }
	}

	/// <summary>Reads the keys of the engine's window; both Ctrl keys count as Right Ctrl, both Shift keys as Left Shift.</summary>
	public class TVInputEngine
	{
		/// <summary>
		/// Keys missing from this table are never reported here, whereas TV3D reads the whole
		/// keyboard.
		/// </summary>
		private static readonly Dictionary<Keys, CONST_TV_KEY> KeyCodes = new Dictionary<Keys, CONST_TV_KEY>
		{
			{ Keys.Escape, CONST_TV_KEY.TV_KEY_ESCAPE }, { Keys.OemMinus, CONST_TV_KEY.TV_KEY_MINUS },
			{ Keys.Oemplus, CONST_TV_KEY.TV_KEY_EQUALS }, { Keys.Q, CONST_TV_KEY.TV_KEY_Q },
			{ Keys.W, CONST_TV_KEY.TV_KEY_W }, { Keys.E, CONST_TV_KEY.TV_KEY_E }, { Keys.O, CONST_TV_KEY.TV_KEY_O }, { Keys.P, CONST_TV_KEY.TV_KEY_P },
			{ Keys.OemOpenBrackets, CONST_TV_KEY.TV_KEY_LEFTBRACKET }, { Keys.OemCloseBrackets, CONST_TV_KEY.TV_KEY_RIGHTBRACKET },
			{ Keys.Return, CONST_TV_KEY.TV_KEY_RETURN }, { Keys.A, CONST_TV_KEY.TV_KEY_A }, { Keys.S, CONST_TV_KEY.TV_KEY_S },
			{ Keys.D, CONST_TV_KEY.TV_KEY_D }, { Keys.K, CONST_TV_KEY.TV_KEY_K }, { Keys.L, CONST_TV_KEY.TV_KEY_L },
			{ Keys.ShiftKey, CONST_TV_KEY.TV_KEY_LEFTSHIFT }, { Keys.Space, CONST_TV_KEY.TV_KEY_SPACE },
			{ Keys.ControlKey, CONST_TV_KEY.TV_KEY_RIGHTCONTROL }, { Keys.Up, CONST_TV_KEY.TV_KEY_UP },
			{ Keys.Left, CONST_TV_KEY.TV_KEY_LEFT }, { Keys.Right, CONST_TV_KEY.TV_KEY_RIGHT },
			{ Keys.End, CONST_TV_KEY.TV_KEY_END }, { Keys.Down, CONST_TV_KEY.TV_KEY_DOWN }
		};

		private readonly TVEngine engine = TVEngine.Current;

		/// <summary>
		/// Both arguments are ignored: keys are always read and the mouse never is, whereas TV3D
		/// opens only the devices asked for.
		/// </summary>
		public bool Initialize(bool keyboard, bool mouse)
		{
			engine.Window.KeyPreview = true;
			engine.Window.KeyDown += (sender, e) => Change(e.KeyCode, true);
			engine.Window.KeyUp += (sender, e) => Change(e.KeyCode, false);
			return true;
		}

		private void Change(Keys code, bool down)
		{
			CONST_TV_KEY key;
			if (!KeyCodes.TryGetValue(code, out key))
				return;
			if (down ? engine.HeldKeys.Add(key) : engine.HeldKeys.Remove(key))
				engine.KeyBuffer.Enqueue(new TV_KEYDATA { Key = (int)key, Pressed = down ? 1 : 0, Released = down ? 0 : 1 });
		}

		public bool IsKeyPressed(CONST_TV_KEY key) { return engine.HeldKeys.Contains(key); }

		/// <summary>Hands out the presses and releases since the last call, as many as the buffer holds.</summary>
		public void GetKeyBuffer(TV_KEYDATA[] buffer, ref int count)
		{
			count = 0;
			while (count < buffer.Length && engine.KeyBuffer.Count > 0)
				buffer[count++] = engine.KeyBuffer.Dequeue();
		}

		public void ClearKeyBuffer() { engine.KeyBuffer.Clear(); }
	}

	public class TVScreen2DText
	{
		internal static readonly Font Font = new Font(FontFamily.GenericSansSerif, 20f, FontStyle.Bold, GraphicsUnit.Pixel);
		private static readonly Graphics Measure = Graphics.FromImage(new Bitmap(1, 1));

		private readonly TVEngine engine = TVEngine.Current;

		/// <summary>
		/// Reads no font file; every text is measured and drawn in the one fixed font.
		/// </summary>
		public int TextureFont_Load(string fontFile, bool bitmapFont) { return ++TVEngine.LastHandle; }

		public void TextureFont_GetTextSize(string text, int font, ref float width, ref float height)
		{
			var size = Measure.MeasureString(text, Font);
			width = size.Width;
			height = size.Height;
		}

		public void TextureFont_DrawText(string text, float x, float y, int color, int font)
		{
			engine.Texts.Add(Tuple.Create(text, new PointF(x, y), color));
		}

		/// <summary>A 3D text: not drawn.</summary>
		public void TextureFont_DrawTextEx(string text, TV_3DMATRIX transform, int color, int font) { }

		public void Action_BeginText(bool sort = false) { }

		public void Action_EndText() { }
	}

	public class TVScreen2DImmediate
	{
		public void Settings_SetAlphaBlending(bool enable, CONST_TV_BLENDINGMODE mode) { }

		public void Settings_SetAlphaTest(bool enable) { }

		public void Settings_SetTextureFilter(CONST_TV_TEXTUREFILTER filter) { }

		public void Settings_SetClamping(bool clamp) { }

		public void Draw_Texture(int texture, float x1, float y1, float x2, float y2, int color) { }

		public void Draw_FilledBox(float x1, float y1, float x2, float y2, int color) { }

		public void Draw_FullscreenQuadWithShader(TVShader shader, float u1, float v1, float u2, float v2, int texture1, int texture2) { }
	}
}
