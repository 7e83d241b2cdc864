/*
 * Lets the user pick a color from anywhere on screen with an eyedropper. GetColor opens a modal,
 * nearly invisible topmost window over the whole virtual desktop. While it is open, each mouse
 * move copies the pixel under the cursor into Color. A click takes a last sample and closes the
 * window. Any key also closes it, and Escape restores the color held before the call. Color raises
 * ColorChanged on each real change, so listeners can preview the pick as it happens.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using Cursors = System.Windows.Input.Cursors;
using Image = System.Drawing.Image;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using RhinoWindows.Properties;

namespace RhinoWindows.Controls
{
  public class GetColorFromScreen
  {
    #region private fields
    private Color _color = Colors.Black;
    #endregion

    public Color GetColor()
    {
      // Alpha 1 rather than 0 keeps the layered window hit-testable, so it gets mouse input over
      // every monitor while staying visually transparent.
      var captureWindow = new Window
      {
        WindowStyle = WindowStyle.None,
        Title = string.Empty,
        ShowInTaskbar = false,
        AllowsTransparency = true,
        Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0)),
        Topmost = true,
        Left = SystemParameters.VirtualScreenLeft,
        Top = SystemParameters.VirtualScreenTop,
        Width = SystemParameters.VirtualScreenWidth,
        Height = SystemParameters.VirtualScreenHeight,
        Cursor = WindowCursor
      };
      // One 1x1 bitmap and its Graphics are reused for every sample and disposed only after the
      // dialog returns.
      using (var screenBitmap = new Bitmap(1, 1, PixelFormat.Format32bppArgb))
      {
        using (var bitmapGraphics = Graphics.FromImage(screenBitmap))
        {
          // Saved before the dialog opens so Escape can undo colors already set by mouse moves.
          var oldColor = Color;
          // Capturing the mouse once loaded routes all mouse events to this window.
          captureWindow.Loaded += (sender, args) => { captureWindow.CaptureMouse(); };
          captureWindow.KeyDown += (sender, args) =>
          {
            captureWindow.Close();
            if (args.Key == Key.Escape)
            {
              Color = oldColor;
            }
          };
          captureWindow.MouseMove += (sender, args) => UpdateColor(captureWindow, args, screenBitmap, bitmapGraphics);
          captureWindow.MouseDown += (sender, args) =>
          {
            UpdateColor(captureWindow, args, screenBitmap, bitmapGraphics);
            captureWindow.Close();
          };
          captureWindow.ShowDialog();

          return Color;
        }
      }
    }

    #region events

    public event EventHandler ColorChanged;

    #endregion

    #region public properties

    public Color Color
    {
      get { return _color; }
      set
      {
        // Equal values return early, so hovering over same-colored pixels raises no event.
        if (value == _color)
          return;
        _color = value;
        if (ColorChanged == null)
          return;
        ColorChanged(this, EventArgs.Empty);
      }
    }

    #endregion

    #region private properties

    private static Cursor WindowCursor
    {
      get
      {
        // Loaded from the embedded dropper resource on first use and shared by every instance.
        if (_cursor == null)
        {
          var stream = new MemoryStream(Resources.dropper);
          _cursor = new Cursor(stream);
        }

        return _cursor;
      }
    }

    #endregion

    #region private static fields
    private static Cursor _cursor;
    #endregion

    #region private methods

    private void UpdateColor(UIElement captureWindow, MouseEventArgs e, Bitmap screenBitmap, Graphics graphics)
    {
      var relativePoint = e.GetPosition(captureWindow);
      // PointToScreen gives physical screen pixels, which CopyFromScreen expects; the coordinates
      // are truncated to whole pixels.
      var point = captureWindow.PointToScreen(relativePoint);
      graphics.CopyFromScreen((int)point.X, (int)point.Y, 0, 0, screenBitmap.Size);
      var pixelColor = screenBitmap.GetPixel(0, 0);
      Color = Color.FromArgb(pixelColor.A, pixelColor.R, pixelColor.G, pixelColor.B);
    }

    #endregion
  }
}
