/*
 * Shared view settings: viewport and texel size, near and far planes, field of view, stereo eye
 * rendering with separation, roll, camera shake and a WiimoteDetected flag. Events signal changes
 * to the viewport or frustum.
 */
using System;
using System.Windows.Forms;
using ComponentFramework.Modules;
using MTV3D65;

namespace SuperHyperCube.Services
{
	internal interface IViewState : IService
	{
		event Action ViewportSizeChanged;
		event Action ViewFrustumChanged;
		TV_2DVECTOR ViewportSize { get; }
		TV_2DVECTOR TexelSize { get; }
		float NearPlane { get; }
		float FarPlane { get; }
		float FieldOfView { get; }
		bool EyeRender { get; set; }
		float Roll { get; set; }
		Eye Eye { get; set; }
		float EyeSeparation { get; set; }
		bool WiimoteDetected { get; set; }
		TV_3DVECTOR CamShake { get; set; }
	}
	
	internal enum Eye { Left, Right }
}
