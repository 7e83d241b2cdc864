using System;
using System.Globalization;
using System.Windows.Data;

namespace RhinoWindows.Converters
{
	/// <summary>
	/// Double converter that handles converting double values to string values
	/// </summary>
	public class DoubleConverter : IValueConverter
	{

		#region IValueConverter Members

		/// <summary>
		/// String targets get formatted text. Any target other than string or double throws.
		/// </summary>
		public object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (typeof (string).Equals (targetType))
				return ConvertToString (value);

			if (typeof (double) != targetType)
				throw new Exception ("Target type is not double.");

			//first is already a double value
			if (value is double)
				return value;

			//no value so return not a number
			if (value == null)
				return Double.NaN;

			if (ValueIsNumber (value)) {
				return System.Convert.ToDouble (value);
			}

			//have a string value, pase it and if it fails to parse, return not a number
			string str = value as string;
			// Input that is neither a number nor a string throws instead of giving NaN.
			if(str == null)
				throw new Exception ("Value to convert is not a string.");
			
			double result;
			// Parses with the invariant culture, the one ConvertToString formats with.
			if (double.TryParse (str, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
				return result;
			
			return Double.NaN;
		}

		bool ValueIsNumber (object value)
		{
			return value is double || value is int || value is float || value is long || value is decimal || value is short;
		}

		object ConvertToString (object value)
		{
			if (ValueIsNumber (value))
				return System.Convert.ToDouble (value).ToString ("0.###", CultureInfo.InvariantCulture);

			double num;
			// A numeric string is returned as typed, without reformatting. Any other input returns
			// a boxed NaN, not a string.
			if (value is string && double.TryParse (value as string, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
				return value;

			return Double.NaN;
		}

		/// <summary>
		/// Only double targets are converted; every other target type gets the value back
		/// unchanged.
		/// </summary>
		public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			//convert back from xaml to code
			//text input of value only would be from xaml since we only update double values through code
			if (typeof (double) == targetType) {
				//xaml value should be a double at this point since binding updates the LabelValue with the 
				//new double value from the two way binding.
				if (ValueIsNumber (value)) {
					return System.Convert.ToDouble (value);
				}

				double num;
				if (value is string && double.TryParse (value as string, NumberStyles.Float, CultureInfo.InvariantCulture, out num)) {
					return num;
				}

				return Double.NaN;
			}
			return value;
		}

		#endregion
	}
}
