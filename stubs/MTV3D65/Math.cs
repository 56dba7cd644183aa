// Stand-in for TrueVision3D 6.5 (MTV3D65), which can't be had here: its vector and matrix types
// and the math that the game's rules rest on, computed for real (see README.md).
using System;

namespace MTV3D65
{
	public struct TV_2DVECTOR
	{
		public float x, y;

		public TV_2DVECTOR(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static TV_2DVECTOR operator +(TV_2DVECTOR a, TV_2DVECTOR b) { return new TV_2DVECTOR(a.x + b.x, a.y + b.y); }
	}

	public struct TV_3DVECTOR
	{
		public float x, y, z;

		public TV_3DVECTOR(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static TV_3DVECTOR operator +(TV_3DVECTOR a, TV_3DVECTOR b) { return new TV_3DVECTOR(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static TV_3DVECTOR operator -(TV_3DVECTOR a, TV_3DVECTOR b) { return new TV_3DVECTOR(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static TV_3DVECTOR operator *(TV_3DVECTOR a, float f) { return new TV_3DVECTOR(a.x * f, a.y * f, a.z * f); }
		public static TV_3DVECTOR operator *(float f, TV_3DVECTOR a) { return a * f; }
		public static TV_3DVECTOR operator /(TV_3DVECTOR a, float f) { return new TV_3DVECTOR(a.x / f, a.y / f, a.z / f); }
	}

	public struct TV_4DVECTOR
	{
		public float x, y, z, w;
	}

	/// <summary>A row-vector matrix, as Direct3D's: a point p becomes p * M.</summary>
	public struct TV_3DMATRIX
	{
		public float m11, m12, m13, m14;
		public float m21, m22, m23, m24;
		public float m31, m32, m33, m34;
		public float m41, m42, m43, m44;

		internal static TV_3DMATRIX FromArray(double[,] m)
		{
			return new TV_3DMATRIX
			{
				m11 = (float)m[0, 0], m12 = (float)m[0, 1], m13 = (float)m[0, 2], m14 = (float)m[0, 3],
				m21 = (float)m[1, 0], m22 = (float)m[1, 1], m23 = (float)m[1, 2], m24 = (float)m[1, 3],
				m31 = (float)m[2, 0], m32 = (float)m[2, 1], m33 = (float)m[2, 2], m34 = (float)m[2, 3],
				m41 = (float)m[3, 0], m42 = (float)m[3, 1], m43 = (float)m[3, 2], m44 = (float)m[3, 3]
			};
		}

		internal double[,] ToArray()
		{
			return new double[,]
			{
				{ m11, m12, m13, m14 },
				{ m21, m22, m23, m24 },
				{ m31, m32, m33, m34 },
				{ m41, m42, m43, m44 }
			};
		}

		internal static TV_3DMATRIX Multiply(TV_3DMATRIX a, TV_3DMATRIX b)
		{
			double[,] x = a.ToArray(), y = b.ToArray(), r = new double[4, 4];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					for (int k = 0; k < 4; k++)
						r[i, j] += x[i, k] * y[k, j];
			return FromArray(r);
		}
	}

	public struct TV_COLOR
	{
		public float r, g, b, a;

		public TV_COLOR(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	/// <summary>
	/// Only these two methods are kept here; TV3D's TVMathLibrary offers many more vector and
	/// matrix helpers.
	/// </summary>
	public class TVMathLibrary
	{
		/// <summary>Inverts a matrix by Gauss-Jordan elimination; a singular one gives a zero determinant.</summary>
		public void TVMatrixInverse(ref TV_3DMATRIX inverse, ref float determinant, TV_3DMATRIX matrix)
		{
			var a = matrix.ToArray();
			var r = new double[4, 4];
			double det = 1;
			for (int i = 0; i < 4; i++)
				r[i, i] = 1;
			for (int col = 0; col < 4; col++)
			{
				int pivot = col;
				for (int row = col + 1; row < 4; row++)
					if (Math.Abs(a[row, col]) > Math.Abs(a[pivot, col]))
						pivot = row;
				if (a[pivot, col] == 0)
				{
					determinant = 0;
					return;
				}
				if (pivot != col)
				{
					det = -det;
					for (int k = 0; k < 4; k++)
					{
						double t = a[col, k]; a[col, k] = a[pivot, k]; a[pivot, k] = t;
						t = r[col, k]; r[col, k] = r[pivot, k]; r[pivot, k] = t;
					}
				}
				double p = a[col, col];
				det *= p;
				for (int k = 0; k < 4; k++)
				{
					a[col, k] /= p;
					r[col, k] /= p;
				}
				for (int row = 0; row < 4; row++)
				{
					if (row == col) continue;
					double f = a[row, col];
					for (int k = 0; k < 4; k++)
					{
						a[row, k] -= f * a[col, k];
						r[row, k] -= f * r[col, k];
					}
				}
			}
			determinant = (float)det;
			inverse = TV_3DMATRIX.FromArray(r);
		}

		/// <summary>Transforms the point (v, 1) by the matrix.</summary>
		public void TVVec3Transform(ref TV_4DVECTOR result, TV_3DVECTOR v, TV_3DMATRIX m)
		{
			result.x = v.x * m.m11 + v.y * m.m21 + v.z * m.m31 + m.m41;
			result.y = v.x * m.m12 + v.y * m.m22 + v.z * m.m32 + m.m42;
			result.z = v.x * m.m13 + v.y * m.m23 + v.z * m.m33 + m.m43;
			result.w = v.x * m.m14 + v.y * m.m24 + v.z * m.m34 + m.m44;
		}
	}

	/// <summary>
	/// Only RGBA is kept here, out of the many helpers that TV3D's TVGlobals offers.
	/// </summary>
	public class TVGlobals
	{
		/// <summary>Packs a colour as 0xAARRGGBB, the form System.Drawing.Color.ToArgb gives.</summary>
		public int RGBA(float r, float g, float b, float a)
		{
			return (Byte(a) << 24) | (Byte(r) << 16) | (Byte(g) << 8) | Byte(b);
		}

		private static int Byte(float value)
		{
			return (int)Math.Round(Math.Max(0, Math.Min(1, value)) * 255);
		}
	}
}
