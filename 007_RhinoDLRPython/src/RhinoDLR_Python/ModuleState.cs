/*
 * Enumerates the states NotBuilt, Building, Built and Dirty, with NotBuilt as the zero value, so a
 * freshly defaulted field reads as NotBuilt.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using IronPython.Hosting;
using ICSharpCode.TextEditor;
using ScriptEditor.Model;
using IronPython.Runtime;
using IronPython.Runtime.Operations;
using IronPython.Runtime.Types;
using Utility;


namespace RhinoDLR_Python
{
  enum ModuleState
  {
    NotBuilt = 0,
    Building,
    Built,
    Dirty,
  };
}
