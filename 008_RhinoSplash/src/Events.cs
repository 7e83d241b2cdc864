/*
 * Event argument types that carry either the tab whose state changed or the title and address of a
 * link.
 */
using System;

namespace RhinoSplash
{
  internal class TabActivatedEventArgs : EventArgs
  {
    public Tabs tab;
  }

  internal class TabDeactivatedEventArgs : EventArgs
  {
    public Tabs tab;
  }

  internal class LinkClickedEventArgs : EventArgs
  {
    public string url { get; set; }
    public string title { get; set; }
  }
  
}
