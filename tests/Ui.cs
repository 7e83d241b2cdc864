using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Tests
{
  /// <summary>Drives forms under Xvfb as a user would, from a timer on the UI thread while a modal form runs.</summary>
  static class Ui
  {
    /// <summary>Runs act on the first open form that matches, once one is shown; then show() is called and returned.</summary>
    public static T WhileShown<T>(Func<Form, bool> match, Action<Form> act, Func<T> show)
    {
      var timer = new Timer { Interval = 100 };
      bool done = false;
      Exception failure = null;
      DateTime give_up = DateTime.Now.AddSeconds(20);
      timer.Tick += (s, e) =>
      {
        Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
        if (form == null && DateTime.Now > give_up)
        {
          failure = new TimeoutException("The expected form was not shown");
          timer.Stop();
          foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
            open.Close();
          return;
        }
        if (form == null || done)
          return;
        done = true;
        timer.Stop();
        try
        {
          act(form);
        }
        catch (Exception ex)
        {
          // A failure must not leave the modal form open: it is recorded, the form is closed and
          // the failure thrown once the form has returned.
          failure = ex;
          form.Close();
        }
      };
      timer.Start();
      try
      {
        T result = show();
        if (failure != null)
          throw new Exception("Driving the form failed", failure);
        return result;
      }
      finally
      {
        timer.Dispose();
      }
    }

    public static IEnumerable<Control> All(Control parent)
    {
      foreach (Control child in parent.Controls)
      {
        yield return child;
        foreach (Control grandchild in All(child))
          yield return grandchild;
      }
    }

    public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
    {
      return All(parent).OfType<T>().First(match);
    }
  }
}
