// Stand-in of the host SDK's localization: every text is returned in English.
namespace Rhino.UI
{
  public static class Localization
  {
    public static string LocalizeString(string english, int contextId)
    {
      return english;
    }

    public static string LocalizeString(string english, object assemblyOrObject, int contextId)
    {
      return english;
    }

    /// <summary>The form is already in English.</summary>
    public static void LocalizeForm(System.Windows.Forms.Control form)
    {
    }
  }
}
