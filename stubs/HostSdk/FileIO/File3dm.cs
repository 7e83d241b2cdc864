// Stand-in of the host's model-file reader: model files are not read here, so there are no notes
// and no preview images.
namespace Rhino.FileIO
{
  public static class File3dm
  {
    public static string ReadNotes(string path) { return string.Empty; }
    public static System.Drawing.Image ReadPreviewImage(string path) { return null; }
  }
}
