// Stand-in of the host's command-line prompts: in a script the prompt takes the macro's next
// word ("Name=Value" sets an option, "Name" flips a toggle, "_Enter" or no word left ends it,
// "_Cancel" cancels).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Input
{
  public enum GetResult { NoResult, Cancel, Nothing, Option, String }
}

namespace Rhino.Input.Custom
{
  public class OptionToggle
  {
    /// <summary>
    /// offValue is ignored in this stub, unlike Rhino, which shows it for the off state; here any
    /// value but onValue or "true" turns the toggle off.
    /// </summary>
    public OptionToggle(bool initialValue, string offValue, string onValue)
    {
      CurrentValue = initialValue;
      OnValue = onValue;
    }

    public bool CurrentValue { get; set; }
    internal string OnValue { get; private set; }
  }

  public class CommandLineOption
  {
    internal CommandLineOption(int index, string englishName) { Index = index; EnglishName = englishName; }
    public int Index { get; private set; }
    public string EnglishName { get; private set; }
    public int CurrentListOptionIndex { get; internal set; }
    internal OptionToggle Toggle { get; set; }
    internal string[] ListValues { get; set; }
  }

  public class GetOption
  {
    readonly List<CommandLineOption> m_options = new List<CommandLineOption>();
    CommandLineOption m_option;
    bool m_accept_nothing;

    public void SetCommandPrompt(string prompt) { Prompt = prompt; }
    internal string Prompt { get; private set; }
    public void AcceptNothing(bool enable) { m_accept_nothing = enable; }
    public void ClearCommandOptions() { m_options.Clear(); }

    public int AddOptionToggle(string englishName, ref OptionToggle toggleValue)
    {
      m_options.Add(new CommandLineOption(m_options.Count + 1, englishName) { Toggle = toggleValue });
      return m_options.Count;
    }

    public int AddOptionList(string englishOptionName, IEnumerable<string> listValues, int listCurrentIndex)
    {
      m_options.Add(new CommandLineOption(m_options.Count + 1, englishOptionName) { ListValues = listValues.ToArray(), CurrentListOptionIndex = listCurrentIndex });
      return m_options.Count;
    }

    public int OptionIndex() { return m_option == null ? -1 : m_option.Index; }
    public CommandLineOption Option() { return m_option; }

    /// <summary>
    /// Unlike Rhino, which waits for the user, this reads only the next queued script word; with
    /// none left it returns Nothing if AcceptNothing is on, else Cancel.
    /// </summary>
    public GetResult Get()
    {
      m_option = null;
      if (RhinoApp.ScriptInput.Count == 0)
        return m_accept_nothing ? GetResult.Nothing : GetResult.Cancel;
      string word = RhinoApp.ScriptInput.Dequeue().TrimStart('_', '-');
      if (string.Equals(word, "Enter", StringComparison.OrdinalIgnoreCase))
        return GetResult.Nothing;
      if (string.Equals(word, "Cancel", StringComparison.OrdinalIgnoreCase))
        return GetResult.Cancel;
      string name = word.Split('=')[0], value = word.Contains('=') ? word.Substring(word.IndexOf('=') + 1) : null;
      CommandLineOption option = m_options.FirstOrDefault(o => string.Equals(o.EnglishName, name, StringComparison.OrdinalIgnoreCase));
      if (option == null)
      {
        RhinoApp.WriteLine("Unknown option: " + word);
        return GetResult.Cancel;
      }
      if (option.Toggle != null)
        option.Toggle.CurrentValue = value == null ? !option.Toggle.CurrentValue
          : string.Equals(value, option.Toggle.OnValue, StringComparison.OrdinalIgnoreCase) || value.Equals("true", StringComparison.OrdinalIgnoreCase);
      else if (option.ListValues != null && value != null)
      {
        int index = Array.FindIndex(option.ListValues, v => string.Equals(v, value, StringComparison.OrdinalIgnoreCase));
        if (index < 0)
        {
          RhinoApp.WriteLine("Unknown value: " + word);
          return GetResult.Cancel;
        }
        option.CurrentListOptionIndex = index;
      }
      m_option = option;
      return GetResult.Option;
    }
  }
}
