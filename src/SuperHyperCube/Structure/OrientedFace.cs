/*
 * Pairs a cube face with one of four in-plane rolls and converts between that pair and a tangent,
 * bitangent and normal triple. The vector constructor snaps its inputs with Vector3.AlmostClamp
 * before classifying them. The Tangent and Bitangent properties rebuild the vectors by swapping
 * and sign-flipping the face's own axes as FaceRollExtensions directs.
 */
using MTV3D65;

namespace SuperHyperCube.Structure {
	struct OrientedFace {
		public readonly CubeFace Face;
		public readonly FaceRoll Roll;

		public OrientedFace(CubeFace face, FaceRoll roll) {
			this.Face = face;
			this.Roll = roll;
		}

		public OrientedFace(TV_3DVECTOR tangent, TV_3DVECTOR bitangent, TV_3DVECTOR normal) {
			Face = Vector3.AlmostClamp(normal, 0.25).GetCubeFace();
			var basis = Face.GetTangent();

			tangent = Vector3.AlmostClamp(tangent, 0.25);
			bitangent = Vector3.AlmostClamp(bitangent, 0.25);

			var t = Vector3.Dot(basis, tangent);
			// If t is 0, the roll is a quarter or three-quarter turn, and the bitangent's sign
			// decides which; a zero b also gives ThreeQuartersTurn. Otherwise the base tangent
			// itself gives None and its negation gives HalfTurn.
			if(t == 0) {
				var b = Vector3.Dot(basis, bitangent);
				Roll = b > 0 ? FaceRoll.QuarterTurn : FaceRoll.ThreeQuartersTurn;
			} else {
				Roll = t > 0 ? FaceRoll.None : FaceRoll.HalfTurn;
			}
		}

		public TV_3DVECTOR Tangent { get {
			if(Roll.AreTangentsSwapped()) return Face.GetBitangent() * Roll.GetTangentFactor();
			return Face.GetTangent() * Roll.GetTangentFactor();
		} }

		public TV_3DVECTOR Bitangent { get {
			if(Roll.AreTangentsSwapped()) return Face.GetTangent() * Roll.GetBitangentFactor();
			return Face.GetBitangent() * Roll.GetBitangentFactor();
		} }

		public TV_3DVECTOR Normal { get { return Face.GetNormal(); } }
	}

	/// <summary>
	/// QuarterTurn yields the face's negated bitangent as tangent and its tangent as bitangent;
	/// unknown roll values act as ThreeQuartersTurn through the shared default label.
	/// </summary>
	static class FaceRollExtensions {
		public static bool AreTangentsSwapped(this FaceRoll roll) {
			switch(roll) {
				case FaceRoll.None: return false;
				case FaceRoll.QuarterTurn: return true;
				case FaceRoll.HalfTurn: return false;
				default:
				case FaceRoll.ThreeQuartersTurn: return true;
			}
		}

		public static int GetTangentFactor(this FaceRoll roll) {
			switch(roll) {
				case FaceRoll.None: return 1;
				case FaceRoll.QuarterTurn: return -1;
				case FaceRoll.HalfTurn: return -1;
				default:
				case FaceRoll.ThreeQuartersTurn: return 1;
			}
		}

		public static int GetBitangentFactor(this FaceRoll roll) {
			switch(roll) {
				case FaceRoll.None: return 1;
				case FaceRoll.QuarterTurn: return 1;
				case FaceRoll.HalfTurn: return -1;
				default:
				case FaceRoll.ThreeQuartersTurn: return -1;
			}
		}
	}
}
