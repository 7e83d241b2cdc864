/*
 * Shows the licence options page of the plug-in and drives its list and buttons. ShowLicensesPage
 * replaces the host's licence list with four entries, one for each licence type. It then creates
 * the plug-in, takes its single options page, shows it in a form and pumps messages once so the
 * list is filled. The tests check which buttons each selection enables, and that convert and
 * check-in leave every licence type as it was.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Rhino.PlugIns;
using Xunit;

namespace Tests
{
  public class LicenseOptionsTests
  {
    static LicenseStatus Status(string title, LicenseType type)
    {
      // Each title also forms the serial number and names its licence type, so the list order can
      // be checked by title.
      return new LicenseStatus { ProductId = Guid.NewGuid(), LicenseTitle = title, SerialNumber = title + "-1", LicenseType = type, BuildType = LicenseBuildType.Release };
    }

    /// <summary>The host's part: its licence list, the plug-in created, its page shown in an Options window.</summary>
    static Form ShowLicensesPage(out Control page)
    {
      // The list is cleared first, so the page shows exactly these four entries in this order.
      LicenseUtils.Licenses.Clear();
      LicenseUtils.Licenses.AddRange(new[] { Status("Standalone", LicenseType.Standalone), Status("InUse", LicenseType.NetworkLoanedOut),
        Status("CheckedOut", LicenseType.NetworkCheckedOut), Status("Released", LicenseType.Network) });
      var plugin = new LicenseOptions.LicenseOptionsPlugIn();
      Rhino.UI.OptionsDialogPage options = plugin.CollectOptionsDialogPages().Single();
      page = options.PageControl;
      var window = new Form();
      window.Controls.Add(page);
      window.Show();
      Application.DoEvents();
      return window;
    }

    static LicenseStatus ItemStatus(object item)
    {
      // The list items are of a type the test does not reference, so their LicenseStatus property
      // is read by reflection.
      return (LicenseStatus)item.GetType().GetProperty("LicenseStatus").GetValue(item);
    }

    [Fact]
    public void PageListsTheHostLicencesAndEnablesButtonsBySelection()
    {
      using (Form window = ShowLicensesPage(out Control page))
      {
        ListBox list = Ui.Find<ListBox>(page, l => true);
        Button convert = Ui.Find<Button>(page, b => b.Text == "Convert"), checkIn = Ui.Find<Button>(page, b => b.Text == "Check In"),
          checkOut = Ui.Find<Button>(page, b => b.Text == "Check Out");
        Assert.Equal(new[] { "Standalone", "InUse", "CheckedOut", "Released" }, list.Items.Cast<object>().Select(i => ItemStatus(i).LicenseTitle));

        list.SetSelected(0, true);
        Assert.True(convert.Enabled);
        Assert.False(checkIn.Enabled || checkOut.Enabled);

        // Rows 1 and 2 are the loaned-out and checked-out network licences; with them selected,
        // Convert must be off and both check buttons on.
        list.SetSelected(1, true);
        list.SetSelected(2, true);
        Assert.False(convert.Enabled);   // only for exactly one standalone row
        Assert.True(checkIn.Enabled && checkOut.Enabled);

        list.ClearSelected();
        // Row 3 is a plain network licence, and selecting it alone must enable none of the three
        // buttons.
        list.SetSelected(3, true);
        Assert.False(convert.Enabled || checkIn.Enabled || checkOut.Enabled);
      }
    }

    [Fact]
    public void ServerCallsAreRefusedAndTheStateStays()
    {
      // Taking the history length first lets the final check look only at text written during this
      // test.
      int start = Rhino.RhinoApp.CommandHistory.Length;
      using (Form window = ShowLicensesPage(out Control page))
      {
        ListBox list = Ui.Find<ListBox>(page, l => true);
        list.SetSelected(0, true);
        Ui.Find<Button>(page, b => b.Text == "Convert").PerformClick();
        list.ClearSelected();
        list.SetSelected(2, true);
        Ui.Find<Button>(page, b => b.Text == "Check In").PerformClick();
        // After both refused requests each row keeps its original type, in the original order.
        Assert.Equal(new[] { LicenseType.Standalone, LicenseType.NetworkLoanedOut, LicenseType.NetworkCheckedOut, LicenseType.Network },
          list.Items.Cast<object>().Select(i => ItemStatus(i).LicenseType).ToArray());
        Assert.Contains("Licence server refused to convert", Rhino.RhinoApp.CommandHistory.Substring(start));
      }
    }
  }
}
