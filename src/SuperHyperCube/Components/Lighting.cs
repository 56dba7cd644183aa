/*
 * Creates two white directional lights and switches between them every frame: a light pointing
 * straight down on the press-start screen, and a slanted light on every other screen. Initialize
 * must run before Update, because Update enables lights by the handles stored there. Initialize
 * also turns on specular lighting, sets half-transparent black shadows and sets Gouraud shading
 * for the scene.
 */
using ComponentFramework.Modules;
using MTV3D65;
using SuperHyperCube.Services;
using SuperHyperCube.Structure;

namespace SuperHyperCube.Components
{
	[AutoLoad]
	internal class Lighting : Component
	{
		#region IGameState

		[ServiceDependency]
		public IGameState GameState { private get; set; }

		#endregion

		private int playLight;
		private int introLight;

		public Lighting(ComponentFramework.ICore core)
			: base (core)
		{
		}

		public override void Initialize()
		{
			playLight = LightEngine.CreateDirectionalLight(Vector3.Normalize(new TV_3DVECTOR(0.2f, -0.4f, 0.6f)), 1f, 1f, 1f);
			LightEngine.SetLightProperties(playLight, true, true, false);
			LightEngine.SetLightRange(playLight, 100f);

			introLight = LightEngine.CreateDirectionalLight(Vector3.Down, 1f, 1f, 1f);
			LightEngine.SetLightProperties(introLight, true, false, false);
			LightEngine.SetLightRange(introLight, 100f);

            LightEngine.SetSpecularLighting(true);
            Scene.SetShadowParameters(Globals.RGBA(0f, 0f, 0f, 0.5f), false);
			Scene.SetShadeMode(CONST_TV_SHADEMODE.TV_SHADEMODE_GOURAUD);
		}

		public override void Update(System.TimeSpan elapsedTime)
		{
			// Exactly one of the two lights is on at a time; Playing and GameOver both count as
			// not intro.
			var isIntro = GameState.Screen == GameScreen.PressStart;
			LightEngine.EnableLight(introLight, isIntro);
			LightEngine.EnableLight(playLight, !isIntro);
		}
	}
}
