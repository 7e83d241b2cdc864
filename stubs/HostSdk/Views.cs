// Stand-in of the host's views of a document: the redraw switch.
namespace Rhino.Display
{
  public class ViewTable
  {
    public bool RedrawEnabled { get; set; } = true;
    public void Redraw() { }
  }
}
