using Rhino;
using Rhino.Commands;
using Rhino.UI;
using IronPython.Hosting;

namespace RhinoDLR_Python
{
  /// <summary>
  /// The interactive Python shell at the command line: each line is read at the ">>>" prompt and
  /// what the shell prints goes to the command window, until quit or exit.
  /// </summary>
  public class PythonConsoleCommand : Command
  {
    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("PythonConsole"); }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var scope = new RhinoPython.PythonScriptScope();
      scope.SetSearchPaths(IronPythonPlugIn.thePlugIn.SearchPaths);
      scope.SetupScriptContext(doc);
      scope.Output = RhinoApp.Write;
      scope.Run(() =>
      {
        new PythonCommandLine().Run(RhinoPython.Host.Engine, new InteractiveConsole(), new PythonConsoleOptions());
        return null;
      });
      return Result.Success;
    }
  }
}
