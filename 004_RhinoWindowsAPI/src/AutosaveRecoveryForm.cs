/*
 * Builds a fixed-size dialog from the recovery candidates: one file panel per candidate, stacked
 * top-down, then a last panel that opens all of them. Hook gives every panel a hover flag and a
 * click handler. The click stores the chosen RecoveryAction and file names in Action and
 * FilesToOpen, sets OK and closes the form. Callers read those two properties after ShowDialog
 * returns OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Rhino.WindowsAPI
{
  /// <summary>
  /// The modal choice after a crash: one panel per file that can be recovered, the newest noted, and a
  /// panel that opens them all. A click on a panel sets FilesToOpen and closes with OK.
  /// </summary>
  internal class AutosaveRecoveryForm : Form
  {
    readonly List<RecoverCandidate> m_candidates;

    public AutosaveRecoveryForm(List<RecoverCandidate> candidates)
    {
      m_candidates = candidates;
      Text = UI.Localization.LocalizeString("File Recovery", 10);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      MaximizeBox = MinimizeBox = ShowInTaskbar = false;
      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;
      var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false, Dock = DockStyle.Fill };
      Controls.Add(layout);

      // This is the latest write time among the candidates, so the list must not be empty, since
      // Max throws on an empty sequence. Every candidate whose time equals it gets the note, so
      // two files written at the same instant are both marked newest.
      DateTime newest = candidates.Max(c => c.FileInfo.LastWriteTime);
      foreach (RecoverCandidate candidate in candidates)
      {
        var panel = new AutosaveRecoveryFilePanel
        {
          Filename = candidate.FileName,
          Title = TitleOf(candidate.FileType),
          Subtitle = SubtitleOf(candidate.FileType),
          Note = candidate.FileInfo.LastWriteTime == newest ? UI.Localization.LocalizeString("This is the newest version of your file.", 11) : string.Empty
        };
        // Each file panel opens just its own file, with an action chosen by its type.
        Hook(panel, ActionOf(candidate.FileType), new[] { candidate.FileName });
        layout.Controls.Add(panel);
      }
      var all = new AutosaveRecoveryAllFilesPanel
      {
        Title = UI.Localization.LocalizeString("All Files", 12),
        Subtitle = UI.Localization.LocalizeString("Every file above is opened, each in a session of its own.", 13)
      };
      // The array is built now, in the candidates' order, and is handed unchanged to FilesToOpen
      // on a click.
      Hook(all, RecoveryAction.OpenAll, candidates.Select(c => c.FileName).ToArray());
      layout.Controls.Add(all);
    }

    /// <summary>What the user chose; None until a panel is clicked.</summary>
    public RecoveryAction Action { get; private set; }

    public string[] FilesToOpen { get; private set; }

    /// <summary>
    /// The click handler captures this panel's action and files in its closure, so each panel
    /// reports its own choice.
    /// </summary>
    void Hook(GradientHighlightPanel panel, RecoveryAction action, string[] files)
    {
      panel.Cursor = Cursors.Hand;
      panel.MouseEnter += (s, e) => panel.MouseOver = true;
      panel.MouseLeave += (s, e) => panel.MouseOver = false;
      panel.Click += (s, e) =>
      {
        Action = action;
        FilesToOpen = files;
        DialogResult = DialogResult.OK;
        Close();
      };
    }

    /// <summary>
    /// Any type other than EmergencySave and Autosave maps to OpenOriginal; TitleOf and SubtitleOf
    /// fall back the same way.
    /// </summary>
    static RecoveryAction ActionOf(FileType type)
    {
      switch (type)
      {
        case FileType.EmergencySave: return RecoveryAction.OpenEmergencySave;
        case FileType.Autosave: return RecoveryAction.OpenAutosave;
        default: return RecoveryAction.OpenOriginal;
      }
    }

    static string TitleOf(FileType type)
    {
      switch (type)
      {
        case FileType.EmergencySave: return UI.Localization.LocalizeString("Emergency Save File", 14);
        case FileType.Autosave: return UI.Localization.LocalizeString("Autosave File", 15);
        default: return UI.Localization.LocalizeString("Original File", 16);
      }
    }

    static string SubtitleOf(FileType type)
    {
      switch (type)
      {
        case FileType.EmergencySave: return UI.Localization.LocalizeString("Open the file saved when the program closed unexpectedly.", 17);
        case FileType.Autosave: return UI.Localization.LocalizeString("Open the file saved automatically while you worked.", 18);
        default: return UI.Localization.LocalizeString("Open the file as you last saved it.", 19);
      }
    }
  }
}
