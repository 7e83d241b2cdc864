/*
 * WPF variant of the licenses page. On first access, PageControl builds the WPF user control and
 * wraps it in a WpfElementHost together with its data context, cast to INotifyPropertyChanged
 * (null if it does not implement it). Later calls return that same host.
 */
using System.ComponentModel;
using System.Windows.Forms;
using LicenseOptions.Win;
using LicenseOptions.ViewModels;
using RhinoWindows.Controls;
using Rhino.UI;

namespace LicenseOptions
{
  class LicenseOptionsWpfDialogPage : OptionsDialogPage
  {
    public LicenseOptionsWpfDialogPage() : base("Licenses") { }

    public override string LocalPageTitle
    {
      get
      {
        return Localization.LocalizeString("Licenses", 8);
      }
    }

    WpfElementHost m_page_control;

    public override Control PageControl
    {
      get
      {
        if (null == m_page_control)
        {
          var control = new LicenseOptionsUserControl();
          m_page_control = new WpfElementHost(control, control.DataContext as INotifyPropertyChanged);
        }

        return m_page_control;
      }
    }
  }
}
