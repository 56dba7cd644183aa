/*
 * Generates a random cluster of unit cubes, flies it toward a wall and lets the player turn it in
 * quarter turns before it arrives. Initialize builds the cluster, its mesh and its bounds in
 * PieceState, then Update runs each frame. Update reads input, eases rotations one axis at a time
 * and advances PieceState.Depth. It decides the fit once, at the wall, by looking up the settled
 * orientation in PieceState.AcceptedOrientations. A miss starts a falling, fading loss sequence
 * that penalises the multiplier. A hit slows the piece, raises OnPerfectFit when the lookup says
 * so, and scores in CheckWallCollision before the component unloads itself.
 */
namespace SuperHyperCube.Components {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using ComponentFramework;
	using ComponentFramework.Modules;
	using MTV3D65;
	using Services;
	using Structure;

	class MovingPiece : Component {
		/// <summary>
		/// Easing factor applied each frame when pulling movingSpeed toward its target.
		/// </summary>
		const float Acceleration = 0.05F;
		const float WalkingProbability = 0.75F;
		const float FadeInTime = 0.6F;
		const float MovementSpeed = 3;
		const float RotateSpeed = 0.5F;

		[ServiceDependency]
		public IViewState ViewState { private get; set; }
		[ServiceDependency]
		public IGameState GameState { private get; set; }
		[ServiceDependency]
		public IPieceState PieceState { private get; set; }
		[ServiceDependency]
		public IInputState InputState { private get; set; }
		[ServiceDependency]
		public IGamePadState GamePadState { private get; set; }

		public event Action OnPerfectFit;
		public Dictionary<TV_3DVECTOR, PieceCell> Cells { get; private set; }

		TVMesh mesh;
		AttachedText text;

		float movingSpeed;
		float movementSpeed;
		float thetaDiff, phiDiff, rhoDiff;
		double destinationTheta, destinationPhi, destinationRho;
		double currentTheta, currentPhi, currentRho;

		int material;

		TimeSpan sinceSpawned;

		public MovingPiece(ICore core) : base(core) {
			Cells = new Dictionary<TV_3DVECTOR, PieceCell>();
		}

		public override int Order { get { return 2; } }

		public override void Initialize() {
			PieceState.Depth = 0;
			// Base target speed grows with the multiplier, e.g. multiplier 2 gives 3 units per
			// second.
			movementSpeed = MovementSpeed * GameState.Multiplier / 2;

			GeneratePiece();

			Core.LoadComponent(text = new AttachedText(Core, "NUMBER", "OF CUBES", "IN CLUSTER:", "{0}"));
			InputEngine.ClearKeyBuffer();
		}

		bool even;

