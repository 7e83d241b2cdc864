/*
 * Keeps the editor's list of open scripts and which one is active, and routes every new, open,
 * save and close through that list so each change is announced by DocumentEvents. Scripts are
 * found by their Guid id. FindScript matches files by full path without regard to case, so opening
 * a file that is already open returns the existing document. SaveDocument asks for a file when it
 * needs one. Closing the active script hands the active role to a neighbour.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ScriptEditor.Model
{
  /// <summary>The open scripts and the active one; every change fires its DocumentEvents.</summary>
  static class Documents
  {
    /// <summary>
    /// Pre-incremented in NewDocument, so names start at "Untitled 1". A number is not reused after
    /// a close.
    /// </summary>
    static int m_untitled_count;

    public static List<ScriptDocument> OpenDocuments { get; } = new List<ScriptDocument>();
    public static ScriptDocument ActiveDocument { get; private set; }
    /// <summary>
    /// Guid.Empty when nothing is active, so callers can compare ids without a null check.
    /// </summary>
    public static Guid ActiveDocumentId { get { return ActiveDocument == null ? Guid.Empty : ActiveDocument.Id; } }
    public static int DocumentCount { get { return OpenDocuments.Count; } }

    /// <summary>The id of the open script of that file, or Guid.Empty.</summary>
    public static Guid FindScript(string fullPath)
    {
      if (string.IsNullOrEmpty(fullPath))
        return Guid.Empty;
      // Both paths go through Path.GetFullPath, so relative paths match absolute ones.
      // OrdinalIgnoreCase treats "A.py" and "a.py" as the same file. Untitled scripts, which have
      // no path, are skipped.
      ScriptDocument doc = OpenDocuments.Find(d => !string.IsNullOrEmpty(d.FullPath) &&
        string.Equals(Path.GetFullPath(d.FullPath), Path.GetFullPath(fullPath), StringComparison.OrdinalIgnoreCase));
      return doc == null ? Guid.Empty : doc.Id;
    }

    public static ScriptDocument DocumentFromId(Guid id)
    {
      // Null for an unknown id, Guid.Empty included.
      return OpenDocuments.Find(d => d.Id == id);
    }

    public static void SetActiveDoc(Guid id)
    {
      ScriptDocument doc = DocumentFromId(id);
      // An unknown id changes nothing and fires no event.
      if (doc == null)
        return;
      ActiveDocument = doc;
      DocumentEvents.FireSetActiveDocument(id);
    }

    /// <summary>Asks the user interface for the new script; nothing happens when it is cancelled.</summary>
    public static ScriptDocument NewDocument(Func<NewScriptUserInterfaceArgs> userInterface)
    {
      NewScriptUserInterfaceArgs args = userInterface();
      if (args == null || !args.CreateScript)
        return null;
      // An empty FileName becomes null, so the script counts as untitled and DisplayName shows
      // "Untitled n".
      var doc = new ScriptDocument(string.IsNullOrEmpty(args.FileName) ? null : args.FileName, args.Script, "Untitled " + ++m_untitled_count);
      OpenDocuments.Add(doc);
      DocumentEvents.FireNewDocument(doc.Id);
      SetActiveDoc(doc.Id);
      return doc;
    }

    /// <summary>Opens the file, or finds it when it is open already.</summary>
    public static ScriptDocument OpenDocument(string path, bool activate)
    {
      // A file that is not open gives Guid.Empty, which DocumentFromId turns into null.
      Guid id = FindScript(path);
      ScriptDocument doc = DocumentFromId(id);
      if (doc == null)
      {
        // ReadAllText throws for a missing or unreadable file before anything is added, so the
        // list stays unchanged.
        doc = new ScriptDocument(Path.GetFullPath(path), File.ReadAllText(path), null);
        OpenDocuments.Add(doc);
        DocumentEvents.FireOpenDocument(doc.Id);
      }
      // Without activate, a script opened while none is active still becomes active.
      if (activate || ActiveDocument == null)
        SetActiveDoc(doc.Id);
      return doc;
    }

    /// <summary>Writes the script to its file; an untitled script or saveAs asks for the file first.</summary>
    public static bool SaveDocument(Guid id, bool saveAs)
    {
      ScriptDocument doc = DocumentFromId(id);
      if (doc == null)
        return false;
      string path = doc.FullPath;
      if (saveAs || string.IsNullOrEmpty(path))
      {
        using (var dlg = new SaveFileDialog { Filter = "Python scripts (*.py)|*.py|All files (*.*)|*.*", DefaultExt = "py", FileName = doc.DisplayName })
        {
          // Save As starts in the current file's folder. An untitled script leaves the dialog at
          // its default folder.
          if (!string.IsNullOrEmpty(path))
            dlg.InitialDirectory = Path.GetDirectoryName(path);
          // Cancelling returns false with the document untouched, and ScriptCloseEventHelper then
          // keeps the script open.
          if (dlg.ShowDialog() != DialogResult.OK)
            return false;
          path = dlg.FileName;
        }
      }
      File.WriteAllText(path, doc.Text);
      // The FullPath setter fires a name change only when the normalised path differs.
      doc.FullPath = Path.GetFullPath(path);
      doc.Modified = false;
      DocumentEvents.FireSaveDocument(id);
      return true;
    }

    public static void SaveAll(bool saveAs)
    {
      // Iterates a copy, so a handler that opens or closes scripts during a save event cannot
      // break the loop. With saveAs, each modified script gets its own dialog.
      foreach (ScriptDocument doc in OpenDocuments.ToArray())
        if (doc.Modified)
          SaveDocument(doc.Id, saveAs);
    }

    /// <summary>Closes the script, asking to save it first when it is modified.</summary>
    public static bool ScriptCloseEventHelper(Guid id)
    {
      ScriptDocument doc = DocumentFromId(id);
      if (doc == null)
        return false;
      if (doc.Modified)
      {
        DialogResult answer = MessageBox.Show("Save changes to " + doc.DisplayName + "?", "Python Script Editor", MessageBoxButtons.YesNoCancel);
        // Cancel, or a Yes whose save fails or is cancelled, keeps the script open. No closes it
        // unsaved.
        if (answer == DialogResult.Cancel || (answer == DialogResult.Yes && !SaveDocument(id, false)))
          return false;
      }
      CloseDocument(id);
      return true;
    }

    /// <summary>Closes the script without asking; the next script becomes active.</summary>
    public static void CloseDocument(Guid id)
    {
      int index = OpenDocuments.FindIndex(d => d.Id == id);
      if (index < 0)
        return;
      OpenDocuments.RemoveAt(index);
      // Cleared before the close event, so handlers never see the closed script as active.
      if (ActiveDocumentId == id)
        ActiveDocument = null;
      DocumentEvents.FireCloseDocument(id);
      // Takes the script that moved into the removed index, or the last one. Example: closing
      // index 2 of 3 leaves 2 scripts, so Min(2, 1) = 1 activates the new last.
      if (ActiveDocument == null && OpenDocuments.Count > 0)
        SetActiveDoc(OpenDocuments[Math.Min(index, OpenDocuments.Count - 1)].Id);
    }
  }
}
