/*
 * Drives one randomly configured copy of a template mesh that either circles the origin at a fixed
 * height and radius or rises from below and restarts, fading in and out with game intensity. The
 * constructor rolls per-instance parameters and clones the mesh, and Initialize must run before
 * Update because it creates the material that Update changes. Each Update derives an intensity
 * factor from the multiplier while playing, or from a slow cosine cycle otherwise, and compares it
 * with appearProbability to decide visibility. It then advances motion while enabled and sets
 * opacity from fade time and, for flying debris, from height. Draw renders only during eye
 * rendering outside the press-start screen.
 */
using System;
using ComponentFramework;
using ComponentFramework.Modules;
using MTV3D65;
using SuperHyperCube.Services;
using SuperHyperCube.Structure;

namespace SuperHyperCube.Components {
	class Debris: Component {
		enum DebrisType {
			Orbiting,
			Flying
		}

		#region DebrisVariables
		float drift;

		readonly float driftingSpeed;
		readonly float distance;

		const float MinDriftingSpeed = 0.1f;
		const float MaxDriftingSpeed = 1.5f;

		readonly TV_3DVECTOR scale;
		readonly TV_3DVECTOR rotationSpeed;
		TV_3DVECTOR rotation;

		const float MinRotationSpeed = -1;
		const float MaxRotationSpeed = 1.5f;

		const float MinHeight = 0;
		const float MaxHeight = 60;
		const float MinScale = 1;
		const float MaxScale = 12;
		const float MinDistance = 80;
		const float MaxDistance = 250;

		const float FadeTime = 1.0f;

		float height;
		TV_3DVECTOR position;

		readonly TVMesh mesh;

		int material;
		#endregion DebrisVariables

		[ServiceDependency]
		public IGameState GameState { get; private set; }

		[ServiceDependency]
		public IViewState ViewState { get; private set; }

		readonly float appearProbability;

		readonly TV_COLOR templateColor;
		double idlePhase = -Math.PI;

		const float FlyBaseHeight = -9;
		const float FlyFadeOutHeight = 10;
		readonly DebrisType type;

		public override int Order { get { return 1; } }

		public Debris(ICore core, TV_COLOR templateColor, TVMesh template, float appearProbability, TVShader shader) : base(core) {
			driftingSpeed = RandomHelper.Between(MinDriftingSpeed, MaxDriftingSpeed);
			distance = RandomHelper.Between(MinDistance, MaxDistance);

			type = RandomHelper.Probability(0.4) ? DebrisType.Flying : DebrisType.Orbiting;

			height = type == DebrisType.Flying ? FlyBaseHeight : RandomHelper.Between(MinHeight, MaxHeight);

			mesh = template.Duplicate("", true);
			mesh.SetShader(shader);
			this.templateColor = templateColor;

			scale = Vector3.One * MinScale;
			// All three axes get the same random value, so scaling is uniform and overwrites the
			// MinScale-based start.
			scale.y = scale.z = scale.x = RandomHelper.Between(MinScale, MaxScale);

			rotationSpeed.x = RandomHelper.Between(MinRotationSpeed, MaxRotationSpeed);
			rotationSpeed.y = RandomHelper.Between(MinRotationSpeed, MaxRotationSpeed);
			rotationSpeed.z = RandomHelper.Between(MinRotationSpeed, MaxRotationSpeed);

			if(type == DebrisType.Flying) {
				// Flying pieces are half size and spin at 75% speed.
				scale *= 0.5f;
				rotationSpeed *= 0.75f;
				mesh.SetTexture(TextureFactory.LoadTexture("emissive.png"));
			}

			this.appearProbability = appearProbability;
		}

		#region DebrisMigrationMethods
		public override void Initialize() {
			material = MaterialFactory.CreateMaterial();
			MaterialFactory.SetEmissive(material, 0, 0, 0, 1);

			MaterialFactory.SetAmbient(material, 0, 0, 0, 1);
			if(type == DebrisType.Flying)
				MaterialFactory.SetDiffuse(material, 0.25f, 0.25f, 0.25f, 1);
			else
				MaterialFactory.SetDiffuse(material, 0.3f, 0.3f, 0.3f, 1);
			mesh.SetMaterial(material);

			rotation.x = RandomHelper.Between(0, Math.PI * 2);
			rotation.y = RandomHelper.Between(0, Math.PI * 2);
			rotation.z = RandomHelper.Between(0, Math.PI * 2);

			drift = RandomHelper.Between(0, Math.PI * 2);

			mesh.SetScale(scale.x, scale.y, scale.z);
		}
		#endregion DebrisMigrationMethods

