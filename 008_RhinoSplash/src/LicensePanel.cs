/*
 * Shows the license state of the running Rhino installation as a title, a subtitle, a clock gauge
 * or status image, and buttons to enter a license, validate, buy, or go on without one. Init reads
 * the installation type and the days or saves left from RhinoApp, then picks texts and colors and
 * decides which controls are visible. InitColorsByDays turns a count into the clock fill and a
 * green, orange or red color. Each license action sets SplashController.ChildDialogVisible while
 * it runs and calls Init again afterwards. Validation launches an external installer process and
 * polls it with a timer until the process exits.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Rhino.ApplicationSettings;

namespace RhinoSplash
{
  public class LicensePanel : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// Process started by btnValidateNow_Click and checked by ValidationCheckTimerTick until it has
    /// exited.
    /// </summary>
    private System.Diagnostics.Process m_validation_process;
    /// <summary>
    /// A new timer with a 100 ms interval is created on each validate click.
    /// </summary>
    private Timer m_validation_check_timer;
    private System.ComponentModel.IContainer components;
    private Label labelTitle;
    private Label labelSubtitle;
    private Clock clock1;
    private PictureBox imgGreenCheck;
    private Panel panel1;
    private Button btnEnterLicense;
    private Button btnILoveRhino;
    private Button btnUseTheZoo;
    private Button btnValidateNow;
    private Button btnEvaluateRhino;
    /// <summary>
    /// Three urgency colors shared by InitColorsByDays and the save-count branch of Init.
    /// </summary>
    private Color m_COLOR_RED = System.Drawing.Color.DarkRed;
    private Color m_COLOR_ORANGE = System.Drawing.Color.DarkOrange;
    private Color m_COLOR_GREEN = System.Drawing.Color.Green;
    public LicensePanel()
    {
      InitializeComponent();
    }

    public string Title
    {
      get { return labelTitle.Text; }
      set { labelTitle.Text = value; }
    }

    public Color TitleColor
    {
      get { return labelTitle.ForeColor; }
      set { labelTitle.ForeColor = value; }
    }

    public string Subtitle
    {
      get { return labelSubtitle.Text; }
      set { labelSubtitle.Text = value; }
    }

    /// <summary>
    /// Sets only the gauge fill and color; callers make the clock visible themselves.
    /// </summary>
    public void InitClock(int percentFilled, Color color)
    {
      clock1.PercentFull = percentFilled;
      clock1.ForeColor = color;
    }

    /// <summary>
    /// Converts each TextBox's client rectangle to screen coordinates and back into this control's
    /// coordinates, so the border is drawn on this surface even though the box sits inside panel1.
    /// Inflate(3, 1) widens the box by 3 px on the left and right and by 1 px on the top and
    /// bottom. Nothing is drawn while panel1 is hidden.
    /// </summary>
    private void LicensePanel_Paint(object sender, PaintEventArgs e)
    {
      if (!panel1.Visible)
        return;

      // We have to manually draw rectangles around the license input box because it was causing graphical weirdness.
      foreach (var ctrl in panel1.Controls)
      {
        var tb = ctrl as TextBox;
        if (tb != null)
        {
          var rect = RectangleToClient(tb.RectangleToScreen(tb.ClientRectangle));
          rect.Inflate(3, 1);
          e.Graphics.DrawRectangle(new Pen(Color.LightGray, 1), rect);
        }
      }
    }

    /// <summary>
    /// Integer math with a cap at 100. For example, 10 of 30 days gives 100*10/30 = 33 percent in
    /// orange, and 45 of 30 gives 150, capped to 100. Zero hides the clock and shows the expired
    /// image instead. The title color is set in every case.
    /// </summary>
    private void InitColorsByDays(int daysLeft, int totalDays=30)
    {
      int percent = Math.Min(100, (100 * daysLeft) / totalDays);
    
      Color color = m_COLOR_GREEN;
      // The checks run in order, so a count below 4 ends red even though it also passed the orange
      // test.
      if (daysLeft < 15)
        color = m_COLOR_ORANGE;
      if (daysLeft < 4)
        color = m_COLOR_RED;

      if (daysLeft == 0)
      {
        clock1.Visible = false;
        imgGreenCheck.Visible = true;
        imgGreenCheck.Image = Properties.Resources.LicenseExpired;
      }
      else
      {
        clock1.Visible = true;
        InitClock(percent, color);
      }
      TitleColor = color;
    }

    private void LicensePanel_Load(object sender, EventArgs e)
    {
      Init();
    }

    /// <summary>
    /// Runs on Load and again after every license action. It first hides panel1 and the validate
    /// button, and then each branch shows only what it needs. Installation types that match no
    /// branch keep just those resets and the current texts.
    /// </summary>
    internal void Init()
    {
      Rhino.UI.Localization.LocalizeForm(this);

      // It's running in Visual Studio Designer
      if (DesignMode)
        return;

      Rhino.ApplicationSettings.Installation type = Rhino.RhinoApp.InstallationType;
      panel1.Visible = false;
      btnValidateNow.Visible = false;

      // Commercial installs have three cases: not yet validated (grace days), a license that
      // expires (days until expiration), or a valid license that never expires.
      if( Rhino.RhinoApp.IsInstallationCommercial(type) )
      {
        if (!Rhino.RhinoApp.IsLicenseValidated)
        {
          int days = Rhino.RhinoApp.ValidationGracePeriodDaysLeft;

          // The grace period is measured on a 30-day scale, so 15 days left fills the clock to 50
          // percent.
          InitColorsByDays(days, 30);

          if (days == 0)
          {
            Title = Rhino.UI.Localization.LocalizeString("Validation Grace Period Expired", 18);
            Subtitle = Rhino.UI.Localization.LocalizeString("Your validation grace period has expired.\r\nRhino will not save.", 19);
          }
          else if (days == 1)
          {
            Title = Rhino.UI.Localization.LocalizeString("Expires Tomorrow", 20);
            Subtitle = Rhino.UI.Localization.LocalizeString("Your validation grace period expires tomorrow.\r\nTomorrow, Rhino will not save your work.", 28);
          }
          else
          {
            Title = string.Format(Rhino.UI.Localization.LocalizeString("{0} days left to Validate", 29), days);
            Subtitle = string.Format(Rhino.UI.Localization.LocalizeString("Your license requires validation with Contoso servers.\r\nAfter {0} days, Rhino will not save your work.", 30), days);
          }

          // The validate button appears only in this unvalidated commercial case.
          btnValidateNow.Visible = true;
        }
        else if (Rhino.RhinoApp.LicenseExpires)
        {
          int days = Rhino.RhinoApp.DaysUntilExpiration;

          InitColorsByDays(days, 30);

          if (days == 0)
          {
            Title = Rhino.UI.Localization.LocalizeString("License Expired", 31);
            Subtitle = Rhino.UI.Localization.LocalizeString("Your license has expired.\r\nRhino will not save.", 32);
            btnEvaluateRhino.Text = Rhino.UI.Localization.LocalizeString("Continue Without Saving", 73);
            btnEvaluateRhino.Image = Properties.Resources.RedXForButton;
          }
          else if (days == 1)
          {
            Title = Rhino.UI.Localization.LocalizeString("Expires Tomorrow", 33);
            Subtitle = Rhino.UI.Localization.LocalizeString("Your license expires tomorrow.\r\nTomorrow, Rhino will not save your work.", 34);
          }
          else
          {
            Title = string.Format(Rhino.UI.Localization.LocalizeString("{0} days left", 36), days);
            Subtitle = string.Format(Rhino.UI.Localization.LocalizeString("Your license expires in {0} days.\r\nAfter {0} days, Rhino will not save your work.", 50), days);
          }

          // Shows the license entry buttons so the user can replace an expiring license.
          panel1.Visible = true;
        }
        else
        {
          // A valid license shows the green check image in place of the clock.
          TitleColor = m_COLOR_GREEN;
          Title = Rhino.UI.Localization.LocalizeString("Your license is valid.", 51);
          Subtitle = Rhino.UI.Localization.LocalizeString("Your license is valid\r\nand never expires.", 52);
          clock1.Visible = false;
          imgGreenCheck.Visible = true;
        }

        // Commercial installs do not show the evaluate button in any of the three cases.
        btnEvaluateRhino.Visible = false;
      }
      else if( Rhino.RhinoApp.IsInstallationBeta(type) )
      {
        int days = Rhino.RhinoApp.DaysUntilExpiration;

        // Beta uses a 45-day scale: 30 days left gives 100*30/45 = 66 percent.
        InitColorsByDays(days, 45);

        if (days == 0)
        {
          Title = string.Format(Rhino.UI.Localization.LocalizeString("Beta Expired", 53));
          Subtitle = Rhino.UI.Localization.LocalizeString("Your beta license has expired.\r\nRhino will not save.", 54);
        }
        else if (days == 1)
        {
          Title = Rhino.UI.Localization.LocalizeString("Expires Tomorrow", 55);
          Subtitle = Rhino.UI.Localization.LocalizeString("Your beta license expires tomorrow.\r\nTomorrow, Rhino will not save your work.", 56);
        }
        else
        {
          Title = string.Format(Rhino.UI.Localization.LocalizeString("{0} days left", 57), days);
          Subtitle = string.Format(Rhino.UI.Localization.LocalizeString("Your beta period expires in {0} days.\r\nAfter {0} days, Rhino will not save your work.", 59), days);
        }

        // Beta hides the license entry buttons.
        panel1.Visible = false;
        btnEvaluateRhino.Visible = false;
      }
      else if (type == Rhino.ApplicationSettings.Installation.Evaluation)
      {
        panel1.Visible = true;
        // Evaluation with X saves            
        int saves = Rhino.RhinoApp.LicenseSavesLeft;

        // Called first so that the clock visibility and the expired image are set for zero saves.
        // Afterward, the code below recomputes the fill and color on a 25-save scale and replaces
        // what this call set.
        InitColorsByDays(saves, 90);
      
        if (saves == 0)
        {
          Title = Rhino.UI.Localization.LocalizeString("Evaluation Expired", 60);
          Subtitle = Rhino.UI.Localization.LocalizeString("Your evaluation period has expired.\r\nRhino will not save.", 61);
          btnEvaluateRhino.Text = Rhino.UI.Localization.LocalizeString("Continue Without Saving", 74);
          btnEvaluateRhino.Image = Properties.Resources.RedXForButton;
        }
        else if (saves == 1)
        {
          Title = Rhino.UI.Localization.LocalizeString("1 save left!", 62);
          Subtitle = Rhino.UI.Localization.LocalizeString("Rhino will save your work one more time.\r\nFor more saves, enter a license below.", 63);
        }
        else
        {
          Title = string.Format(Rhino.UI.Localization.LocalizeString("{0} saves left", 64), saves);
          Subtitle = string.Format(Rhino.UI.Localization.LocalizeString("Rhino will save your work {0} more times.\r\nFor more saves, enter a license below.", 65), saves);
        }
        // For example, 12 saves gives 100*12/25 = 48 percent and stays green, 5 saves gives 20
        // percent in orange, and 30 saves caps at 100.
        int percent = Math.Min(100, (100 * saves) / 25);

        Color color = m_COLOR_GREEN;
        if (saves < 10)
          color = m_COLOR_ORANGE;
        if (saves < 4)
          color = m_COLOR_RED;

        if (saves == 0)
        {
          clock1.Visible = false;
          imgGreenCheck.Visible = true;
          imgGreenCheck.Image = Properties.Resources.LicenseExpired;
        }
        else
        {
          // The clock was already made visible by InitColorsByDays for any nonzero count.
          InitClock(percent, color);
        }

        TitleColor = color;

      }
      else if (type == Installation.EvaluationTimed)
      {
        panel1.Visible = true;
        // Evaluation with X days            
        int days = Rhino.RhinoApp.DaysUntilExpiration;

        // Timed evaluations use a 90-day scale: 45 days left gives 50 percent.
        InitColorsByDays(days, 90);

        if (days == 0)
        {
          Title = Rhino.UI.Localization.LocalizeString("Evaluation Expired", 66);
          Subtitle = Rhino.UI.Localization.LocalizeString("Your evaluation period has expired.\r\nRhino will not save.", 67);
          btnEvaluateRhino.Text = Rhino.UI.Localization.LocalizeString("Continue Without Saving", 75);
          btnEvaluateRhino.Image = Properties.Resources.RedXForButton;
        }
        else if (days == 1)
        {
          Title = Rhino.UI.Localization.LocalizeString("Expires Tomorrow", 68);
          Subtitle = Rhino.UI.Localization.LocalizeString("Your evaluation period expires tomorrow.\r\nTomorrow, Rhino will not save your work.", 69);
        }
        else
        {
          Title = string.Format(Rhino.UI.Localization.LocalizeString("{0} days left", 70), days);
          Subtitle = string.Format(Rhino.UI.Localization.LocalizeString("Your evaluation period expires in {0} days.\r\nAfter {0} days, Rhino will not save your work.", 71), days);
        }
      }
    }

    /// <summary>
    /// ChildDialogVisible stays true for the duration of the blocking license prompt. Init then
    /// reflects the new license, and Invalidate repaints the text box borders for the new panel1
    /// state.
    /// </summary>
    private void btnEnterLicense_Click(object sender, EventArgs e)
    {
      SplashController.ChildDialogVisible = true;
      Rhino.RhinoApp.AskUserForRhinoLicense(true, this);
      Init();
      Invalidate();
      SplashController.ChildDialogVisible = false;
    }

    /// <summary>
    /// Same flow as entering a license, but passes false to the license prompt.
    /// </summary>
    private void btnUseTheZoo_Click(object sender, EventArgs e)
    {
      SplashController.ChildDialogVisible = true;
      Rhino.RhinoApp.AskUserForRhinoLicense(false, this);
      Init();
      Invalidate();
      SplashController.ChildDialogVisible = false;
    }

    private void btnILoveRhino_Click(object sender, EventArgs e)
    {
      SplashController.Data.OpenLink("http://www.vendor-store.example/sales");
    }

    /// <summary>
    /// Looks for InstallLicense.exe beside the Rhino executable. If it is found, the process is
    /// started and then polled, and ChildDialogVisible stays true until the tick handler sees the
    /// process exit. If it is missing, a message box is shown and nothing else changes.
    /// </summary>
    private void btnValidateNow_Click(object sender, EventArgs e)
    {
      string installer = Path.Combine(FileSettings.ExecutableFolder, "InstallLicense.exe");

      if( File.Exists(installer) )
      {
        SplashController.ChildDialogVisible = true;
        m_validation_check_timer = new Timer {Interval = 100};
        m_validation_check_timer.Tick += ValidationCheckTimerTick;

        System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
        startInfo.FileName = installer;
        startInfo.UseShellExecute = true;
        startInfo.CreateNoWindow = true;
        // The doubled braces become literal braces in string.Format, and {0} receives the current
        // language identifier.
        startInfo.Arguments = string.Format("/validate {{60515F84-8F7F-41da-801D-1C87E32F88F5}} /always_show /locale={0}", AppearanceSettings.LanguageIdentifier);

        m_validation_process = System.Diagnostics.Process.Start(startInfo);

        m_validation_check_timer.Start();
      }
      else
      {
        MessageBox.Show(Rhino.UI.Localization.LocalizeString("Unable to find InstallLicense.exe; please reinstall Rhino.", 72));
      }
    }

    private void ValidationCheckTimerTick(object sender, EventArgs e)
    {
      // Checked every 100 ms; once the installer exits, polling stops and the panel is rebuilt
      // from the new license state.
      if (m_validation_process.HasExited)
      {
        m_validation_check_timer.Stop();
        Init();
        SplashController.ChildDialogVisible = false;
      }
    }

    private void btnEvaluateRhino_Click(object sender, EventArgs e)
    {
      // Moves the splash to the Recent tab when a recent file exists, otherwise to the New tab.
      SplashController.SetActiveTab(SplashController.RecentFileExists ? Tabs.Recent : Tabs.New);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// The resource manager applies the localized text and layout for each control. The clock
    /// starts at 12 percent in bright green until Init replaces those values. Load and Paint are
    /// wired to this control here.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicensePanel));
      this.labelTitle = new Label();
      this.labelSubtitle = new Label();
      this.panel1 = new Panel();
      this.btnEvaluateRhino = new Button();
      this.btnILoveRhino = new Button();
      this.btnUseTheZoo = new Button();
      this.btnEnterLicense = new Button();
      this.imgGreenCheck = new PictureBox();
      this.btnValidateNow = new Button();
      this.clock1 = new Clock();
      this.panel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.imgGreenCheck)).BeginInit();
      this.SuspendLayout();
      //
      // labelTitle
      //
      resources.ApplyResources(this.labelTitle, "labelTitle");
      this.labelTitle.ForeColor = Color.Green;
      this.labelTitle.Name = "labelTitle";
      //
      // labelSubtitle
      //
      resources.ApplyResources(this.labelSubtitle, "labelSubtitle");
      this.labelSubtitle.Name = "labelSubtitle";
      //
      // panel1
      //
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Controls.Add(this.btnEvaluateRhino);
      this.panel1.Controls.Add(this.btnILoveRhino);
      this.panel1.Controls.Add(this.btnUseTheZoo);
      this.panel1.Controls.Add(this.btnEnterLicense);
      this.panel1.Name = "panel1";
      //
      // btnEvaluateRhino
      //
      this.btnEvaluateRhino.BackColor = Color.WhiteSmoke;
      this.btnEvaluateRhino.FlatAppearance.BorderColor = Color.Gainsboro;
      this.btnEvaluateRhino.FlatAppearance.MouseDownBackColor = Color.WhiteSmoke;
      this.btnEvaluateRhino.FlatAppearance.MouseOverBackColor = Color.Gainsboro;
      resources.ApplyResources(this.btnEvaluateRhino, "btnEvaluateRhino");
      this.btnEvaluateRhino.Image = Properties.Resources.GreenCheckForButton;
      this.btnEvaluateRhino.Name = "btnEvaluateRhino";
      this.btnEvaluateRhino.UseVisualStyleBackColor = false;
      this.btnEvaluateRhino.Click += new EventHandler(this.btnEvaluateRhino_Click);
      //
      // btnILoveRhino
      //
      this.btnILoveRhino.BackColor = Color.FromArgb(200, 0, 0);
      this.btnILoveRhino.FlatAppearance.BorderColor = Color.DarkRed;
      this.btnILoveRhino.FlatAppearance.MouseDownBackColor = Color.FromArgb(200, 0, 0);
      this.btnILoveRhino.FlatAppearance.MouseOverBackColor = Color.FromArgb(230, 0, 0);
      resources.ApplyResources(this.btnILoveRhino, "btnILoveRhino");
      this.btnILoveRhino.ForeColor = Color.White;
      this.btnILoveRhino.Image = Properties.Resources.Heart3;
      this.btnILoveRhino.Name = "btnILoveRhino";
      this.btnILoveRhino.UseVisualStyleBackColor = false;
      this.btnILoveRhino.Click += new EventHandler(this.btnILoveRhino_Click);
      //
      // btnUseTheZoo
      //
      this.btnUseTheZoo.BackColor = Color.WhiteSmoke;
      this.btnUseTheZoo.FlatAppearance.BorderColor = Color.Gainsboro;
      this.btnUseTheZoo.FlatAppearance.MouseDownBackColor = Color.WhiteSmoke;
      this.btnUseTheZoo.FlatAppearance.MouseOverBackColor = Color.Gainsboro;
      resources.ApplyResources(this.btnUseTheZoo, "btnUseTheZoo");
      this.btnUseTheZoo.Image = Properties.Resources.Zoo;
      this.btnUseTheZoo.Name = "btnUseTheZoo";
      this.btnUseTheZoo.UseVisualStyleBackColor = false;
      this.btnUseTheZoo.Click += new EventHandler(this.btnUseTheZoo_Click);
      //
      // btnEnterLicense
      //
      this.btnEnterLicense.BackColor = Color.WhiteSmoke;
      this.btnEnterLicense.FlatAppearance.BorderColor = Color.Gainsboro;
      this.btnEnterLicense.FlatAppearance.MouseDownBackColor = Color.WhiteSmoke;
      this.btnEnterLicense.FlatAppearance.MouseOverBackColor = Color.Gainsboro;
      resources.ApplyResources(this.btnEnterLicense, "btnEnterLicense");
      this.btnEnterLicense.Image = Properties.Resources.Key;
      this.btnEnterLicense.Name = "btnEnterLicense";
      this.btnEnterLicense.UseVisualStyleBackColor = false;
      this.btnEnterLicense.Click += new EventHandler(this.btnEnterLicense_Click);
      //
      // imgGreenCheck
      //
      this.imgGreenCheck.Image = Properties.Resources.ValidationComplete;
      resources.ApplyResources(this.imgGreenCheck, "imgGreenCheck");
      this.imgGreenCheck.Name = "imgGreenCheck";
      this.imgGreenCheck.TabStop = false;
      //
      // btnValidateNow
      //
      this.btnValidateNow.BackColor = Color.FromArgb(200, 0, 0);
      this.btnValidateNow.FlatAppearance.BorderColor = Color.DarkRed;
      this.btnValidateNow.FlatAppearance.MouseDownBackColor = Color.FromArgb(200, 0, 0);
      this.btnValidateNow.FlatAppearance.MouseOverBackColor = Color.FromArgb(230, 0, 0);
      resources.ApplyResources(this.btnValidateNow, "btnValidateNow");
      this.btnValidateNow.ForeColor = Color.White;
      this.btnValidateNow.Name = "btnValidateNow";
      this.btnValidateNow.UseVisualStyleBackColor = false;
      this.btnValidateNow.Click += new EventHandler(this.btnValidateNow_Click);
      //
      // clock1
      //
      this.clock1.ForeColor = Color.FromArgb(0, 192, 0);
      resources.ApplyResources(this.clock1, "clock1");
      this.clock1.Name = "clock1";
      this.clock1.OutlineColor = Color.FromArgb(64, 64, 64);
      this.clock1.PercentFull = 12;
      //
      // LicensePanel
      //
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.Transparent;
      this.Controls.Add(this.labelSubtitle);
      this.Controls.Add(this.labelTitle);
      this.Controls.Add(this.clock1);
      this.Controls.Add(this.imgGreenCheck);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.btnValidateNow);
      this.Name = "LicensePanel";
      this.Load += new EventHandler(this.LicensePanel_Load);
      this.Paint += new PaintEventHandler(this.LicensePanel_Paint);
      this.panel1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.imgGreenCheck)).EndInit();
      this.ResumeLayout(false);
    }
  }
}
