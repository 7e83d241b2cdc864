/*
 * Gives the script editor's tab bitmaps, read by name from the embedded resources.
 */
namespace RhinoDLR_Python.Properties
{
  /// <summary>The plug-in's images (Properties/Resources.resx).</summary>
  internal static class Resources
  {
    /// <summary>
    /// Created once, when the class is first used; both properties fetch through it on each read.
    /// </summary>
    static readonly System.Resources.ResourceManager m_manager =
      new System.Resources.ResourceManager("RhinoDLR_Python.Properties.Resources", typeof(Resources).Assembly);

    internal static System.Drawing.Bitmap Tab_CloseFile { get { return (System.Drawing.Bitmap)m_manager.GetObject("Tab_CloseFile"); } }
    internal static System.Drawing.Bitmap Tab_NewFile { get { return (System.Drawing.Bitmap)m_manager.GetObject("Tab_NewFile"); } }
  }
}
