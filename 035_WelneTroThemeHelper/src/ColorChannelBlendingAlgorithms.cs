using System;

namespace WelneTro.Theme.Helper
{
	/// <summary>
	/// A set of color channel blend mode functions.
	/// </summary>
	/// <remarks>The color channel values are expressed in the range [0 - 1].</remarks>
	/// <seealso href="http://help.adobe.com/en_US/photoshop/cs/using/blending_modes.html"/>
	public static class ColorChannelBlendingAlgorithms
	{
		// NOTE: Assume colors are in the domain [0 - 1]

		/// <summary>
		/// Computes the blend of two channels using the color brightness blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double Brightness(double b, double f)
		{
			// A foreground of 0.5 leaves the background unchanged; 0 darkens by 1 and 1 brightens
			// by 1, so results fall in [-1, 2] and are left for the caller to clamp.
			return b + (f - 0.5) * 2;
		}

		/// <summary>
		/// Computes the blend of two channels using the color burn blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double ColorBurn(double b, double f)
		{
			// Can't divide by 0.
			if (f > 0)
				return 1 - (1 - b) / f;

			// Reached only when f is 0 or below, so the result is that f value itself, not a burn
			// of the background.
			return f;
		}

		/// <summary>
		/// Computes the blend of two channels using the color dodge blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double ColorDodge(double b, double f)
		{
			// Can't divide by 0.
			if (f < 1)
				return b / (1 - f);

			// Reached only when f is 1 or above, so the result is f itself regardless of the
			// background.
			return f;
		}

		/// <summary>
		/// Computes the blend of two channels using the contrast blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double Contrast(double b, double f)
		{
			// Darker backgrounds are capped at 0.5 and lighter ones floored at 0.5, so a
			// foreground near 0 pulls every channel toward mid-gray.
			if (b <= 0.5)
				return Math.Min(0.5, (b + (ColorChannelBlendingAlgorithms.SoftLight(b, b) - b) * ((f * 8) - 4)));

			return Math.Max(0.5, (b + (ColorChannelBlendingAlgorithms.SoftLight(b, b) - b) * ((f * 8) - 4)));
		}

		/// <summary>
		/// Computes the blend of two channels using the color darken blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double Darken(double b, double f)
		{
			return Math.Min(b, f);
		}

		/// <summary>
		/// Computes the blend of two channels using the color difference blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double Difference(double b, double f)
		{
			return Math.Abs(b - f);
		}

		/// <summary>
		/// Computes the blend of two channels using the color exclusion blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double Exclusion(double b, double f)
		{
			// Example: b = 0.2, f = 0.6 gives 0.2 + 0.6 - 0.24 = 0.56; a foreground of 0.5 always
			// yields 0.5.
			return b + f - (2 * b * f);
		}

		/// <summary>
		/// Computes the blend of two channels using the exponential burn blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double ExponentialBurn(double b, double f)
		{
            // Math.Pow(0, 0) is 1, so a black background with a black foreground gives 0.
            return 1d - Math.Pow(b, f);
		}

		/// <summary>
		/// Computes the blend of two channels using the exponential dodge blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double ExponentialDodge(double b, double f)
		{
            return Math.Pow(b, f);
        }

		/// <summary>
		/// Computes the blend of two channels using the grain blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double Grain(double b, double f)
		{
			// The result is random per call, so the same inputs can give different outputs and
			// repeated blends are not reproducible.
			if (MathHelper.RandomDouble() > 0.5)
				return f;

			return b;
		}

		/// <summary>
		/// Computes the blend of two channels using the hard light blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double HardLight(double b, double f)
		{
			// Foreground halves are stretched to [0, 1]: the lower half multiplies, the upper half
			// screens.
			if (f <= 0.5)
				return ColorChannelBlendingAlgorithms.Multiply(b, 2 * f);
			return ColorChannelBlendingAlgorithms.Screen(b, (2 * f) - 1);
		}

		/// <summary>
		/// Computes the blend of two channels using the hard mix blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double HardMix(double b, double f)
		{
            // Thresholds vivid light at 0.5, so every output is exactly 0 or 1.
            if (ColorChannelBlendingAlgorithms.VividLight(b, f) <= 0.5)
				return 0;

			return 1;
		}

		/// <summary>
		/// Computes the blend of two channels using the color lighten blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double Lighten(double b, double f)
		{
			return Math.Max(b, f);
		}

		/// <summary>
		/// Computes the blend of two channels using the color linear burn blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double LinearBurn(double b, double f)
		{
			// Can go below 0; callers clamp the result.
			return b + f - 1;
		}

