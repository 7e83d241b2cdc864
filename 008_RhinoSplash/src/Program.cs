/*
 * Writes a trace line tagged with the managed thread id; thread 7 gives "Splash thread 07 : msg".
 */
namespace RhinoSplash
{
  static class Program
  {
    public static void DebugTrace(string msg)
    {
      var currentThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
      System.Diagnostics.Trace.WriteLine(string.Format("Splash thread {0:00} : {1}", currentThreadId, msg));
    }
  }
}
