/*
 * Shared piece data: the size bounds that GameState widens over time, the piece's extent as size,
 * center and corners, its depth and wall distance, and which oriented faces are accepted.
 */
using SuperHyperCube.Structure;
using System.Collections.Generic;
using ComponentFramework.Modules;
using MTV3D65;

namespace SuperHyperCube.Services
{
	interface IPieceState : IService
	{
		int MinimumSize { get; set; }
		int MaximumSize { get; set; }
		TV_3DVECTOR Size { get; set; }
		TV_3DVECTOR Center { get; set; }
		TV_3DVECTOR Minimum { get; set; }
		TV_3DVECTOR Maximum { get; set; }
		float Depth { get; set; }
		float WallDistance { get; set; }
		IDictionary<OrientedFace, bool> AcceptedOrientations { get; set; }
	}
}
