// Stand-in for TrueVision3D 6.5 (MTV3D65), which can't be had here: meshes and cameras keep where
// they are and how they turn; building, materials, textures, lights and shaders are handles that
// keep nothing no caller reads, and nothing is rendered (see README.md).
using System;

namespace MTV3D65
{
	public class TVScene
	{
		public TVMesh CreateMeshBuilder(string name = "") { return new TVMesh(); }

		public TVRenderSurface CreateRenderSurfaceEx(int width, int height, CONST_TV_RENDERSURFACEFORMAT format, bool depthBuffer, bool mainBufferSize, float mainBufferRatio)
		{
			return new TVRenderSurface();
		}

		public TVShader CreateShader(string name = "") { return new TVShader(); }

		public void FinalizeShadows() { }

		public void SetMaxAnisotropy(int anisotropy) { }

		public void SetRenderMode(CONST_TV_RENDERMODE mode) { }

		public void SetShadeMode(CONST_TV_SHADEMODE mode) { }

		public void SetShadowParameters(int color, bool selfShadowing) { }

		public void SetTextureFilter(CONST_TV_TEXTUREFILTER filter) { }
	}

	/// <summary>A mesh: its place, scale, centre and rotation (Euler angles in radians) are kept.</summary>
	public class TVMesh
	{
		private TV_3DVECTOR position, rotation, center;
		private TV_3DVECTOR scale = new TV_3DVECTOR(1, 1, 1);
		private int groups, material;

		public int AddWall(int texture, float x1, float z1, float x2, float z2, float height, float altitude = 0, float tileU = 1, float tileV = 1, bool useDefaultColor = false)
		{
			return groups++;
		}

		public int AddFloor(int texture, float x1, float z1, float x2, float z2, float altitude = 0, float tileU = 1, float tileV = 1, bool useDefaultColor = false)
		{
			return groups++;
		}

		public void CreateCone(float radius, float height, int slices, bool capped) { }

		public void CreateCylinder(float radius, float height, int slices) { }

		public void CreateSphere(float radius, int slices, int stacks) { }

		/// <summary>
		/// Reads no file and always answers false, which TV3D gives only when a load fails.
		/// </summary>
		public bool LoadTVM(string file) { return false; }

		public void ComputeNormals() { }

		public void CompactMesh(bool optimize = true) { }

		public void Destroy() { }

		public void Render() { }

		/// <summary>
		/// Ignores both arguments and copies only the kept fields, whereas TV3D builds a new mesh
		/// with this name.
		/// </summary>
		public TVMesh Duplicate(string name, bool instance)
		{
			return (TVMesh)MemberwiseClone();
		}

		public void SetPosition(float x, float y, float z) { position = new TV_3DVECTOR(x, y, z); }

		public TV_3DVECTOR GetPosition() { return position; }

		public void SetScale(float x, float y, float z) { scale = new TV_3DVECTOR(x, y, z); }

		public void SetMeshCenter(float x, float y, float z) { center = new TV_3DVECTOR(x, y, z); }

		public void SetRotation(float x, float y, float z) { rotation = new TV_3DVECTOR(x, y, z); }

		public void RotateX(float angle) { rotation.x += angle; }

		public void RotateY(float angle) { rotation.y += angle; }

		public void RotateZ(float angle) { rotation.z += angle; }

		/// <summary>The turn about X, then about Y, then about Z, each about the world's axis.</summary>
		public TV_3DMATRIX GetRotationMatrix()
		{
			return TV_3DMATRIX.Multiply(TV_3DMATRIX.Multiply(Rotation(rotation.x, 1, 2), Rotation(rotation.y, 2, 0)), Rotation(rotation.z, 0, 1));
		}

		/// <summary>Where a point of the mesh stands in the world: scaled and turned about the centre, then moved.</summary>
		public TV_3DVECTOR GetWorldPosition(TV_3DVECTOR local)
		{
			var v = new TV_3DVECTOR((local.x - center.x) * scale.x, (local.y - center.y) * scale.y, (local.z - center.z) * scale.z);
			var world = new TV_4DVECTOR();
			new TVMathLibrary().TVVec3Transform(ref world, v, GetRotationMatrix());
			return new TV_3DVECTOR(world.x, world.y, world.z) + position;
		}

		/// <summary>A rotation by the angle that turns axis a towards axis b.</summary>
		private static TV_3DMATRIX Rotation(float angle, int a, int b)
		{
			var m = new double[4, 4];
			for (int i = 0; i < 4; i++)
				m[i, i] = 1;
			m[a, a] = m[b, b] = Math.Cos(angle);
			m[a, b] = Math.Sin(angle);
			m[b, a] = -Math.Sin(angle);
			return TV_3DMATRIX.FromArray(m);
		}

		/// <summary>
		/// Keeps one material for the whole mesh and ignores group, whereas TV3D keeps a material
		/// for each group.
		/// </summary>
		public void SetMaterial(int material, int group = -1) { this.material = material; }

		public int GetMaterial(int group) { return material; }

		public void SetTexture(int texture) { }

		public void SetShader(TVShader shader) { }

		public void SetLightingMode(CONST_TV_LIGHTINGMODE mode) { }

		public void SetBlendingMode(CONST_TV_BLENDINGMODE mode) { }

		public void SetAlphaTest(bool enable, int reference = 0, bool writeZ = true) { }

		public void SetCullMode(CONST_TV_CULLING mode) { }

