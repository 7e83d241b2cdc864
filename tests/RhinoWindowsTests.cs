/*
 * Checks that a SubNodeControl keeps a slot name and a null check state that were set before it
 * was added to a form, by reading both back once the form is shown.
 */
using System;
using System.Windows.Forms;
using RhinoWindows.Forms.Controls.Render;
using Xunit;

namespace Tests
{
  public class RhinoWindowsTests
  {
    [Fact]
    public void SubNodeControlPushesEarlierValuesAndTakesNullAsIndeterminate()
    {
      using (var window = new Form())
      {
        var control = new SubNodeControl { ChildSlotName = "Bump", ShowCheckBox = true, CheckBoxEnabled = true, IsChecked = null };
        window.Controls.Add(control);
        window.Show();   // the native control is made and takes the values set before
        Assert.Equal("Bump", control.ChildSlotName);
        Assert.Null(control.IsChecked);
      }
    }
  }
}
