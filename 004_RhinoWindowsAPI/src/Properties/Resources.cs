/*
 * Gives the assembly's embedded bitmaps through a resource manager that is created on first use.
 */
namespace Rhino.WindowsAPI.Properties
{
  /// <summary>The part's images, embedded from Resources.resx.</summary>
  internal static class Resources
  {
    static System.Resources.ResourceManager s_manager;

    internal static System.Resources.ResourceManager ResourceManager
    {
      get
      {
        if (s_manager == null)
          s_manager = new System.Resources.ResourceManager("Rhino.WindowsAPI.Properties.Resources", typeof(Resources).Assembly);
        return s_manager;
      }
    }

    internal static System.Drawing.Bitmap rightarrow_alpha
    {
      // The image is fetched by name on each read, and the cast expects the resource to be a
      // bitmap.
      get { return (System.Drawing.Bitmap)ResourceManager.GetObject("rightarrow_alpha"); }
    }
  }
}
