using System;
using System.Collections.Generic;
using System.Linq;
using MTV3D65;

namespace SuperHyperCube.Structure
{
    /// <summary>
    /// Provides helper methods.
    /// </summary>
    internal static class RandomHelper
    {
        /// <summary>
        /// Gets a new pseudo-random number generator ready for use.
        /// </summary>
        public static Random Random { get; private set; }

        /// <summary>
        /// Initializes the pseudo-random number generator.
        /// </summary>
        static RandomHelper()
        {
            // One instance serves every method; System.Random is not thread-safe, so calls should
            // come from a single thread.
            Random = new Random();
        }

        /// <summary>
        /// Returns true if the given probability was hit. This corresponds to hitting a random chance for a value.
        /// </summary>
        public static bool Probability(double p)
        {
            // NextDouble lies in [0,1), so p = 0.25 succeeds about a quarter of the time and any p
            // of 1 or more always does.
            return p >= Random.NextDouble();
        }

        /// <summary>
        /// Hits a random number in the interval [-|distance|;|distance|] with equal probability for each number.
        /// </summary>
        public static float Centered(double distance)
        {
            // The upper end is excluded: distance 3 and NextDouble 0.75 give 0.25 * 6 = 1.5.
            return (float)((Random.NextDouble() - 0.5) * distance * 2);
        }

        /// <summary>
        /// Hits a random number in the interval [around-|distance|;around+|distance|] with equal probability for each number.
        /// </summary>
        public static float Centered(double distance, double around)
        {
            return (float)((Random.NextDouble() - 0.5) * distance * 2 + around);
        }

        /// <summary>
        /// Hits a random number in the interval [min;max] with equal probability for each number.
        /// </summary>
        public static float Between(double min, double max)
        {
            return (float)(Random.NextDouble() * (max - min) + min);
        }

        /// <summary>
        /// Picks a random available item for the given enumerable.
        /// </summary>
        public static T Element<T>(IEnumerable<T> enumerable)
        {
            // An empty sequence throws, since Next(0, 0) yields index 0. The sequence is
            // enumerated twice and must yield the same items both times.
            return enumerable.ElementAt(Random.Next(0, enumerable.Count()));
        }

        /// <summary>
        /// Picks a random value for the given enumeration type.
        /// </summary>
        /// <typeparam name="T">The enumeration type.</typeparam>
        /// <param name="exclude">A set of fields to exclude.</param>
        /// <returns>A random value defined on the enumeration.</returns>
        public static T EnumField<T>(IEnumerable<T> exclude) where T : struct
        {
            var values = Enum.GetValues(typeof(T));
            // Except also drops duplicate values; if every value is excluded, the result is empty
            // and ElementAt throws.
            var result = values.OfType<T>().Except(exclude);
            return result.ElementAt(Random.Next(0, result.Count()));
        }

        /// <summary>
        /// Picks a random value for the given enumeration type.
        /// </summary>
        /// <typeparam name="T">The enumeration type.</typeparam>
        /// <param name="exclude0th">Whether to exclude the first entry (usually 0, or None) from the set of possible values.</param>
        /// <returns>A random value defined on the enumeration.</returns>
        public static T EnumField<T>(bool exclude0th) where T : struct
        {
            var values = Enum.GetValues(typeof(T));
            // The upper bound is exclusive. GetValues orders by underlying value, not declaration
            // order, and a one-value enum with exclude0th throws.
            return (T)values.GetValue(Random.Next(exclude0th ? 1 : 0, values.Length));
        }

        /// <summary>
        /// Picks a random value for the given enumeration type.
        /// </summary>
        /// <typeparam name="T">The enumeration type.</typeparam>
        /// <returns>A random value defined on the enumeration.</returns>
        public static T EnumField<T>() where T : struct
        {
            return EnumField<T>(false);
        }
    }
}
