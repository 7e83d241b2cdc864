using System;
using System.Windows.Data;
using System.Windows.Media;

namespace RhinoWindows.Converters
{
	/// <summary>
	/// Converts a drawing color to a media color
	/// </summary>
	public class DrawingColorConverter : IValueConverter
	{

		#region IValueConverter Members

		/// <summary>
		/// Accepts a Media.Color unchanged, maps null to the system control colour, and copies a
		/// Drawing.Color channel by channel. Any other input throws.
		/// </summary>
		public object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{//convert to media color
			if (typeof (System.Windows.Media.Color) != targetType)
				throw new Exception ("Target type is not System.Windows.Media.Color.");

			//first is already a color
			if (value is System.Windows.Media.Color)
				return value;

			//no value so the default color
			if (value == null)
				return System.Windows.SystemColors.ControlColor;

			if (!(value is System.Drawing.Color))
				throw new Exception ("Value to convert is not a System.Drawing.Color.");
			
			var drawingColor = (System.Drawing.Color)value;
			// Alpha is carried over, so a transparent Drawing.Color stays transparent.
			var color = System.Windows.Media.Color.FromArgb (drawingColor.A, drawingColor.R, drawingColor.G, drawingColor.B);

			return color;
		}

		/// <summary>
		/// Mirrors Convert: null becomes SystemColors.Control, and a Media.Color is copied
		/// including alpha.
		/// </summary>
		public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			//convert back from xaml to code
			//convert to drawing color
			if (typeof (System.Drawing.Color) != targetType)
				throw new Exception ("Target type is not System.Drawing.Color.");

			//no value so the default color
			if (value == null)
				return System.Drawing.SystemColors.Control;

			//first is already a color
			if (value is System.Drawing.Color)
				return value;

			if (!(value is System.Windows.Media.Color))
				throw new Exception ("Value to convert is not a System.Drawing.Color.");
			
			var color = (System.Windows.Media.Color)value;
			// The result is an unnamed colour, even if the source matched a named one.
			var drawingColor = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);

			return drawingColor;
		}

		#endregion
	}
}
