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
      // The WPF page, or the WinForms page where there is no WPF (Mono).
      if (System.Type.GetType("Mono.Runtime") != null)
        pages.Add(new LicenseOptionsDialogPage());
      else
        pages.Add(WpfPage());
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static OptionsDialogPage WpfPage()
    {
      return new LicenseOptionsWpfDialogPage();
    }
  }
}
