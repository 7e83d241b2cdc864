// Stand-in of the host's plug-in base class: the host creates the plug-in and asks it for its
// Options pages.
using System.Collections.Generic;

namespace Rhino.PlugIns
{
  public enum PlugInLoadTime { WhenNeeded, WhenNeededOrOptionsDialog }

  public abstract class PlugIn
  {
    public virtual PlugInLoadTime LoadTime { get { return PlugInLoadTime.WhenNeeded; } }

    protected virtual void OptionsDialogPages(List<UI.OptionsDialogPage> pages)
    {
    }

    /// <summary>What the host does when it builds the Options dialog.</summary>
    public List<UI.OptionsDialogPage> CollectOptionsDialogPages()
    {
      var pages = new List<UI.OptionsDialogPage>();
      OptionsDialogPages(pages);
      return pages;
    }
  }
}
