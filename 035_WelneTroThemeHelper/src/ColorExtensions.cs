using System;
using System.Linq;
using System.Windows.Media;

namespace WelneTro.Theme.Helper
{
	/// <summary>
	/// A static class containing extensions for the <see cref="System.Windows.Media.Color"/> structure.
	/// </summary>
	public static class ColorExtensions
	{
		/// <summary>
		/// Blends this color with another using the given algorithm.
		/// </summary>
		/// <param name="backgroundColor">The background color.</param>
		/// <param name="foregroundColor">The foreground color.</param>
		/// <param name="algorithm">The algorithm to use.</param>
		/// <returns>A <see cref="System.Windows.Media.Color"/> containing the blended color.</returns>
		public static Color Blend(this Color backgroundColor, Color foregroundColor, ColorBlendingAlgorithm algorithm)
		{
			// Goes through the Bgra32 int form with blendAlpha on, so the foreground alpha weights
			// the blend and the background alpha is kept.
			return IntColor.Bgra32IntToColor(ColorBlendingIntExtensions.BlendBgra32(ToBgra32Int(backgroundColor), ToBgra32Int(foregroundColor), true, algorithm));
		}

		/// <summary>
		/// Blends this color with another using the given algorithm.
		/// </summary>
		/// <param name="backgroundColor">The background color.</param>
		/// <param name="foregroundColor">The foreground color.</param>
		/// <param name="algorithm">The algorithm to use.</param>
		/// <returns>A <see cref="System.Windows.Media.Color"/> containing the blended color.</returns>
		public static Color Blend(this Color backgroundColor, Color foregroundColor, ColorChannelBlendingAlgorithm algorithm)
		{
			return IntColor.Bgra32IntToColor(ColorBlendingIntExtensions.BlendBgra32(ToBgra32Int(backgroundColor), ToBgra32Int(foregroundColor), true, algorithm));
		}

		/// <summary>
		/// Finds the complementary color in the hue circle to this color.
		/// </summary>
		/// <param name="instance">The reference color.</param>
		/// <returns>A <see cref="System.Windows.Media.Color"/> containing the complementary color.</returns>
		public static Color Complement(this Color instance)
		{
			// Only the hue of the inverted color is taken; saturation, value and alpha come from
			// the original.
			HsvColor hsv = instance.ToHsvColor();
			HsvColor hsvComplement = instance.Invert().ToHsvColor();

			var hsvResult = new HsvColor(hsv.Alpha, hsvComplement.Hue, hsv.Saturation, hsv.Value);
			return hsvResult.ToColor();
		}

		/// <summary>
		/// Desaturates this color by setting its saturation to 0.
		/// </summary>
		/// <param name="instance">The instance to desaturate.</param>
		/// <returns>A <see cref="System.Windows.Media.Color"/> containing the desaturated color.</returns>
		public static Color Desaturate(this Color instance)
		{
			HsvColor hsv = instance.ToHsvColor();
			// Saturation 0 leaves a gray whose level is the HSV value, the largest channel, not
			// the perceived brightness.
			hsv.Saturation = 0;

			return hsv.ToColor();
		}

		/// <summary>
		/// Gets the 3-dimensional distance between two colors in RGB space.
		/// </summary>
		/// <param name="instance">The original color.</param>
		/// <param name="input">The color which whose distance will be measured.</param>
		/// <returns>A <see cref="System.Double"/> indicating the color's distance.</returns>
		public static double Distance(this Color instance, Color input)
		{
			// Channels stay in the 0–255 range and alpha is ignored, so black to white is about
			// 441.7.
			var x = new double[] { instance.R, instance.G, instance.B };
			var y = new double[] { input.R, input.G, input.B };

			return MathHelper.EuclideanDistance(x, y);
		}

		/// <summary>
		/// Returns an intermediate gradient color.
		/// </summary>
		/// <param name="instance">The first color of the gradient.</param>
		/// <param name="blendedTo">The second color of the gradient.</param>
		/// <param name="offset">The offset at which to return the interpolated color..</param>
		/// <returns>A <see cref="System.Windows.Media.Color"/> object representing the blended color.</returns>
		public static Color Gradient(this Color instance, Color blendedTo, float offset)
		{
			// The target's alpha is scaled by the offset and a normal blend then mixes by that
			// alpha. Offset 0 returns the first color and offset 1 with an opaque target returns
			// the target.
			return instance.Blend(blendedTo.Opacity(blendedTo.A / 255F * offset), new ColorChannelBlendingAlgorithm(ColorChannelBlendingAlgorithms.Normal));
		}