		void GeneratePiece() {
			//get random stuff
			even = PieceState.MaximumSize == 2 || RandomHelper.Probability(0.5);
			var set = new HashSet<int>();
			// Stops at three distinct sizes. It also stops at one size when sizes are even and
			// MaximumSize is below 4, since parity correction then leaves 2 as the only value.
			while(set.Count != 3 && (set.Count != 1 || !even || PieceState.MaximumSize >= 4)) {
				// Early exit: a single size other than 1 is kept as a cube with chance 1/3, and
				// two sizes are kept with chance 2/3.
				if(set.Count == 1 && RandomHelper.Probability(1.0 / 3.0) && set.First() != 1 || set.Count == 2 && RandomHelper.Probability(2.0 / 3.0))
					break;

				for(int i = 0; i < 2; i++) {
					int e = RandomHelper.Random.Next(PieceState.MinimumSize, PieceState.MaximumSize + 1);
					// A size of the wrong parity moves by one: up from 1, down from the maximum,
					// otherwise randomly. For example, even with maximum 4 turns 3 into 2 or 4.
					if(even && e % 2 != 0 || !even && e % 2 == 0)
						if(e == 1)
							e++;
						else if(e == PieceState.MaximumSize)
							e--;
						else if(RandomHelper.Probability(0.5))
							e++;
						else
							e--;

					set.Add(e);
				}
			}

			var max = new TV_3DVECTOR();
			// One size gives a cube; two sizes share the first between x and z, with the second as
			// y; otherwise the first three sizes are used.
			switch(set.Count) {
				case 1:
					max = Vector3.One * set.First();
					break;
				case 2:
					max.x = set.First();
					max.z = set.First();
					max.y = set.ElementAt(1);
					break;
				default:
					max.x = set.First();
					max.y = set.ElementAt(1);
					max.z = set.ElementAt(2);
					break;
			}

			//build up the cluster
			var first = new PieceCell(new TV_3DVECTOR(RandomHelper.Random.Next(0, (int)max.x), RandomHelper.Random.Next(0, (int)max.y), RandomHelper.Random.Next(0, (int)max.z)), max);
			// The seed cell lies at a random integer position inside the bounds max.
			Cells.Add(first.Position, first);

			var cell = first;
			// Starting the extents at max and zero lets the first Min/Max calls collapse them onto
			// the seed cell.
			var minimum = max;
			var maximum = Vector3.Zero;

			minimum = Vector3.Min(minimum, first.Position);
			maximum = Vector3.Max(maximum, first.Position);

			var touching = 0;
			// Counts how many of the six bound faces the cluster reaches; the walk continues until
			// it spans the full extent on every axis. For bounds (2,2,2), that means minimum 0 and
			// maximum 1 on each axis.
			while(touching < 6) {
				// Grows from the current cell through a random free face, unless
				// cell.VirtualSurrounded. Growth is certain for an Orphan cell and has a 75 %
				// chance otherwise; if it does not grow, the walk steps to a random neighbour
				// instead.
				if(!cell.VirtualSurrounded && (cell.Orphan || RandomHelper.Probability(WalkingProbability))) {
					var face = RandomHelper.Element(cell.FreeFaces);
					var newCell = new PieceCell(cell.Position + face.GetNormal(), max);

					minimum = Vector3.Min(minimum, newCell.Position);
					maximum = Vector3.Max(maximum, newCell.Position);

					Cells.Add(newCell.Position, newCell);
					// Every existing cell and the new one are introduced both ways; PieceCell
					// decides which of them are neighbours.
					foreach(var other in Cells.Values.Where(x => x != newCell)) {
						other.IntroduceNeighbor(newCell);
						newCell.IntroduceNeighbor(other);
					}

					cell = newCell;
				} else
					cell = RandomHelper.Element(cell.Neighbors);

				touching = 0;
				if(minimum.x == 0)
					touching++;
				if(minimum.y == 0)
					touching++;
				if(minimum.z == 0)
					touching++;

				if(maximum.x == max.x - 1)
					touching++;
				if(maximum.y == max.y - 1)
					touching++;
				if(maximum.z == max.z - 1)
					touching++;
			}

			//actually create the mesh
			mesh = Scene.CreateMeshBuilder();

			// Cells that are SolidSurrounded get no box. Each remaining face takes the texture
			// "Piece\<value>.png" from MaterializedFaces.
			foreach(var c in Cells.Values.Where(x => !x.SolidSurrounded))
				Structure.Mesh.AddBox(mesh, c.Position, c.Position + Vector3.One,
														c.MaterializedFaces.ToDictionary(x => x.Key,
																															x => TextureFactory.LoadTexture("Piece\\" + x.Value + ".png")));

			mesh.ComputeNormals();

			material = MaterialFactory.CreateMaterial();
			MaterialFactory.SetAmbient(material, 0.2F, 0.2F, 0.2F, 1);
			MaterialFactory.SetEmissive(material, 0F, 0F, 0F, 1);
			MaterialFactory.SetDiffuse(material, 0.8F, 0.8F, 0.8F, 1);

			mesh.SetLightingMode(CONST_TV_LIGHTINGMODE.TV_LIGHTING_MANAGED);
			mesh.SetMaterial(material);

			mesh.SetShadowCast(true, false);
			mesh.SetAlphaTest(false);
			mesh.SetBlendingMode(CONST_TV_BLENDINGMODE.TV_BLEND_ALPHA);

			mesh.CompactMesh(false);
			mesh.SetShadowCast(true, false);

			//determine its size and center
			PieceState.Minimum = Vector3.Min(Cells.Keys);
			PieceState.Maximum = Vector3.Max(Cells.Keys) + Vector3.One;
			PieceState.Center = (PieceState.Minimum + PieceState.Maximum) / 2;
			PieceState.Minimum -= PieceState.Center;
			PieceState.Maximum -= PieceState.Center;
			PieceState.Size = PieceState.Maximum - PieceState.Minimum;
			mesh.SetMeshCenter(PieceState.Center.x, PieceState.Center.y, PieceState.Center.z);
		}
		/// <summary>
		/// An axis is idle when its last eased step was almost zero. Buffers hold quarter turns
		/// requested while another axis was still turning.
		/// </summary>
		bool thetaIdle, phiIdle, rhoIdle;
		double phiBuffer;
		double thetaBuffer;
		double rhoBuffer;

