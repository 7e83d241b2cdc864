/*
 * WinForms page that lists every license status as a LicenseListBoxItem and lets the user convert,
 * check in or check out the selected licenses. The constructor fills the list once.
 * OnCreateControl then subscribes to the list's SelectedItemsChanged and runs the handler once to
 * set the buttons. Each button handler calls LicenseUtils for every eligible row and changes that
 * row's license type only when the call succeeds. It then recomputes the buttons and repaints,
 * because changing a type raises no selection event.
 */
using System;
using System.Windows.Forms;
using Rhino.PlugIns;
using Rhino.UI;

namespace LicenseOptions
{
  partial class LicenseOptionsPageControl : UserControl
  {
    public LicenseOptionsPageControl()
    {
      InitializeComponent();
      DoubleBuffered = true;

      // Drops the placeholder items the designer loads from resources before the real rows are
      // added.
      m_licenseListBox.Items.Clear();

      var status_array = LicenseUtils.GetLicenseStatus();
      // With no status array the list simply stays empty.
      if(null == status_array)
      { 
        return;
      }

      for (var i = 0; i < status_array.Length; i++)
        m_licenseListBox.Items.Add(new LicenseListBoxItem(status_array[i]));
      
    }
    
    #region event handlers

    protected override void OnCreateControl()
    {
      base.OnCreateControl();

      if (!AdminUtils.RunningAsAdministrator())
      {
        AdminUtils.AddShieldToButton(m_btn_convert);
      }

      m_licenseListBox.SelectedItemsChanged += OnSelectedItemsChanged;
      // Called directly once so the buttons match the selection before any change happens.
      OnSelectedItemsChanged(this, EventArgs.Empty);
    }

    protected override void OnLoad(EventArgs e)
    {
      Localization.LocalizeForm(this);
    }

    /// <summary>
    /// Convert needs exactly one selected row and a standalone license. The check-in button follows
    /// any selected NetworkCheckedOut row, and the check-out button follows any selected
    /// NetworkLoanedOut row.
    /// </summary>
    void OnSelectedItemsChanged(object sender, EventArgs e)
    {
      var unlicensed = false;
      var checked_in = false;
      var checked_out = false;

      foreach (var item in m_licenseListBox.SelectedItems)
      {
        // A direct cast: every row added by this control is a LicenseListBoxItem.
        var license_item = ((LicenseListBoxItem) item);

        switch (license_item.LicenseStatus.LicenseType)
        {
          case LicenseType.Standalone:
            unlicensed = true;
            break;
          case LicenseType.NetworkLoanedOut:
            checked_out = true;
            break;
          case LicenseType.NetworkCheckedOut:
            checked_in = true;
            break;
        }
      }

      m_btn_convert.Enabled = false;
      m_btn_checkin.Enabled = false;
      m_btn_checkout.Enabled = false;

      // Example: with a Standalone row and a NetworkLoanedOut row selected, Convert stays off (two
      // rows) but Check Out turns on.
      if (m_licenseListBox.SelectedItems.Count == 1)
      {
        if(unlicensed)
          m_btn_convert.Enabled = true;
      }

      if (checked_in)
        m_btn_checkin.Enabled = true;

      if (checked_out)
        m_btn_checkout.Enabled = true;
    }

    /// <summary>
    /// Only standalone rows are converted. If ConvertLicense returns false, the row keeps its
    /// state; otherwise it becomes NetworkLoanedOut. Afterwards the buttons are recomputed and the list is
    /// repainted.
    /// </summary>
    void OnClickConvert(object sender, EventArgs e)
    {      
      foreach (var item in m_licenseListBox.SelectedItems)
      {
        var license_list_item = item as LicenseListBoxItem;
        // Rows that are not items, and rows that are not standalone, are skipped. A successful
        // conversion makes the row eligible for Check Out on the recompute below.
        if (null != license_list_item && LicenseType.Standalone == license_list_item.LicenseStatus.LicenseType)
        {
          if (!LicenseUtils.ConvertLicense(license_list_item.LicenseStatus.ProductId))
            continue;

          license_list_item.LicenseStatus.LicenseType = LicenseType.NetworkLoanedOut;
        }
      }

      // Row types changed without a selection change, so the buttons are recomputed by hand.
      // Invalidate then redraws each row's state dot and third line.
      OnSelectedItemsChanged(sender, e);

      m_licenseListBox.Invalidate();
    }

    void OnClickCheckin(object sender, EventArgs e)
    {
      foreach (var item in m_licenseListBox.SelectedItems)
      {
        var license_list_item = item as LicenseListBoxItem;
        if (null != license_list_item)
        {
          switch (license_list_item.LicenseStatus.LicenseType)
          {
            case LicenseType.NetworkCheckedOut:
              // On failure the row stays NetworkCheckedOut. On success it returns to
              // NetworkLoanedOut, which enables Check Out instead.
              if (!LicenseUtils.CheckInLicense(license_list_item.LicenseStatus.ProductId))
                continue;

              license_list_item.LicenseStatus.LicenseType = LicenseType.NetworkLoanedOut;
              break;
          }
        }
      }

      OnSelectedItemsChanged(sender, e);

      m_licenseListBox.Invalidate();
    }

    void OnClickCheckout(object sender, EventArgs e)
    {
      foreach (var item in m_licenseListBox.SelectedItems)
      {
        var license_list_item = item as LicenseListBoxItem;
        if (null != license_list_item)
        {
          switch (license_list_item.LicenseStatus.LicenseType)
          {
            case LicenseType.NetworkLoanedOut:
              // On success a NetworkLoanedOut row becomes NetworkCheckedOut, the reverse of
              // check-in. On failure it is left as it was.
              if (!LicenseUtils.CheckOutLicense(license_list_item.LicenseStatus.ProductId))
                continue;

              license_list_item.LicenseStatus.LicenseType = LicenseType.NetworkCheckedOut;
              break;
          }
        }
      }

      OnSelectedItemsChanged(sender, e);

      m_licenseListBox.Invalidate();
    }

    /// <summary>
    /// Changes the row state locally to Network; no LicenseUtils call is made, and standalone rows
    /// are left alone.
    /// </summary>
    void OnClickNone(object sender, EventArgs e)
    {
      foreach (var item in m_licenseListBox.SelectedItems)
      {
        var license_list_item = item as LicenseListBoxItem;
        if (null != license_list_item)
        {
          if (LicenseType.Standalone != license_list_item.LicenseStatus.LicenseType)
            license_list_item.LicenseStatus.LicenseType = LicenseType.Network;
        }          
      }

      OnSelectedItemsChanged(sender, e);

      m_licenseListBox.Invalidate();
    }

    private void LicenseOptionsPageControl_Load(object sender, EventArgs e)
    {
      Localization.LocalizeForm(this);
    }

    #endregion
  }
}