		/// <summary>
		/// Transforms this color into a grayscale color with the same perceived brightness as the original color.
		/// </summary>
		/// <param name="instance">This color.</param>
		/// <returns>A <see cref="System.Windows.Media.Color"/> with equal component values.</returns>
		public static Color GrayScale(this Color instance)
		{
			var gray = instance.PerceivedBrightnessByte();
			return new Color
			{
				A = instance.A,
				R = gray,
				G = gray,
				B = gray
			};
		}

		/// <summary>
		/// Inverts this color by subtracting its channel values from the maximum channel value.
		/// </summary>
		/// <param name="instance">The instance to invert.</param>
		/// <returns>A <see cref="System.Windows.Media.Color"/> containing the inverted color.</returns>
		public static Color Invert(this Color instance)
		{
			// Difference against white gives 255 - channel for each of R, G and B; alpha stays as
			// it was.
			return instance.Blend(Colors.White, new ColorChannelBlendingAlgorithm(ColorChannelBlendingAlgorithms.Difference));
		}

		/// <summary>
		/// Normalizes this color by setting its saturation and value to 50%.
		/// </summary>
		/// <param name="instance">The instance to normalize.</param>
		/// <returns>A <see cref="System.Windows.Media.Color"/> containing the normalized color.</returns>
		public static Color Normalize(this Color instance)
		{
			HsvColor hsv = instance.ToHsvColor();
			// Replaces saturation and value outright, so black and white both turn into a mid-tone
			// of their computed hue.
			hsv = new HsvColor(hsv.Alpha, hsv.Hue, 0.5F, 0.5F);

			return hsv.ToColor();
		}

		/// <summary>
		/// Returns a copy of the specified <see cref="Color"/> with the alpha channel value replaced with the specified
		/// <paramref name="opacity"/> value.
		/// </summary>
		/// <param name="instance">The original <see cref="Color"/>.</param>
		/// <param name="opacity">The desired opacity.</param>
		/// <returns>A copy of the specified <see cref="Color"/> with the alpha channel value replaced with the specified
		/// <paramref name="opacity"/> value.</returns>
		/// <remarks>If <paramref name="opacity"/> is greater than 1 then it is set to 1.  If it is less than 0 then it
		/// is set to 0.</remarks>
		public static Color Opacity(this Color instance, float opacity)
		{
			// Out-of-range opacities recurse once with the bound, so Convert.ToByte always sees a
			// value between 0 and 255.
			if (opacity > 1)
				return instance.Opacity(1);

			if (opacity < 0)
				return instance.Opacity(0);

			return Color.FromArgb(Convert.ToByte(opacity * 255), instance.R, instance.G, instance.B);
		}

		/// <summary>
		/// Returns the perceived brightness of a given color.
		/// </summary>
		/// <param name="instance">The reference color.</param>
		/// <returns>A <see cref="System.Double"/> containing the perceived brightness.</returns>
		public static double PerceivedBrightness(this Color instance)
		{
			return instance.PerceivedBrightnessByte() / 255D;
		}


		private static byte PerceivedBrightnessByte(this Color instance)
		{
			// http://stackoverflow.com/a/596243

			return Convert.ToByte(Math.Sqrt((instance.R * instance.R * .241) +
										  (instance.G * instance.G * .691) +
										  (instance.B * instance.B * .068)));
		}

		/// <summary>
		/// Returns a readable text color to use against the background color.
		/// </summary>
		/// <param name="instance">The reference background color.</param>
		/// <returns>A <see cref="System.Windows.Media.Color"/> containing the foreground text color.</returns>
		public static Color ReadableText(this Color instance)
		{
			// Exactly 0.5 brightness counts as dark and gets white text. The background alpha is
			// copied to the text color.
			if (instance.PerceivedBrightness() <= 0.5)
				return Color.FromArgb(instance.A, 255, 255, 255);
			else
				return Color.FromArgb(instance.A, 0, 0, 0);
		}

		/// <summary>
		/// Converts a <see cref="System.Windows.Media.Color"/> into a Bgra32-ordered <see cref="System.Int32"/> value.
		/// </summary>
		/// <param name="instance">The color to convert.</param>
		/// <returns>A <see cref="System.Int32"/> containing the 32-bit color bitmapped value.</returns>
		public static Int32 ToBgra32Int(this Color instance)
		{
			// Alpha lands in the top byte, so opaque colors give negative ints.
			return IntColor.BytesToBgra32Int(instance.A, instance.R, instance.G, instance.B);
		}

		/// <summary>
		/// Converts a <see cref="System.Windows.Media.Color"/> object into a <see cref="HsvColor"/> object.
		/// </summary>
		/// <param name="instance">The <see cref="System.Windows.Media.Color"/> object to convert.</param>
		/// <returns>A <see cref="WelneTro.Theme.Helper.HsvColor"/> object.</returns>
		public static HsvColor ToHsvColor(this Color instance)
		{
			return new HsvColor(instance);
		}
	}
}
