using System.Collections.Generic;
using Rhino.PlugIns;
using Rhino.UI;

namespace LicenseOptions
{
  /// <summary>
  /// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
  /// class. DO NOT create instances of this class yourself. It is the
  /// responsibility of Rhino to create an instance of this class.</para>
  /// </summary>
  public class LicenseOptionsPlugIn : PlugIn
  {

    public override PlugInLoadTime LoadTime
    {
      // Loads the plug-in when it is needed or when the Options dialog opens, so the Licenses page
      // is always listed.
      get { return PlugInLoadTime.WhenNeededOrOptionsDialog; }
    }

    protected override void OptionsDialogPages(List<OptionsDialogPage> pages)
    {
      // Only the WPF page is registered; LicenseOptionsDialogPage is not added here.
      pages.Add(new LicenseOptionsWpfDialogPage());
    }
  }
}