		public override void Update(System.TimeSpan elapsedTime) {
			var rot = mesh.GetRotationMatrix();
			var inverse = new TV_3DMATRIX();
			var unused = 0F;
			// The inverse rotation expresses the world backward, right and up directions in the
			// piece's own axes.
			MathLibrary.TVMatrixInverse(ref inverse, ref unused, rot);

			var backwards4 = new TV_4DVECTOR();
			var right4 = new TV_4DVECTOR();
			var up4 = new TV_4DVECTOR();
			MathLibrary.TVVec3Transform(ref backwards4, Vector3.Backward, inverse);
			MathLibrary.TVVec3Transform(ref right4, Vector3.Right, inverse);
			MathLibrary.TVVec3Transform(ref up4, Vector3.Up, inverse);

			// Half the piece's extent along the direction of travel, e.g. size (2,3,1) with
			// backward along local y gives 1.5.
			var halfThicknessInZ = Math.Abs(Vector3.Dot(PieceState.Size, Vector3.Abs(Vector3.Normalize(Vector3.To3DVector(backwards4))))) / 2;

			// Input is accepted only before the piece's front face reaches the wall, and only
			// until the fit has been checked.
			if(!alreadyChecked && PieceState.Depth < PieceState.WallDistance - halfThicknessInZ) {
				// A turn starts at once if the other two axes are idle; otherwise it is buffered.
				if(InputState.RotateLeft == ButtonAction.Pressed) {
					if(thetaIdle && rhoIdle)
						destinationPhi += Math.PI / 2;
					else
						phiBuffer += Math.PI / 2;
				}

				if(InputState.RotateRight == ButtonAction.Pressed) {
					if(thetaIdle && rhoIdle)
						destinationPhi -= Math.PI / 2;
					else
						phiBuffer -= Math.PI / 2;
				}

				if(InputState.RollForwards == ButtonAction.Pressed) {
					if(phiIdle && rhoIdle)
						destinationTheta += Math.PI / 2;
					else
						thetaBuffer += Math.PI / 2;
				}

				if(InputState.RollBackwards == ButtonAction.Pressed) {
					if(phiIdle && rhoIdle)
						destinationTheta -= Math.PI / 2;
					else
						thetaBuffer -= Math.PI / 2;
				}

				if(InputState.RollRight == ButtonAction.Pressed) {
					if(phiIdle && thetaIdle)
						destinationRho -= Math.PI / 2;
					else
						rhoBuffer -= Math.PI / 2;
				}

				if(InputState.RollLeft == ButtonAction.Pressed) {
					if(phiIdle && thetaIdle)
						destinationRho += Math.PI / 2;
					else
						rhoBuffer += Math.PI / 2;
				}

				if(InputState.Drop == ButtonAction.Pressed)
					movementSpeed = 100;

				// Buffered turns are moved to the destination as soon as the competing axes
				// settle.
				if(thetaIdle && rhoIdle) {
					destinationPhi += phiBuffer;
					phiBuffer = 0;
				}

				if(phiIdle && rhoIdle) {
					destinationTheta += thetaBuffer;
					this.thetaBuffer = 0;
				}

				if(phiIdle && thetaIdle) {
					destinationRho += rhoBuffer;
					rhoBuffer = 0;
				}
			} else if(!alreadyChecked) {
				if(!PieceState.AcceptedOrientations.TryGetValue(currentFace, out perfectFit)) {
					lostTheGame = true;
					movingSpeed = 0;
					// The pre-miss speed, capped at 10, sets the sideways kick and the fall rate.
					oldMovementSpeed = Math.Min(movementSpeed, 10F);
					movementSpeed = 0;
					GamePadState.Vibrate(VibrationMotor.LeftLow, 1.0, TimeSpan.FromSeconds(0.4F), true, 4);
					GamePadState.Vibrate(VibrationMotor.RightHigh, 1.0, TimeSpan.FromSeconds(0.2F), false, 1);
					GameState.WallsInARow = 0;
					// Losing costs two multiplier steps but never goes below 1, e.g. 2 becomes 1.
					GameState.Multiplier = Math.Max(1, GameState.Multiplier - 2);
					ViewState.CamShake = new TV_3DVECTOR(RandomHelper.Between(1.5, 2.5), RandomHelper.Between(1.5, 2.5), 0);
					xSpeed = RandomHelper.Centered(oldMovementSpeed) * (float)elapsedTime.TotalSeconds;
					// In the loss branch destinationRho becomes a fixed spin added every frame.
					destinationRho = RandomHelper.Centered(Math.PI / 2) * (float)elapsedTime.TotalSeconds * RotateSpeed;
					// Snaps the piece back to where its front face just touches the wall.
					PieceState.Depth = PieceState.WallDistance - halfThicknessInZ;
				} else {
					// On a fit the piece slows to a target of 5 and restarts its easing from a
					// small step.
					movementSpeed = 5F;
					movingSpeed = (float)elapsedTime.TotalSeconds * 2;
				}
				alreadyChecked = true;
			} else if(lostTheGame) {
				// Sideways drift loses 10 % per frame while the downward speed keeps growing.
				xSpeed = xSpeed * 0.9F;
				ySpeed += -(0.1F + oldMovementSpeed / 16F) * (float)elapsedTime.TotalSeconds;

				xMalus += xSpeed;
				yMalus += ySpeed;

				// Alpha falls with the square of the drop: at -3 it is 0.75, at -6 it is 0, and at
				// -7 the component unloads.
				var newAlpha = 1 - Math.Min(1, (float)Math.Pow(yMalus / -6F, 2));
				MaterialFactory.SetDiffuse(material, 0.8F, 0.8F, 0.8F, newAlpha);
				text.Opacity = newAlpha;

				if(yMalus <= -7)
					Core.UnloadComponent(this);
			}

			if(!lostTheGame) {
				var oldTheta = currentTheta;
				var oldPhi = currentPhi;
				var oldRho = currentRho;

				// Each frame covers half the remaining angle, so a quarter turn moves 45°, then
				// 22.5°, and so on until the step is almost zero.
				currentTheta = MathHelper.Lerp(currentTheta, destinationTheta, 0.5);
				currentPhi = MathHelper.Lerp(currentPhi, destinationPhi, 0.5);
				currentRho = MathHelper.Lerp(currentRho, destinationRho, 0.5);

				thetaDiff = (float)(currentTheta - oldTheta);
				phiDiff = (float)(currentPhi - oldPhi);
				rhoDiff = (float)(currentRho - oldRho);

				thetaIdle = MathHelper.AlmostEqual(thetaDiff, 0);
				phiIdle = MathHelper.AlmostEqual(phiDiff, 0);
				rhoIdle = MathHelper.AlmostEqual(rhoDiff, 0);

				// The mesh turns about an axis only while the other two are idle, matching the
				// one-axis-at-a-time input gating.
				if(phiIdle && rhoIdle)
					mesh.RotateX(thetaDiff);
				if(thetaIdle && rhoIdle)
					mesh.RotateY(phiDiff);
				if(phiIdle && thetaIdle)
					mesh.RotateZ(rhoDiff);
			} else {
				var oldRho = currentRho;

				currentRho += destinationRho;

				rhoDiff = (float)(currentRho - oldRho);

				mesh.RotateZ(rhoDiff);
			}

			// Eases the per-frame advance toward elapsed seconds × movementSpeed, so a change in
			// speed takes many frames to show.
			movingSpeed = MathHelper.Lerp(movingSpeed, (float)elapsedTime.TotalSeconds * movementSpeed, Acceleration);

			PieceState.Depth += movingSpeed;
			mesh.SetPosition(xMalus, yMalus, PieceState.Depth);

			// Once the piece is three half thicknesses past the wall, scoring runs and the
			// component removes itself.
			if(PieceState.Depth >= PieceState.WallDistance + halfThicknessInZ * 3) {
				CheckWallCollision();
				Core.UnloadComponent(this);
			}

			// Fade-in alpha is sqrt(t) / 0.6, which reaches 1 at t = 0.36 s.
			if(sinceSpawned.TotalSeconds < FadeInTime) {
				sinceSpawned += elapsedTime;
				var newAlpha = (float)Math.Min(Math.Sqrt(Math.Min(sinceSpawned.TotalSeconds, FadeInTime)) / FadeInTime, 1);
				MaterialFactory.SetDiffuse(material, 0.8F, 0.8F, 0.8F, newAlpha);
				text.Opacity = newAlpha;
			} else if(!lostTheGame) {
				// The label hides while rotating, with a step of 22.5° or more giving 0. It also
				// fades with the fifth power of the piece's progress to the wall.
				text.Opacity = 1 - Math.Min(Math.Max(Math.Abs(thetaDiff), Math.Max(Math.Abs(phiDiff), Math.Abs(rhoDiff))) / 22.5F.ToRadians(), 1);
				text.Opacity *= 1 - (float)Math.Pow(Math.Min(PieceState.Depth / PieceState.WallDistance, 1), 5);
			}

			if(PieceState.Depth >= PieceState.WallDistance) {
				// Past the wall, the piece fades linearly from 1 to 0 over three half thicknesses.
				var a = Math.Max(1 - (PieceState.Depth - PieceState.WallDistance) / (halfThicknessInZ * 3), 0);
				// OnPerfectFit is raised at most once per piece.
				if(perfectFit && !hasEvented) {
					OnPerfectFit();
					hasEvented = true;
				}

				MaterialFactory.SetDiffuse(material, 0.8F, 0.8F, 0.8F, a);
			}

			text.LastLine = Cells.Count;

			// The orientation used for the wall check is refreshed only when all rotation has
			// settled.
			if(thetaIdle && phiIdle && rhoIdle)
				currentFace = new OrientedFace(Vector3.To3DVector(right4), Vector3.To3DVector(up4), Vector3.To3DVector(backwards4));

			var max4 = new TV_4DVECTOR();
			MathLibrary.TVVec3Transform(ref max4, PieceState.Maximum, rot);

			var min4 = new TV_4DVECTOR();
			MathLibrary.TVVec3Transform(ref min4, PieceState.Minimum, rot);

			// The label sits at the rotated bounds corner with the greatest x and y, on the near
			// side in Z.
			text.AttachmentPoint = mesh.GetPosition() + new TV_3DVECTOR(Math.Max(min4.x, max4.x), Math.Max(min4.y, max4.y), -Math.Max(min4.z, max4.z));
		}

