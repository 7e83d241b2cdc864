/*
 * Lists the .3dm files of the configured template folder in an icon view, with a side area showing
 * the title and notes of the template under the mouse. Icons are gathered only the first time the
 * panel becomes visible, and the default template's link is kept as the fallback for the side
 * area. Entering a link shows its details at once. Leaving a link starts a 25 ms timer whose tick
 * clears the highlight and returns to the default template, and entering another link first stops
 * that pending reset.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using Rhino.ApplicationSettings;
using Rhino.UI;

namespace RhinoSplash
{
  class TemplatePanel : UserControl
  {
    Color hoverColor = Color.FromArgb(235, 235, 235);
    /// <summary>
    /// Link whose details are currently shown, cleared back to transparent on leave or when another
    /// link is entered.
    /// </summary>
    LinkLabel m_active_link = null;
    /// <summary>
    /// Stays null when the template folder has no file matching the default template path.
    /// </summary>
    LinkLabel m_default_template_link = null;
    System.Windows.Forms.Timer m_hide_timer = new System.Windows.Forms.Timer();
    /// <summary>
    /// Set after the first scan, so the folder is read at most once.
    /// </summary>
    bool m_icons_added = false;
    /// <summary>
    /// Localized label texts captured on Load and shown when there is no default template.
    /// </summary>
    string m_unselected_title;
    string m_unselected_notes;
    private System.ComponentModel.IContainer components;
    public IconView TemplateList;
    private Label labelTemplates;
    private OpenFileDialog openFileDialog1;
    private TableLayoutPanel tableLayoutPanel1;
    private Panel SelectTemplatePanel;
    private Label labelTitle;
    private Label labelNotes;
    public TemplatePanel()
    {
      InitializeComponent();

      TemplateList.LinkHovered += TemplateList_LinkHovered;
      TemplateList.LinkMouseEnter += TemplateList_LinkMouseEnter;
      TemplateList.LinkMouseLeave += TemplateList_LinkMouseLeave;

      m_hide_timer.Tick += m_hide_timer_Tick;
      m_hide_timer.Interval = 25;
    }

    void TemplatePanel_Load(object sender, EventArgs e)
    {
      Rhino.UI.Localization.LocalizeForm(this);
      // Captured after LocalizeForm so the fallback texts are already localized.
      m_unselected_title = labelTitle.Text;
      m_unselected_notes = labelNotes.Text;
    }

    void HighlightDefaultTemplate()
    {
      if (m_default_template_link != null)
        HighlightTemplate(m_default_template_link);
      else
      {
        labelNotes.Text = m_unselected_notes;
        labelTitle.Text = m_unselected_title;
      }
    }

    void m_hide_timer_Tick(object sender, EventArgs e)
    {
      m_active_link.BackColor = System.Drawing.Color.Transparent;
      HighlightDefaultTemplate();
    }

    void TemplateList_LinkMouseLeave(object sender, LinkClickedEventArgs e)
    {
      LinkLabel l = sender as LinkLabel;
      if (l == null)
        return;

      m_hide_timer.Start();
    }

    /// <summary>
    /// The file path comes from the first link's LinkData. Leading blanks and quotes are trimmed,
    /// then slashes when the notes begin with //. For example, "  // Metric" becomes "// Metric"
    /// and then "Metric". The default template gets a localized prefix. Stopping the timer keeps a
    /// pending reset from replacing these details.
    /// </summary>
    void HighlightTemplate(LinkLabel l)
    {
      if (l == null)
        return;
      
      string rhino_file = (string)l.Links[0].LinkData;
      string notes = Rhino.FileIO.File3dm.ReadNotes(rhino_file);
      notes = notes.TrimStart(" \r\n\t'".ToCharArray());
      if (notes.StartsWith("//"))
        notes = notes.TrimStart(" /\r\n\t".ToCharArray());

      if (rhino_file.Equals(FileSettings.TemplateFile, StringComparison.OrdinalIgnoreCase))
        notes = Localization.LocalizeString("Your Default Template.\r\n\r\n", 16) + notes;


      labelTitle.Text = Path.GetFileNameWithoutExtension(rhino_file);
      labelNotes.Text = notes;

      m_hide_timer.Stop();
      m_active_link = l;
    }

    void TemplateList_LinkMouseEnter(object sender, LinkClickedEventArgs e)
    {
      if (m_active_link != null)
        m_active_link.BackColor = System.Drawing.Color.Transparent;

      LinkLabel l = sender as LinkLabel;
      HighlightTemplate(l);
    }

    void TemplateList_LinkHovered(object sender, LinkClickedEventArgs e)
    {
    }

    void TemplatePanel_VisibleChanged(object sender, EventArgs e)
    {
      // It's running in Visual Studio Designer
      if (DesignMode)
        return;

      //
      // When the template panel is visible, we gather template icons
      // If we do it at application load time, it can slow down the application.
      //
      if (!Visible)
        return;
      // Also set when the folder is missing, so hiding and showing the panel never rescans.
      if (m_icons_added)
        return;

      string template_root = FileSettings.TemplateFolder;
      string template_to_highlight = FileSettings.TemplateFile;

      if (Directory.Exists(template_root))
      {
        string[] files = Directory.GetFiles(template_root, "*.3dm");

        foreach (var rhino_file in files)
        {
          if (String.IsNullOrEmpty(rhino_file))
            continue;
          // Drops any name the *.3dm search pattern returns whose extension is not exactly .3dm.
          if (Path.GetExtension(rhino_file).ToLowerInvariant() != ".3dm")
            continue;

          if (rhino_file.Equals(template_to_highlight, StringComparison.OrdinalIgnoreCase))
            m_default_template_link = TemplateList.AddLink(Path.GetFileNameWithoutExtension(rhino_file), rhino_file, true);
          else
            TemplateList.AddLink(Path.GetFileNameWithoutExtension(rhino_file), rhino_file);
        }
      }
      m_icons_added = true;

      SplashController.ViewInvoke(new MethodInvoker(HighlightDefaultTemplate));
    } 
    
    /// <summary>
    /// Shrinks the rectangle by one pixel so the right and bottom edges of the 1-px border fall
    /// inside the panel.
    /// </summary>
    void DrawPanelBackgroundFlat(object sender, PaintEventArgs e)
    {
      Panel p = sender as Panel;
      if (p == null)
        return;

      Rectangle r = p.ClientRectangle;
      r.Width -= 1;
      r.Height -= 1;
      using SolidBrush fillBrush = new SolidBrush(UiColors.UpdatesAvailableBackground);
      e.Graphics.FillRectangle(fillBrush, r);
      using (Pen pen = new Pen(hoverColor, 1))
        e.Graphics.DrawRectangle(pen, r);
    }

    private void SelectTemplatePanel_Paint(object sender, PaintEventArgs e)
    {
      DrawPanelBackgroundFlat(sender, e);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// A two-column table places the icon list on the left and the details panel on the right. Load
    /// and VisibleChanged are wired to this control here.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplatePanel));
      this.labelTemplates = new Label();
      this.openFileDialog1 = new OpenFileDialog();
      this.tableLayoutPanel1 = new TableLayoutPanel();
      this.SelectTemplatePanel = new Panel();
      this.labelTitle = new Label();
      this.labelNotes = new Label();
      this.TemplateList = new IconView();
      this.tableLayoutPanel1.SuspendLayout();
      this.SelectTemplatePanel.SuspendLayout();
      this.SuspendLayout();
      //
      // labelTemplates
      //
      resources.ApplyResources(this.labelTemplates, "labelTemplates");
      this.labelTemplates.ForeColor = Color.FromArgb(140, 55, 55);
      this.labelTemplates.Name = "labelTemplates";
      //
      // openFileDialog1
      //
      this.openFileDialog1.FileName = "openFileDialog1";
      //
      // tableLayoutPanel1
      //
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.TemplateList, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.SelectTemplatePanel, 1, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      //
      // SelectTemplatePanel
      //
      this.SelectTemplatePanel.BackColor = Color.Transparent;
      this.SelectTemplatePanel.Controls.Add(this.labelTitle);
      this.SelectTemplatePanel.Controls.Add(this.labelNotes);
      resources.ApplyResources(this.SelectTemplatePanel, "SelectTemplatePanel");
      this.SelectTemplatePanel.Name = "SelectTemplatePanel";
      this.SelectTemplatePanel.Paint += new PaintEventHandler(this.SelectTemplatePanel_Paint);
      //
      // labelTitle
      //
      resources.ApplyResources(this.labelTitle, "labelTitle");
      this.labelTitle.AutoEllipsis = true;
      this.labelTitle.Name = "labelTitle";
      //
      // labelNotes
      //
      resources.ApplyResources(this.labelNotes, "labelNotes");
      this.labelNotes.Name = "labelNotes";
      //
      // TemplateList
      //
      resources.ApplyResources(this.TemplateList, "TemplateList");
      this.TemplateList.Name = "TemplateList";
      //
      // TemplatePanel
      //
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.White;
      this.Controls.Add(this.tableLayoutPanel1);
      this.Controls.Add(this.labelTemplates);
      this.Name = "TemplatePanel";
      this.Load += new EventHandler(this.TemplatePanel_Load);
      this.VisibleChanged += new EventHandler(this.TemplatePanel_VisibleChanged);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.SelectTemplatePanel.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
