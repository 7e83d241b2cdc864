using System;
using System.Windows.Data;
using System.Windows.Media;
using RhinoWindows.Controls;

namespace RhinoWindows.Converters
{
	/// <summary>
	/// Foreground color converter for production of readable text color against path backaground color
	/// </summary>
	public class ForegroundColorConverter : IValueConverter
	{

		#region IValueConverter Members

		/// <summary>
		/// Null and any non-colour input give the system text colour. A Drawing.Color is converted
		/// to a Media.Color, alpha included, before being passed to
		/// ColorButton.ForegroundColorFromBackground.
		/// </summary>
		public object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{//convert to media color
			if (typeof (System.Windows.Media.Color) != targetType)
				throw new Exception ("Target type is not System.Windows.Media.Color.");

			//not a color so the default text color
			if (!(value is System.Drawing.Color) && !(value is System.Windows.Media.Color))
				return System.Windows.SystemColors.ControlTextColor;

			if (value is System.Windows.Media.Color)
				return ColorButton.ForegroundColorFromBackground((System.Windows.Media.Color)value);

			var drawingColor = (System.Drawing.Color)value;
			return ColorButton.ForegroundColorFromBackground(System.Windows.Media.Color.FromArgb(drawingColor.A, drawingColor.R, drawingColor.G, drawingColor.B));
		}

		public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// One-way only; a two-way binding throws on write-back.
			throw new NotSupportedException ();
		}

		#endregion
	}
}
