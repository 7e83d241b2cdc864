/*
 * Declares a serializable link record holding label, address and tooltip text, plus recovery
 * choices.
 */
using System;

namespace RhinoSplash
{
  [Serializable]
  struct LinkData
  {
    public string Label;
    public string Url;
    public string ToolTip;
  }

  enum RecoveryAction
  {
    None,
    OpenBackup,
    OpenOriginal,
    OpenBoth
  }
}
