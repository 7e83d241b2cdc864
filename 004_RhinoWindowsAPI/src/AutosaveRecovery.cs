/*
 * Picks which saved copies of a document to offer after an unexpected close.
 * PromptForFilesToRecover wraps the emergency save, the newest autosave found by
 * FindNewestAutosaveFile and the original path in RecoverCandidate objects. It keeps the ones that
 * exist, prunes them by write time, and then either shows AutosaveRecoveryForm or returns the one
 * path left. RecoverCandidate rebuilds its FileInfo through GetFileInfo on each access, so
 * existence and times are read from disk every time.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Rhino.WindowsAPI
{
  public class AutosaveRecovery
  {
    private string m_originalFilePath;
    private string m_autosaveFilename;
    private string m_emergencySaveFile;

    public AutosaveRecovery(string originalFile, string autosaveFilename)
    {
      m_originalFilePath = originalFile;
      m_autosaveFilename = autosaveFilename;
    }

    public AutosaveRecovery(string originalFile, string autosaveFilename, string emergencySaveFile)
    {
      m_originalFilePath = originalFile;
      m_autosaveFilename = autosaveFilename;
      m_emergencySaveFile = emergencySaveFile;
    }

    /// <summary>
    /// Returns the form's FilesToOpen when the user confirms with OK, a one-element array when a
    /// single candidate survives, and null when none exist or the dialog is cancelled.
    /// </summary>
    public string[] PromptForFilesToRecover()
    {
      RecoverCandidate c1 = new RecoverCandidate(m_originalFilePath, FileType.Original);
      RecoverCandidate c2 = new RecoverCandidate(FindNewestAutosaveFile(), FileType.Autosave);
      RecoverCandidate c3 = new RecoverCandidate(m_emergencySaveFile, FileType.EmergencySave);
      List<RecoverCandidate> list = new List<RecoverCandidate>();

      // Order matters to the pruning below. Only files that exist are added.
      if (c3.FileInfo != null && c3.FileInfo.Exists)
        list.Add(c3);
      if (c2.FileInfo != null && c2.FileInfo.Exists)
        list.Add(c2);
      if (c1.FileInfo != null && c1.FileInfo.Exists)
        list.Add(c1);

      // Removes an entry written later than the entry before it, then steps i back so that index
      // is compared again. For example, emergency 10:00, autosave 10:05 and original 09:00 leaves
      // emergency, then original.
      for (int i = 1; i <= list.Count - 1; i++)
      {
        if (i > list.Count - 1) break;

        if (list[i - 1].FileInfo.LastWriteTime < list[i].FileInfo.LastWriteTime)
        {
          list.RemoveAt(i--);
        }
      }

      if (list.Count > 1)
      {
        using AutosaveRecoveryForm crashForm = new AutosaveRecoveryForm(list);
        crashForm.ShowDialog();
        if (crashForm.DialogResult == System.Windows.Forms.DialogResult.OK)
          return crashForm.FilesToOpen;
        else
          return null;
      }
      else if (list.Count == 1)
      {
        string[] ret = new string[1];
        ret[0] = list[0].FileName;
        return ret;
      }

      return null;

    }

    /// <summary>
    /// Returns the newest qualifying autosave path, or null when the autosave name is blank, its
    /// folder is missing, or no file qualifies.
    /// </summary>
    private string FindNewestAutosaveFile()
    {
      List<string> fileList = new List<string>();

      if (!String.IsNullOrWhiteSpace(m_autosaveFilename))
      {
        string autosaveFolder = System.IO.Path.GetDirectoryName(m_autosaveFilename);
        if (Directory.Exists(autosaveFolder))
        {
          string filenameTitle = Path.GetFileNameWithoutExtension(m_originalFilePath);
          string[] files = null;
          DateTime originalFile = DateTime.MinValue;

          // With a named original, any .3dm in the folder whose name starts with its title is a
          // candidate, and it must be newer than the original. For example, Part.3dm matches
          // Part_1.3dm. Otherwise only the autosave name itself is matched, and the cutoff stays
          // at DateTime.MinValue.
          if (!String.IsNullOrEmpty(filenameTitle))
          {
            originalFile = System.IO.File.GetLastWriteTime(m_originalFilePath);

            files = Directory.GetFiles(autosaveFolder, filenameTitle + "*.3dm");
          }
          else
          {
            files = Directory.GetFiles(autosaveFolder, System.IO.Path.GetFileName(m_autosaveFilename));
          }

          foreach (string filename in files)
          {
            DateTime autosaveTime = Directory.GetLastWriteTime(filename);
            if (autosaveTime > originalFile)
            {
              fileList.Add(filename);
            }
          }
        }
      }

      if (fileList.Count == 0)
        return null;

      // A descending sort puts the newest file at index 0.
      fileList.Sort((a, b) =>
        {
          DateTime r1 = System.IO.Directory.GetLastWriteTime(a);
          DateTime r2 = System.IO.Directory.GetLastWriteTime(b);
          return (r2.CompareTo(r1)); /* Descending */
        });

      return fileList[0];
    }

    /// <summary>
    /// A null or empty path yields null, which PromptForFilesToRecover treats as a missing
    /// candidate.
    /// </summary>
    public static FileInfo GetFileInfo(string path) 
    {
      if (String.IsNullOrEmpty(path))
        return null;

      return new FileInfo(path);
    }

  }

  class RecoverCandidate
  {
    public string FileName { get; set; }
    public FileType FileType { get; set; }

    public RecoverCandidate(string fileName, FileType fileType)
    {
      this.FileName = fileName;
      this.FileType = fileType;
    }

    public FileInfo FileInfo
    {
      get
      {
        return AutosaveRecovery.GetFileInfo(this.FileName);
      }
    }

  }
}
