using System;

namespace RhinoSplash
{
  // 008's exception window, compiled into this plug-in too: the window of a script's error when
  // the editor is not open.
  partial class ExceptionForm
  {
    public static void ShowException(Exception ex)
    {
      new ExceptionForm(ex).Show(Rhino.RhinoApp.MainWindow());
    }
  }
}
