using System;
using System.IO;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace RhinoDLR_Python
{
  /// <summary>The plug-in object the host creates when it loads the plug-in.</summary>
  public class IronPythonPlugIn : Rhino.PlugIns.PlugIn
  {
    public static IronPythonPlugIn thePlugIn;

    public IronPythonPlugIn()
    {
      thePlugIn = this;
      // The host's Python library (rhinoscriptsyntax, scriptcontext) ships in Lib beside the plug-in.
      SearchPaths = new[] { Path.Combine(Path.GetDirectoryName(typeof(IronPythonPlugIn).Assembly.Location), "Lib") };
      Utility.MRUFileServer.InitializeMRUFileServer();
    }

    /// <summary>The folders Python searches for modules; edited in the options dialog.</summary>
    public string[] SearchPaths { get; set; }

    internal Debugger Debugger { get; } = new Debugger();

    /// <summary>Raised when a scripted EditPythonScript has finished its script.</summary>
    public event EventHandler CommandComplete;

    public void FireCommandCompleteCallback()
    {
      CommandComplete?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>The per-user folder of the plug-in's settings, created when missing.</summary>
    public string ConfigDirectory()
    {
      string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RhinoDLR_Python");
      Directory.CreateDirectory(dir);
      return dir;
    }
  }
}
