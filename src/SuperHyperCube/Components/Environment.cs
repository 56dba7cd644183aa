/*
 * Builds the static scene around the play area: a textured floor, black exponential per-pixel fog,
 * and a fixed number of debris components, each given a random grey tint, a mesh template and its
 * own fraction of the count. Two right-aligned multiplier labels are also loaded. Update shows
 * them only on the playing screen, slides the small one along Z with the piece depth and fades it
 * as the piece nears the wall. Each time the multiplier rises, the big copy restarts and drifts
 * back, grows and fades over one second. Draw renders the floor only for eye passes and never on
 * the press-start screen.
 */
namespace SuperHyperCube.Components {
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using ComponentFramework;
	using ComponentFramework.Modules;
	using MTV3D65;
	using Services;
	using Structure;

	[AutoLoad]
	class Environment : Component {
		/// <summary>
		/// Number of debris components created, and the divisor for each one's fraction i /
		/// DebrisCount, which runs from 0 to 383/384.
		/// </summary>
		const int DebrisCount = 384;

		[ServiceDependency]
		public IViewState ViewState { private get; set; }
		[ServiceDependency]
		public IGameState GameState { private get; set; }
		[ServiceDependency]
		public IPieceState PieceState { private get; set; }

		readonly List<Debris> debris = new List<Debris>();

		TVMesh floor;

		AttachedText multiplierText;

		TVShader shader;

		/// <summary>
		/// Filled by CreateMeshTemplates and then indexed at random in Initialize, so it must hold
		/// at least one mesh before the debris loop runs.
		/// </summary>
		readonly List<TVMesh> DebrisTemplates = new List<TVMesh>();
		AttachedText multiplierBigText;
		/// <summary>
		/// Multiplier seen on the previous playing frame. It starts at 0, so the first playing
		/// frame counts as a rise and restarts the big label's animation.
		/// </summary>
		int lastMult;

		readonly TV_COLOR[] DebrisMaterialColors = new[] {
			new TV_COLOR(1, 1, 1, 1),
			new TV_COLOR(0.9F, 0.9F, 0.9F, 1),
			new TV_COLOR(0.8F, 0.8F, 0.8F, 1),
			new TV_COLOR(0.6F, 0.6F, 0.6F, 1)
		};

		public Environment(ICore core) : base(core) { }

		public override void Initialize() {
			// Templates must exist before the debris loop below picks from them.
			CreateMeshTemplates();

			shader = Scene.CreateShader();
			shader.CreateFromEffectFile("Content\\Emissive.fx");

			floor = Scene.CreateMeshBuilder();
			floor.AddFloor(TextureFactory.LoadTexture("Floor3.png"), -1000, -1000, 1000, 1000, -8, 1000, 1000);

			Atmosphere.Fog_Enable(true);
			Atmosphere.Fog_SetType(CONST_TV_FOG.TV_FOG_EXP, CONST_TV_FOGTYPE.TV_FOGTYPE_PIXEL);
			Atmosphere.Fog_SetParameters(0, 1000, 0.0215F);
			Atmosphere.Fog_SetColor(0, 0, 0);

			for(int i = 0; i < DebrisCount; i++) {
				var d = new Debris(Core, DebrisMaterialColors[RandomHelper.Random.Next(0, DebrisMaterialColors.Length)],
													 DebrisTemplates[RandomHelper.Random.Next(0, DebrisTemplates.Count)],
													 (float)i / DebrisCount, shader);
				Core.LoadComponent(d);
				debris.Add(d);
			}

			Core.LoadComponent(multiplierBigText = new AttachedText(Core, "x{0}", "MULTIPLIER"));
			Core.LoadComponent(multiplierText = new AttachedText(Core, "x{0}", "MULTIPLIER"));
			multiplierBigText.HorizontalAlignment = HorizontalAlignment.Right;
			multiplierText.HorizontalAlignment = HorizontalAlignment.Right;
			multiplierText.Scale = 2;
		}

		public override void Update(System.TimeSpan elapsedTime) {
			multiplierText.Enabled = multiplierBigText.Enabled = GameState.Screen == GameScreen.Playing;
			if(multiplierText.Enabled) {
				multiplierBigText.LastLine = multiplierText.LastLine = GameState.Multiplier;
				// The label moves a quarter of the piece depth along Z, e.g. depth 8 puts it at z
				// = 5 + 2 = 7.
				multiplierText.AttachmentPoint = new TV_3DVECTOR(-5F, 2.5F, 5F) + PieceState.Depth * Vector3.UnitZ * 0.25F;
				// Fades linearly as the piece approaches the wall: half way gives 0.5, and at or
				// past the wall it is 0.
				multiplierText.Opacity = 1 - Math.Min(PieceState.Depth / PieceState.WallDistance, 1);
				if(GameState.Multiplier != lastMult) {
					// Only an increase restarts the big label; a drop is just recorded.
					if(lastMult < GameState.Multiplier)
						sinceChanged = TimeSpan.Zero;
					lastMult = GameState.Multiplier;
				}

				sinceChanged += elapsedTime;
				// At 0.5 s after a rise the big label sits 0.5 units nearer on -Z, with opacity
				// 0.5 and scale 3. From 1 s on it is invisible but keeps growing.
				multiplierBigText.AttachmentPoint = multiplierText.AttachmentPoint - Vector3.UnitZ * (float)sinceChanged.TotalSeconds;
				multiplierBigText.Opacity = (float)Math.Max(1 - sinceChanged.TotalSeconds, 0);
				multiplierBigText.Scale = (float)sinceChanged.TotalSeconds * 2 + 2;
			}
		}
		TimeSpan sinceChanged;

		public override void Draw() {
			if(!ViewState.EyeRender)
				return;
			if(GameState.Screen == GameScreen.PressStart)
				return;

			Scene.SetRenderMode(CONST_TV_RENDERMODE.TV_SOLID);
			floor.Render();
		}

		void CreateMeshTemplates() {
			// The loop runs for i = 0 only, so the list receives a single unit box from case 0.
			for(int i = 0; i < 1; i++) {
				TVMesh mesh = Scene.CreateMeshBuilder();
				switch(i) {
					case 0:
						Structure.Mesh.AddBox(mesh, Vector3.Zero, Vector3.One);
						break;
					case 1:
						mesh.CreateCone(0.5F, 1, 3, true);
						break;
					case 2:
						mesh.CreateCone(0.5F, 1, 5, true);
						break;
					case 3:
						mesh.CreateCone(0.5F, 1, 7, true);
						break;
					case 4:
						mesh.CreateSphere(0.5F, 4, 7);
						break;
					case 5:
						mesh.CreateCylinder(0.5F, 1, 3);
						break;
					case 6:
						mesh.CreateCylinder(0.5F, 1, 5);
						break;
					case 7:
						mesh.CreateCylinder(0.5F, 1, 7);
						break;
					case 8:
						mesh.LoadTVM("debris.tvm");
						break;
				}

				mesh.ComputeNormals();
				mesh.SetLightingMode(CONST_TV_LIGHTINGMODE.TV_LIGHTING_MANAGED);
				mesh.SetBlendingMode(CONST_TV_BLENDINGMODE.TV_BLEND_ADD);

				DebrisTemplates.Add(mesh);
			}
		}
	}
}
