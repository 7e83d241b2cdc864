/*
 * Registers a hidden, transparent Rhino command named XAMLExportOptionsDialog that returns
 * whatever the plug-in's UI(true, true) call returns.
 */
using Rhino.Commands;

namespace export_xaml
{
  [Rhino.Commands.CommandStyle(Rhino.Commands.Style.Hidden | Rhino.Commands.Style.Transparent)]
  public class export_xamlPlugInOptionsCommand : Rhino.Commands.Command
  {
    public override string EnglishName
    {
      get { return "XAMLExportOptionsDialog"; }
    }

    protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
    {
      return export_xamlPlugIn.thePlugIn.UI(true,true);
    }
  }
}
