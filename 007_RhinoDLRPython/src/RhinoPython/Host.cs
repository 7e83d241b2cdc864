using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IronPython.Hosting;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using Rhino;

namespace RhinoPython
{
  /// <summary>
  /// The one Python engine every scope of the plug-in runs on, with the host SDK's assembly
  /// loaded so scripts can import Rhino.
  /// </summary>
  public static class Host
  {
    static readonly object m_lock = new object();
    static ScriptEngine m_engine;
    static int m_running_scripts;
    static int m_engine_path_count;

    public static ScriptEngine Engine
    {
      get
      {
        lock (m_lock)
        {
          if (m_engine == null)
          {
            var engine = Python.CreateEngine();
            engine.Runtime.LoadAssembly(typeof(RhinoApp).Assembly);
            // IronPython 3 prints to the stream given here, not to a TextWriter.
            engine.Runtime.IO.SetOutput(new OutputStream(), Encoding.UTF8);
            engine.Runtime.IO.SetErrorOutput(new OutputStream(), Encoding.UTF8);
            m_engine_path_count = engine.GetSearchPaths().Count;
            m_engine = engine;
          }
          return m_engine;
        }
      }
    }

    /// <summary>True between OnBeginScript and OnEndScript of a command-line run.</summary>
    public static bool IsScriptRunning { get { return m_running_scripts > 0; } }

    public static void OnBeginScript() { m_running_scripts++; }

    public static void OnEndScript() { m_running_scripts = Math.Max(0, m_running_scripts - 1); }

    /// <summary>The engine's module search path: its own folders, then these, each once.</summary>
    public static void SetSearchPaths(IEnumerable<string> paths)
    {
      lock (m_lock)
      {
        var current = Engine.GetSearchPaths().Take(m_engine_path_count).ToList();
        foreach (string path in paths ?? Enumerable.Empty<string>())
          if (!string.IsNullOrEmpty(path) && !current.Contains(path))
            current.Add(path);
        Engine.SetSearchPaths(current);
      }
    }

    /// <summary>Makes the document the one scripts reach as scriptcontext.doc.</summary>
    public static void SetupScriptContext(RhinoDoc doc)
    {
      try
      {
        Engine.ImportModule("scriptcontext").SetVariable("doc", doc);
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>Hands what Python prints to the Output of the scope running on this thread.</summary>
    sealed class OutputStream : Stream
    {
      public override void Write(byte[] buffer, int offset, int count)
      {
        Action<string> output = PythonScriptScope.Running?.Output;
        if (output != null && count > 0)
          output(Encoding.UTF8.GetString(buffer, offset, count));
      }

      public override bool CanRead { get { return false; } }
      public override bool CanSeek { get { return false; } }
      public override bool CanWrite { get { return true; } }
      public override long Length { get { throw new NotSupportedException(); } }
      public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
      public override void Flush() { }
      public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
      public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
      public override void SetLength(long value) { throw new NotSupportedException(); }
    }
  }

  /// <summary>A Python scope on the shared engine.</summary>
  public class PythonScriptScope : Rhino.Runtime.PythonScript
  {
    [ThreadStatic] static PythonScriptScope m_running;
    readonly ScriptScope m_scope;

    public PythonScriptScope()
    {
      m_scope = Host.Engine.CreateScope();
      m_scope.SetVariable("__name__", "__main__");
    }

    /// <summary>The scope executing on the calling thread, which receives what Python prints.</summary>
    internal static PythonScriptScope Running { get { return m_running; } }

    /// <summary>Receives what the scope's code prints; null drops it.</summary>
    public Action<string> Output { get; set; }

    public void SetSearchPaths(IEnumerable<string> paths)
    {
      Host.SetSearchPaths(paths);
    }

    public void SetupScriptContext(RhinoDoc doc)
    {
      Host.SetupScriptContext(doc);
    }

    public object ExecuteScript(string statements)
    {
      return Run(() => Host.Engine.CreateScriptSourceFromString(statements, SourceCodeKind.Statements).Execute(m_scope));
    }

    /// <summary>Runs the file under the path as given, which is the code's file name in tracebacks.</summary>
    public object ExecuteFile(string path)
    {
      return Run(() =>
      {
        m_scope.SetVariable("__file__", path);
        return Host.Engine.CreateScriptSourceFromString(File.ReadAllText(path), path, SourceCodeKind.Statements).Execute(m_scope);
      });
    }

    public object EvaluateExpression(string expression)
    {
      return Run(() => Host.Engine.CreateScriptSourceFromString(expression, SourceCodeKind.Expression).Execute(m_scope));
    }

    /// <summary>Runs the statements, then returns the expression's value.</summary>
    public override object EvaluateExpression(string statements, string expression)
    {
      ExecuteScript(statements);
      return EvaluateExpression(expression);
    }

    public object GetVariable(string name)
    {
      return m_scope.GetVariable(name);
    }

    /// <summary>Runs the code with this scope receiving what Python prints on this thread.</summary>
    internal object Run(Func<object> execute)
    {
      PythonScriptScope previous = m_running;
      m_running = this;
      try
      {
        return execute();
      }
      finally
      {
        m_running = previous;
      }
    }
  }
}