		bool appears;
		bool appeared;
		bool enabled;
		bool fadeIn;

		DateTime changeTime;

		public override void Update(TimeSpan elapsedTime) {
			float factor;
			if(GameState.Screen == GameScreen.Playing) {
				factor = GameState.Multiplier / 5f;
			} else {
				// The phase advances a fixed 0.001 per update, not per elapsed time, and wraps at
				// 2π, so factor = 2cos+2 swings between 0 and 4; starting at -π it is 0.
				idlePhase += 0.001;
				if(idlePhase > Math.PI * 2) idlePhase -= Math.PI * 2;

				factor = (float)Math.Cos(idlePhase) * 2 + 2;
			}

			// A higher appearProbability needs a higher factor to show; for example, a multiplier
			// of 10 gives factor 2, which shows debris with probability up to 2.
			appears = factor >= appearProbability;

			#region appearance setup
			// On a visibility flip, the time and direction are recorded; enabling happens at once
			// on fade-in, while disabling waits for the fade-out to finish in the else branch
			// below.
			if(appeared != appears) {
				changeTime = DateTime.Now;
				fadeIn = !appeared && appears;
				appeared = appears;

				if(fadeIn)
					enabled = true;
			}
			#endregion appearance setup

			if(enabled) {
				// Spin speed scales from 0.5x at factor 0 to 2.5x at factor 4.
				rotation += (float)elapsedTime.TotalSeconds * rotationSpeed * (factor * 0.5f + 0.5f);

				if(type == DebrisType.Orbiting) {
					drift += (float)elapsedTime.TotalSeconds * driftingSpeed * (factor * 0.7f + 0.3f);
					position = new TV_3DVECTOR((float)Math.Sin(drift) * distance, height, (float)Math.Cos(drift) * distance);
				} else {
					// The rise rate grows with distance above FlyBaseHeight-2, capped at 15, so a
					// piece accelerates out of the floor; at height -9 the distance term is 2.
					height +=
						(float)elapsedTime.TotalSeconds
						*
						Math.Min(Math.Abs(height - FlyBaseHeight + 2), FlyFadeOutHeight * 1.5f)
						*
						driftingSpeed * 3f
						*
						(factor * 0.7f + 0.3f);

					position = new TV_3DVECTOR((float)Math.Sin(drift) * distance, height, (float)Math.Cos(drift) * distance);

					// Past MaxHeight the piece restarts at the base height with a new angle.
					if(height > MaxHeight) {
						height = FlyBaseHeight;
						drift = RandomHelper.Centered(Math.PI * 0.375, 0);
					}
				}

				mesh.SetPosition(position.x, position.y, position.z);
				mesh.SetRotation(rotation.x, rotation.y, rotation.z);
			}

			#region appearance update
			var elapsed = DateTime.Now - changeTime;

			// Orbiting debris stops touching opacity once the fade ends, while flying debris
			// recomputes it every frame because its opacity also depends on height.
			if(elapsed.TotalSeconds <= FadeTime || (type != DebrisType.Orbiting)) {
				float actualFade = MathHelper.Saturate((float)elapsed.TotalSeconds / FadeTime);
				float val = fadeIn ? actualFade : 1f - actualFade;

				if(type == DebrisType.Flying) {
					// This ramps 0→1 between heights -9 and 1 and 1→0 between 50 and 60, so a
					// piece appears out of the floor and vanishes before it wraps.
					float flight = MathHelper.Saturate((height - FlyBaseHeight) / FlyFadeOutHeight) * (1f - MathHelper.Saturate((height - MaxHeight + FlyFadeOutHeight) / FlyFadeOutHeight));
					val *= flight;
				}

				MaterialFactory.SetOpacity(material, val);
			} else {
				// After a finished fade, enabled follows appears, so a faded-out piece stops
				// moving and drawing.
				enabled = appears;
			}
			#endregion appearance update
		}

		public override void Draw() {
			if(!ViewState.EyeRender)
				return;

			if(GameState.Screen == GameScreen.PressStart)
				return;

			if(enabled)
				mesh.Render();
		}
	}
}
