/*
 * Lists an exception and every inner exception, outermost first, each as message, target method
 * and stack trace, in the form's text box.
 */
using System;

namespace RhinoSplash
{
  using System;
  using System.Text;
  using System.Windows.Forms;

  internal partial class ExceptionForm : Form
  {
    public ExceptionForm(Exception ex)
    {
      InitializeComponent();

      Exception e = ex;

      StringBuilder sb = new StringBuilder();

      while (e != null)
      {
        sb.Append(e.Message).Append("\r\n");
        sb.Append(e.TargetSite).Append("\r\n\r\n");
        sb.Append(e.StackTrace).Append("\r\n");

        e = e.InnerException;

        // The header is added only when another exception follows, so none trails the last entry.
        if (e != null)
          sb.Append("\r\n\r\n").Append("Inner Exception:\r\n");
      }

      textBox1.Text = sb.ToString();
      // Leaves the caret at the start with nothing selected.
      textBox1.Select(0, 0);
    }

    private void ExceptionForm_Load(object sender, EventArgs e)
    {
      Rhino.UI.Localization.LocalizeForm(this);
    }
  }
}
