using System;
using System.Windows.Media;

namespace WelneTro.Theme.Helper
{
	/// <summary>
	/// A static class with utility functions for color values represented by a Bgra32-ordered
	/// <see cref="System.Int32"/>. The Bgra32 color layout is 32 bits containing 8-bit channels in the order Bgra 
	/// (blue, green, red, alpha). Also known as 32BppArgb (Alpha Red Green Blue), but the bytes are reversed to BitConverter ordering.
	/// </summary>
	public static class IntColor
	{
		/// <summary>
		/// Splits a Bgra32 <see cref="System.Int32"/> value into its channel bytes.
		/// </summary>
		/// <param name="source">A Bgra32 <see cref="System.Int32"/> color value.</param>
		/// <param name="a">A <see cref="System.Byte"/> containing the alpha value of the color.</param>
		/// <param name="r">A <see cref="System.Byte"/> containing the red value of the color.</param>
		/// <param name="g">A <see cref="System.Byte"/> containing the green value of the color.</param>
		/// <param name="b">A <see cref="System.Byte"/> containing the blue value of the color.</param>
		public static void Bgra32IntToBytes(int source, out byte a, out byte r, out byte g, out byte b)
		{
			// The shift-and-mask order matches BytesToBgra32Int: alpha in bits 24–31, then red,
			// green and blue.
			a = (byte)((source >> 24) & 0xFF);
			r = (byte)((source >> 16) & 0xFF);
			g = (byte)((source >> 8) & 0xFF);
			b = (byte)((source & 0xFF));
		}

		/// <summary>
		/// Converts a Bgra32 <see cref="System.Int32"/> value into a <see cref="System.Windows.Media.Color"/> object.
		/// </summary>
		/// <param name="source">A Bgra32 <see cref="System.Int32"/> color value.</param>
		/// <returns><see cref="System.Windows.Media.Color"/> object.</returns>
		public static Color Bgra32IntToColor(int source)
		{
			byte aA;
			byte aR;
			byte aG;
			byte aB;

			IntColor.Bgra32IntToBytes(source, out aA, out aR, out aG, out aB);
			return Color.FromArgb(aA, aR, aG, aB);
		}

		/// <summary>
		/// Converts alpha, red, green, and blue bytes into a Bgra32-ordered <see cref="System.Int32"/> value.
		/// </summary>
		/// <param name="a">A <see cref="System.Byte"/> containing the alpha value of the color.</param>
		/// <param name="r">A <see cref="System.Byte"/> containing the red value of the color.</param>
		/// <param name="g">A <see cref="System.Byte"/> containing the green value of the color.</param>
		/// <param name="b">A <see cref="System.Byte"/> containing the blue value of the color.</param>
		/// <returns>A <see cref="System.Int32"/> containing the 32-bit color bitmapped value.</returns>
		public static int BytesToBgra32Int(byte a, byte r, byte g, byte b)
		{
			// Bytes are promoted to int before shifting, so alpha 255 sets the sign bit and the
			// result is negative.
			return (a << 24 |
					r << 16 |
					g << 8 |
					b);
		}
	}
}
