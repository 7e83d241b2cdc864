/*
 * Enumerates stepping results, with NotDebugging as the zero default value.
 */
namespace RhinoDLR_Python
{
  enum StepResult
  {
    NotDebugging = 0,
    StepIn,
    StepOut,
    StepOver,
    Continue,
    RunToEnd,
    Break
  };
}
