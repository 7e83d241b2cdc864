// Stand-in of the host's localization of command names: the English name.
namespace Rhino.UI
{
  public static class LOC
  {
    public static string COMMANDNAME(string english) { return english; }
  }
}
