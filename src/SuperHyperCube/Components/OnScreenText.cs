/*
 * Draws the in-game HUD: score and remaining time in the top corners, plus a timed sequence of
 * instruction images once play begins. Update derives per-frame colours: the time blinks yellow
 * under 20 seconds and pink under 10, and the score flashes yellow and returns to white after each
 * change. It also tracks time since play began, from which ManageInstructions picks the current
 * image and its alpha. PostDraw then draws the text only while playing and draws the instruction
 * image whenever one is selected. Initialize must run first so the textures and viewport exist.
 */
using System;
using System.Drawing;
using ComponentFramework;
using ComponentFramework.Modules;
using MTV3D65;
using SuperHyperCube.Services;
using SuperHyperCube.Structure;
using HorizontalAlignment = System.Windows.Forms.HorizontalAlignment;
using VerticalAlignment = System.Windows.Forms.VisualStyles.VerticalAlignment;

namespace SuperHyperCube.Components {
	[AutoLoad]
	class OnScreenText : Component {
		[ServiceDependency]
		public IFontManager FontManager { get; set; }

		[ServiceDependency]
		public IGameState GameState { get; set; }


		[ServiceDependency]
		public ISurfaceManager SurfaceManager { get; set; }

		[ServiceDependency]
		public IViewState ViewState { get; set; }


		/// <summary>
		/// The horizontal margin is scaled by 4/3, giving about 13.3 by 10.
		/// </summary>
		static readonly TV_2DVECTOR Margin = new TV_2DVECTOR(
			MarginSize * MarginAspect,
			MarginSize
		);

		#region LayoutConstants
		private const int MarginSize = 10;
		private const float MarginAspect = 4.0f / 3.0f;
		private const float LineHeight = 0.7f;
		#endregion LayoutConstants


		TVViewport viewport;

		TimeSpan sinceStarted;

		double blinkPhase;

		#region score
		int lastScore = 0;
		TimeSpan sinceScoreUp;

		Color scoreColor;
		Color timeColor;
		#endregion score

		int aTexture, bTexture, rotTexture;
		
		/// <summary>
		/// These are half-extents in pixels, and PostDraw centres each image on them, so the A
		/// image covers 512x64.
		/// </summary>
		readonly TV_2DVECTOR aCenter = new TV_2DVECTOR(256, 32);
		readonly TV_2DVECTOR bCenter = new TV_2DVECTOR(256, 64);
		readonly TV_2DVECTOR rotCenter = new TV_2DVECTOR(256, 64);

		int curInstr;
		float instrAlpha;

		int curCenterX, curCenterY;

		public OnScreenText(ICore core) : base(core) {
		}

		#region GameMaterials
		public override void Initialize() {
			aTexture = TextureFactory.LoadTexture("atodrop.dds");
			// Image choice depends on whether a Wiimote was detected.
			bTexture = TextureFactory.LoadTexture(ViewState.WiimoteDetected ? "btocenter.dds" : "viewcontrols.dds");
			rotTexture = TextureFactory.LoadTexture(ViewState.WiimoteDetected ? "rotatecontrols.dds" : "rotatecontrols2.dds");

			viewport = Core.Engine.GetViewport();
		}
		#endregion GameMaterials

		public override void Update(TimeSpan elapsedTime) {
			var timeLeft = GameState.TimeLeft;

			var isAlmostOver = timeLeft.TotalSeconds < 10;
			var isRunningOut = !isAlmostOver && timeLeft.TotalSeconds < 20;

			// The phase step doubles under 10 seconds, so the blink speeds up. Alpha is
			// sin*127+192 clamped, ranging from 65 to 255.
			blinkPhase += isAlmostOver ? 0.3 : 0.15;
			if(blinkPhase > Math.PI * 2) blinkPhase -= Math.PI * 2;
			var intensity = (int)MathHelper.Clamp(Math.Sin(blinkPhase) * 127 + 192, 0, 255);

			timeColor = isRunningOut
				? Color.FromArgb(intensity, 255, 255, 0)
				: isAlmostOver
					? Color.FromArgb(intensity, 255, 0, 127)
					: Color.White;


			if(lastScore != GameState.Score) {
				lastScore = GameState.Score;
				sinceScoreUp = TimeSpan.Zero;
			}
			sinceScoreUp += elapsedTime;
			// Blue rises 255 per second after a score change, so the text fades from yellow to
			// white within one second.
			scoreColor = Color.FromArgb(255, 255, 255, (int)Math.Min(sinceScoreUp.TotalSeconds * 255, 255));

			if(GameState.Screen != GameScreen.Playing) {
				// Resetting outside play keeps seconds at 0, which hides the instructions and
				// restarts them on the next game.
				sinceStarted = TimeSpan.Zero;
			} else {
				sinceStarted += elapsedTime;
			}

			ManageInstructions();
		}

