/*
 * Builds one wall with a piece-shaped opening, finds which piece orientations fit it, and draws it
 * with a glow that flashes after a perfect fit. GenerateWall calls RandomizeProjection. That
 * method sets the shared minimum and maximum fields and flattens the associated piece's cells
 * through Project. It then rebuilds PieceState.AcceptedOrientations by calling TestHoleContainment
 * for every face and roll. Initialize must run before Update, Draw, PostDraw or DisposeInternal,
 * because it creates the text, meshes and material they use.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ComponentFramework.Modules;
using MTV3D65;
using SuperHyperCube.Services;
using SuperHyperCube.Structure;

namespace SuperHyperCube.Components
{
    class WallHole : Component
	{
		/// <summary>
		/// Width in cells of the frame around the hole rectangle, used for the frame boxes, the
		/// text anchor and the glow quad.
		/// </summary>
		private const int BorderSize = 3;

		private TVMesh mesh;
		private TVMesh blob;
		private TVMesh glow;
		private AttachedText text;
		/// <summary>
		/// Starts at 2 s, so the glow amount in Update is already 0 and the wall shows no flash
		/// before the first perfect fit.
		/// </summary>
		private TimeSpan sinceWin = TimeSpan.FromSeconds(2);
		/// <summary>
		/// Opposite corners of the projected piece's bounding rectangle in wall cell coordinates,
		/// set by each RandomizeProjection call.
		/// </summary>
		private PointF minimum;
		private PointF maximum;
        private readonly MovingPiece associatedPiece;

		[ServiceDependency]
		public IGameState GameState { private get; set; }

		[ServiceDependency]
		public IViewState ViewState { private get; set; }

		[ServiceDependency]
		public IPieceState PieceState { private get; set; }

		public WallHole(ComponentFramework.ICore core, MovingPiece associatedPiece)
			: base(core)
		{
            this.associatedPiece = associatedPiece;
        }

		public override void Initialize()
		{
			Core.LoadComponent(
				text = new AttachedText(Core,
					"NUMBER",
					"OF WALLS",
					"CLEARED:",
                    "{0}"
				)
			);

			GenerateWall();
		}

		public override int Order
		{
			get
			{
				return 1;
			}
		}

		private void GenerateWall()
		{
			var hole = RandomizeProjection();
			// Keeps rerolling while the Back face with no roll is among the accepted orientations.
			// That is the case when the piece would already fit, exactly or partly, without being
			// turned.
			while (PieceState.AcceptedOrientations.ContainsKey(new OrientedFace(CubeFace.Back, FaceRoll.None)))
			{
				hole = RandomizeProjection();
			}

			int border = TextureFactory.LoadTexture("None.png");

			mesh = Scene.CreateMeshBuilder();
			// The five frame boxes are one unit deep in z. They are the lower-left corner, the
			// left column, the bottom row, the top row and the right column. With minimum (0,0),
			// maximum (3,2) and border 3, the left column spans x -3..0 and y 0..5.
			Mesh.AddBox(mesh, new TV_3DVECTOR(minimum.X - BorderSize, minimum.Y - BorderSize, 0), new TV_3DVECTOR(minimum.X, minimum.Y, 1), border);
			Mesh.AddBox(mesh, new TV_3DVECTOR(minimum.X - BorderSize, minimum.Y, 0), new TV_3DVECTOR(minimum.X, maximum.Y + BorderSize, 1), border);
			Mesh.AddBox(mesh, new TV_3DVECTOR(minimum.X, minimum.Y - BorderSize, 0), new TV_3DVECTOR(maximum.X + BorderSize, minimum.Y, 1), border);
			Mesh.AddBox(mesh, new TV_3DVECTOR(minimum.X, maximum.Y, 0), new TV_3DVECTOR(maximum.X + BorderSize, maximum.Y + BorderSize, 1), border);
			Mesh.AddBox(mesh, new TV_3DVECTOR(maximum.X, minimum.Y, 0), new TV_3DVECTOR(maximum.X + BorderSize, maximum.Y, 1), border);

			// Each hole cell is a grid position the piece's projection leaves empty, so these
			// boxes fill the wall everywhere except the piece-shaped opening.
			foreach (var part in hole)
			{
				Mesh.AddBox(mesh, part, part + Vector3.One, border);
			}

			mesh.ComputeNormals();

			int mat = MaterialFactory.CreateMaterial();

			MaterialFactory.SetAmbient(mat, 0.2F, 0.2F, 0.2F, 1.0F);
			MaterialFactory.SetEmissive(mat, 0.0F, 0.0F, 0.0F, 1.0F);
			MaterialFactory.SetDiffuse(mat, 0.8F, 0.8F, 0.8F, 1.0F);

			mesh.SetLightingMode(CONST_TV_LIGHTINGMODE.TV_LIGHTING_MANAGED);
			mesh.SetMaterial(mat);

			mesh.CompactMesh();
			mesh.SetShadowCast(true, false);
			mesh.SetPosition(0, 0, PieceState.WallDistance);

			// Anchors the counter text at the frame's upper-right corner, half a unit in front of
			// the wall face.
			text.AttachmentPoint = mesh.GetWorldPosition(
				new TV_3DVECTOR(maximum.X + BorderSize, maximum.Y + BorderSize, -0.5F)
			);

			text.Scale = 1.75F;

			blob = Scene.CreateMeshBuilder();
			blob.AddFloor(TextureFactory.LoadTexture("Blob.dds"),
				-9 + minimum.X, -7 + PieceState.WallDistance, maximum.X + BorderSize + 6, 7 + PieceState.WallDistance, -7.95F
			);
			blob.SetCullMode(CONST_TV_CULLING.TV_BACK_CULL);
			blob.SetBlendingMode(CONST_TV_BLENDINGMODE.TV_BLEND_ALPHA);
			blob.SetTextureClamping(true);
			blob.SetAlphaTest(false);

			glow = Scene.CreateMeshBuilder();
			glow.AddWall(TextureFactory.LoadTexture("Glow.png"),
				minimum.X - BorderSize, PieceState.WallDistance - 0.1F, maximum.X + BorderSize, PieceState.WallDistance - 0.1F,
					maximum.Y - minimum.Y + (BorderSize * 2), minimum.Y - BorderSize, 1, 1
			);
			glow.SetCullMode(CONST_TV_CULLING.TV_BACK_CULL);
			glow.SetBlendingMode(CONST_TV_BLENDINGMODE.TV_BLEND_ADD);
			glow.SetLightingMode(CONST_TV_LIGHTINGMODE.TV_LIGHTING_MANAGED);
			glow.SetAlphaTest(false, 0, false);

			// A perfect fit resets the timer to zero, which restarts the glow fade in Update.
			associatedPiece.OnPerfectFit += () => sinceWin = TimeSpan.Zero;
		}

		private HashSet<TV_3DVECTOR> RandomizeProjection()
		{
			OrientedFace face = new OrientedFace(
				RandomHelper.EnumField<CubeFace>(true),
				RandomHelper.EnumField<FaceRoll>()
			);

			// Projects the piece's bounds onto the absolute tangent and bitangent, so the
			// rectangle is the same whatever sign the face's axes have.
			minimum = new PointF(
				Vector3.Dot(PieceState.Minimum, Vector3.Abs(face.Tangent)),
				Vector3.Dot(PieceState.Minimum, Vector3.Abs(face.Bitangent))
			);
			maximum = new PointF(
				Vector3.Dot(PieceState.Maximum, Vector3.Abs(face.Tangent)),
				Vector3.Dot(PieceState.Maximum, Vector3.Abs(face.Bitangent))
			);

			var shape = Project(face);
			var hole = new HashSet<TV_3DVECTOR>();
			// Scans the half-open cells from minimum to maximum and keeps those the projected
			// shape does not cover.
			for (float x = minimum.X; x < maximum.X; x++)
			{
				for (float y = minimum.Y; y < maximum.Y; y++)
				{
					var tv = new TV_3DVECTOR(x, y, 0);

					if (!shape.Contains(tv))
					{
						hole.Add(tv);
					}
				}
			}

			// Cleared before retesting, so the dictionary holds only the orientations for this new
			// shape.
			PieceState.AcceptedOrientations.Clear();

			foreach (CubeFace nFace in Enum.GetValues(typeof(CubeFace)))
			{
				if (nFace == CubeFace.None) continue;

				foreach (FaceRoll roll in Enum.GetValues(typeof(FaceRoll)))
				{
					TestHoleContainment(new OrientedFace(nFace, roll), shape, minimum, maximum);
				}
			}

			return hole;
		}

		private void TestHoleContainment(OrientedFace face, HashSet<TV_3DVECTOR> hole, PointF holeMinimum, PointF holeMaximum)
		{
			var shape = Project(face);

			// An orientation whose projection equals the target shape is stored as true, for a
			// perfect fit. A strict subset within the bounds is stored as false.
			if (minimum == holeMinimum && maximum == holeMaximum && shape.SetEquals(hole))
			{
				PieceState.AcceptedOrientations.Add(face, true);
                return;
            }

			if (minimum.X >= holeMinimum.X && minimum.Y >= holeMinimum.Y &&
				maximum.X <= holeMaximum.X && maximum.Y <= holeMaximum.Y &&
				shape.IsProperSubsetOf(hole))
			{
				PieceState.AcceptedOrientations.Add(face, false);
			}
		}

		private HashSet<TV_3DVECTOR> Project(OrientedFace face)
		{
			var shape = new HashSet<TV_3DVECTOR>();
			foreach (TV_3DVECTOR position in associatedPiece.Cells.Keys)
			{
				// Cell positions are taken relative to PieceState.Center and flattened onto the
				// face's tangent and bitangent.
				var diff = position - PieceState.Center;
				float x = Vector3.Dot(diff, face.Tangent);
				float y = Vector3.Dot(diff, face.Bitangent);

				// On a negative axis the dot product lands on the far edge of the cell, so 1 is
				// subtracted to keep whole-cell indices. A diff of 0 along a -X tangent gives x =
				// -1, the cell spanning -1..0.
				if (Vector3.IsNegative(face.Tangent)) x--;
				if (Vector3.IsNegative(face.Bitangent)) y--;

				shape.Add(new TV_3DVECTOR(x, y, 0));
			}

			return shape;
		}

		public override void Draw()
		{
			// The wall and floor quad are drawn only in an EyeRender pass, while the glow in
			// PostDraw has no such check.
			if (!ViewState.EyeRender) return;

			Scene.SetRenderMode(CONST_TV_RENDERMODE.TV_SOLID);

			mesh.Render();
			blob.Render();
		}

		public override void PostDraw()
		{
			glow.Render();
		}

		public override void Update(TimeSpan elapsedTime)
		{
			text.LastLine = GameState.PassedWalls;

			sinceWin += elapsedTime;
			// The fade runs linearly from 0.6 to 0 over 0.6 s. At 0.2 s after a fit, amount is 0.4
			// and the scale is 1.24 on x and y.
			var amount = Math.Max(0.6F - (float)sinceWin.TotalSeconds, 0);

			glow.SetColor(Globals.RGBA(amount, amount, amount, amount), false);
			glow.SetScale(1 + (amount * 0.6F), 1 + (amount * 0.6F), 1);
		}

		protected override void DisposeInternal()
		{
			// The material is deleted before the mesh that carries it is destroyed, and the text
			// component is unloaded with the meshes.
			MaterialFactory.DeleteMaterial(mesh.GetMaterial(0));
			mesh.Destroy();
			blob.Destroy();
			glow.Destroy();
			Core.UnloadComponent(text);
		}
	}
}
