/*
 * Renders the scene twice per frame, from camera positions shifted left and right along the
 * camera's right axis, into two render surfaces borrowed from the surface manager, then blends
 * them with a combine shader on a fullscreen quad. PreDraw moves the camera for each eye, sets
 * ViewState.Eye, draws the scene through Core.ReDraw into that eye's surface, and finally puts the
 * camera back where it was. PostDraw reads both surfaces and returns them to the manager, so it
 * must run after PreDraw in the same frame. Camera shake from ViewState offsets both eyes, decays
 * randomly each frame, and raises the shader's noise. Update lets the plus and minus keys change
 * the eye separation.
 */
using System;
using System.Drawing;
using MTV3D65;
using SuperHyperCube.Services;
using SuperHyperCube.Structure;
using ComponentFramework;
using ComponentFramework.Modules;

namespace SuperHyperCube.Components
{
    /// <summary>
    /// A <see cref="Component"/> for rendering with stereoscopic cameras.
    /// </summary>
    [AutoLoad]
    class Stereoscopy : Component
    {
        #region Settings

        /// <summary>
        /// The index of the noise texture.
        /// </summary>
        private const int noiseTexture = 2;

        /// <summary>
        /// The <see cref="Color"/> for clearing the screen.
        /// </summary>
        private readonly Color BackgroundColor;

        /// <summary>
        /// The <see cref="SurfaceParameters"/> to get a render surface.
        /// </summary>
        private readonly SurfaceParameters SurfaceParams;
        
        /// <summary>
        /// Resting noise values sent to the shader in Initialize; PreDraw raises them each frame in
        /// proportion to the shake length.
        /// </summary>
        private float noiseIntensity;
        private float noiseLimit;
        
        #endregion

        #region Service Dependencies

        /// <summary>
        /// The <see cref="ISurfaceManager"/> service.
        /// </summary>
        [ServiceDependency]
        public ISurfaceManager SurfaceManager { private get; set; }

        /// <summary>
        /// The <see cref="IViewState"/> service.
        /// </summary>
        [ServiceDependency]
        public IViewState ViewState { private get; set; }

        /// <summary>
        /// The <see cref="IPieceState"/> service.
        /// </summary>
        [ServiceDependency]
        public IPieceState PieceState { private get; set; }

        /// <summary>
        /// The <see cref="IGameState"/> service.
        /// </summary>
        [ServiceDependency]
        public IGameState GameState { private get; set; }

        #endregion

        /// <summary>
        /// Set in PreDraw and read and released in PostDraw, so they are only valid between those
        /// two calls.
        /// </summary>
        private TVRenderSurface leftSurface;
        private TVRenderSurface rightSurface;
        private TVShader combineShader;

        /// <summary>
        /// Initializes a new instance of the <see cref="Stereoscopy"/> class.
        /// </summary>
        /// <param name="core">The core that has the component.</param>
        public Stereoscopy(ICore core)
            : base(core)
        {
            BackgroundColor = Color.Black;
            // Fullscreen parameters compare equal regardless of Width and Height, so both eyes ask
            // for equal parameters and the manager can hand back surfaces freed in earlier frames
            // instead of creating new ones.
            SurfaceParams = new SurfaceParameters()
            {
                Fullscreen = true,
                ViewportSizeRatio = 1.0f,
                DepthBuffer = true,
                Format = CONST_TV_RENDERSURFACEFORMAT.TV_FORMAT_A8R8G8B8
            };

            noiseIntensity = 0.25f;
            noiseLimit = 0.875f;
        }

        #region Properties

        public override int Order { get { return -1; } }
        
        #endregion

        #region Component Methods

        public override void Initialize()
        {
            #region Prepare Combine Shader

            combineShader = Scene.CreateShader();
            combineShader.CreateFromEffectFile(@"Content\Combine.fx");
            // With noiseTexture at 2, this loads "Noise2.png".
            combineShader.SetEffectParamTexture("noiseTexture", TextureFactory.LoadTexture("Noise" + noiseTexture + ".png"));
            combineShader.SetEffectParamFloat("noiseIntensity", noiseIntensity);
            combineShader.SetEffectParamFloat("noiseLimit", noiseLimit);

            // texelSize is sent to the shader only from this handler, so each viewport resize
            // pushes the new value.
            ViewState.ViewportSizeChanged += () => combineShader.SetEffectParamVector2("texelSize", ViewState.TexelSize);

            #endregion

        }

        public override void Update(TimeSpan elapsedTime)
        {
            #region Adjust eye distance

            if (InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_EQUALS))
            {
                // Grows by a tenth of the elapsed seconds while held, so at 60 frames per second
                // about 0.0017 per frame; going from 0.01 to the 0.3 cap takes about 2.9 seconds.
                ViewState.EyeSeparation = (float)Math.Min(ViewState.EyeSeparation + (elapsedTime.TotalSeconds / 10.0), 0.3f);
            }
            
            if (InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_MINUS))
            {
                // The 0.01 floor keeps the two eyes from meeting at one point or swapping sides.
                ViewState.EyeSeparation = (float)Math.Max(ViewState.EyeSeparation - (elapsedTime.TotalSeconds / 10.0), 0.01f);
            }

