/*
 * Asks for a new script's optional file name in a modal dialog. The answer comes back as
 * NewScriptUserInterfaceArgs with an empty script text.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ScriptEditor.Model;

namespace RhinoDLR_Python
{
  /// <summary>Asks for a new script: an optional file name.</summary>
  class FileNewForm : Form
  {
    readonly TextBox m_file_name = new TextBox { Dock = DockStyle.Top };

    FileNewForm()
    {
      Text = "New Script";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      MinimizeBox = MaximizeBox = ShowInTaskbar = false;
      ClientSize = new System.Drawing.Size(360, 90);
      var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
      var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
      var buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
      buttons.Controls.AddRange(new Control[] { ok, cancel });
      Controls.Add(m_file_name);
      // Docking runs from the last added control inward, so this label sits above the text box and
      // the buttons stay at the bottom.
      Controls.Add(new Label { Text = "File name (optional):", Dock = DockStyle.Top });
      Controls.Add(buttons);
      AcceptButton = ok;
      CancelButton = cancel;
    }

    public static NewScriptUserInterfaceArgs ShowFileNewDialog()
    {
      using (var form = new FileNewForm())
      {
        var args = new NewScriptUserInterfaceArgs { Script = "" };
        // CreateScript is true only when the dialog ends with OK; the name below is read either
        // way.
        args.CreateScript = form.ShowDialog(Rhino.RhinoApp.MainWindow()) == DialogResult.OK;
        string name = form.m_file_name.Text.Trim();
        if (name.Length > 0)
          args.FileName = Path.GetFullPath(name.EndsWith(".py", StringComparison.OrdinalIgnoreCase) ? name : name + ".py");
        return args;
      }
    }
  }
}
