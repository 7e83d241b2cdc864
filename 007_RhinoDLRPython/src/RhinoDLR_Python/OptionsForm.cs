/*
 * Lets the user edit the module search paths in a list. The list is applied only on OK, both to
 * the plug-in and to the shared Python engine.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace RhinoDLR_Python
{
  /// <summary>Edits the plug-in's module search paths.</summary>
  class OptionsForm : Form
  {
    readonly ListBox m_paths = new ListBox { Dock = DockStyle.Fill };

    OptionsForm()
    {
      Text = "Python Options";
      StartPosition = FormStartPosition.CenterParent;
      ShowInTaskbar = false;
      ClientSize = new System.Drawing.Size(420, 220);
      // Starts from the plug-in's current paths; until OK, edits change only this list.
      m_paths.Items.AddRange(IronPythonPlugIn.thePlugIn.SearchPaths);
      var add = new Button { Text = "Add...", Dock = DockStyle.Left };
      var remove = new Button { Text = "Remove", Dock = DockStyle.Left };
      var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
      var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
      add.Click += (s, e) =>
      {
        using (var dlg = new FolderBrowserDialog())
          if (dlg.ShowDialog(this) == DialogResult.OK)
            m_paths.Items.Add(dlg.SelectedPath);
      };
      // Does nothing while no entry is selected.
      remove.Click += (s, e) => { if (m_paths.SelectedIndex >= 0) m_paths.Items.RemoveAt(m_paths.SelectedIndex); };
      var buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
      // The last added control docks first, so Add and Remove sit at the left, Cancel at the right
      // edge and OK beside it.
      buttons.Controls.AddRange(new Control[] { ok, cancel, remove, add });
      Controls.Add(m_paths);
      Controls.Add(new Label { Text = "Module search paths:", Dock = DockStyle.Top });
      Controls.Add(buttons);
      AcceptButton = ok;
      CancelButton = cancel;
    }

    public static DialogResult ShowOptionsDialog(IWin32Window owner)
    {
      using (var form = new OptionsForm())
      {
        DialogResult rc = form.ShowDialog(owner);
        if (rc == DialogResult.OK)
        {
          // The list's order becomes the path order. Host.SetSearchPaths keeps the engine's own
          // folders first, then adds each non-empty path once.
          IronPythonPlugIn.thePlugIn.SearchPaths = form.m_paths.Items.Cast<string>().ToArray();
          RhinoPython.Host.SetSearchPaths(IronPythonPlugIn.thePlugIn.SearchPaths);
        }
        return rc;
      }
    }
  }
}
