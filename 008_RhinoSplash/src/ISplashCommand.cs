/*
 * Defines one parameterless action, Execute, that each splash command carries out.
 */
namespace RhinoSplash
{
  interface ISplashCommand
  {
    void Execute();
  }
}
