/*
 * A TreeView that swallows the background-erase message before default handling, so the control is
 * not cleared to its background between repaints. Everything else is the standard component
 * container and its disposal.
 */
using System.Windows.Forms;
using System.ComponentModel;

namespace RhinoDLR_Python.Controls
{
  class FlickerFreeTreeView : TreeView
  {
    public FlickerFreeTreeView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// The message is rewritten to 0 rather than dropped, so the base handler still runs but does
    /// no erase.
    /// </summary>
    protected override void WndProc(ref Message msg)
    {
      // http://support.microsoft.com/kb/814858
      if (0x0014 == msg.Msg)
        msg.Msg = 0; // avoid WM_ERASEBKGND
      base.WndProc(ref msg);
    }


    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private System.ComponentModel.IContainer components = null;

    #region Component Designer generated code

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }

    #endregion
  }
}
