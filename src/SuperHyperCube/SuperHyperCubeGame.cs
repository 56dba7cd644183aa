using ComponentFramework;
using MTV3D65;

namespace SuperHyperCube
{
    /// <summary>
    /// The entry-point class for the Super HyperCube game.
    /// </summary>
    /// <remarks>
    /// This is the main class for the game. Contains the startup initializations.
    /// </remarks>
    public class SuperHyperCubeGame : Core
    {
        protected override void Initialize()
        {
            InputEngine.Initialize(true, true);
            
            // Relative content file names are looked up in the Content folder.
            Engine.AddSearchDirectory(@"Content");

            Scene.SetTextureFilter(CONST_TV_TEXTUREFILTER.TV_FILTER_ANISOTROPIC);
            // The anisotropy level is taken from what the device reports, so the filter set above
            // asks for no more than the hardware gives.
            Scene.SetMaxAnisotropy(DeviceInfo.GetMaxAnisotropy());

            Engine.DisplayFPS(false);
            Engine.SetWatermarkParameters(CONST_TV_WATERMARKPLACE.TV_WATERMARK_BOTTOMRIGHT, 0.0f);
        }
    }
}
