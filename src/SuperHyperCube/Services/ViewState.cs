/*
 * Polls the engine's viewport and camera on every Update and caches the size, texel size and
 * frustum values. It raises ViewportSizeChanged or ViewFrustumChanged only when a polled value
 * differs from the cached one. It also holds render settings, such as eye and roll, that other
 * services and components set.
 */
using System;
using ComponentFramework;
using ComponentFramework.Modules;
using MTV3D65;

namespace SuperHyperCube.Services
{
	class ViewState : Service, IViewState
	{
		private TVCamera Camera;
		private TVViewport Viewport;

		public event Action ViewportSizeChanged;
		public event Action ViewFrustumChanged;

		public ViewState(ICore core)
			: base(core)
		{
		}

		public override void Initialize()
		{
			Camera = Core.Engine.GetCamera();
			Viewport = Core.Engine.GetViewport();

			// Default separation between the eyes. Other code may change it later, because the
			// setter is public.
			EyeSeparation = 0.125F;
		}

		public override void Update(TimeSpan elapsedTime)
		{
			TV_2DVECTOR viewportSize = new TV_2DVECTOR(Viewport.GetWidth(), Viewport.GetHeight());

			// The cached size starts at (0,0), so the first Update with a real viewport stores it
			// and raises the event.
			if (viewportSize.x != ViewportSize.x || viewportSize.y != ViewportSize.y)
			{
				ViewportSize = viewportSize;
				// Size of one pixel in normalized units. A viewport of 800x600 gives 0.00125 by
				// about 0.00167.
				TexelSize = new TV_2DVECTOR(1F / ViewportSize.x, 1F / ViewportSize.y);

				if (ViewportSizeChanged != null)
				{
					ViewportSizeChanged();
				}
			}

			float fov = 0;
			float nearPlane = 0;
			float farPlane = 0;

			Camera.GetViewFrustum(ref fov, ref farPlane, ref nearPlane);

			if (nearPlane != NearPlane || farPlane != FarPlane || fov != FieldOfView)
			{
				NearPlane = nearPlane;
				FarPlane = farPlane;
				FieldOfView = fov;

				if (ViewFrustumChanged != null)
				{
					ViewFrustumChanged();
				}
			}
		}

		public TV_2DVECTOR ViewportSize { get; private set; }
		public TV_2DVECTOR TexelSize { get; private set; }
		public float NearPlane { get; private set; }
		public float FarPlane { get; private set; }
		public float FieldOfView { get; private set; }
		public bool EyeRender { get; set; }
		public float Roll { get; set; }
		public Eye Eye { get; set; }
		public float EyeSeparation { get; set; }
		public bool WiimoteDetected { get; set; }
		public TV_3DVECTOR CamShake { get; set; }
	}
}
