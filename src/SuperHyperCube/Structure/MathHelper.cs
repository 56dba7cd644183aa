/*
 * Holds shared float and double math used across the game: tolerance comparisons, clamps, linear
 * and sine-shaped interpolation, vector slerp, an inclusive integer range, and the In and Coalesce
 * value tests. ButtonActionExtensions uses In to match state groups.
 */
using System;
using System.Collections.Generic;
using MTV3D65;

namespace SuperHyperCube.Structure
{
    internal static class MathHelper
    {
        /// <summary>
        /// Epsilon is the default tolerance of the AlmostEqual overloads. Slerp's endpoint and
        /// zero-angle checks use it too.
        /// </summary>
        public const float Epsilon = 0.01f;
        public const float Pi = (float)Math.PI;
        public const float HalfPi = (float)Math.PI / 2;
        public const float TwoPi = (float)Math.PI * 2;

        public static bool In<T>(T value, params T[] values)
        {
            foreach (var item in values)
                if (value.Equals(item))
                    return true;
            return false;
        }

        /// <summary>
        /// Coalesce returns the first value that differs from default(T). Coalesce(0, 0, 3, 5)
        /// gives 3, and all zeros give zero.
        /// </summary>
        public static T Coalesce<T>(params T[] values) where T : struct
        {
            if (values.Length == 1)
                return values[0];
            var zero = default(T);
            foreach (var item in values)
                if (!item.Equals(zero))
                    return item;
            return zero;
        }

        public static float ToRadians(this float degrees)
        {
            // For example, 90 degrees becomes π/2.
            return degrees * Pi / 180;
        }

        public static float Saturate(float value)
        {
            return MathHelper.Clamp(value, 0, 1);
        }

        #region Equals
        public static bool AlmostEqual(this TV_3DVECTOR a, TV_3DVECTOR b, double epsilon)
        {
            return Math.Abs(a.x - b.x) <= epsilon
                && Math.Abs(a.y - b.y) <= epsilon
                && Math.Abs(a.z - b.z) <= epsilon;
        }

        public static bool AlmostEqual(this TV_3DVECTOR a, TV_3DVECTOR b, TV_3DVECTOR epsilon)
        {
            return Math.Abs(a.x - b.x) <= epsilon.x
                && Math.Abs(a.y - b.y) <= epsilon.y
                && Math.Abs(a.z - b.z) <= epsilon.z;
        }

        public static bool AlmostEqual(this TV_3DVECTOR a, TV_3DVECTOR b)
        {
            return Math.Abs(a.x - b.x) <= MathHelper.Epsilon
                && Math.Abs(a.y - b.y) <= MathHelper.Epsilon
                && Math.Abs(a.z - b.z) <= MathHelper.Epsilon;
        }

        public static bool AlmostEqual(double a, double b, double epsilon)
        {
            return Math.Abs(a - b) <= epsilon;
        }

        public static bool AlmostEqual(double a, double b)
        {
            return Math.Abs(a - b) <= MathHelper.Epsilon;
        }
        #endregion
        #region Lerps
        /// <summary>
        /// step is not clamped. From 0 to 10, a step of 0.2 gives 2, and a step of 1.5 gives 15.
        /// </summary>
        public static float Lerp(float from, float to, float step)
        {
            return (to - from) * step + from;
        }

        public static double Lerp(double from, double to, double step)
        {
            return (to - from) * step + from;
        }

        /// <summary>
        /// Smoothes a linear step value to sine-shape.
        /// </summary>
        /// <param name="linearStep">A linear step value.</param>
        /// <returns>A sine-smoothed step value.</returns>
        public static float SineStep(double linearStep)
        {
            // sin(x·π − π/2) is shifted into the 0–1 range: 0 gives 0, 0.5 gives 0.5 and 1 gives
            // 1, with flat slopes at both ends.
            return (float)(Math.Sin(linearStep * Pi - HalfPi) + 1) / 2;
        }

        /// <summary>
        /// Smoothes a linear step value to half sine-shape (starting and ending with fast edges, smooth top).
        /// </summary>
        /// <param name="linearStep">A linear step value.</param>
        /// <returns>A sine-smoothed step value.</returns>
        public static float HalfSineStep(double linearStep)
        {
            // −sin(x·π/2 − π) equals sin(x·π/2), so 0 gives 0, 0.5 gives about 0.707 and 1 gives
            // 1.
            return (float)(-Math.Sin(linearStep * HalfPi - Pi));
        }
        #endregion
        #region Range Limiters
        /// <summary>
        /// Steps within 0.01 of 0 or 1 return the endpoints exactly. The dot product is clamped so
        /// Acos stays defined. Nearly parallel vectors return `to`. The sine weighting is spherical
        /// interpolation when both inputs are unit vectors.
        /// </summary>
        public static TV_3DVECTOR Slerp(TV_3DVECTOR from, TV_3DVECTOR to, float step)
        {
            if (AlmostEqual(step, 0))
                return from;
            if (AlmostEqual(step, 1))
                return to;
            var omega = Math.Acos(Clamp(Vector3.Dot(from, to), -1f, 1f));
            if (AlmostEqual(omega, 0))
                return to;
            var fDenom = Math.Sin(omega);
            return (float)(Math.Sin((1 - step) * omega) / fDenom) * from + (float)(Math.Sin(step * omega) / fDenom) * to;
        }

        /// <summary>
        /// If min exceeds max, the result is always min, because Max is applied last.
        /// </summary>
        public static double Clamp(double value, double min, double max)
        {
            return Math.Max(Math.Min(value, max), min);
        }

        public static int Clamp(int value, int min, int max)
        {
            return Math.Max(Math.Min(value, max), min);
        }

        public static float Clamp(float value, float min, float max)
        {
            return Math.Max(Math.Min(value, max), min);
        }

        /// <summary>
        /// Both ends are included, and the range counts down when start &gt; end: Range(3, 1)
        /// yields 3, 2, 1.
        /// </summary>
        public static IEnumerable<int> Range(int start, int end)
        {
            if (start > end)
                for (var i = start; i >= end; i--)
                    yield return i;
            else
                for (var i = start; i <= end; i++)
                    yield return i;
        }

        public static float Frac(double number)
        {
            // The cast truncates toward zero, so negative inputs keep their sign: −1.25 gives
            // −0.25.
            return (float)(number - (int)number);
        } 
        #endregion
    }
}
