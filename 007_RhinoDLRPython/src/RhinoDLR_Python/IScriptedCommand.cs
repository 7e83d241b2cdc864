/*
 * Declares an internal contract for objects that report a script path.
 */
namespace RhinoDLR_Python
{
  internal interface IScriptedCommand
  {
    string ScriptPath();
  }
}
