/*
 * Bridges the scripting shell's console interface to Rhino's command line. ReadLine prompts
 * through a Rhino string getter, and every write ends in RhinoApp.Write. ReadLine maps
 * "quit"/"exit" to null, the same value as a cancelled prompt. It handles "options" by opening a
 * dialog and returning an empty line, and passes any other text to InputLog subscribers. Output
 * and ErrorOutput only hold writers; nothing here writes to them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting.Shell;
using Style = Microsoft.Scripting.Hosting.Shell.Style;
using Microsoft.Scripting.Utils;

using Rhino;
using Rhino.Input.Custom;
using Rhino.Commands;

namespace RhinoDLR_Python
{
  class InteractiveConsole : IConsole
  {
    Action<string> m_inputlog;
    public event Action<string> InputLog
    {
      // Lock-free subscribe: if another thread changed m_inputlog between read and
      // CompareExchange, the loop recombines from the newer value so no handler is lost; remove
      // works the same way.
      add { Action<String> input = m_inputlog; while(true) { Action<String> inputOld = input; Action<String> inputNew = (Action<String>)Delegate.Combine(inputOld, value); input = Interlocked.CompareExchange<Action<String>>(ref m_inputlog, inputNew, inputOld); if(ReferenceEquals(input, inputOld)) break; } }
      remove { Action<String> input = m_inputlog; while(true) { Action<String> inputOld = input; Action<String> inputNew = (Action<String>)Delegate.Remove(inputOld, value); input = Interlocked.CompareExchange<Action<String>>(ref m_inputlog, inputNew, inputOld); if (ReferenceEquals(input, inputOld)) break; } }
    }

    TextWriter _output = null;
    public TextWriter Output
    {
      get { return _output; }
      set {
        // Both writers start null, but once assigned they can never be reset to null.
        ContractUtils.RequiresNotNull(value, "value");
        _output = value;
      }
    }

    TextWriter _errorOutput = null;
    public TextWriter ErrorOutput
    {
      get { return _errorOutput; }
      set
      {
        ContractUtils.RequiresNotNull(value, "value");
        _errorOutput = value;
      }
    }

    public virtual string ReadLine(int autoIndentSize)
    {
      GetString gs = new GetString();
      gs.SetCommandPrompt(">>>");
      gs.AcceptNothing(true);
      gs.GetLiteralString();
      // An accepted empty line (Nothing) is an empty line for the shell.
      if (gs.CommandResult() != Result.Success && gs.CommandResult() != Result.Nothing)
        return null;
      string text = gs.StringResult();
      // Keywords match exactly, so "Quit" or " exit" are ordinary input; none of the three
      // keywords reach InputLog.
      if (text == "quit" || text=="exit")
        text = null;
      else if (text == "options")
      {
        OptionsForm.ShowOptionsDialog(RhinoApp.MainWindow());
        text = "";
      }
      else
      {
        if (m_inputlog != null)
          m_inputlog(text);
      }
      return text;
    }

    public virtual void Write(string text, Style style)
    {
      // Out, Error and Warning all print identically; any other style prints nothing.
      switch (style)
      {
        case Style.Out:
            RhinoApp.Write(text);
            break;
        case Style.Error:
            RhinoApp.Write(text);
            break;
        case Style.Warning:
            RhinoApp.Write(text);
            break;
      }
    }

    public void WriteLine(string text, Style style)
    {
      Write(text + Environment.NewLine, style);
    }

    public void WriteLine()
    {
      Write(Environment.NewLine, Style.Out);
    }
  }
}
