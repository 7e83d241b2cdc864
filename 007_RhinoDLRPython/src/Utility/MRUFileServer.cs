/*
 * Keeps a most-recently-used list of script files in mrurecords.txt under the plug-in's config
 * directory, one full path per line. Initialization hooks the document rename, open and save
 * events, so each affected file that exists on disk moves to the top of the list. GetMRURecords
 * reads the file back, dropping blank lines, missing files and case-insensitive duplicates, and
 * returns null instead of an empty list. The count, the menu builder and the writer all go through
 * it. The menu builder turns the list into numbered entries that reopen their file when clicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Rhino;
using ScriptEditor.Model;


namespace Utility
{
  static class MRUFileServer
  {
    /// <summary>
    /// Prevents the event handlers from being subscribed twice, which would rewrite the file
    /// several times for a single event.
    /// </summary>
    static bool m_bInitialized = false;

    static string ConfigDirectory()
    {
      return RhinoDLR_Python.IronPythonPlugIn.thePlugIn.ConfigDirectory();
    }

    public static void InitializeMRUFileServer()
    {
      if (m_bInitialized)
        return;
      m_bInitialized = true;

      DocumentEvents.OnDocumentNameChange += new Action<Guid>(UpdateMruEvent);
      DocumentEvents.OnOpenDocument += new Action<Guid>(UpdateMruEvent);
      DocumentEvents.OnSaveDocument += new Action<Guid>(UpdateMruEvent);
    }





    //--------------------------------------------------------------------------------
    public static void ClearAllMruRecords()
    {
      // Deleting the file empties the list, because GetMRURecords treats a missing file as having
      // no records; a failed delete is reported, not thrown.
      string local_path = ConfigDirectory();
      string mru_file = Path.Combine(local_path, "mrurecords.txt");
      if (!File.Exists(mru_file))
        return;
      try
      {
        File.Delete(mru_file);
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
      
    }

    //--------------------------------------------------------------------------------
    public static int MruRecordCount()
    {
      // GetMRURecords returns null when there are no records, so the count stays zero in that
      // case.
      int rc = 0;
      List<FileInfo> file_info_list = GetMRURecords();
      if (null != file_info_list)
        rc = file_info_list.Count;

      return rc;
    }

    //--------------------------------------------------------------------------------
    public static void BuildMRUMenuItems(ToolStripDropDownItem dropdown, int maxCount)
    {
      if (null == dropdown)
        return;

      int n = dropdown.DropDownItems.Count;
      // Removes items from the end down to index 2 and keeps the first two dropdown items; with 5
      // items, indexes 4, 3 and 2 are removed and 0 and 1 stay.
      for (int i = n - 1; i > 1; i--)
      {
        dropdown.DropDownItems.RemoveAt(i);
      }

      List<FileInfo> file_info_list = GetMRURecords();
      if (null != file_info_list)
      {
        int count = (file_info_list.Count > maxCount) ? maxCount : file_info_list.Count;
        for (int i = 0; i < count; i++)
        {
          // Labels are 1-based and show only the file name, e.g. "1 foo.py"; the full path is kept
          // in Tag and in the tooltip.
          string item_name = string.Format("{0} {1}", (i + 1), file_info_list[i].Name);
          var item = new ToolStripMenuItem(item_name, null, MruClickHandler);
          item.Tag = file_info_list[i].FullName;
          item.ToolTipText = file_info_list[i].FullName;

          // A file that is already open as a script gets a disabled entry; only paths with no
          // matching script id (Guid.Empty) can be clicked.
          Guid script_id = Documents.FindScript(file_info_list[i].FullName);
          bool bEnabled = (Guid.Empty == script_id);
          item.Enabled = bEnabled;

          dropdown.DropDownItems.Add(item);
        }
      }
    }


    //--------------------------------------------------------------------------------
    static void MruClickHandler(object sender, EventArgs e)
    {
      // Reopens the path that BuildMRUMenuItems stored in Tag; a sender that is not a menu item,
      // or has no tag, is ignored.
      ToolStripMenuItem item = sender as ToolStripMenuItem;
      if (null == item) return;
      object tag = item.Tag;
      if (null == tag)
        return;
      string full_file_name = item.Tag.ToString();
      Documents.OpenDocument(full_file_name, true);
    }
    
    //--------------------------------------------------------------------------------
    static void UpdateMruEvent(Guid script_id)
    {
      ScriptDocument doc = Documents.DocumentFromId(script_id);
      if (doc == null)
        return;

      string full_path = doc.FullPath;
      if (string.IsNullOrEmpty(full_path) || !File.Exists(full_path))
        return;

      WriteMruFile(full_path);
    }

   //--------------------------------------------------------------------------------
    static void WriteMruFile(string latestAddition)
    {
      if (string.IsNullOrEmpty(latestAddition) || (!File.Exists(latestAddition)))
        return;

      // The list is re-read from disk each time, so entries that GetMRURecords filtered out are
      // also dropped from the rewritten file.
      var file_info_list = GetMRURecords();
      if (null == file_info_list)
      {
        file_info_list = new List<System.IO.FileInfo>();
        file_info_list.Add(new System.IO.FileInfo(latestAddition));
      }
      else
      {
        // An existing case-insensitive match is moved to the front instead of being duplicated;
        // with [b, a, c] and a added, the result is [a, b, c].
        for (int i = 0; i < file_info_list.Count; i++)
        {
          if (file_info_list[i].FullName.Equals(latestAddition, StringComparison.InvariantCultureIgnoreCase))
          {
            file_info_list.RemoveAt(i);
            break;
          }
        }

        file_info_list.Insert(0, new System.IO.FileInfo(latestAddition));
      }

      try
      {
        string local_path = ConfigDirectory();
        // Creates the config directory on the first write, because File.WriteAllLines throws if it
        // is missing; errors are reported, not thrown.
        if (!Directory.Exists(local_path))
          Directory.CreateDirectory(local_path);

        string mru_file = Path.Combine(local_path, "mrurecords.txt");
        string[] lines = new string[file_info_list.Count];
        for (int i = 0; i < file_info_list.Count; i++)
        {
          lines[i] = file_info_list[i].FullName;
        }
        File.WriteAllLines(mru_file, lines);
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

//--------------------------------------------------------------------------------
    public static List<System.IO.FileInfo> GetMRURecords()
    {
      string local_path = ConfigDirectory();
      string mru_file = Path.Combine(local_path, "mrurecords.txt");

      List<System.IO.FileInfo> file_info_list = null;
      if (System.IO.File.Exists(mru_file))
      {
        try
        {
          string[] lines = System.IO.File.ReadAllLines(mru_file);
          if ((null != lines) && (lines.Length > 0))
          {
            file_info_list = new List<System.IO.FileInfo>();
            for (int i = 0; i < lines.Length; i++)
            {
              // valadate
              if (!string.IsNullOrEmpty(lines[i]))
              {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(lines[i]);
                if (fileInfo.Exists)
                {
                  // check for duplicates
                  bool bDuplicate = false;
                  // The duplicate check is case-insensitive and keeps the first occurrence, which
                  // is the most recent one because new entries are written at the top.
                  for (int j = 0; j < file_info_list.Count; j++)
                  {
                    if (fileInfo.FullName.Equals(file_info_list[j].FullName, StringComparison.InvariantCultureIgnoreCase))
                    {
                      bDuplicate = true;
                      break;
                    }
                  }
                  if (!bDuplicate)
                    file_info_list.Add(fileInfo);
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          Rhino.Runtime.HostUtils.ExceptionReport(ex);
        }
      }
      // A missing or empty file, a failed ReadAllLines, or no surviving entries all give null, so
      // callers must test for null instead of checking Count.
      if ((null == file_info_list) || (file_info_list.Count < 1))
        return null;

      return file_info_list;
    }
  }
}
