/*
 * Turns a System.Drawing.Icon or Image into a WPF image source for binding. Any other value,
 * including null, becomes null, and ConvertBack always returns null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using System.IO;

namespace RhinoWindows.Converters
{
	public class ImageConverter : IValueConverter
	{
		public object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null)
				return null;

			var icon = value as System.Drawing.Icon;
			if (icon != null) {
				var options = BitmapSizeOptions.FromEmptyOptions();
				// Int32Rect.Empty takes the whole icon, and the empty size options keep the icon's
				// own pixel size.
				var rv = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, options);
				return rv;
			}

			var source = value as System.Drawing.Image;
			if (source == null)
				return null;

			var image = new BitmapImage();
			image.BeginInit ();
			var ms = new MemoryStream();
			// The image is re-encoded as PNG so that the WPF decoder can read it from the stream.
			source.Save (ms, ImageFormat.Png);
			// Save leaves the stream positioned at its end, so it is rewound for the BitmapImage
			// to read the PNG from its start.
			ms.Seek (0, SeekOrigin.Begin);
			image.StreamSource = ms;
			image.EndInit ();
			
			return image;
		}

		public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
