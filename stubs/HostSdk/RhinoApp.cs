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
  }

  public static class RhinoApp
  {
    static readonly StringBuilder s_history = new StringBuilder();
    /// <summary>The macro's words not yet taken by a prompt.</summary>
    internal static readonly Queue<string> ScriptInput = new Queue<string>();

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
        WriteLine("Unknown command: " + words[0]);
        return false;
      }
      Commands.Result rc = command.Run(RhinoDoc.ActiveDoc, Commands.RunMode.Scripted);
      ScriptInput.Clear();
      return rc == Commands.Result.Success;
    }
  }
}