		/// <summary>
		/// Computes the blend of two channels using the color linear dodge blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double LinearDodge(double b, double f)
		{
			// Can exceed 1; callers clamp the result.
			return b + f;
		}

		/// <summary>
		/// Computes the blend of two channels using the color linear light blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double LinearLight(double b, double f)
		{
			// Like hard light, the foreground halves are rescaled to [0, 1] before the burn or dodge.
			if (f <= 0.5)
				return ColorChannelBlendingAlgorithms.LinearBurn(b, 2 * f);

			return ColorChannelBlendingAlgorithms.LinearDodge(b, (2 * f) - 1);
		}

		/// <summary>
		/// Computes the blend of two channels using the color multiply blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double Multiply(double b, double f)
		{
			return b * f;
		}

		/// <summary>
		/// Computes the blend of two channels using the color noise blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double Noise(double b, double f)
		{
			// Both inputs are ignored; the result is a fresh random value in [0, 1).
			return MathHelper.RandomDouble();
		}

		/// <summary>
		/// Computes the blend of two channels using the normal blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double Normal(double b, double f)
		{
			return f;
		}

		/// <summary>
		/// Computes the blend of two channels using the color overlay blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double Overlay(double b, double f)
		{
            // Overlay is hard light with the arguments swapped, so the branch depends on the
            // background instead.
            return HardLight(f, b);
		}

		/// <summary>
		/// Computes the blend of two channels using the pin light blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double PinLight(double b, double f)
		{
			if (f <= 0.5)
				return ColorChannelBlendingAlgorithms.Darken(b, 2 * f);

			return ColorChannelBlendingAlgorithms.Lighten(b, (2 * f) - 1);
		}

		/// <summary>
		/// Computes the blend of two channels using the color posterize blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double Posterize(double b, double f)
		{
			// A zero interval would divide by zero in Snap, so it is replaced by one 8-bit step.
			if (f == 0)
				f = 1.0 / 255.0;

			// Example: b = 0.37, f = 0.25 snaps to 0.25 (0.37 / 0.25 = 1.48 rounds to 1).
			return MathHelper.Snap(b, f);
		}

		/// <summary>
		/// Computes the blend of two channels using the color screen blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double Screen(double b, double f)
		{
			// Example: b = 0.5, f = 0.5 gives 1 - 0.25 = 0.75; screening never darkens within [0,
			// 1].
			return 1 - (1 - b) * (1 - f);
		}

		/// <summary>
		/// Computes the blend of two channels using the color soft light blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double SoftLight(double b, double f)
		{
			// https://developer.mozilla.org/en/Blending_modes#Soft_light
			// https://developer.mozilla.org/En/Blending_modes#Soft_light

			if (f <= 0.5)
				return b - (1 - (2 * f)) * b * (1 - b);

            // Above f = 0.5 the channel is moved toward the adjusted value by (2f - 1), reaching
            // it fully at f = 1.
            return b + ((2 * f) - 1) * (ColorChannelBlendingAlgorithms.SoftLightChannelAdjustment(b) - b);
		}

        /// <summary>
        /// Lightening curve used by soft light: a cubic polynomial up to 0.25, square root above;
        /// both give 0.5 at c = 0.25.
        /// </summary>
        private static double SoftLightChannelAdjustment(double c)
        {
            if (c <= 0.25)
                return ((((16 * c) - 12) * c) + 4) * c;
            else
                return Math.Sqrt(c);
        }

        /// <summary>
		/// Computes the blend of two channels using the color transparency mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double Transparent(double b, double f)
		{
			// Both the foreground and its alpha are ignored here; the background passes through.
			return b;
		}

		/// <summary>
		/// Computes the blend of two channels using the vivid light blend mode.
		/// </summary>
		/// <param name="b">The background channel value.</param>
		/// <param name="f">The foreground channel value.</param>
		/// <returns>The output channel value.</returns>
		public static double VividLight(double b, double f)
		{
			double value;

			if (f <= 0.5)
			{
				// The lower half of the foreground is rescaled to [0, 1] and burns the background.
				value = 2 * f;
				if (value > 0)
					return ColorChannelBlendingAlgorithms.ColorBurn(b, value);

				// Foreground exactly 0 yields 0 directly rather than calling ColorBurn.
				return value;
			}
			else
			{
				// The upper half is rescaled to [0, 1] and dodges the background.
				value = 2 * (f - 0.5);
				if (value < 1)
					return ColorChannelBlendingAlgorithms.ColorDodge(b, value);

				// Foreground at 1 yields 1 directly, since ColorDodge would divide by zero.
				return value;
			}
		}
	}
}
