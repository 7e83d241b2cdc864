/*
 * Tells whether the process runs as administrator and marks a button that needs elevation.
 */
using System.Drawing;
using System.Security.Principal;
using System.Windows.Forms;

namespace LicenseOptions
{
  internal static class AdminUtils
  {
    public static bool RunningAsAdministrator()
    {
      // Under UAC an administrator's unelevated token fails this check, so only an elevated
      // process passes.
      return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
    }

    /// <summary>Shows the elevation shield before the button's text.</summary>
    public static void AddShieldToButton(Button button)
    {
      button.Image = new Bitmap(SystemIcons.Shield.ToBitmap(), 16, 16);
      button.TextImageRelation = TextImageRelation.ImageBeforeText;
    }
  }
}
