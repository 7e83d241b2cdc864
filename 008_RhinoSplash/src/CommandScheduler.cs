using System;
using System.Collections.Generic;
using Rhino;

namespace RhinoSplash
{
  /// <summary>
  /// Runs what the user asks of the host from the splash. Before the host is initialised the
  /// commands wait in a queue (RhinoCommandEnqueued tells the splash) and run, in order, once it is.
  /// </summary>
  class CommandScheduler
  {
    static readonly CommandScheduler s_instance = new CommandScheduler();
    readonly Queue<ISplashCommand> m_queue = new Queue<ISplashCommand>();

    public static CommandScheduler Instance
    {
      get { return s_instance; }
    }

    public event Action RhinoCommandEnqueued;

    class SplashCommand : ISplashCommand
    {
      readonly Action m_action;
      public SplashCommand(Action action) { m_action = action; }
      public void Execute() { m_action(); }
    }

    void Schedule(Action action)
    {
      if (SplashController.RhinoIsInitialized)
      {
        action();
        return;
      }
      lock (m_queue)
        m_queue.Enqueue(new SplashCommand(action));
      RhinoCommandEnqueued?.Invoke();
    }

    public void ExecuteCommandQueue()
    {
      ISplashCommand[] commands;
      lock (m_queue)
      {
        commands = m_queue.ToArray();
        m_queue.Clear();
      }
      foreach (ISplashCommand command in commands)
        command.Execute();
    }

    /// <summary>Opens the model in the host, then closes the splash.</summary>
    public void OpenFile(string path)
    {
      SplashController.SetFileToOpen(path);
      Schedule(() =>
      {
        RhinoApp.RunScript(string.Format("_-Open \"{0}\"", path), false);
        SplashController.HideView();
      });
    }

    /// <summary>Starts a new model from the template (and counts the template's use), then closes the splash.</summary>
    public void OpenTemplateFile(string path)
    {
      SplashData.Instance.IncrementTemplateUsage(path);
      Schedule(() =>
      {
        RhinoApp.RunScript(string.Format("_-New \"{0}\"", path), false);
        SplashController.HideView();
      });
    }

    public void ShowOpenDialog()
    {
      SplashController.ShowFileOpenDialog();
    }

    public void ScheduleCloseSplash()
    {
      Schedule(SplashController.HideView);
    }

    /// <summary>Starts the downloaded installer and closes the host, which the installer restarts.</summary>
    public void InstallUpdatesAndRestart()
    {
      Toolbars.Updates.CheckForUpdates.InstallUpdates();
      SplashController.HideView();
      RhinoApp.Exit();
    }
  }
}
