using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ScriptEditor.Model
{
  /// <summary>An open script: its text, file, modified state and breakpoints.</summary>
  class ScriptDocument
  {
    /// <summary>Where unsaved text is written to be run.</summary>
    public static readonly string TempScriptPath = Path.Combine(Path.GetTempPath(), "RhinoDLR_Python_TempScript.py");

    readonly SortedSet<int> m_breakpoints = new SortedSet<int>();
    string m_full_path;
    bool m_modified;

    public ScriptDocument(string fullPath, string text, string untitledName)
    {
      m_full_path = fullPath;
      Text = text ?? "";
      UntitledName = untitledName;
    }

    public Guid Id { get; } = Guid.NewGuid();
    public string Text { get; set; }
    string UntitledName { get; set; }

    /// <summary>The file, or null while the script is untitled.</summary>
    public string FullPath
    {
      get { return m_full_path; }
      set
      {
        if (m_full_path == value)
          return;
        m_full_path = value;
        DocumentEvents.FireDocumentNameChange(Id);
      }
    }

    public string DisplayName { get { return string.IsNullOrEmpty(FullPath) ? UntitledName : Path.GetFileName(FullPath); } }

    public bool Modified
    {
      get { return m_modified; }
      set
      {
        if (m_modified == value)
          return;
        m_modified = value;
        DocumentEvents.FireDocumentModifiedStateChange(Id);
      }
    }

    /// <summary>Sets or clears a breakpoint on a 1-based line.</summary>
    public void ToggleBreakpoint(int line)
    {
      if (!m_breakpoints.Remove(line))
        m_breakpoints.Add(line);
    }

    /// <summary>The breakpoints' 1-based lines, in order.</summary>
    public int[] GetBreakPointLines()
    {
      return m_breakpoints.ToArray();
    }
  }
}
