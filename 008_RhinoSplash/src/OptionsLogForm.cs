/*
 * Shows the service's event log entries in a read-only grid, filtered by the level picked in the
 * combo box. OnLoad selects "Success", and both that selection change and each later one reload
 * the rows through DisplayLogLines. DisplayLogLines opens a SolbeLor client channel to the local
 * machine, fetches every entry and keeps only those that pass the level filter.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace RhinoSplash
{
  public partial class OptionsLogForm : Form
  {
    /// <summary>
    /// Starts at Debug, but the combo handler replaces it before the first load in OnLoad.
    /// </summary>
    private SolbeLor.LogLevel displayLevel = SolbeLor.LogLevel.Debug;
    #region constructor

    public OptionsLogForm()
    {
      InitializeComponent();
    }

    #endregion

    #region overrides

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      // Setting the item raises SelectedIndexChanged, so displayLevel becomes Success before the
      // explicit load below.
      comboBox1.SelectedItem = "Success";

      DisplayLogLines();
    }

    #endregion

    #region helper methods

    private void DisplayLogLines()
    {
      try
      {

        using (var channel = new SolbeLor.ClientChannel())
        {
          Trace.WriteLine("OptionsLogForm::OnLoad() Connecting to McNeelUpdate service.");
          channel.Create("localhost");

          // Clearing first makes each call replace the rows; if the fetch then throws, the grid
          // stays empty and the error is reported in the catch.
          dataLogLines.Rows.Clear();

          Trace.WriteLine("OptionsLogForm::OnLoad() calling channel.GetEventLogs()");
          var logLines = channel.GetEventLogs();
          foreach (var line in logLines)
          {
            // A row is kept when its level's numeric value is at most the chosen one; with Warning
            // chosen, entries at Warning or any lower-valued level are shown.
            if ((int)line.LogLevel <= (int)displayLevel)
              dataLogLines.Rows.Add(new object[]{
                        line.UtcDate,
                        line.LogLevel,
                        line.Message,
                        line.HostId,
                        line.UserId,
                        line.UserEmail
                      });
          }
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine("OptionsLogForm::OnLoad() threw following exception:");
        Trace.Write(ex);

        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    #endregion


    private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
    {
      var selectedString = (string)comboBox1.SelectedItem;
      SolbeLor.LogLevel level;
      // A null or unmatched selection makes TryParse fail, so the filter falls back to Debug.
      displayLevel = Enum.TryParse(selectedString, out level) ? level : SolbeLor.LogLevel.Debug;

      DisplayLogLines();
    }
  }
}