            #endregion
        }

        public override void PreDraw()
        {
            // Stays true only while the two eye passes run and is cleared at the end of this
            // method.
            ViewState.EyeRender = true;
            Scene.SetRenderMode(CONST_TV_RENDERMODE.TV_RENDER_WITH_SHADERS);

            var camera = Core.Engine.GetCamera();
            var position = camera.GetPosition();
            var forward = new TV_3DVECTOR();
            var right = new TV_3DVECTOR();
            // Only right is used below; the eyes are spread along it.
            camera.GetBasisVectors(ref forward, ref forward, ref right);

            var shake = Structure.Vector3.Zero;

            // With no shake, shake stays zero and both eyes use the unshaken position.
            if (!MathHelper.AlmostEqual(ViewState.CamShake, Structure.Vector3.Zero))
            {
                shake = ViewState.CamShake;
                // Each frame the x and y shake are scaled by a random 0.7 to 0.95 with a random
                // sign and z is dropped, so shake shrinks geometrically; for example x = 1 becomes
                // between 0.7 and 0.95 in size, sign flipped half the time.
                ViewState.CamShake = Structure.Vector3.ComponentWiseProduct(ViewState.CamShake, new TV_3DVECTOR(RandomHelper.Between(0.7f, 0.95f) * (RandomHelper.Probability(0.5) ? -1 : 1), RandomHelper.Between(0.7f, 0.95f) * (RandomHelper.Probability(0.5) ? -1 : 1), 0.0f));
            }

            // Left eye sits EyeSeparation to the left; the right eye sits the same distance to the
            // right, so the eyes are 2 × EyeSeparation apart.
            var newPosition = position + right * (-ViewState.EyeSeparation) + shake;
            // Noise grows with shake length but never passes 0.7, and the limit below never drops
            // under 0.4.
            combineShader.SetEffectParamFloat("noiseIntensity", Math.Min(MathHelper.Lerp(noiseIntensity, 1.0f, Structure.Vector3.Length(shake)), 0.7f));
            combineShader.SetEffectParamFloat("noiseLimit", Math.Max(MathHelper.Lerp(noiseLimit, 0.4f, Structure.Vector3.Length(shake)), 0.4f));

            camera.SetPosition(newPosition.x, newPosition.y, newPosition.z);

            if (GameState.Screen != GameScreen.PressStart)
            {
                // Both eyes aim at the same point near the wall, nudged by a quarter of the shake;
                // on the PressStart screen the camera keeps its existing aim and roll.
                camera.SetLookAt(shake.x / 4.0f, shake.y / 4.0f, PieceState.WallDistance + shake.z / 4.0f);
                camera.RotateZ(ViewState.Roll);
            }

            // Set before the draw so anything drawn during ReDraw can tell which eye is rendering.
            ViewState.Eye = Eye.Left;
            // The left surface is still locked here, so the manager cannot return it again for the
            // right eye.
            leftSurface = SurfaceManager.LockSurface(SurfaceParams);
            leftSurface.SetNewCamera(camera);
            leftSurface.SetBackgroundColor(BackgroundColor.ToArgb());
            leftSurface.StartRender();
            // The whole scene is drawn into this surface, and shadows are finalized before
            // EndRender closes it.
            Core.ReDraw();
            Scene.FinalizeShadows();
            leftSurface.EndRender();

            newPosition = position + right * ViewState.EyeSeparation + shake;
            camera.SetPosition(newPosition.x, newPosition.y, newPosition.z);

            if (GameState.Screen != GameScreen.PressStart)
            {
                camera.SetLookAt(shake.x / 4.0f, shake.y / 4.0f, PieceState.WallDistance + shake.z / 4.0f);
                camera.RotateZ(ViewState.Roll);
            }

            ViewState.Eye = Eye.Right;
            rightSurface = SurfaceManager.LockSurface(SurfaceParams);
            rightSurface.SetNewCamera(camera);
            rightSurface.SetBackgroundColor(BackgroundColor.ToArgb());
            rightSurface.StartRender();
            Core.ReDraw();
            Scene.FinalizeShadows();
            rightSurface.EndRender();

            // Restores only the position so shifts do not pile up across frames.
            camera.SetPosition(position.x, position.y, position.z);

            ViewState.EyeRender = false;
        }

        public override void PostDraw()
        {
            Screen2DImmediate.Settings_SetTextureFilter(CONST_TV_TEXTUREFILTER.TV_FILTER_NONE);
            Screen2DImmediate.Settings_SetClamping(true);
            // Blending and alpha test are off so the combined image fully replaces what is on
            // screen.
            Screen2DImmediate.Settings_SetAlphaBlending(false, CONST_TV_BLENDINGMODE.TV_BLEND_DISABLE);
            Screen2DImmediate.Settings_SetAlphaTest(false);

            Scene.SetRenderMode(CONST_TV_RENDERMODE.TV_RENDER_WITH_SHADERS);
            // Both eye textures go to the combine shader as it draws the fullscreen quad.
            Screen2DImmediate.Draw_FullscreenQuadWithShader(combineShader, 0.0f, 0.0f, 1.0f, 1.0f, leftSurface.GetTexture(), rightSurface.GetTexture());

            // Unlocking here lets the next PreDraw reuse these surfaces; if PostDraw were skipped
            // they would stay locked and new ones would be created.
            SurfaceManager.FreeSurface(leftSurface);
            SurfaceManager.FreeSurface(rightSurface);
        } 
        #endregion

    }
}
