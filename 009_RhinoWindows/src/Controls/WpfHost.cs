using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using Control = System.Windows.Forms.Control;
using System.ComponentModel;

namespace RhinoWindows.Controls
{
	/// <summary>
	/// Hosts the element in its own child HwndSource, which is created in OnCreateControl once this
	/// control has a handle.
	/// </summary>
	public class WpfHost : Control
	{
		private HwndSource m_hwnd_source;

		public WpfHost (FrameworkElement frameworkElement, INotifyPropertyChanged viewModel)
		{
			FrameworkElement = frameworkElement;
			ViewModel = viewModel;
		}

		protected override void OnCreateControl ()
		{
			base.OnCreateControl ();

			var frameworkElement = FrameworkElement; // Eto wraps and renames this property, so minimize the impact it has

			if (frameworkElement == null)
				throw new NullReferenceException("FrameworkElement must return a value.");

			// Create a new HwndSource to host our WPF control
			var parameters = new HwndSourceParameters("WPF Host Container", Width, Height);
			// As a visible child of Handle, the source window moves and clips with this control.
			parameters.WindowStyle = 0x40000000 | 0x10000000; // WS_CHILD | WS_VISIBLE
			parameters.SetPosition(0, 0);
			parameters.ParentWindow = Handle;
			parameters.HwndSourceHook = HookProc;
			m_hwnd_source = new HwndSource(parameters);
			// The source window follows the element's size instead of the size passed in the
			// parameters.
			m_hwnd_source.SizeToContent = SizeToContent.WidthAndHeight;

			// Set our control as the root of that source, and assign a binding context to it if we have one.
			if (ViewModel != null)
				frameworkElement.DataContext = ViewModel;

			m_hwnd_source.RootVisual = frameworkElement;

			// Set this control to the same size as the hosted control, using the widest between the actual size,
			// minimum size, or render size (non-zero) of the hosted control to set our size. If we didn't do this,
			// we could easily end up with a size smaller than our hosted control that caused it to be clipped.

			// standard validation of size.... 
			// - if rendering is zero, then take it's actual size, then try it's minimum width
			var size = ScaleWpfValue(frameworkElement.RenderSize.Width, true, true);
			// Values under 1 pixel count as unset. The chain falls back from RenderSize to
			// ActualWidth, and then to the larger of Width and MinWidth.
			if (size < 1)
				size = ScaleWpfValue(frameworkElement.ActualWidth, true, true);
			if (size < 1)
				size = ScaleWpfValue(Math.Max(frameworkElement.Width, frameworkElement.MinWidth), true, true);
			
			var height = ScaleWpfValue(frameworkElement.RenderSize.Height, true, false); // have to set control height to compensate for the app's non-client area height...
			if (height < 1)
				height = ScaleWpfValue(frameworkElement.ActualHeight, true, false); // have to set control height to compensate for the app's non-client area height...
			if (height < 1)
				height = ScaleWpfValue(Math.Max(frameworkElement.Height, frameworkElement.MinHeight), true, false); // have to set control height to compensate for the app's non-client area height...
			// Only the vertical margins are added; the width gets no margin allowance.
			height += ScaleWpfValue(frameworkElement.Margin.Top + frameworkElement.Margin.Bottom, true, false); // since Dialogs are almost never resizeable, protect the bottom of the WPF control as well....

			Width = (int)size;
			Height = (int)height;

			// Parent background color is cloned to the WPF control so both match.
			// If the control's background wasn't set (like commong), then the colors don't match making almost
			// every control offset from the edges of it's parent. This results in traditional clipping that
			// makes the control appear too large for it's parent.
			if (m_hwnd_source.CompositionTarget != null)
			{
				var color = this.BackColor;
				m_hwnd_source.CompositionTarget.BackgroundColor = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
			}
		}

		protected override void Dispose (bool disposing)
		{
			// The source is disposed only on explicit disposal, never on the finalizer path, and
			// it is nulled so a second call does nothing.
			base.Dispose (disposing);

			if (!disposing)
				return;

			if (m_hwnd_source == null)
				return;

			m_hwnd_source.Dispose();
			m_hwnd_source = null;
		}
		protected override void OnSizeChanged (EventArgs e)
		{
			base.OnSizeChanged (e);

			// A zero-sized control, or one whose source is not created yet, leaves the element's
			// size untouched.
			if (Width < 1 || Height < 1)
				return;

			if (FrameworkElement == null)
				return;

			if (m_hwnd_source == null)
				return;

			// Resize child control to match new size
			FrameworkElement.Width = ScaleWpfValue(ClientRectangle.Width, false, true) - FrameworkElement.Margin.Right;
			FrameworkElement.Height = ScaleWpfValue(ClientRectangle.Height, false, false);
		}

		protected override void OnBackColorChanged (EventArgs e)
		{
			base.OnBackColorChanged (e);
			if (m_hwnd_source == null)
				return;

			if (m_hwnd_source.CompositionTarget == null)
				return;

			m_hwnd_source.CompositionTarget.BackgroundColor = System.Windows.Media.Color.FromArgb(this.BackColor.A, this.BackColor.R, this.BackColor.G, this.BackColor.B);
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
			return WpfElementHost.ScaleWpfValue(this, value, toPixel, useXScale);
		}

		/// <summary>
		/// Returns the same dialog codes as WpfElementHost, so keys reach the hosted content.
		/// </summary>
		protected virtual System.IntPtr HookProc (System.IntPtr hwnd, int message, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
		{
			// WM_GETDLGCODE
			if (message == 0x87) {
				// specify we want input & that we'll take care of any key + combination
				handled = true;
				return new System.IntPtr (0x0001 | 0x0004 | 0x0008);
			}

			return System.IntPtr.Zero;
		}

		public FrameworkElement FrameworkElement { get; private set; }

		public INotifyPropertyChanged ViewModel
		{
			get { return FrameworkElement.DataContext as INotifyPropertyChanged; }
			set
			{
				if (ViewModel == value)
					return;
				
				FrameworkElement.DataContext = value;
				Refresh ();
			}
		}

	}
}
