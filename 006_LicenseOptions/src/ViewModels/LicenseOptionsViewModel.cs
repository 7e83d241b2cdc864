/*
 * View model for the WPF page: it exposes the license collection, three button-enabled flags, the
 * shield image and its visibility, and three commands. LicenseCollection is created on first read.
 * It must be read before ForceSelectionChanged or any command handler runs, because those use the
 * backing field directly. Selection changes arrive from the collection through OnSelectionChanged,
 * which recomputes all three flags. Each command handler forwards the click to every selected
 * License and then recomputes the flags the same way.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Rhino.ViewModels;
using RhinoWindows.Input;

namespace LicenseOptions.ViewModels
{

    class LicenseOptionsViewModel : ViewModelBase
    {
      public LicenseOptionsViewModel()
      {
        CheckInClickedCommand = new DelegateCommand(CheckInClicked, null);
        CheckOutClickedCommand = new DelegateCommand(CheckOutClicked, null);
        ConvertClickedCommand = new DelegateCommand(ConvertClicked, null);
      }

      /// <summary>
      /// Built lazily on first read; the collection's constructor queries LicenseUtils once.
      /// </summary>
      public LicenseCollection LicenseCollection { get { return m_licenses ?? (m_licenses = new LicenseCollection(this)); } }

      #region private variables

      LicenseCollection m_licenses;

      bool m_check_in_button_is_enabled;
      bool m_check_out_button_is_enabled;
      bool m_convert_button_is_enabled;

      #endregion

      #region public interface

      public bool CheckInButtonIsEnabled
      {
        get { return m_check_in_button_is_enabled; }
        set { SetProperty(() => CheckInButtonIsEnabled, value, ref m_check_in_button_is_enabled); }
      }

      public bool CheckOutButtonIsEnabled
      {
        get { return m_check_out_button_is_enabled; }
        set { SetProperty(() => CheckOutButtonIsEnabled, value, ref m_check_out_button_is_enabled); }
      }

      public bool ConvertButtonIsEnabled
      {
        get { return m_convert_button_is_enabled; }
        set { SetProperty(() => ConvertButtonIsEnabled, value, ref m_convert_button_is_enabled); }
      }

      public string ButtonShieldVisibility
      {
        get
        {
          // Returns WPF Visibility names as strings, hiding the shield when the process already
          // runs as administrator.
          return AdminUtils.RunningAsAdministrator() ? "Collapsed" : "Visible";
        }
      }

      public BitmapSource ButtonShieldImage
      {
        get
        {
          var size_options = BitmapSizeOptions.FromWidthAndHeight(16, 16);
          // A new 16 by 16 bitmap is made from the system shield icon on every read.
          var bitmap_source = Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Shield.Handle, Int32Rect.Empty, size_options);
          return bitmap_source;
        }
      }
      #endregion

      public void ForceSelectionChanged()
      {
        // Recomputes the flags for the current selection without any selection change; m_licenses
        // must already exist.
        var selected = m_licenses.SelectedLicenses;
        OnSelectionChanged(selected);
      }

      public void OnSelectionChanged(List<License> selected)
      {
        var unlicensed = false;
        var checked_in = false;
        var checked_out = false;

        foreach (var license in selected)
        {
          // Evaluation licenses enable nothing, yet they still count towards selected.Count, so a
          // single selected evaluation license leaves Convert off.
          if (license.IsEvaluation)
          {
            continue;
          }

          switch (license.LicenseStatus.LicenseType)
          {
            case Rhino.PlugIns.LicenseType.Standalone:
              unlicensed = true;
              break;
            case Rhino.PlugIns.LicenseType.NetworkCheckedOut:
              checked_in = true;
              break;
            case Rhino.PlugIns.LicenseType.NetworkLoanedOut:
              checked_out = true;
              break;
          }
        }

        // Convert requires exactly one selected license that is standalone or NetworkLoanedOut.
        ConvertButtonIsEnabled = (selected.Count == 1) && (unlicensed || checked_out);
        // Example: with one NetworkCheckedOut and one NetworkLoanedOut license selected, Check In
        // and Check Out are enabled but Convert is not.
        CheckInButtonIsEnabled = checked_in;
        CheckOutButtonIsEnabled = checked_out;
      }

      #region Commands

      public ICommand CheckInClickedCommand { get; private set; }

      public ICommand CheckOutClickedCommand{ get; private set;}

      public ICommand ConvertClickedCommand { get; private set; }

      #endregion
      
      #region command handlers

      public void CheckInClicked() 
      {
        var selected = m_licenses.SelectedLicenses;
        foreach (var license in selected)
        {
          if (license != null)
          {
            license.CheckInClicked();
          }
        }   
   
        // The License calls may change license types, so the flags are recomputed over the same
        // selection.
        OnSelectionChanged(selected);
      }

      public void CheckOutClicked() 
      {
        var selected = m_licenses.SelectedLicenses; 
        foreach (var license in selected)
        {
          if (license != null)
          {
            license.CheckOutClicked();
          }
        }   

        OnSelectionChanged(selected);
      }

      public void ConvertClicked() 
      { 
        var selected = m_licenses.SelectedLicenses;
        foreach (var license in selected)
        {
          if (license != null)
          {
            license.ConvertClicked();
          }
        }   
        
        OnSelectionChanged(selected);
      }

      #endregion
    }



}
