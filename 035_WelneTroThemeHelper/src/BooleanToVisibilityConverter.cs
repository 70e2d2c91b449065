using System;
using System.Windows;
using System.Windows.Data;

namespace WelneTro.Theme.Helper
{
	/// <summary>
	/// A value converter that returns a visibility enum for a given <see cref="System.Boolean"/>.
	/// </summary>
	public class BooleanToVisibilityConverter : IValueConverter
	{
		/// <summary>
		/// Converts a <see cref="System.Boolean"/> value into a <see cref="Visibility"/> enum value.
		/// </summary>
		/// <param name="value">The <see cref="System.Boolean"/> value to convert.</param>
		/// <param name="targetType">The target format type to convert to.</param>
		/// <param name="parameter">An optional user parameter to control the behaviour of the converter.</param>
		/// <param name="culture">The culture to use when converting.</param>
		/// <returns>The converted value.</returns>
		public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is bool?)
			{
				bool? booleanValueNull = (bool?)value;
				value = booleanValueNull.HasValue ? booleanValueNull.Value : false;
			}

			// Non-boolean input, including null, yields the number 0.5 rather than a Visibility
			// value.
			if (!(value is bool))
				return 0.5;

			if ((bool)value)
				return Reverse ? Visibility.Collapsed : Visibility.Visible;

			return Reverse ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// Unimplemented.
		/// </summary>
		/// <param name="value">N/A.</param>
		/// <param name="targetType">N/A.</param>
		/// <param name="parameter">N/A.</param>
		/// <param name="culture">N/A.</param>
		/// <returns>N/A.</returns>
		public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets or sets a flag to reverse the logic (true is collapsed, false is visible).
		/// </summary>
		public bool Reverse { get; set; }
	}
}