		/// <summary>
		/// Three windows (0–3 s, 3–7 s, 7–10 s) each fade in over 0.5 s, hold, and fade out over
		/// their last 0.5 s; for example, at 6.75 s alpha is (7-6.75)*2 = 0.5. At exactly 3 or 7 s
		/// no window matches, and the previous values carry over.
		/// </summary>
		void ManageInstructions() {
			var seconds = (float)sinceStarted.TotalSeconds;

			if(seconds > 0 && seconds < 3) {
				curInstr = bTexture;

				curCenterX = (int)bCenter.x;
				curCenterY = (int)bCenter.y;

				if(seconds < 0.5f) {
					instrAlpha = seconds * 2;
				} else if(seconds < 2.5f) {
					instrAlpha = 1;
				} else {
					instrAlpha = (3 - seconds) * 2;
				}
			}

			if(seconds > 3 && seconds < 7) {
				curInstr = rotTexture;

				curCenterX = (int)rotCenter.x;
				curCenterY = (int)rotCenter.y;

				if(seconds < 3.5f) {
					instrAlpha = (seconds - 3) * 2;
				} else if(seconds < 6.5f) {
					instrAlpha = 1;
				} else {
					instrAlpha = (7 - seconds) * 2;
				}
			}

			if(seconds > 7 && seconds < 10) {
				curInstr = aTexture;

				curCenterX = (int)aCenter.x;
				curCenterY = (int)aCenter.y;

				if(seconds < 7.5f) {
					instrAlpha = (seconds - 7) * 2;
				} else if(seconds < 9.5f) {
					instrAlpha = 1;
				} else {
					instrAlpha = (10 - seconds) * 2;
				}
			}

			if(seconds <= 0 || seconds > 10) {
				// Zero means no image, which PostDraw skips.
				curInstr = 0;
			}
		}

		#region Rendering
		public override void PostDraw() {
			Screen2DImmediate.Settings_SetAlphaBlending(true, CONST_TV_BLENDINGMODE.TV_BLEND_ALPHA);
			Screen2DImmediate.Settings_SetAlphaTest(false);
			Screen2DImmediate.Settings_SetTextureFilter(CONST_TV_TEXTUREFILTER.TV_FILTER_NEAREST);

			// score text
			Screen2DText.Action_BeginText(true);
			if(GameState.Screen == GameScreen.Playing) {
				var scorePosition = FontManager.DrawLine(
					"SCORE:",
					HorizontalAlignment.Left,
					VerticalAlignment.Top,
					Margin,
					Color.White
				);
				// The value sits below its label, offset by LineHeight times the y returned from
				// drawing the label.
				FontManager.DrawLine(
					GameState.Score.ToString(),
					HorizontalAlignment.Left,
					VerticalAlignment.Top,
					Margin + new TV_2DVECTOR(0, scorePosition.y * LineHeight),
					scoreColor
				);

				var timePosition = FontManager.DrawLine(
					"TIME LEFT:",
					HorizontalAlignment.Right,
					VerticalAlignment.Top,
					Margin,
					Color.White
				);
				// Minutes and seconds components are shown as two digits each.
				FontManager.DrawLine(
					"{0:00}:{1:00}".Fmt(GameState.TimeLeft.Minutes, GameState.TimeLeft.Seconds),
					HorizontalAlignment.Right,
					VerticalAlignment.Top,
					Margin + new TV_2DVECTOR(0, timePosition.y * LineHeight),
					timeColor
				);
			}
			Screen2DText.Action_EndText();

			if(curInstr != 0) {
				// The image spans the screen centre ± half-width and 150 ± half-height, and the -1
				// gives exactly twice the half-extent in pixels.
				int buttonX = viewport.GetWidth() / 2;

				Screen2DImmediate.Settings_SetTextureFilter(CONST_TV_TEXTUREFILTER.TV_FILTER_NEAREST);
				Screen2DImmediate.Draw_Texture(
					curInstr,
					buttonX - curCenterX, 150 - curCenterY,
					buttonX + curCenterX - 1, 150 + curCenterY - 1,
					Globals.RGBA(1, 1, 1, instrAlpha)
				);
			}
		}
		#endregion Rendering
	}
}
