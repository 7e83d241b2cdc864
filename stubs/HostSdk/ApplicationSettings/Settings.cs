// Stand-in of the host's application settings: the values the host part gives it.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Rhino.ApplicationSettings
{
  public enum Installation { Commercial, Educational, EducationalLab, NotForResale, NotForResaleLab, Beta, BetaLab, Evaluation, Corporate, EvaluationTimed }

  public static class FileSettings
  {
    public static string TemplateFile { get; set; }
    public static string TemplateFolder { get; set; }
    public static string ExecutableFolder { get; set; }
    /// <summary>Most recent first.</summary>
    public static readonly List<string> RecentFiles = new List<string>();
    public static string[] RecentlyOpenedFiles() { return RecentFiles.ToArray(); }
  }

  public static class AppearanceSettings
  {
    public static int LanguageIdentifier { get { return 1033; } }

    /// <summary>Where the main window opens: the host part's main window, when there is one.</summary>
    public static bool InitialMainWindowState(out Rectangle bounds, out FormWindowState state)
    {
      Form main = RhinoApp.MainForm;
      bounds = main == null ? Rectangle.Empty : main.Bounds;
      state = main == null ? FormWindowState.Normal : main.WindowState;
      return main != null;
    }
  }
}
