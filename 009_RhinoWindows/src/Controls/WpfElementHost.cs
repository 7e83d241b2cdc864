using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using Forms = System.Windows.Forms.Integration;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using System.Windows.Media;
using Size = System.Windows.Size;
using Rhino;
using Application = System.Windows.Application;
using RhinoWindows.Converters;

namespace RhinoWindows.Controls
{
	/// <summary>
	/// Provides a base Elementhost class that will work with autoscaling
	/// To get the localization support working you must pass in the root
	/// element as the localization string object
	/// </summary>
	public class WpfElementHost : ElementHost
	{
		/// <summary>
		/// The element is required, and the host's size is taken from its measured size in device
		/// pixels. Keyboard handling is attached later, once the element is loaded into a window.
		/// </summary>
		public WpfElementHost (FrameworkElement frameworkElement, INotifyPropertyChanged viewModel)
		{
			if (frameworkElement == null)
			{
				throw new ArgumentNullException ("frameworkElement");
			}

			FrameworkElement = frameworkElement;

			// Measured before the element becomes Child, so the DPI usually comes from the
			// temporary source in GetElementPixelSize.
			Size size = GetElementPixelSize (frameworkElement);

			// A PresentationSource exists only after the element is connected to a window, so the
			// hook is attached on Loaded. If the source is not an HwndSource, no hook is added.
			FrameworkElement.Loaded += delegate (object sender, RoutedEventArgs e) {
				var parent = PresentationSource.FromVisual (FrameworkElement) as HwndSource;
				if (parent == null)
					return;
				parent.AddHook (HookProc);
			};
			this.SizeChanged += delegate (object sender, EventArgs e) {
				this.Refresh ();
			};
			this.VisibleChanged += delegate (object sender, EventArgs e) {
				if (this.Visible)
					this.Refresh (); // Update layout and size when the form is showen
			};

			Child = FrameworkElement;
			if (viewModel != null)
				ViewModel = viewModel;
			// The casts truncate, so 150.7 device pixels becomes a width of 150.
			this.Width = (int)size.Width;
			this.Height = (int)size.Height;

			Localization.LocalizeUiElement (frameworkElement, string.Empty, frameworkElement); 
		}

		protected override System.Windows.Forms.CreateParams CreateParams
		{
			get
			{
				System.Windows.Forms.CreateParams cp = base.CreateParams;
				// This lets dialog Tab navigation move into the child windows of this control
				// instead of skipping it as one stop.
				cp.ExStyle |= 0x00010000; // Turn on WS_EX_CONTROLPARENT
				return cp;
			}
		}
	
		/// <summary>
		/// Get the pixel size of the current element
		/// </summary>
		/// <param name="element">The element being measured</param>
		/// <returns>The size of the elemenet in pixels</returns>
		public static Size GetElementPixelSize (UIElement element)
		{
			// Identity is kept when no composition target is found, so sizes then pass through at
			// 1:1.
			Matrix matrix = System.Windows.Media.Matrix.Identity;

			// getting the composition target uses a lazy singleton pattern
			// if it exists it will be set, but until the visual is visible
			// it will be null. So, first try and just get the visual's 
			// PresentationSource.
			var source = PresentationSource.FromVisual (element);
			if(source != null && source.CompositionTarget != null)
				matrix = source.CompositionTarget.TransformToDevice;
			else
			using (var tmpsrc = new HwndSource (new HwndSourceParameters()))
			{
				// if the visual isn't visible yet, we need to force it
				// to become active so that we can get its presentationsource
				// this elevates the security of my control as well, since
				// the hwndsource is created internally
				if (tmpsrc.CompositionTarget != null)
					matrix = tmpsrc.CompositionTarget.TransformToDevice;
			}

			// A zero DesiredSize is taken to mean "never measured". An infinite constraint yields
			// the element's natural size. An element whose natural size really is 0x0 is measured
			// again on every call.
			if (element.DesiredSize == new Size ())
			{
				element.Measure (new Size (double.PositiveInfinity, double.PositiveInfinity));
			}

			// The Vector cast drops any translation in the matrix. At 144 DPI the transform scales
			// by 1.5, so 200x100 becomes 300x150 pixels.
			return (Size)matrix.Transform ((Vector)element.DesiredSize);

		}

		/// <summary>
		/// Get the FrameworkElement assigned to this control
		/// </summary>
		public FrameworkElement FrameworkElement { get; private set; }

		/// <summary>
		/// Get the ViewModel attached to the FrameworkElement
		/// </summary>
		public INotifyPropertyChanged ViewModel
		{
			// Returns null when the DataContext does not implement INotifyPropertyChanged.
			get { return FrameworkElement.DataContext as INotifyPropertyChanged; }
			set
			{
				// This is a reference comparison, and it skips the Refresh when the same object is
				// assigned again.
				if (ViewModel == value)
					return;
				
				FrameworkElement.DataContext = value;
				this.Refresh ();
			}
		}

		protected virtual System.IntPtr HookProc (System.IntPtr hwnd, int message, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
		{
			// WM_GETDLGCODE
			if (message == 0x87)
			{
				// specify we want input & that we'll take care of any key + combination
				handled = true;
				// These dialog codes tell the dialog manager to pass arrows, Tab and Enter to the
				// WPF content instead of using them for navigation.
				return new System.IntPtr (0x0001 | 0x0004 | 0x0008);
			}

			return System.IntPtr.Zero;
		}


		/// <summary>
		/// Scale a wpf measurement value to the native device units
		/// </summary>
		/// <param name="value">Wpf measurement to be scaled</param>
		/// <param name="toPixel">
		/// If true convert from wpf DPI to device DPI.
		/// If false convert from device DPI to wpf DPI
		/// </param>
		/// <returns>The value converted to the native device DPI</returns>
		double ScaleWpfValue(double value, bool toPixel, bool useXScale)
		{
			return ScaleWpfValue(this, value, toPixel, useXScale);
		}

		public static double ScaleWpfValue(System.Windows.Forms.Control control, double value, bool toPixel, bool useXScale)
		{
			// An unset WPF Width or Height is NaN, and it maps to 0 here.
			if (Double.IsNaN(value))
				return 0.0;
			
			double dpiX, dpiY;
			using (Graphics graphics = control.CreateGraphics())
			{
				dpiX = graphics.DpiX;
				dpiY = graphics.DpiY;
			}
			double dpi = (useXScale) ? dpiX : dpiY; // determines which screen axis is going to be used for the measurements
			const double dpiMeasurementDefault = 1.0 / 96.0; // 96 is the WPF measurement DPI
			// multiply or divide by the ratio between the default device DPI & the actual device IPD to get the correct value
			return toPixel ? value * (dpiMeasurementDefault * dpi) : value / (dpiMeasurementDefault * dpi);
		}
	}
}
