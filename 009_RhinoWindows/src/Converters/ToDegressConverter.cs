/*
 * Converts angles for binding: Convert turns radians into degrees and ConvertBack turns degrees
 * into radians. Both go through the two-argument Convert, which returns the same numeric type it
 * was given where it can.
 */
using System;
using System.Windows.Data;
using Rhino;

namespace RhinoWindows.Converters
{
	/// <summary>
	/// Degrees converter from radians
	/// </summary>
	public class ToDegressConverter : IValueConverter
	{

		public object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return Convert (value, true);
		}

		public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return Convert (value, false);
		}

		public object Convert (object value, bool toDegrees)
		{
			if (value == null)
				return null;

			// A decimal is converted through double and rebuilt as a decimal, so a bound decimal
			// stays a decimal. For example, pi radians gives 180 degrees.
			var nvalue = value as decimal?;
			if (nvalue != null) {
				var dvalue = (double)nvalue;
				var result = ConvertHelper (dvalue, toDegrees);
				return new decimal (result);
			}

			if (value is string) {
				double val;
				// Text that doesn't parse is returned unchanged, while text that does parse comes
				// back as a double, not as a string.
				if (!double.TryParse (value as string, out val)) {
					return value;
				} else {
					return ConvertHelper (val, toDegrees);
				}
			}

			if (value is float)
				return (float)ConvertHelper ((float)value, toDegrees);
			if (value is double || value is int || value is short)
				return ConvertHelper (System.Convert.ToDouble (value), toDegrees);
			
			// Any other type, such as long, passes through unconverted.
			return value;
		}

		private double ConvertHelper (double value, bool toDegrees)
		{
			if (!toDegrees)
				return RhinoMath.ToRadians (value);

			return RhinoMath.ToDegrees (value);
		}


	}
}
