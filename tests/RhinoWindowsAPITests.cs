/*
 * Exercises the Rhino.WindowsAPI open and save dialogs and the autosave recovery prompt. The
 * static constructor writes three plug-in entries under the current user's registry, each with a
 * Type DWORD and a FileTypes value mapping a display name to a filter, for
 * ReadFileTypesFromRegistry to read. Ui.WhileShown drives each modal dialog: Filters reads its
 * file-type list, and Choose selects a type, types a name and presses the button. The recovery
 * facts create files with chosen write times through Touch, so the order of candidates is fixed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using Rhino.WindowsAPI;
using Xunit;

namespace Tests
{
  public class RhinoWindowsAPITests
  {
    static readonly string Folder = Path.Combine(Path.GetTempPath(), "dialogs-" + Guid.NewGuid().ToString("N"));

    static RhinoWindowsAPITests()
    {
      Directory.CreateDirectory(Folder);
      // A 64-bit process reads from the 5.0x64 key, so entries go where the running bitness looks.
      string plugins = Environment.Is64BitProcess ? @"Software\TelteRa\Rhinoceros\5.0x64\Plug-ins\" : @"Software\TelteRa\Rhinoceros\5.0\Plug-ins\";
      // The import entry has Type 4 and both export entries Type 2; the open dialog lists only the
      // OBJ entry and the save dialog only the two export entries.
      AddPlugIn(plugins + "import-obj", 4, "Wavefront OBJ (*.obj)", "*.obj");
      AddPlugIn(plugins + "export-png", 2, "PNG Image (*.png)", "*.png");
      AddPlugIn(plugins + "export-ai", 2, "Adobe Illustrator (*.ai)", "*.ai");
    }

    static void AddPlugIn(string key, int type, string name, string filter)
    {
      using (RegistryKey plugin = Registry.CurrentUser.CreateSubKey(key))
      {
        plugin.SetValue("Type", type, RegistryValueKind.DWord);
        using (RegistryKey types = plugin.CreateSubKey("FileTypes"))
          types.SetValue(name, filter);
      }
    }

    /// <summary>In the file dialog: picks the filter, types the name and presses Open/Save.</summary>
    static void Choose(Form dialog, int filterIndex, string fileName)
    {
      // The file-type list is told apart as a drop-down list with items whose first item has no
      // "/".
      ComboBox types = Ui.Find<ComboBox>(dialog, c => c.DropDownStyle == ComboBoxStyle.DropDownList && c.Items.Count > 0 && !c.Items[0].ToString().Contains("/"));
      // filterIndex counts from 1, so the list must hold at least that many items before index
      // filterIndex - 1 is selected.
      Assert.True(types.Items.Count >= filterIndex);
      types.SelectedIndex = filterIndex - 1;
      // The file-name box is the editable DropDown combo.
      Ui.Find<ComboBox>(dialog, c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
      // The button is matched with its & accelerator marker removed, covering both Open and Save.
      Ui.Find<Button>(dialog, b => b.Text.Replace("&", "") == "Open" || b.Text.Replace("&", "") == "Save").PerformClick();
    }

    static string[] Filters(Form dialog)
    {
      ComboBox types = Ui.Find<ComboBox>(dialog, c => c.DropDownStyle == ComboBoxStyle.DropDownList && c.Items.Count > 0 && !c.Items[0].ToString().Contains("/"));
      return types.Items.Cast<object>().Select(o => o.ToString()).ToArray();
    }

    /// <summary>The open dialog, showing whether its Options button is in view.</summary>
    class OpenDialogWithOptions : RhinoFileOpenDialog
    {
      /// <summary>
      /// Exposes the base dialog's m_btnOptions button through this subclass.
      /// </summary>
      public bool OptionsVisible { get { return m_btnOptions.Visible; } }
    }

    [Fact]
    public void OpenDialogShowsPlugInTypesAndReturnsTheChosenFile()
    {
      string file = Path.Combine(Folder, "part.obj");
      File.WriteAllText(file, "o part");
      var dialog = new OpenDialogWithOptions { InitialDirectory = Folder };
      // Options without an enable check: the button stays for every file type.
      dialog.SetOptionsCallbacks(null, index => { });
      dialog.AddFileType("Rhino 3D Models (*.3dm)", "*.3dm");
      dialog.ReadFileTypesFromRegistry();
      string[] shown = null;
      CommonFileDialogResult rc = Ui.WhileShown(f => f.GetType().FullName.Contains("CommonDialog"), f =>
      {
        shown = Filters(f);
        Choose(f, 2, file);
      }, () => dialog.ShowDialog());
      Assert.Equal(CommonFileDialogResult.Ok, rc);
      // The OBJ entry is listed as "Wavefront OBJ", and neither export entry appears.
      Assert.Equal(new[] { "Rhino 3D Models (*.3dm)", "Wavefront OBJ" }, shown);
      Assert.Equal(file, dialog.FileName);
      // Counts from 1, matching the index 2 passed to Choose.
      Assert.Equal(2, dialog.SelectedFileTypeIndex);
      Assert.True(dialog.OptionsVisible);
    }

    [Fact]
    public void SaveDialogListsVersionsFirstAndCompletesTheExtension()
    {
      var dialog = new RhinoFileSaveDialog { InitialDirectory = Folder };
      dialog.ReadFileTypesFromRegistry();
      string[] shown = null;
      CommonFileDialogResult rc = Ui.WhileShown(f => f.GetType().FullName.Contains("CommonDialog"), f =>
      {
        shown = Filters(f);
        // Index 6 is PNG in the six-entry list; the name has no extension, so .png is added to it.
        Choose(f, 6, Path.Combine(Folder, "render"));
      }, () => dialog.ShowDialog());
      Assert.Equal(CommonFileDialogResult.Ok, rc);
      // The four 3dm versions come newest first, then AI before PNG, although the PNG entry was
      // added first.
      Assert.Equal(new[] { "Rhino 3D Model - Version 5 (*.3dm)", "Rhino 3D Model - Version 4 (*.3dm)", "Rhino 3D Model - Version 3 (*.3dm)",
        "Rhino 3D Model - Version 2 (*.3dm)", "Adobe Illustrator (*.ai)", "PNG Image (*.png)" }, shown);
      Assert.Equal(Path.Combine(Folder, "render.png"), dialog.FileName);
    }

    static string Touch(string name, int minutesAgo)
    {
      string path = Path.Combine(Folder, name);
      Directory.CreateDirectory(Path.GetDirectoryName(path));
      File.WriteAllText(path, name);
      // Backdates the write time by minutesAgo, which sets the order the recovery logic compares.
      File.SetLastWriteTime(path, DateTime.Now.AddMinutes(-minutesAgo));
      return path;
    }

    [Fact]
    public void RecoveryAsksAmongTheCandidatesNewestFirstAndReturnsThePick()
    {
      // A normal crash: the emergency save is newer than the last autosave, which is newer than the original.
      string original = Touch("a/Model.3dm", 120), autosave = Touch("a/auto/Model_1.3dm", 30), emergency = Touch("a/Emergency.3dm", 5);
      string[] titles = null, notes = null;
      string[] files = Ui.WhileShown(f => f.GetType().Name == "AutosaveRecoveryForm", f =>
      {
        // The panels are found by type name in display order, which the titles show to be newest
        // first.
        var panels = Ui.All(f).Where(c => c.GetType().Name == "AutosaveRecoveryFilePanel").ToArray();
        titles = panels.Select(p => (string)p.GetType().GetProperty("Title").GetValue(p)).ToArray();
        notes = panels.Select(p => (string)p.GetType().GetProperty("Note").GetValue(p)).ToArray();
        // Clicking the second panel, the autosave, makes it the only file returned.
        panels[1].GetType().GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(panels[1], new object[] { EventArgs.Empty });
      }, () => new AutosaveRecovery(original, autosave, emergency).PromptForFilesToRecover());
      Assert.Equal(new[] { "Emergency Save File", "Autosave File", "Original File" }, titles);
      // Only the emergency save's panel carries a note.
      Assert.NotEmpty(notes[0]);
      Assert.Empty(notes[1] + notes[2]);
      Assert.Equal(new[] { autosave }, files);
    }

    [Fact]
    public void RecoveryReturnsALoneCandidateWithoutAskingAndNothingForNone()
    {
      // Each entry newer than the one before it is dropped: beside a stale emergency save, the
      // autosave and the original saved after it are not offered.
      string original = Touch("b/Model.3dm", 20), autosave = Touch("b/auto/Model_1.3dm", 5), stale = Touch("b/Emergency.3dm", 30);
      // Stale is 30 minutes old, the original 20 and the autosave 5; both later files are dropped,
      // leaving only stale, which is returned without a dialog.
      Assert.Equal(new[] { stale }, new AutosaveRecovery(original, autosave, stale).PromptForFilesToRecover());
      // Missing files are not candidates.
      string lone = Touch("c/auto/Model_1.3dm", 5);
      // Neither the original nor the emergency path exists, so the one autosave is returned
      // directly.
      Assert.Equal(new[] { lone }, new AutosaveRecovery(Path.Combine(Folder, "c/Model.3dm"), lone, Path.Combine(Folder, "c/missing.3dm")).PromptForFilesToRecover());
      // With the two-argument constructor and no existing files, the result is null rather than an
      // empty array.
      Assert.Null(new AutosaveRecovery(Path.Combine(Folder, "d/none.3dm"), Path.Combine(Folder, "d/auto/none.3dm")).PromptForFilesToRecover());
    }
  }
}
