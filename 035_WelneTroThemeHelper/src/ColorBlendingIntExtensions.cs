using System;

namespace WelneTro.Theme.Helper
{
	/// <summary>
	/// A static class containing extensions for color blending with a <see cref="System.Int32"/> parameter.
	/// </summary>
	public static class ColorBlendingIntExtensions
	{
		/// <summary>
		/// Multiplying by this maps a byte 0–255 onto [0, 1].
		/// </summary>
		private static readonly double ColorChannelConversionFactor = 1 / 255d;

		/// <summary>
		/// Blends two colors into a single color using the Bgra32 blending model.
		/// </summary>
		/// <param name="backgroundColor">The background color to blend.</param>
		/// <param name="foregroundColor">The foreground color to blend.</param>
		/// <param name="blendAlpha">A <see cref="System.Boolean"/> indicating whether to also blend the alpha channel.</param>
		/// <param name="algorithm">A <see cref="ColorBlendingAlgorithm"/> identifying the blending algorithm to use.</param>
		/// <returns>A <see cref="System.Int32"/> containing the resulting color.</returns>
		public static int BlendBgra32(this int backgroundColor, int foregroundColor, bool blendAlpha, ColorBlendingAlgorithm algorithm)
		{
			byte aA;
			byte aR;
			byte aG;
			byte aB;
			// The foreground is split first so a fully transparent foreground can return before
			// the background is touched.
			IntColor.Bgra32IntToBytes(foregroundColor, out aA, out aR, out aG, out aB);

			// Early escape case #2: Source color is completely transparent. So we don't need to blend, but we
			// might need to blend the alpha after the blend.
			if (aA == 0)
				if (blendAlpha)
					return backgroundColor;

			byte bA;
			byte bR;
			byte bG;
			byte bB;
			IntColor.Bgra32IntToBytes(backgroundColor, out bA, out bR, out bG, out bB);

			byte vR;
			byte vG;
			byte vB;

			algorithm(bR, bG, bB, aR, aG, aB, out vR, out vG, out vB);

			if (aA < 255)
			{
				// Mix the blended color into the background by the foreground's alpha.
				if (blendAlpha)
				{
					// Example: alpha 128 gives a factor of about 0.502, so the result sits roughly
					// halfway between background and blended color.
					double backFactor = Convert.ToDouble(aA) * ColorChannelConversionFactor;
					vR = Convert.ToByte((Convert.ToDouble(bR) + (Convert.ToDouble(vR) - Convert.ToDouble(bR)) * backFactor));
					vG = Convert.ToByte((Convert.ToDouble(bG) + (Convert.ToDouble(vG) - Convert.ToDouble(bG)) * backFactor));
					vB = Convert.ToByte((Convert.ToDouble(bB) + (Convert.ToDouble(vB) - Convert.ToDouble(bB)) * backFactor));
				}
			}

			// The background alpha is kept; the foreground alpha only scales the mix and never
			// enters the output alpha.
			return IntColor.BytesToBgra32Int(bA, vR, vG, vB);
		}

		/// <summary>
		/// Blends two colors into a single color using a channel blending algorithm.
		/// </summary>
		/// <param name="backgroundColor">The background color to blend.</param>
		/// <param name="foregroundColor">The foreground color to blend.</param>
		/// <param name="blendAlpha">A <see cref="System.Boolean"/> indicating whether to also blend the alpha channel.</param>
		/// <param name="algorithm">A <see cref="ColorChannelBlendingAlgorithm"/> identifying the blending algorithm to use.</param>
		/// <returns>A <see cref="System.Int32"/> containing the resulting color.</returns>
		public static int BlendBgra32(this int backgroundColor, int foregroundColor, bool blendAlpha, ColorChannelBlendingAlgorithm algorithm)
		{
			byte aA;
			byte aR;
			byte aG;
			byte aB;
			IntColor.Bgra32IntToBytes(foregroundColor, out aA, out aR, out aG, out aB);

			// Early escape case #2: Source color is completely transparent. So we don't need to blend, but we
			// might need to blend the alpha after the blend.
			if (aA == 0)
				if (blendAlpha)
					return backgroundColor;

			byte bA;
			byte bR;
			byte bG;
			byte bB;
			IntColor.Bgra32IntToBytes(backgroundColor, out bA, out bR, out bG, out bB);

			double bColorR = Convert.ToDouble(bR) * ColorChannelConversionFactor;
			double bColorG = Convert.ToDouble(bG) * ColorChannelConversionFactor;
			double bColorB = Convert.ToDouble(bB) * ColorChannelConversionFactor;

			double sColorR = Convert.ToDouble(aR) * ColorChannelConversionFactor;
			double sColorG = Convert.ToDouble(aG) * ColorChannelConversionFactor;
			double sColorB = Convert.ToDouble(aB) * ColorChannelConversionFactor;

			// Clamping is needed because modes such as linear dodge, brightness and color burn can
			// leave [0, 1], and Convert.ToByte would throw on values outside 0–255.
			double dColorR = MathHelper.Clamp(algorithm(bColorR, sColorR));
			double dColorG = MathHelper.Clamp(algorithm(bColorG, sColorG));
			double dColorB = MathHelper.Clamp(algorithm(bColorB, sColorB));

			// This reads the same alpha as aA, just through a Color conversion.
			if (IntColor.Bgra32IntToColor(foregroundColor).A < 255)
			{
				// Mix the blended color into the background by the foreground's alpha.
				if (blendAlpha)
				{

					double backFactor = Convert.ToDouble(aA) * ColorChannelConversionFactor;

					dColorR = MathHelper.Clamp(bColorR + ((dColorR - bColorR) * backFactor));
					dColorG = MathHelper.Clamp(bColorG + ((dColorG - bColorG) * backFactor));
					dColorB = MathHelper.Clamp(bColorB + ((dColorB - bColorB) * backFactor));
				}
			}

			// Convert.ToByte rounds to nearest (half to even), so 0.5 / 255 steps round rather
			// than truncate.
			byte destByteR = Convert.ToByte(dColorR * 255.0);
			byte destByteG = Convert.ToByte(dColorG * 255.0);
			byte destByteB = Convert.ToByte(dColorB * 255.0);

			return IntColor.BytesToBgra32Int(bA, destByteR, destByteG, destByteB);
		}

	}
}
