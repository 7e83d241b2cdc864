/*
 * Hooks a trace callback into the IronPython engine so running scripts pause at editor breakpoints
 * and can be stepped through. SetupDebugging must run first: it checks whether any open document
 * has breakpoints, records the active document, and either installs TracebackFunction or clears
 * tracing. TracebackFunction then runs for each trace event, deciding from the current step mode
 * and call depth whether to stop. On each stop it hands control to the form, whose answer becomes
 * the next step mode.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IronPython.Runtime.Exceptions;
using IronPython.Hosting;

namespace RhinoDLR_Python
{
  class Debugger
  {
    /// <summary>
    /// Initializes the python debugging environment.
    /// </summary>
    /// <returns>True if breakpoints are set, False if no breakpoints are set.</returns>
    public bool SetupDebugging(ScriptForm debugger_form, bool enable)
    {
      // Resets the state so a step mode or script id from a previous run does not carry over.
      m_scriptIdAtStart = Guid.Empty;
      m_result = StepResult.NotDebugging;

      TracebackDelegate d = null;
      m_debugger_form = debugger_form;

      if (enable)
      {
        // The caller's flag only permits debugging; it stays on only if some open document has at
        // least one breakpoint, so two open documents with no breakpoints give false.
        enable = false;
        List<ScriptEditor.Model.ScriptDocument> documents = ScriptEditor.Model.Documents.OpenDocuments;
        for (int i = 0; i < documents.Count; i++)
        {
          int[] breakpoints = documents[i].GetBreakPointLines();
          if (null != breakpoints && breakpoints.Length > 0)
          {
            enable = true;
            break;
          }
        }
      }
     
      if (enable)
      {
        d = TracebackFunction;
        m_scriptIdAtStart = ScriptEditor.Model.Documents.ActiveDocumentId;
      }

      if (null != m_debugger_form)
        m_debugger_form.SetupDebugging(enable);

      // A null delegate clears any trace callback, so scripts without breakpoints run untraced.
      Python.SetTrace(RhinoPython.Host.Engine, d);

      return (null != d);//true if breakpoints are set.
    }


    Guid m_scriptIdAtStart = Guid.Empty;
    /// <summary>
    /// Depth of calls entered since a step-over or step-out began; 0 means execution is back in the
    /// frame where stepping started.
    /// </summary>
    int m_calldepth;
    StepResult m_result;
    ScriptForm m_debugger_form;

    TracebackDelegate TracebackFunction(TraceBackFrame frame, string result, object payload)
    {
      // Returning null stops tracing for this frame once the user chose run-to-end or no form is
      // attached.
      if (StepResult.RunToEnd == m_result || null == m_debugger_form)
        return null;

      // If we are changing states, then change call depth to 0.
      if (StepResult.StepOut != m_result
        && StepResult.StepOver != m_result)
          {m_calldepth = 0;}

      string path = frame.f_code.co_filename;
      int lineno = (int)frame.f_lineno;
        bool priv_debug = false;

      if (StepResult.Continue == m_result || StepResult.NotDebugging == m_result)
      {
        if (result == "line")
        {
          Guid scriptid = ScriptEditor.Model.Documents.FindScript(path);
          // A script run from an unsaved buffer reports the temp path, so it is matched to the
          // document that was active when debugging started.
          if (Guid.Empty == scriptid && path == ScriptEditor.Model.ScriptDocument.TempScriptPath)
          {
            ScriptEditor.Model.ScriptDocument document = ScriptEditor.Model.Documents.DocumentFromId(m_scriptIdAtStart);
            if (null != document && document.Id == m_scriptIdAtStart)
            {
              scriptid = m_scriptIdAtStart;
            }
          }

          ScriptEditor.Model.ScriptDocument doc = ScriptEditor.Model.Documents.DocumentFromId(scriptid);

          if (null != doc)
          {
            int[] breakpoints = doc.GetBreakPointLines();
            if (null != breakpoints)
            {
              for (int i = 0; i < breakpoints.Length; i++)
              {
                if (breakpoints[i] == lineno)
                {
                  priv_debug = true;
                  break;
                }
              }
            }
          }
        }
      }
      else if (StepResult.StepIn == m_result)
      {
        if (result == "line")
        {
          priv_debug = true;
        }
      }
      else if (StepResult.StepOver == m_result)
      {
        // For example, stepping over a line that calls f: the "call" raises the depth to 1, so
        // lines inside f are skipped, and f's "return" brings it back to 0 and switches to
        // step-in, so the next line stops.
        if (result == "line" && 0 == m_calldepth)
        {
          priv_debug = true;
        }
        else if (result == "call")
        {
          m_calldepth++;
        }
        else if (result == "return")
        {
          m_calldepth--;

          // If recursion or return otherwise continue to step in mode
          if (m_calldepth < 1)
          {
            priv_debug = false;
            m_result = StepResult.StepIn;
          }
        }
      }
      else if (StepResult.StepOut == m_result)
      {
        if (result == "line" && 0 == m_calldepth)
        {
          priv_debug = true;
        }
        else if (result == "call")
        {
          m_calldepth++;
        }
        else if (result == "return")
        {
          // Leaving the current function switches to step-in so the caller's next line stops; a
          // return from a function it called only counts down.
          m_calldepth--;
          if (m_calldepth < 1)
          {
            priv_debug = false;
            m_result = StepResult.StepIn;
          }
        }
      }

      if (priv_debug)
      {
        m_result = m_debugger_form.DebugBreakpoint(frame, path, lineno, m_scriptIdAtStart);
        //custom: hack on calldepth;
        if (StepResult.StepOut == m_result)
        {
          // Starting at 1 makes the current function's own return end the step-out.
          m_calldepth = 1;
        }

        if (m_result == StepResult.Break)
        {
          // Throwing unwinds out of the running script, which ends the run.
          throw new ApplicationException("!!!Break Python Script!!!");
        }
      }

      // Returning this callback keeps tracing active for the frame's later events.
      return TracebackFunction;
    }
  }
}
