/*
 * Shows a one-time notice about usage statistics with a checkbox. The choice is written to the
 * current user's registry when the dialog closes. While it is shown, the splash is told a child
 * dialog is up.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Rhino.UI;

namespace RhinoSplash
{
  /// <summary>Tells, once, that anonymous usage statistics are sent, with a way to turn them off.</summary>
  class UsageStatsEnabledDialog : OneTimeDialog
  {
    readonly CheckBox m_send = new CheckBox();

    public UsageStatsEnabledDialog()
    {
      Text = Localization.LocalizeString("Usage Statistics", 130);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = MinimizeBox = ShowInTaskbar = false;
      ClientSize = new Size(360, 150);
      var text = new Label
      {
        Text = Localization.LocalizeString("Anonymous usage statistics and error reports are sent to help improve the product. No model data is sent.", 131),
        Location = new Point(12, 12), Size = new Size(336, 48)
      };
      m_send.Text = Localization.LocalizeString("Send usage statistics", 132);
      // Sending starts on, so the user must untick the box to turn it off.
      m_send.Checked = true;
      m_send.Location = new Point(12, 68);
      m_send.Size = new Size(336, 24);
      // DialogResult OK makes the button close the dialog without a handler. AcceptButton does the
      // same for Enter.
      var ok = new Button { Text = Localization.LocalizeString("OK", 133), DialogResult = DialogResult.OK, Location = new Point(273, 112), Size = new Size(75, 26) };
      AcceptButton = ok;
      Controls.AddRange(new Control[] { text, m_send, ok });
    }

    protected override void OnShown(EventArgs e)
    {
      // The splash must not fade away underneath the dialog.
      SplashController.ChildDialogVisible = true;
      base.OnShown(e);
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      // The value SolbeLor.Analytics reads before it writes an event.
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\TelteRa\\TelteRaUpdate"))
        key.SetValue("Enabled", m_send.Checked ? "Yes" : "No");
      // Cleared only after the registry write, so the splash stays while the choice is saved.
      SplashController.ChildDialogVisible = false;
      base.OnFormClosed(e);
    }
  }
}
