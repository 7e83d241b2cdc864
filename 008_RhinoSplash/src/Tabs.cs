/*
 * Lists serializable tab identifiers, with None as the first and default value.
 */
using System;

namespace RhinoSplash
{
  [Serializable]
  enum Tabs
  {
    None,
    New,
    Recent,
    License
  }
}
