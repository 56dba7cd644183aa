/*
 * Provides a string format shorthand and lookup tables for the six cube faces. The tables give
 * each face's opposite, its signed normal, tangent and bitangent directions with the faces they
 * point to, and unsigned axis masks. GetCubeFace maps an axis vector back to its face. Every table
 * throws InvalidOperationException for CubeFace.None or any unmatched value.
 */
using System;
using System.Windows.Forms;
using MTV3D65;

namespace SuperHyperCube.Structure
{
	internal static class StringExtensions
	{
		public static string Fmt(this string str, params object[] tokens)
		{
			// Works like string.Format with this string as the format; for example, "{0}
			// pts".Fmt(5) gives "5 pts".
			return string.Format(str, tokens);
		}
	}
	
    internal static class CubeFaceExtensions
    {
        /// <summary>
        /// The pairs are Back↔Front, Left↔Right and Top↔Down.
        /// </summary>
        public static CubeFace GetInverse(this CubeFace face)
        {
                switch (face)
                {
                case CubeFace.Back: return CubeFace.Front;
                case CubeFace.Front: return CubeFace.Back;
                case CubeFace.Left: return CubeFace.Right;
                case CubeFace.Right: return CubeFace.Left;
                case CubeFace.Top: return CubeFace.Down;
                case CubeFace.Down: return CubeFace.Top;
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Both faces on one axis share a mask: the direction GetNormal gives for Front, Right or
        /// Top. Unlike GetNormal, the mask ignores which side the face is on.
        /// </summary>
        public static TV_3DVECTOR GetNormalMask(this CubeFace face)
        {
                switch (face)
                {
                    case CubeFace.Back: return Vector3.Forward;
                    case CubeFace.Front: return Vector3.Forward;
                    case CubeFace.Left: return Vector3.Right;
                    case CubeFace.Right: return Vector3.Right;
                    case CubeFace.Top: return Vector3.Up;
                    case CubeFace.Down: return Vector3.Up;
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// The signed counterpart of GetCubeFace: GetNormal(f).GetCubeFace() returns f for each of
        /// the six faces.
        /// </summary>
        public static TV_3DVECTOR GetNormal(this CubeFace face)
        {
            switch (face)
            {
                case CubeFace.Back: return Vector3.Backward;
                case CubeFace.Front: return Vector3.Forward;
                case CubeFace.Left: return Vector3.Left;
                case CubeFace.Right: return Vector3.Right;
                case CubeFace.Top: return Vector3.Up;
                case CubeFace.Down: return Vector3.Down;
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// The mask is Right for Back, Front, Top and Down, and Forward for Left and Right.
        /// </summary>
        public static TV_3DVECTOR GetTangentMask(this CubeFace face)
        {
            switch (face)
            {
                case CubeFace.Back: return Vector3.Right;
                case CubeFace.Front: return Vector3.Right;
                case CubeFace.Left: return Vector3.Forward;
                case CubeFace.Right: return Vector3.Forward;
                case CubeFace.Top: return Vector3.Right;
                case CubeFace.Down: return Vector3.Right;
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Agrees with GetTangent: GetTangent(f).GetCubeFace() equals GetTangentFace(f) for each
        /// face. For example, Left's tangent is Backward, which maps to Back.
        /// </summary>
        public static CubeFace GetTangentFace(this CubeFace face)
        {
            switch (face)
            {
                case CubeFace.Back: return CubeFace.Right;
                case CubeFace.Front: return CubeFace.Left;
                case CubeFace.Left: return CubeFace.Back;
                case CubeFace.Right: return CubeFace.Front;
                case CubeFace.Top: return CubeFace.Right;
                case CubeFace.Down: return CubeFace.Right;
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// On the side faces the tangent turns with the face: Back gives Right, Right gives
        /// Forward, Front gives Left and Left gives Backward. Top and Down both use Right.
        /// </summary>
        public static TV_3DVECTOR GetTangent(this CubeFace face)
        {
            switch (face)
            {
                case CubeFace.Back: return Vector3.Right;
                case CubeFace.Front: return Vector3.Left;
                case CubeFace.Left: return Vector3.Backward;
                case CubeFace.Right: return Vector3.Forward;
                case CubeFace.Top: return Vector3.Right;
                case CubeFace.Down: return Vector3.Right;
            }
            throw new InvalidOperationException();
        }

		/// <summary>
		/// The mask is Up for the four side faces and Forward for Top and Down.
		/// </summary>
		public static TV_3DVECTOR GetBitangentMask(this CubeFace face)
		{
			switch (face)
			{
				case CubeFace.Back: return Vector3.Up;
				case CubeFace.Front: return Vector3.Up;
				case CubeFace.Left: return Vector3.Up;
				case CubeFace.Right: return Vector3.Up;
				case CubeFace.Top: return Vector3.Forward;
				case CubeFace.Down: return Vector3.Forward;
			}
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Agrees with GetBitangent through GetCubeFace. For example, Down's bitangent is Backward,
		/// which maps to Back.
		/// </summary>
		public static CubeFace GetBitangentFace(this CubeFace face)
		{
			switch (face)
			{
				case CubeFace.Back: return CubeFace.Top;
				case CubeFace.Front: return CubeFace.Top;
				case CubeFace.Left: return CubeFace.Top;
				case CubeFace.Right: return CubeFace.Top;
				case CubeFace.Top: return CubeFace.Front;
				case CubeFace.Down: return CubeFace.Back;
			}
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Down's bitangent is the reverse of Top's, while the two faces share the same Right
		/// tangent.
		/// </summary>
		public static TV_3DVECTOR GetBitangent(this CubeFace face)
		{
			switch (face)
			{
				case CubeFace.Back: return Vector3.Up;
				case CubeFace.Front: return Vector3.Up;
				case CubeFace.Left: return Vector3.Up;
				case CubeFace.Right: return Vector3.Up;
				case CubeFace.Top: return Vector3.Forward;
				case CubeFace.Down: return Vector3.Backward;
			}
			throw new InvalidOperationException();
		}

        /// <summary>
        /// Compares the vector with each axis through Vector3.IsEqualTo in turn; for example,
        /// Vector3.Up returns Top. A vector equal to none of the six axes throws.
        /// </summary>
        public static CubeFace GetCubeFace(this TV_3DVECTOR vector)
        {
            if (Vector3.IsEqualTo(vector, Vector3.Backward))
                return CubeFace.Back;
            if (Vector3.IsEqualTo(vector, Vector3.Forward))
                return CubeFace.Front;
            if (Vector3.IsEqualTo(vector, Vector3.Left))
                return CubeFace.Left;
            if (Vector3.IsEqualTo(vector, Vector3.Right))
                return CubeFace.Right;
            if (Vector3.IsEqualTo(vector, Vector3.Up))
                return CubeFace.Top;
            if (Vector3.IsEqualTo(vector, Vector3.Down))
                return CubeFace.Down;
            throw new InvalidOperationException();
        }
	}
}
