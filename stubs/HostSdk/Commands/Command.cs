// Stand-in of the host's command classes: a command registers itself when created.
using System;
using System.Collections.Generic;
using System.Linq;

// The host part (example/) and the tests run commands as the host does, interactively too.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Example")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace Rhino.Commands
{
  public enum Result { Success, Cancel, Nothing }

  public enum RunMode { Interactive, Scripted }

  [Flags]
  public enum Style { Hidden = 1, ScriptRunner = 2, Transparent = 4 }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class CommandStyleAttribute : Attribute
  {
    public CommandStyleAttribute(Style styles) { Styles = styles; }
    public Style Styles { get; private set; }
  }

  public abstract class Command
  {
    static readonly List<Command> s_commands = new List<Command>();

    protected Command()
    {
      lock (s_commands)
      {
        s_commands.RemoveAll(c => c.GetType() == GetType());
        s_commands.Add(this);
      }
    }

    public abstract string EnglishName { get; }

    protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

    /// <summary>The registered command of that English name ("_" and "-" prefixes ignored), or null.</summary>
    internal static Command Find(string name)
    {
      name = name.TrimStart('_', '-');
      lock (s_commands)
        return s_commands.FirstOrDefault(c => string.Equals(c.EnglishName, name, StringComparison.OrdinalIgnoreCase));
    }

    internal Result Run(RhinoDoc doc, RunMode mode)
    {
      return RunCommand(doc, mode);
    }
  }
}
