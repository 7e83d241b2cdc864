/*
 * Gives access to the assembly's embedded resources through a lazily created ResourceManager.
 */
namespace RhinoWindows.Properties
{
  /// <summary>The library's resources, embedded from Resources.resx.</summary>
  internal static class Resources
  {
    static System.Resources.ResourceManager s_manager;

    internal static System.Resources.ResourceManager ResourceManager
    {
      get
      {
        // Created on first use and reused afterwards.
        if (s_manager == null)
          s_manager = new System.Resources.ResourceManager("RhinoWindows.Properties.Resources", typeof(Resources).Assembly);
        return s_manager;
      }
    }

    /// <summary>The eyedropper cursor (.cur file).</summary>
    internal static byte[] dropper
    {
      // GetObject returns null when no resource has that name, and the cast passes null through.
      get { return (byte[])ResourceManager.GetObject("dropper"); }
    }
  }
}
