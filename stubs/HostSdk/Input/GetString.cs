// Stand-in of the host's string prompt: a macro's next word answers it ("Name=Value" or "Name"
// picks an option); with no word left it waits, letting the host's messages run, until
// RhinoApp.SendKeystrokes ends the prompt or the main window closes (cancel).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Rhino.Commands;

namespace Rhino.Input.Custom
{
  public class GetString
  {
    readonly List<CommandLineOption> m_options = new List<CommandLineOption>();
    bool m_accept_nothing;
    string m_string;
    GetResult m_result = GetResult.NoResult;

    public void SetCommandPrompt(string prompt) { Prompt = prompt; }
    internal string Prompt { get; private set; }
    public void AcceptNothing(bool enable) { m_accept_nothing = enable; }
    public void EnableTransparentCommands(bool enable) { }

    public int AddOptionToggle(string englishName, ref OptionToggle toggleValue)
    {
      m_options.Add(new CommandLineOption(m_options.Count + 1, englishName) { Toggle = toggleValue });
      return m_options.Count;
    }

    /// <summary>Reads one word: an option or the string.</summary>
    public GetResult Get() { return Read(false); }

    /// <summary>Reads the rest of the input as one string, options not recognised.</summary>
    public GetResult GetLiteralString() { return Read(true); }

    public Result CommandResult()
    {
      if (m_result == GetResult.Nothing)
        return Result.Nothing;
      return m_result == GetResult.Cancel || m_result == GetResult.NoResult ? Result.Cancel : Result.Success;
    }

    public string StringResult() { return m_string; }

    GetResult Read(bool literal)
    {
      string text;
      if (RhinoApp.ScriptInput.Count > 0)
        text = literal ? string.Join(" ", RhinoApp.ScriptInput.ToArray()) : RhinoApp.ScriptInput.Dequeue();
      else
        text = RhinoApp.WaitForKeystrokes(Prompt);
      if (literal)
        RhinoApp.ScriptInput.Clear();
      m_string = null;
      if (text == null || string.Equals(text, "_Cancel", StringComparison.OrdinalIgnoreCase))
        return m_result = GetResult.Cancel;
      if (text.Length == 0 || string.Equals(text, "_Enter", StringComparison.OrdinalIgnoreCase))
      {
        m_string = string.Empty;
        return m_result = m_accept_nothing ? GetResult.Nothing : GetResult.Cancel;
      }
      string name = text.Split('=')[0].TrimStart('_', '-');
      CommandLineOption option = literal ? null : m_options.FirstOrDefault(o => string.Equals(o.EnglishName, name, StringComparison.OrdinalIgnoreCase));
      if (option != null)
      {
        string value = text.Contains('=') ? text.Substring(text.IndexOf('=') + 1) : null;
        option.Toggle.CurrentValue = value == null ? !option.Toggle.CurrentValue
          : string.Equals(value, option.Toggle.OnValue, StringComparison.OrdinalIgnoreCase) || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        return m_result = GetResult.Option;
      }
      m_string = text;
      return m_result = GetResult.String;
    }
  }
}