		OrientedFace currentFace;
		bool alreadyChecked;
		bool lostTheGame;
		bool hasEvented;

		void CheckWallCollision() {
			// A passed wall counts, and a perfect one extends the streak. Score grows by cells ×
			// multiplier, e.g. 5 cells at ×2 add 10. Three perfect walls in a row raise the
			// multiplier and reset the streak.
			if(PieceState.AcceptedOrientations.TryGetValue(currentFace, out perfectFit)) {
				GameState.PassedWalls++;
				if(perfectFit) {
					GameState.WallsInARow++;
				}
				GameState.Score += Cells.Count * GameState.Multiplier;
				if(GameState.WallsInARow == 3) {
					GameState.Multiplier++;
					GameState.WallsInARow = 0;
				}
			}
		}

		public override void Draw() {
			if(!ViewState.EyeRender)
				return;
			Scene.SetRenderMode(CONST_TV_RENDERMODE.TV_SOLID);
			mesh.Render();
		}

		public override void PostDraw() { }

		/// <summary>
		/// Releases the mesh, its material and the cell-count label created by this piece.
		/// </summary>
		protected override void DisposeInternal() {
			mesh.Destroy();
			MaterialFactory.DeleteMaterial(material);
			Core.UnloadComponent(text);
		}
		/// <summary>
		/// Sideways and downward offsets and speeds used only by the falling sequence after a miss;
		/// otherwise they stay zero.
		/// </summary>
		float xMalus;
		float yMalus;
		float xSpeed;
		float ySpeed;
		float oldMovementSpeed;
		bool perfectFit;
	}
}
