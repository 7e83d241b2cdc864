/*
 * Enumerates script languages, with RhinoScript as the zero default value.
 */
namespace ScriptEditor.Model
{
  enum ScriptLanguage
  {
    RhinoScript = 0,
    IronPython,
  };
}
