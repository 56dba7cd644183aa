/*
 * Extension methods add an axis-aligned box to a TVMesh from two opposite corners, as four
 * vertical walls via AddWall and bottom and top faces via AddFloor. Each wall rises from start.y
 * with height end.y - start.y. The textured overloads pass both corners through
 * Vector3.AlmostClamp first; the others use texture 0 and an extra false argument.
 */
using MTV3D65;

namespace SuperHyperCube.Structure {
	static class Mesh {
		/// <summary>
		/// E.g. start (0,0,0), end (2,3,1): the first wall runs along z = 0 from x 0 to 2, three
		/// units tall from y 0.
		/// </summary>
		public static void AddBox(this TVMesh mesh, TV_3DVECTOR start, TV_3DVECTOR end) {
			mesh.AddWall(0, start.x, start.z, end.x, start.z, end.y - start.y, start.y, 1.0f, 1.0f, false);
			mesh.AddWall(0, end.x, end.z, start.x, end.z, end.y - start.y, start.y, 1.0f, 1.0f, false);
			mesh.AddWall(0, start.x, end.z, start.x, start.z, end.y - start.y, start.y, 1.0f, 1.0f, false);
			mesh.AddWall(0, end.x, start.z, end.x, end.z, end.y - start.y, start.y, 1.0f, 1.0f, false);

			// The bottom face at start.y lists its z corners in the reverse order of the top face
			// at end.y.
			mesh.AddFloor(0, start.x, end.z, end.x, start.z, start.y, 1.0f, -1.0f, false);
			mesh.AddFloor(0, start.x, start.z, end.x, end.z, end.y, 1.0f, -1.0f, false);
		}

		/// <summary>
		/// True adds only the start.z wall; false adds the other five faces, so one call of each
		/// matches the first overload.
		/// </summary>
		public static void AddBox(this TVMesh mesh, TV_3DVECTOR start, TV_3DVECTOR end, bool doZPlus) {
			if(doZPlus) {
				mesh.AddWall(0, start.x, start.z, end.x, start.z, end.y - start.y, start.y, 1.0f, 1.0f, false);
			} else {
				mesh.AddWall(0, end.x, end.z, start.x, end.z, end.y - start.y, start.y, 1.0f, 1.0f, false);
				mesh.AddWall(0, start.x, end.z, start.x, start.z, end.y - start.y, start.y, 1.0f, 1.0f, false);
				mesh.AddWall(0, end.x, start.z, end.x, end.z, end.y - start.y, start.y, 1.0f, 1.0f, false);

				mesh.AddFloor(0, start.x, end.z, end.x, start.z, start.y, 1.0f, -1.0f, false);

				mesh.AddFloor(0, start.x, start.z, end.x, end.z, end.y, 1.0f, -1.0f, false);
			}
		}

		public static void AddBox(this TVMesh mesh, TV_3DVECTOR start, TV_3DVECTOR end, int texture) {
			start = Vector3.AlmostClamp(start);
			end = Vector3.AlmostClamp(end);

			mesh.AddWall(texture, start.x, start.z, end.x, start.z, end.y - start.y, start.y, 1.0f, 1.0f);
			mesh.AddWall(texture, end.x, end.z, start.x, end.z, end.y - start.y, start.y, 1.0f, 1.0f);
			mesh.AddWall(texture, start.x, end.z, start.x, start.z, end.y - start.y, start.y, 1.0f, 1.0f);
			mesh.AddWall(texture, end.x, start.z, end.x, end.z, end.y - start.y, start.y, 1.0f, 1.0f);

			mesh.AddFloor(texture, start.x, end.z, end.x, start.z, start.y, 1.0f, -1.0f);
			mesh.AddFloor(texture, start.x, start.z, end.x, end.z, end.y, 1.0f, -1.0f);
		}

		/// <summary>
		/// A face is added only if its CubeFace has an entry, so an empty dictionary adds nothing;
		/// Back, Front, Left and Right are the start.z, end.z, start.x and end.x walls, and Down
		/// and Top are the start.y and end.y faces.
		/// </summary>
		public static void AddBox(this TVMesh mesh, TV_3DVECTOR start, TV_3DVECTOR end, System.Collections.Generic.IDictionary<CubeFace, int> textures) {
			start = Vector3.AlmostClamp(start);
			end = Vector3.AlmostClamp(end);

			int t;
			if(textures.TryGetValue(CubeFace.Back, out t)) mesh.AddWall(t, start.x, start.z, end.x, start.z, end.y - start.y, start.y, 1.0f, 1.0f);
			if(textures.TryGetValue(CubeFace.Front, out t)) mesh.AddWall(t, end.x, end.z, start.x, end.z, end.y - start.y, start.y, 1.0f, 1.0f);
			if(textures.TryGetValue(CubeFace.Left, out t)) mesh.AddWall(t, start.x, end.z, start.x, start.z, end.y - start.y, start.y, 1.0f, 1.0f);
			if(textures.TryGetValue(CubeFace.Right, out t)) mesh.AddWall(t, end.x, start.z, end.x, end.z, end.y - start.y, start.y, 1.0f, 1.0f);

			if(textures.TryGetValue(CubeFace.Down, out t)) mesh.AddFloor(t, start.x, end.z, end.x, start.z, start.y, 1.0f, -1.0f);
			if(textures.TryGetValue(CubeFace.Top, out t)) mesh.AddFloor(t, start.x, start.z, end.x, end.z, end.y, 1.0f, -1.0f);
		}
	}
}
