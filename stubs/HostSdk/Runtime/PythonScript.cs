// Stand-in of the host's base class of a Python script scope (the plug-in implements it).
namespace Rhino.Runtime
{
  public abstract class PythonScript
  {
    public abstract object EvaluateExpression(string statements, string expression);
  }
}