		public void SetShadowCast(bool enable, bool selfShadow) { }

		public void SetTextureClamping(bool clamp) { }

		public void SetColor(int color, bool onlyEmissive) { }

		public void SetOverlay(bool overlay) { }
	}

	/// <summary>A camera: place, look-at point, roll about its view direction and view frustum.</summary>
	public class TVCamera
	{
		private TV_3DVECTOR position, lookAt = new TV_3DVECTOR(0, 0, 1);
		private float roll, fieldOfView = 60, farPlane = 1000, nearPlane = 1;

		public void SetPosition(float x, float y, float z) { position = new TV_3DVECTOR(x, y, z); }

		public TV_3DVECTOR GetPosition() { return position; }

		public void SetLookAt(float x, float y, float z) { lookAt = new TV_3DVECTOR(x, y, z); }

		public void RotateZ(float angle) { roll += angle; }

		/// <summary>The camera's front, up and right, left-handed as Direct3D's, turned by its roll.</summary>
		public void GetBasisVectors(ref TV_3DVECTOR front, ref TV_3DVECTOR up, ref TV_3DVECTOR right)
		{
			var f = Normalize(lookAt - position);
			var r = Normalize(Cross(new TV_3DVECTOR(0, 1, 0), f));
			var u = Cross(f, r);
			float cos = (float)Math.Cos(roll), sin = (float)Math.Sin(roll);
			front = f;
			right = r * cos + u * sin;
			up = u * cos - r * sin;
		}

		/// <summary>Moves the camera and its look-at point along its own axes.</summary>
		public void MoveRelative(float front, float up, float right)
		{
			TV_3DVECTOR f = new TV_3DVECTOR(), u = new TV_3DVECTOR(), r = new TV_3DVECTOR();
			GetBasisVectors(ref f, ref u, ref r);
			var move = f * front + u * up + r * right;
			position += move;
			lookAt += move;
		}

		public void SetViewFrustum(float fieldOfView, float farPlane, float nearPlane)
		{
			this.fieldOfView = fieldOfView;
			this.farPlane = farPlane;
			this.nearPlane = nearPlane;
		}

		public void GetViewFrustum(ref float fieldOfView, ref float farPlane, ref float nearPlane)
		{
			fieldOfView = this.fieldOfView;
			farPlane = this.farPlane;
			nearPlane = this.nearPlane;
		}

		/// <summary>
		/// Does nothing in this stub, so the camera keeps its perspective frustum, whereas TV3D
		/// switches to an isometric view.
		/// </summary>
		public void SetViewIsometric(float scale, float farPlane, float nearPlane) { }

		public void SetCustomAspectRatio(float ratio) { }

		private static TV_3DVECTOR Cross(TV_3DVECTOR a, TV_3DVECTOR b)
		{
			return new TV_3DVECTOR(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		private static TV_3DVECTOR Normalize(TV_3DVECTOR v)
		{
			var length = (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
			return length == 0 ? new TV_3DVECTOR(0, 0, 1) : v / length;
		}
	}

	public class TVCameraFactory
	{
		public TVCamera CreateCamera(string name = "") { return new TVCamera(); }
	}

	/// <summary>A render surface; its texture is its own handle.</summary>
	public class TVRenderSurface
	{
		private readonly int handle = ++TVEngine.LastHandle;

		public int GetTexture() { return handle; }

		public void SetNewCamera(TVCamera camera) { }

		public void SetBackgroundColor(int color) { }

		public void StartRender(bool clearOnly = false) { }

		public void EndRender() { }

		public void Destroy() { }
	}

	public class TVShader
	{
		/// <summary>
		/// Reads no file and always answers true, whereas TV3D compiles the effect and answers
		/// false when that fails.
		/// </summary>
		public bool CreateFromEffectFile(string file) { return true; }

		public void SetEffectParamFloat(string name, float value) { }

		public void SetEffectParamTexture(string name, int texture) { }

		public void SetEffectParamVector2(string name, TV_2DVECTOR value) { }

		public void SetPassEnable(int pass, bool enable) { }
	}

	public class TVTextureFactory
	{
		public int LoadTexture(string file) { return ++TVEngine.LastHandle; }
	}

	public class TVMaterialFactory
	{
		public int CreateMaterial(string name = "") { return ++TVEngine.LastHandle; }

		public void DeleteMaterial(int material) { }

		public void SetAmbient(int material, float r, float g, float b, float a) { }

		public void SetDiffuse(int material, float r, float g, float b, float a) { }

		public void SetEmissive(int material, float r, float g, float b, float a) { }

		public void SetSpecular(int material, float r, float g, float b, float a) { }

		public void SetOpacity(int material, float opacity) { }
	}

	public class TVLightEngine
	{
		public int CreateDirectionalLight(TV_3DVECTOR direction, float r, float g, float b) { return ++TVEngine.LastHandle; }

		public void SetLightProperties(int light, bool managed, bool castShadows, bool lightmap) { }

		public void SetLightRange(int light, float range) { }

		public void EnableLight(int light, bool enable) { }

		public void SetSpecularLighting(bool enable) { }
	}

	public class TVAtmosphere
	{
		public void Fog_Enable(bool enable) { }

		public void Fog_SetType(CONST_TV_FOG algorithm, CONST_TV_FOGTYPE type) { }

		public void Fog_SetParameters(float start, float end, float density) { }

		public void Fog_SetColor(float r, float g, float b) { }
	}
}
