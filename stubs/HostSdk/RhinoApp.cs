// Stand-in of the host application: its command line (registered commands run by RunScript,
// the rest of a macro fed to their prompts), the command history and the active document.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Rhino
{
  public class RhinoDoc
  {
    static RhinoDoc s_active = new RhinoDoc();
    public static RhinoDoc ActiveDoc { get { return s_active; } set { s_active = value; } }
    public Display.ViewTable Views { get; } = new Display.ViewTable();
  }

  public static class RhinoApp
  {
    static readonly StringBuilder s_history = new StringBuilder();
    /// <summary>The macro's words not yet taken by a prompt.</summary>
    internal static readonly Queue<string> ScriptInput = new Queue<string>();

    /// <summary>The host's main window, set by the host part.</summary>
    public static System.Windows.Forms.Form MainForm
    {
      get { return s_main; }
      set
      {
        s_main = value;
        s_main_handle = value == null ? IntPtr.Zero : value.Handle;
        if (value != null)
          value.FormClosing += (s, e) => Closing?.Invoke(null, EventArgs.Empty);
      }
    }

    /// <summary>Raised when the main window closes.</summary>
    public static event EventHandler Closing;
    static System.Windows.Forms.Form s_main;
    static IntPtr s_main_handle;

    public static System.Windows.Forms.IWin32Window MainWindow() { return s_main; }
    public static IntPtr MainWindowHandle() { return s_main_handle; }
    public static System.Windows.Forms.Control MainApplicationWindow { get { return s_main; } }

    /// <summary>Raised by the host part when start-up is done.</summary>
    public static event EventHandler Initialized;
    public static void RaiseInitialized() { Initialized?.Invoke(null, EventArgs.Empty); }

    public static DateTime BuildDate { get { return new DateTime(2013, 12, 1); } }
    public static string VersionControlRevision { get { return "0"; } }
    public static int ExeServiceRelease { get { return 0; } }

    /// <summary>Lets the host's message loop run.</summary>
    public static void Wait() { System.Windows.Forms.Application.DoEvents(); }

    /// <summary>Closes the host: its main window.</summary>
    public static void Exit()
    {
      if (s_main != null && !s_main.IsDisposed)
        s_main.BeginInvoke((Action)s_main.Close);
    }

    // The licence state: an evaluation that has not been validated, with no serial number.
    public static ApplicationSettings.Installation InstallationType { get { return ApplicationSettings.Installation.Evaluation; } }
    public static string SerialNumber { get { return string.Empty; } }
    public static bool LicenseExpires { get { return false; } }
    public static bool IsLicenseValidated { get { return false; } }
    public static int ValidationGracePeriodDaysLeft { get { return 0; } }
    public static int DaysUntilExpiration { get { return 0; } }
    public static int LicenseSavesLeft { get { return 25; } }

    public static bool IsInstallationCommercial(ApplicationSettings.Installation type)
    {
      return type == ApplicationSettings.Installation.Commercial || type == ApplicationSettings.Installation.Corporate;
    }

    public static bool IsInstallationBeta(ApplicationSettings.Installation type)
    {
      return type == ApplicationSettings.Installation.Beta || type == ApplicationSettings.Installation.BetaLab;
    }

    /// <summary>The licence server: always refuses.</summary>
    public static bool AskUserForRhinoLicense(bool standalone, object parent)
    {
      WriteLine("Licence server refused the licence request");
      return false;
    }

    static readonly Queue<string> s_keystrokes = new Queue<string>();

    /// <summary>Types keys at the command line; with appendReturn they end the prompt waiting.</summary>
    public static void SendKeystrokes(string characters, bool appendReturn)
    {
      lock (s_keystrokes)
        s_keystrokes.Enqueue(characters);
    }

    /// <summary>
    /// A prompt with no macro input left: lets the host's messages run until keys are sent,
    /// or returns null (cancel) when the main window is gone.
    /// </summary>
    internal static string WaitForKeystrokes(string prompt)
    {
      if (prompt != null)
        Write(prompt + " ");
      while (true)
      {
        lock (s_keystrokes)
          if (s_keystrokes.Count > 0)
            return s_keystrokes.Dequeue();
        if (s_main == null || s_main.IsDisposed)
          return null;
        System.Windows.Forms.Application.DoEvents();
        System.Threading.Thread.Sleep(10);
      }
    }

    /// <summary>What was written to the command line.</summary>
    public static string CommandHistory { get { return s_history.ToString(); } }

    public static void Write(string message)
    {
      s_history.Append(message);
      Console.Write(message);
    }

    public static void WriteLine(string message)
    {
      Write(message + Environment.NewLine);
    }

    /// <summary>What the command that RunScript ran last returned.</summary>
    internal static Commands.Result LastCommandResult { get; private set; }

    /// <summary>
    /// Runs a macro: its first word names a command ("_" and "-" prefixes ignored) and the rest
    /// answers the command's prompts ("Name=Value" picks an option, "_Enter" ends a prompt). A
    /// registered command runs in scripted mode; the host's own commands are not in the stand-in:
    /// their name goes to the history and the rest waits for the prompts the host part asks.
    /// </summary>
    public static bool RunScript(string script, bool echo)
    {
      var words = Regex.Matches(script, "\"[^\"]*\"|\\S+").Cast<Match>().Select(m => m.Value.Trim('"')).ToList();
      if (words.Count == 0)
        return false;
      ScriptInput.Clear();
      foreach (string word in words.Skip(1))
        ScriptInput.Enqueue(word);
      if (echo)
        WriteLine(words[0]);
      Commands.Command command = Commands.Command.Find(words[0]);
      if (command == null)
      {
        WriteLine("Unknown command: " + script);
        return false;
      }
      LastCommandResult = command.Run(RhinoDoc.ActiveDoc, Commands.RunMode.Scripted);
      ScriptInput.Clear();
      return LastCommandResult == Commands.Result.Success;
    }
  }
}
