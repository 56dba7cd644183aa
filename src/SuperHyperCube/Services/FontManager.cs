/*
 * Loads one texture font and uses it for both screen and billboard text. DrawLine measures a
 * string with that font, places it against an edge or the center of the engine viewport, draws it,
 * and returns the measured size so callers can stack lines. Initialize must run before any
 * DrawLine call, since both the font handle and the viewport are set there.
 */
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using ComponentFramework;
using ComponentFramework.Modules;
using MTV3D65;
using SuperHyperCube.Structure;

namespace SuperHyperCube.Services
{
	internal interface IFontManager : IService
	{
		int BillboardFont { get; }
		int ScreenFont { get; }
		float BillboardScale { get; }
		TV_2DVECTOR DrawLine(string text, HorizontalAlignment xAlign, VerticalAlignment yAlign, TV_2DVECTOR offset, System.Drawing.Color color);
		TV_2DVECTOR DrawLine(string text, HorizontalAlignment xAlign, VerticalAlignment yAlign, System.Drawing.Color color);
	}

	internal class FontManager : Service, IFontManager
	{
		private const int FontSize = 28;

		#region IFontManager

		public int BillboardFont { get; set; }
		public int ScreenFont { get; set; }
		public float BillboardScale
		{
			get
			{
				// Works out to 48 / 28 / 20 ≈ 0.0857, so changing FontSize also changes the
				// billboard scale.
				return 48f / FontSize / 20f;
			}
		}

		private TVViewport viewport;

		public TV_2DVECTOR DrawLine(string text, HorizontalAlignment xAlign, VerticalAlignment yAlign, System.Drawing.Color color)
		{
			// Passes a zero offset, so the text sits flush against the chosen edges.
			return this.DrawLine(text, xAlign, yAlign, new TV_2DVECTOR(), color);
		}

		public TV_2DVECTOR DrawLine(string text, HorizontalAlignment xAlign, VerticalAlignment yAlign, TV_2DVECTOR offset, System.Drawing.Color color)
		{
			float outWidth = 0f, outHeight = 0f;
			Screen2DText.TextureFont_GetTextSize(text, this.ScreenFont, ref outWidth, ref outHeight);
			float x = 0f, y = 0f;
			// Offsets move text inward. For Left, Top and Center they are added; for Right and
			// Bottom they are subtracted from the far edge. For example, a 200-wide line centered
			// in an 800-wide viewport with offset.x 10 starts at 400 - 100 + 10 = 310. Right
			// alignment gives 800 - 200 - 10 = 590.
			switch (xAlign)
			{
				case HorizontalAlignment.Left: x = offset.x; break;
				case HorizontalAlignment.Center: x = viewport.GetWidth() / 2f - outWidth / 2f + offset.x; break;
				case HorizontalAlignment.Right: x = viewport.GetWidth() - outWidth - offset.x; break;
			}
			switch (yAlign)
			{
				case VerticalAlignment.Top: y = offset.y; break;
				case VerticalAlignment.Center: y = viewport.GetHeight() / 2f - outHeight / 2f + offset.y; break;
				case VerticalAlignment.Bottom: y = viewport.GetHeight() - outHeight - offset.y; break;
			}
			Screen2DText.TextureFont_DrawText(text, x, y, color.ToArgb(), this.ScreenFont);
			// The returned size is the measured text alone, without the offset.
			return new TV_2DVECTOR(outWidth, outHeight);
		}

		#endregion
		#region Constructor

		public FontManager(ICore core) : base(core)
		{
		}

		#endregion
		#region IService Members

		public override void Initialize()
		{
			// The same font handle backs both properties.
			this.ScreenFont = this.BillboardFont = this.Screen2DText.TextureFont_Load(@"centurygothic.font", true);
			this.viewport = this.Core.Engine.GetViewport();
		}

		#endregion
	}
}
