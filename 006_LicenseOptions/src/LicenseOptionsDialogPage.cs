/*
 * Registers the WinForms licenses page under the key "Licenses" with a localized title, and hands
 * out the one list control created with the page.
 */
using System.Windows.Forms;
using Rhino.UI;

namespace LicenseOptions
{
  class LicenseOptionsDialogPage : OptionsDialogPage
  {
    public LicenseOptionsDialogPage() : base("Licenses") { }

    public override string LocalPageTitle
    {
      get
      {        
        return Localization.LocalizeString("Licenses", 7);
      }
    }

    LicenseOptionsPageControl m_page_control = new LicenseOptionsPageControl();

    public override Control PageControl
    {
      get { return m_page_control; }
    }
  }
}
