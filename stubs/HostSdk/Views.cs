// Stand-in of the host's views of a document: the redraw switch and a redraw count.
namespace Rhino.Display
{
  public class ViewTable
  {
    public bool RedrawEnabled { get; set; } = true;
    public int RedrawCount { get; private set; }
    public void Redraw() { RedrawCount++; }
  }
}
