using System;
using System.Windows.Input;

namespace RhinoWindows.Input
{
  /// <summary>A command over an action, enabled while canExecute (when given) answers true.</summary>
  public class DelegateCommand : ICommand
  {
    readonly Action m_execute;
    readonly Func<bool> m_can_execute;

    public DelegateCommand(Action execute, Func<bool> canExecute)
    {
      if (execute == null)
        throw new ArgumentNullException("execute");
      m_execute = execute;
      m_can_execute = canExecute;
    }

    /// <summary>Not raised: canExecute is asked each time.</summary>
    public event EventHandler CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object parameter)
    {
      return m_can_execute == null || m_can_execute();
    }

    public void Execute(object parameter)
    {
      if (CanExecute(parameter))
        m_execute();
    }
  }
}
