using System;
using System.Collections.Generic;

namespace WelneTro.Theme.Helper
{
	/// <summary>
	/// A static class with math and utility functions.
	/// </summary>
	public static class MathHelper
	{
        /// <summary>
        /// One generator per thread because Random is not thread-safe; each thread creates its own
        /// lazily on first use.
        /// </summary>
        [ThreadStatic]
		private static Random RandomGenerator;

		/// <summary>
		/// Finds the centroid of a given array.
		/// </summary>
		/// <param name="cluster">An <see cref="IList{T}"/> containing double arrays.</param>
		/// <returns>A double array containing the average values of the given input array.</returns>
		public static Double[] Centroid(IList<Double[]> cluster)
		{
			// Returns null for an empty list. All vectors are assumed to be as long as the first
			// one.
			if (cluster.Count == 0)
				return null;

			int clusterSize = cluster.Count;
			int vectorLength = cluster[0].Length;
			var sum = new double[vectorLength];
			var result = new double[vectorLength];

			for (int i = 0; i < vectorLength; i++)
			{
				for (int j = 0; j < clusterSize; j++)
					sum[i] += cluster[j][i];

				// Example: {1, 2} and {3, 6} give a centroid of {2, 4}.
				result[i] = sum[i] / clusterSize;
			}

			return result;
		}

		/// <summary>
		/// Returns a number constrained between 0 and 1.
		/// </summary>
		/// <param name="value">A <see cref="System.Double"/> containing the value to clamp.</param>
		/// <returns>A <see cref="System.Double"/> containing the clamped value.</returns>
		public static Double Clamp(Double value)
		{
			return Clamp(value, 0, 1);
		}

		/// <summary>
		/// Returns a number constrained between a minimum and a maximum.
		/// </summary>
		/// <param name="value">A <see cref="System.Double"/> containing the value to clamp.</param>
		/// <param name="min">A <see cref="System.Double"/> containing the minimum value to clamp at.</param>
		/// <param name="max">A <see cref="System.Double"/> containing the maximum value to clamp at.</param>
		/// <returns>A <see cref="System.Double"/> containing the clamped value.</returns>
		public static Double Clamp(Double value, Double min, Double max)
		{
			// If min exceeds max, max is returned.
			return Math.Max(min, Math.Min(max, value));
		}

		/// <summary>
		/// Returns a number constrained between a minimum and a maximum.
		/// </summary>
		/// <param name="value">A <see cref="System.Int32"/> containing the value to clamp.</param>
		/// <param name="min">A <see cref="System.Int32"/> containing the minimum value to clamp at.</param>
		/// <param name="max">A <see cref="System.Int32"/> containing the maximum value to clamp at.</param>
		/// <returns>A <see cref="System.Int32"/> containing the clamped value.</returns>
		public static Int32 Clamp(Int32 value, Int32 min, Int32 max)
		{
			return Math.Max(min, Math.Min(max, value));
		}

		/// <summary>
		/// Calculates the Euclidean distance between two vectors.
		/// </summary>
		/// <param name="x">A double array containing the starting values.</param>
		/// <param name="y">A double array containing the ending values.</param>
		/// <returns>A <see cref="System.Double"/> containing the Euclidean distance.</returns>
		public static Double EuclideanDistance(Double[] x, Double[] y)
		{
			// Only equal lengths are accepted; element values are not checked.
			if (x.Length != y.Length)
				throw new ArgumentException("The length of the specified arrays must match.");

			int length = x.Length;
			double result = 0;

			for (int i = 0; i < length; i++)
				result += Math.Pow(Math.Abs(x[i] - y[i]), 2);

			return Math.Sqrt(result);
		}

		/// <summary>
		/// Calculates the Manhattan distance between two vectors.
		/// </summary>
		/// <param name="x">A double array containing the starting values.</param>
		/// <param name="y">A double array containing the ending values.</param>
		/// <returns>A <see cref="System.Double"/> containing the Manhattan distance.</returns>
		public static Double ManhattanDistance(Double[] x, Double[] y)
		{
			if (x.Length != y.Length)
				throw new ArgumentException("The length of the specified arrays must match.");

			int length = x.Length;
			double result = 0;

			for (int i = 0; i < length; i++)
				result += Math.Abs(x[i] - y[i]);

			return result;
		}

		/// <summary>
		/// Returns a random double-point value.
		/// </summary>
		/// <returns>A <see cref="System.Double"/> containing the random value.</returns>
		public static Double RandomDouble()
		{
			// Needed because a ThreadStatic initializer would run only on the first thread,
			// leaving the field null on the others.
			if (RandomGenerator == null)
				RandomGenerator = new Random();

			return RandomGenerator.NextDouble();
		}

		/// <summary>
		/// Returns a non-negative random integer that is within a specified range.
		/// </summary>
		/// <param name="min">A <see cref="System.Int32"/> indicating the inclusive lower bound.</param>
		/// <param name="max">A <see cref="System.Int32"/> indicating the exclusive upper bound.</param>
		/// <returns>A <see cref="System.Int32"/> containing the random integer.</returns>
		public static Int32 RandomInt(Int32 min, Int32 max)
		{
			if (RandomGenerator == null)
				RandomGenerator = new Random();

			// The upper bound is exclusive; Random.Next throws if min exceeds max.
			return RandomGenerator.Next(min, max);
		}

		/// <summary>
		/// Snaps a number to a sepecific interval.
		/// </summary>
		/// <param name="value">A <see cref="System.Double"/> containing the value to snap.</param>
		/// <param name="interval">A <see cref="System.Double"/> containing the interval size.</param>
		/// <returns>A <see cref="System.Double"/> containing the snapped value.</returns>
		public static Double Snap(Double value, Double interval)
		{
			// Math.Round uses banker's rounding, so a value exactly halfway between steps snaps to
			// the even multiple.
			return Math.Round(value / interval) * interval;
		}
	}
}
