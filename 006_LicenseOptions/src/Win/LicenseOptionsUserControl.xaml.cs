/*
 * Code-behind for a WPF user control; its constructor only loads the control's markup through
 * InitializeComponent and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;
using LicenseOptions.ViewModels;
using Rhino.UI;

namespace LicenseOptions.Win
{
    /// <summary>
    /// Interaction logic for LicenseOptionsUserControl.xaml
    /// </summary>
    public partial class LicenseOptionsUserControl : UserControl
    {
        public LicenseOptionsUserControl()
        {
            InitializeComponent();
        }

    }
}
