/*
 * Helpers for TV_3DVECTOR: fixed direction and mask vectors, component-wise math, clamping, bounds
 * tests and conversions, plus small value types used elsewhere. SurfaceParameters supplies the
 * equality that SurfaceManager uses to decide whether a pooled surface can be reused.
 * ConvolutionPassExtensions enables one of two shader passes, and DirectionalPadState builds each
 * pad reading from the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MTV3D65;

namespace SuperHyperCube.Structure
{
    /// <summary>
    /// Up equals UnitY, Right equals UnitX and Forward equals UnitZ; Down, Left and Backward are
    /// their negations. Each property builds a new vector on every access.
    /// </summary>
    internal static class Vector3
    {
        #region Vectors

        public static TV_3DVECTOR One { get { return new TV_3DVECTOR(1.0f, 1.0f, 1.0f); } }

        public static TV_3DVECTOR Zero { get { return new TV_3DVECTOR(); } }

        public static TV_3DVECTOR UnitX { get { return new TV_3DVECTOR(1.0f, 0.0f, 0.0f); } }

        public static TV_3DVECTOR UnitY { get { return new TV_3DVECTOR(0.0f, 1.0f, 0.0f); } }

        public static TV_3DVECTOR UnitZ { get { return new TV_3DVECTOR(0.0f, 0.0f, 1.0f); } }

        public static TV_3DVECTOR Up { get { return new TV_3DVECTOR(0.0f, 1.0f, 0.0f); } }

        public static TV_3DVECTOR Down { get { return new TV_3DVECTOR(0.0f, -1.0f, 0.0f); } }

        public static TV_3DVECTOR Left { get { return new TV_3DVECTOR(-1.0f, 0.0f, 0.0f); } }

        public static TV_3DVECTOR Right { get { return new TV_3DVECTOR(1.0f, 0.0f, 0.0f); } }

        public static TV_3DVECTOR Forward { get { return new TV_3DVECTOR(0.0f, 0.0f, 1.0f); } }

        public static TV_3DVECTOR Backward { get { return new TV_3DVECTOR(0.0f, 0.0f, -1.0f); } }

        /// <summary>
        /// Meant for ComponentWiseProduct to zero one axis, for example (3, 4, 5) times XZMask
        /// gives (3, 0, 5).
        /// </summary>
        public static TV_3DVECTOR XZMask { get { return new TV_3DVECTOR(1.0f, 0.0f, 1.0f); } }

        public static TV_3DVECTOR XYMask { get { return new TV_3DVECTOR(1.0f, 1.0f, 0.0f); } }

        public static TV_3DVECTOR YZMask { get { return new TV_3DVECTOR(0.0f, 1.0f, 1.0f); } }

        #endregion

        #region Operations

        public static float Dot(this TV_3DVECTOR a, TV_3DVECTOR b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

        public static TV_3DVECTOR Normalize(this TV_3DVECTOR vector)
        {
            var normal = Length(vector);

            // A zero-length vector returns Zero instead of dividing by zero.
            return normal != 0.0f ? (vector / normal) : Zero;
        }

        public static TV_3DVECTOR ComponentWiseProduct(this TV_3DVECTOR a, TV_3DVECTOR b)
        {
            return new TV_3DVECTOR(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public static float Length(this TV_3DVECTOR vector) { return (float)Math.Sqrt(vector.x * vector.x + vector.y * vector.y + vector.z * vector.z); }

        public static float Distance(this TV_3DVECTOR a, TV_3DVECTOR b) { return Length(b - a); }

        /// <summary>
        /// Clamps symmetrically, for example bound (1, 2, 3) turns (5, −5, 0) into (1, −2, 0).
        /// </summary>
        public static TV_3DVECTOR Clamp(this TV_3DVECTOR vector, TV_3DVECTOR reflectiveBound) { return vector.Clamp(-1.0f * reflectiveBound, reflectiveBound); }

        public static TV_3DVECTOR Clamp(this TV_3DVECTOR vector, TV_3DVECTOR minimum, TV_3DVECTOR maximum)
        {
            // Max is applied before Min, so if a minimum exceeds its maximum the maximum wins.
            return new TV_3DVECTOR
            (
                Math.Min(Math.Max(vector.x, minimum.x), maximum.x),
                Math.Min(Math.Max(vector.y, minimum.y), maximum.y),
                Math.Min(Math.Max(vector.z, minimum.z), maximum.z)
            );
        }

        public static TV_3DVECTOR AlmostClamp(this TV_3DVECTOR vector, double epsilon)
        {
            // Each component is tested against 0, then −1, then 1, and replaced by the first value
            // it is almost equal to; other values pass through unchanged.
            return new TV_3DVECTOR
            (
                MathHelper.AlmostEqual(vector.x, 0.0, epsilon) ? 0.0f : (MathHelper.AlmostEqual(vector.x, -1.0, epsilon) ? -1.0f : (MathHelper.AlmostEqual(vector.x, 1.0, epsilon) ? 1.0f : vector.x)),
                MathHelper.AlmostEqual(vector.y, 0.0, epsilon) ? 0.0f : (MathHelper.AlmostEqual(vector.y, -1.0, epsilon) ? -1.0f : (MathHelper.AlmostEqual(vector.y, 1.0, epsilon) ? 1.0f : vector.y)),
                MathHelper.AlmostEqual(vector.z, 0.0, epsilon) ? 0.0f : (MathHelper.AlmostEqual(vector.z, -1.0, epsilon) ? -1.0f : (MathHelper.AlmostEqual(vector.z, 1.0, epsilon) ? 1.0f : vector.z))
            );
        }

        public static TV_3DVECTOR AlmostClamp(this TV_3DVECTOR vector) { return vector.AlmostClamp(MathHelper.Epsilon); }

        public static bool IsInside(this TV_3DVECTOR vector, TV_3DVECTOR reflectiveBound)
        {
            // Bounds are inclusive; a negative bound component makes that range empty, so the
            // result is false.
            return vector.x >= -reflectiveBound.x && vector.x <= reflectiveBound.x
                && vector.y >= -reflectiveBound.y && vector.y <= reflectiveBound.y
                && vector.z >= -reflectiveBound.z && vector.z <= reflectiveBound.z;
        }

        public static bool IsInside(this TV_3DVECTOR vector, TV_3DVECTOR minimum, TV_3DVECTOR maximum)
        {
            return vector.x >= minimum.x && vector.x <= maximum.x
                && vector.y >= minimum.y && vector.y <= maximum.y
                && vector.z >= minimum.z && vector.z <= maximum.z;
        }

        public static TV_3DVECTOR Lerp(this TV_3DVECTOR from, TV_3DVECTOR to, double step)
        {
            return new TV_3DVECTOR(MathHelper.Lerp(from.x, to.x, (float)step),
                                   MathHelper.Lerp(from.y, to.y, (float)step),
                                   MathHelper.Lerp(from.z, to.z, (float)step));
        }

        public static TV_3DVECTOR Abs(this TV_3DVECTOR vector)
        {
            return new TV_3DVECTOR(Math.Abs(vector.x), Math.Abs(vector.y), Math.Abs(vector.z));
        }

        public static bool IsEqualTo(this TV_3DVECTOR lhs, TV_3DVECTOR rhs)
        {
            // Exact float comparison, so tiny rounding differences count as unequal; 0 and −0
            // compare equal.
            return lhs.x == rhs.x && lhs.y == rhs.y && lhs.z == rhs.z;
        }

        public static TV_3DVECTOR Round(this TV_3DVECTOR vector)
        {
            // Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
            return new TV_3DVECTOR((float)Math.Round(vector.x), (float)Math.Round(vector.y), (float)Math.Round(vector.z));
        }

        public static TV_3DVECTOR Floor(this TV_3DVECTOR vector)
        {
            // Rounds toward negative infinity, so −0.5 becomes −1.
            return new TV_3DVECTOR((float)Math.Floor(vector.x), (float)Math.Floor(vector.y), (float)Math.Floor(vector.z));
        }

        public static TV_3DVECTOR Min(TV_3DVECTOR v1, TV_3DVECTOR v2)
        {
            return new TV_3DVECTOR(Math.Min(v1.x, v2.x), Math.Min(v1.y, v2.y), Math.Min(v1.z, v2.z));
        }

        public static TV_3DVECTOR Min(IEnumerable<TV_3DVECTOR> vectors)
        {
            // Needs at least two vectors, so a single vector also throws; the sequence is
            // enumerated several times, once per Count, First, ElementAt and Skip.
            if (vectors.Count() < 2) throw new InvalidOperationException();

            TV_3DVECTOR result = Min(vectors.First(), vectors.ElementAt(1));
            foreach (var vector in vectors.Skip(2))
                result = Min(result, vector);
            return result;
        }

        public static TV_3DVECTOR Max(TV_3DVECTOR v1, TV_3DVECTOR v2)
        {
            return new TV_3DVECTOR(Math.Max(v1.x, v2.x), Math.Max(v1.y, v2.y), Math.Max(v1.z, v2.z));
        }

        public static TV_3DVECTOR Max(IEnumerable<TV_3DVECTOR> vectors)
        {
            // Same two-element rule and repeated enumeration as Min.
            if (vectors.Count() < 2) throw new InvalidOperationException();

            TV_3DVECTOR result = Max(vectors.First(), vectors.ElementAt(1));
            foreach (var vector in vectors.Skip(2))
                result = Max(result, vector);
            return result;
        }

        public static TV_3DVECTOR Sign(this TV_3DVECTOR vector)
        {
            // Gives −1, 0 or 1 per component; Math.Sign throws ArithmeticException on NaN.
            return new TV_3DVECTOR((float)Math.Sign(vector.x), (float)Math.Sign(vector.y), (float)Math.Sign(vector.z));
        }

        #endregion

        #region Conversions

        public static IEnumerable<float> AsEnumerable(this TV_3DVECTOR vector)
        {
            yield return vector.x;
            yield return vector.y;
            yield return vector.z;
        }

        public static float[] ToArray(this TV_3DVECTOR vector)
        {
            return new float[]
            {
                vector.x,
                vector.y,
                vector.z
            };
        }

        public static TV_3DVECTOR FromEnumerable(IEnumerable<float> vector)
        {
            // Exactly three values are required; the sequence is enumerated once for Count and
            // again for each ElementAt.
            if (vector.Count() != 3) throw new InvalidOperationException();
            return new TV_3DVECTOR(vector.ElementAt(0), vector.ElementAt(1), vector.ElementAt(2));
        }

        public static TV_3DVECTOR FromArray(float[] vector)
        {
            if (vector.Length != 3) throw new InvalidOperationException();
            return new TV_3DVECTOR(vector[0], vector[1], vector[2]);
        }

        public static TV_3DVECTOR To3DVector(this TV_4DVECTOR vector)
        {
            // Drops w without dividing by it.
            return new TV_3DVECTOR(vector.x, vector.y, vector.z);
        }

        #endregion


        public static bool IsNegative(this TV_3DVECTOR vector)
        {
            // A component of 0 counts, so Zero is negative too.
            return vector.x <= 0.0f && vector.y <= 0.0f && vector.z <= 0.0f;
        }
    }

    /// <summary>
    /// Describes a render surface request; equality follows the rules in Equals rather than
    /// comparing every field.
    /// </summary>
    internal struct SurfaceParameters : IEquatable<SurfaceParameters>
    {
        public int Width;
        public int Height;
        public bool Fullscreen;
        public float ViewportSizeRatio;
        public CONST_TV_RENDERSURFACEFORMAT Format;
        public bool DepthBuffer;

        public bool Equals(SurfaceParameters other)
        {
            bool sameFormat = other.Format == this.Format && other.DepthBuffer == this.DepthBuffer;

            // When both are fullscreen, size is ignored and the viewport ratio is compared, so
            // fullscreen requests of 800 and 1024 wide are equal.
            if(other.Fullscreen && this.Fullscreen)
                return sameFormat && other.ViewportSizeRatio == this.ViewportSizeRatio;

            // Otherwise size and the fullscreen flag must match and the ratio is ignored.
            return sameFormat && other.Width == this.Width && other.Height == this.Height && other.Fullscreen == this.Fullscreen;
        }

        public override bool Equals(object obj)
        {
            return obj != null && obj is SurfaceParameters && Equals((SurfaceParameters)obj);
        }

        public override int GetHashCode()
        {
            // Hashes only fields that every equal pair shares, so equal values always hash alike;
            // for example Format 3 with depth buffer and fullscreen gives 15.
            return (int)Format * 4 + (DepthBuffer ? 2 : 0) + (Fullscreen ? 1 : 0);
        }

        public SurfaceParameters Clone()
        {
            var instance = new SurfaceParameters();
            instance.Fullscreen = this.Fullscreen;
            instance.ViewportSizeRatio = this.ViewportSizeRatio;
            instance.Height = this.Height;
            instance.Width = this.Width;
            instance.Format = this.Format;
            instance.DepthBuffer = this.DepthBuffer;

            return instance;
        }

        public static bool operator ==(SurfaceParameters lhs, SurfaceParameters rhs) { return lhs.Equals(rhs); }

        public static bool operator !=(SurfaceParameters lhs, SurfaceParameters rhs) { return !(lhs == rhs); }
    }

    internal static class ConvolutionPassExtensions
    {
        public static void SetPass(this TVShader shader, ConvolutionPass pass)
        {
            // Pass 0 runs for Horizontal and pass 1 for Vertical; any other value disables both.
            shader.SetPassEnable(0, pass == ConvolutionPass.Horizontal);
            shader.SetPassEnable(1, pass == ConvolutionPass.Vertical);
        }
    }


    public struct DirectionalPadState
    {
        public readonly Microsoft.Xna.Framework.Vector2 Position;
        public readonly Microsoft.Xna.Framework.Vector2 Movement;

        public readonly ButtonAction Up;
        public readonly ButtonAction Down;
        public readonly ButtonAction Left;
        public readonly ButtonAction Right;

        internal DirectionalPadState(bool up, bool down, bool left, bool right, DirectionalPadState lastState)
        {
            // Left wins over right and down over up, so pressing left and right together gives x =
            // −1; up is +1 on y.
            Position = new Microsoft.Xna.Framework.Vector2(left ? -1 : right ? 1 : 0, down ? -1 : up ? 1 : 0);
            // Change since the previous reading, for example going from (0, 0) to (−1, 1) gives a
            // movement of (−1, 1).
            Movement = Position - lastState.Position;

            // Each button's action comes from its previous action and whether it is pressed now.
            Up = lastState.Up.NextState(up);
            Down = lastState.Down.NextState(down);
            Left = lastState.Left.NextState(left);
            Right = lastState.Right.NextState(right);
        }
    }
}
