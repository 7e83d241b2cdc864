/*
 * Lets an enum property drive a toggle. The converter parameter names one enum member, Convert
 * reports whether the bound value is that member, and ConvertBack turns a checked toggle back into
 * that member.
 */
using System;
using System.Windows.Data;

namespace RhinoWindows.Converters
{
	/// <summary>
	/// Converts an enum item to boolean for toggle settings
	/// </summary>
	public class EnumToBoolConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert (object value, Type targetType,
		  object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null || parameter == null)
				return false;

			string checkValue = value.ToString ();
			string targetValue = parameter.ToString ();
			// Both sides are compared as text, ignoring case, so an enum value Wire with the
			// parameter "wire" gives true.
			return checkValue.Equals (targetValue,
					 StringComparison.OrdinalIgnoreCase);
		}

		public object ConvertBack (object value, Type targetType,
		  object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null || parameter == null)
				return null;

			string targetValue = parameter.ToString ();

			// Only true yields the named member, parsed against targetType; false gives null.
			if ((bool)value) {
				return Enum.Parse (targetType, targetValue);
			}

			return null;
		}



		#endregion
	}
}
