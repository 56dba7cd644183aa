using System;
using ComponentFramework.Modules;
using SuperHyperCube.Services;
using SuperHyperCube.Structure;
using MTV3D65;
using System.Windows.Forms;
using System.Drawing;

namespace SuperHyperCube.Components
{
    /// <summary>
    /// Handles the persistent inserting of a text that can be attached to a specific position in 3D coordinates
    /// and will always face the camera.
    /// </summary>
    class AttachedText : Component
    {
        private const float LineHeight = 0.25f;
        private const float FloatDistance = 0.2f;
        private readonly string[] FloatingText;
        private TVCamera camera;
        
        /// <summary>
        /// Gets or sets the font manager.
        /// </summary>
        [ServiceDependency]
        public IFontManager FontManager { private get; set; }

        /// <summary>
        /// Gets or sets the view state service.
        /// </summary>
        [ServiceDependency]
        public IViewState ViewState { private get; set; }

        /// <summary>
        /// Gets or sets the last fetched line.
        /// </summary>
        /// <remarks>Placeholder {0} is replaced with this.</remarks>
        public object LastLine { get; set; }

        /// <summary>
        /// Gets or sets the 3-dimensional pivot point.
        /// </summary>
        public TV_3DVECTOR AttachmentPoint { get; set; }

        /// <summary>
        /// Gets or sets the opacity with which to render the text.
        /// </summary>
        public float Opacity { get; set; }

        /// <summary>
        /// Gets or sets the color with which to render the text.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// Gets or sets the scale factor with which to render the text.
        /// </summary>
        public float Scale { get; set; }

        /// <summary>
        /// Gets or sets the horizontal alignment with which to render the text.
        /// </summary>
        public HorizontalAlignment HorizontalAlignment { get; set; }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="core">A reference to the game core.</param>
        /// <param name="text">The text to render.</param>
        public AttachedText(ComponentFramework.ICore core, params string[] text)
            : base(core)
        {
            FloatingText = text;
            Opacity = 1;
            Scale = 1;
            Color = Color.White;
            HorizontalAlignment = HorizontalAlignment.Left;
        }

        /// <summary>
        /// Gets the deferred initialization order of this instance.
        /// </summary>
        public override int Order
        {
            get { return 3; }
        }

        /// <summary>
        /// Initializes the text.
        /// </summary>
        public override void Initialize()
        {
            camera = Core.Engine.GetCamera();
        }

        /// <summary>
        /// Draws the components.
        /// </summary>
        public override void Draw()
        {
            if (!ViewState.EyeRender)
                return;

            // Every text draw call in the loop must stay between this call and Action_EndText.
            Screen2DText.Action_BeginText();
            var distance = Vector3.Distance(camera.GetPosition(), AttachmentPoint);
            // Converts camera distance into a brightness factor of 1/e^(0.0215·d). At d = 0 it is
            // 1, and at d ≈ 32.2 it is about 0.5. Only the colour channels are dimmed; Opacity is
            // left as set.
            distance = 1 / (float)Math.Exp(distance * 0.0215f);
            for (var i = 0; i < FloatingText.Length; i++)
            {
                // Each line is formatted with LastLine, so a line holding {0} shows the current
                // value.
                var text = FloatingText[i].Fmt(LastLine);
                var fWidth = 0f;
                var fHeight = 0f;
                Screen2DText.TextureFont_GetTextSize(text, FontManager.BillboardFont, ref fWidth, ref fHeight);
                var transform = new TV_3DMATRIX()
                {
                    m11 = FontManager.BillboardScale * Scale,
                    m22 = FontManager.BillboardScale * Scale,
                    m33 = FontManager.BillboardScale * Scale,
                    m44 = 1f
                };
                // Center shifts left by half the scaled text width (/20), and Right shifts by the
                // full width (/10) plus FloatDistance. Left floats FloatDistance to the right of
                // the point.
                switch (HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        transform.m41 = AttachmentPoint.x + FloatDistance;
                        break;
                    case HorizontalAlignment.Center:
                        transform.m41 = AttachmentPoint.x - fWidth * Scale * FontManager.BillboardScale / 20f;
                        break;
                    case HorizontalAlignment.Right:
                        transform.m41 = AttachmentPoint.x - FloatDistance - fWidth * Scale * FontManager.BillboardScale / 10f;
                        break;
                }
                transform.m42 = AttachmentPoint.y - LineHeight * (i + 1) * Scale - 0.1f;
                // Each later line moves 0.001 toward negative z, so no two lines share exactly the
                // same depth.
                transform.m43 = AttachmentPoint.z + FloatDistance - i * 0.001f;
                Screen2DText.TextureFont_DrawTextEx(
                    text, transform,
                    Globals.RGBA(
                        Color.R / 255f * distance,
                        Color.G / 255f * distance,
                        Color.B / 255f * distance,
                        Opacity),
                    FontManager.BillboardFont);
            }
            Screen2DText.Action_EndText();
        }
    }
}
