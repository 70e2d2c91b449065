using System;
using System.Windows;
using System.Windows.Data;

namespace WelneTro.Theme.Helper
{
	/// <summary>
	/// A value converter that returns an opacity (double) for a given <see cref="System.Boolean"/>.
	/// </summary>
	public class BooleanToOpacityConverter : IValueConverter
	{
		/// <summary>
		/// Converts a <see cref="System.Boolean"/> value into an opacity (double).
		/// </summary>
		/// <param name="value">The <see cref="System.Boolean"/> value to convert.</param>
		/// <param name="targetType">The target format type to convert to.</param>
		/// <param name="parameter">An optional user parameter to control the behaviour of the converter.</param>
		/// <param name="culture">The culture to use when converting.</param>
		/// <returns>The converted value.</returns>
		public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			// Used whenever no numeric parameter is given, and for every non-boolean input.
			double inactiveOpacity = 0.5;
			double paramVal;
			if (value is bool?)
			{
				bool? booleanValueNull = (bool?)value;
				// A boxed nullable bool with a value is already a bool, and null fails the is
				// test, so this branch only normalizes the boxed value.
				value = booleanValueNull.HasValue ? booleanValueNull.Value : false;
			}

			// A parameter that parses as a number replaces the inactive opacity, and the parsed
			// double is returned.
			if (value is bool && parameter != null && double.TryParse(parameter.ToString(), out paramVal))
			{
				if ((bool)value)
					return Reverse ? paramVal : 1.0;
				else
					return Reverse ? 1.0 : paramVal;
			}
			else if (!(value is bool))
				return inactiveOpacity;

			if ((bool)value)
				return Reverse ? inactiveOpacity : 1.0;

			return Reverse ? 1.0 : inactiveOpacity;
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
		/// Gets or sets a flag to reverse the logic (true is 0.5, false is 1 - the reverse).
		/// </summary>
		public bool Reverse { get; set; }
	}
}
