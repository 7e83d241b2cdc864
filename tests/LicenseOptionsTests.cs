using System;
using System.Linq;
using System.Windows.Forms;
using Rhino.PlugIns;
using RhinoWindows.Forms.Controls.Render;
using Xunit;

namespace Tests
{
  public class LicenseOptionsTests
  {
    static LicenseStatus Status(string title, LicenseType type)
    {
      return new LicenseStatus { ProductId = Guid.NewGuid(), LicenseTitle = title, SerialNumber = title + "-1", LicenseType = type, BuildType = LicenseBuildType.Release };
    }

    /// <summary>The host's part: its licence list, the plug-in created, its page shown in an Options window.</summary>
    static Form ShowLicensesPage(out Control page)
    {
      LicenseUtils.Licenses.Clear();
      LicenseUtils.Licenses.AddRange(new[] { Status("Standalone", LicenseType.Standalone), Status("InUse", LicenseType.NetworkLoanedOut),
        Status("CheckedOut", LicenseType.NetworkCheckedOut), Status("Released", LicenseType.Network) });
      var plugin = new LicenseOptions.LicenseOptionsPlugIn();
      Assert.Equal(PlugInLoadTime.WhenNeededOrOptionsDialog, plugin.LoadTime);
      Rhino.UI.OptionsDialogPage options = plugin.CollectOptionsDialogPages().Single();
      Assert.Equal("Licenses", options.LocalPageTitle);
      page = options.PageControl;
      var window = new Form();
      window.Controls.Add(page);
      window.Show();
      Application.DoEvents();
      return window;
    }

    static LicenseStatus ItemStatus(object item)
    {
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

        list.SetSelected(1, true);
        list.SetSelected(2, true);
        Assert.False(convert.Enabled);   // only for exactly one standalone row
        Assert.True(checkIn.Enabled && checkOut.Enabled);

        list.ClearSelected();
        list.SetSelected(3, true);
        Assert.False(convert.Enabled || checkIn.Enabled || checkOut.Enabled);
      }
    }

    [Fact]
    public void ServerCallsAreRefusedAndTheStateStays()
    {
      using (Form window = ShowLicensesPage(out Control page))
      {
        ListBox list = Ui.Find<ListBox>(page, l => true);
        list.SetSelected(0, true);
        Ui.Find<Button>(page, b => b.Text == "Convert").PerformClick();
        list.ClearSelected();
        list.SetSelected(2, true);
        Ui.Find<Button>(page, b => b.Text == "Check In").PerformClick();
        Assert.Equal(new[] { LicenseType.Standalone, LicenseType.NetworkLoanedOut, LicenseType.NetworkCheckedOut, LicenseType.Network },
          list.Items.Cast<object>().Select(i => ItemStatus(i).LicenseType).ToArray());
        Assert.Contains("Licence server refused to convert", Rhino.RhinoApp.CommandHistory);
      }
    }

    [Fact]
    public void SubNodeControlKeepsItsValuesInTheNativeControl()
    {
      using (var window = new Form())
      {
        var control = new SubNodeControl { ChildSlotName = "Bump", AmountValue = 0.25 };
        window.Controls.Add(control);
        window.Show();   // the native control is made and takes the values set before
        Assert.Equal("Bump", control.ChildSlotName);
        Assert.Equal(0.25, control.AmountValue);

        control.ShowCheckBox = true;
        control.CheckBoxEnabled = true;
        control.IsChecked = null;
        control.ChildSlotName = "Transparency";
        Guid parent = Guid.NewGuid();
        control.ParentInstanceId = parent;
        Assert.Null(control.IsChecked);
        Assert.True(control.CheckBoxEnabled);
        Assert.Equal("Transparency", control.ChildSlotName);
        Assert.Equal(parent, control.ParentInstanceId);
        Assert.False(control.Varies);
        control.ParentInstanceList = new[] { Guid.NewGuid(), Guid.NewGuid() };
        Assert.True(control.Varies);
      }
    }
  }
}
