// Stand-in of the host's Options dialog page.
namespace Rhino.UI
{
  public abstract class OptionsDialogPage
  {
    protected OptionsDialogPage(string englishPageTitle) { EnglishPageTitle = englishPageTitle; }
    public string EnglishPageTitle { get; private set; }
    public virtual string LocalPageTitle { get { return EnglishPageTitle; } }
    public abstract System.Windows.Forms.Control PageControl { get; }
  }
}
