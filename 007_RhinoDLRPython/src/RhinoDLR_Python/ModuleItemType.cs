/*
 * Enumerates the kinds of item a module listing can hold (packages, modules, properties, enums,
 * functions and events), with Unknown as the zero value, so a defaulted field reads as Unknown.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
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
  enum ModuleItemType
  {
    Unknown = 0,
    Package,
    Module,
    Property,
    Enum,
    Function,
    Event,
  };
}
