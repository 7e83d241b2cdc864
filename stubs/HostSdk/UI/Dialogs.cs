// Stand-in of the host's dialogs: a plain WinForms message box.
using System.Windows.Forms;

namespace Rhino.UI
{
  public static class Dialogs
  {
    public static DialogResult ShowMessageBox(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
      return MessageBox.Show(message, title, buttons, icon);
    }
  }
}
