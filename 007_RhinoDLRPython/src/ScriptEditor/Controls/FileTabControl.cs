/*
 * Draws a strip of file tabs, one per open script document, plus a new-file button, and routes
 * clicks, right-click menus and file drops to the static Documents API. Any of the six document
 * events rebuilds the tab list from Documents.OpenDocuments and invalidates. OnPaint then lays out
 * the tab rectangles from the measured display names and draws them. The mouse handlers hit-test
 * against the rectangles cached by that last layout. The editor pages live in a separate panel
 * supplied through SetEditorPanel, which the page-related properties read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using ICSharpCode.TextEditor;
using Ripe.SharpDev;

using RhinoDLR_Python;
using ScriptEditor.Model;

namespace ScriptEditor.Controls
{
  [ToolboxItem(false)]
  internal sealed class FileTabControl : Control
  {
    private const int CORNER_RADIUS = 3;
    /// <summary>
    /// Used in TabEdge to set how far the slanted left edge starts from the tab's left side.
    /// </summary>
    private const int CORNER_DIAMETER = 6; // CORNER_RADIUS*2; 

    readonly Bitmap m_active_close_bitmap = RhinoDLR_Python.Properties.Resources.Tab_CloseFile;
    /// <summary>
    /// Built in the constructor at the same size as the active glyph: transparent, with a faint
    /// dark-gray cross.
    /// </summary>
    readonly Bitmap m_inactive_close_bitmap;

    readonly List<TabItem> m_tabs = new List<TabItem>();
    /// <summary>
    /// Hit area of the new-file button, placed 5 px after the last tab by ComputeFileTabRectangles;
    /// it stays empty until the first layout.
    /// </summary>
    Rectangle m_new_stage = Rectangle.Empty;
    /// <summary>
    /// X at which layout places the first tab.
    /// </summary>
    int m_offset;
    Panel m_editor_panel;

    public FileTabControl()
    {
      // All drawing happens in OnPaint into a back buffer. ResizeRedraw is needed because tab
      // heights follow ClientSize.
      SetStyle(ControlStyles.UserPaint |
            ControlStyles.OptimizedDoubleBuffer |
            ControlStyles.ResizeRedraw |
            ControlStyles.UserMouse |
            ControlStyles.AllPaintingInWmPaint, true);

      // Every document change goes to ScriptEvent, which rebuilds all tabs and ignores the Guid it
      // receives.
      DocumentEvents.OnCloseDocument += new Action<Guid>(ScriptEvent);
      DocumentEvents.OnDocumentModifiedStateChange += new Action<Guid>(ScriptEvent);
      DocumentEvents.OnNewDocument += new Action<Guid>(ScriptEvent);
      DocumentEvents.OnOpenDocument += new Action<Guid>(ScriptEvent);
      DocumentEvents.OnSetActiveDocument += new Action<Guid>(ScriptEvent);
      DocumentEvents.OnDocumentNameChange += new Action<Guid>(ScriptEvent);

      // The inactive cross runs from (3,3) to (w-3,h-3) and from (3,h-3) to (w-3,3), drawn with
      // alpha 120 so it reads as dimmed.
      int w = m_active_close_bitmap.Width;
      int h = m_active_close_bitmap.Height;
      m_inactive_close_bitmap = new Bitmap(w, h);
      Graphics gr = Graphics.FromImage(m_inactive_close_bitmap);
      gr.Clear(Color.Transparent);
      Color c = Color.FromArgb(120, 40, 40, 40);
      Pen p = new Pen(c, 1.5F);
      gr.SmoothingMode = SmoothingMode.HighQuality;
      gr.DrawLine(p, new Point(3, 3), new Point(w - 3, h - 3));
      gr.DrawLine(p, new Point(3, h - 3), new Point(w - 3, 3));
      gr.Flush();
      gr.Dispose();
    }

    /// <summary>
    /// Must be called before SetAllPagesReadOnly, TabPages or TabCount, which use the panel without
    /// a null check. SelectedTab and SelectedIndex instead return null and -1 when no panel is set.
    /// </summary>
    public void SetEditorPanel(Panel p)
    {
      m_editor_panel = p;
    }

    /// <summary>
    /// Children that are not EditorTabPage are skipped.
    /// </summary>
    public void SetAllPagesReadOnly(bool on)
    {
      int len = m_editor_panel.Controls.Count;
      for (int i = 0; i < len; i++)
      {
        EditorTabPage page = m_editor_panel.Controls[i] as EditorTabPage;
        if (page != null)
          page.Document.ReadOnly = on;
      }
    }

    /// <summary>
    /// Linear scan for the page whose DocumentId matches the active document. Returns null when
    /// there is no panel, no active document or no match.
    /// </summary>
    public EditorTabPage SelectedTab
    {
      get
      {
        EditorTabPage ret=null;

        if (m_editor_panel != null)
        {
          int n = m_editor_panel.Controls.Count;
          for (int i = 0; i < n; i++)
          {
            EditorTabPage p = m_editor_panel.Controls[i] as EditorTabPage;
            if (p != null && Documents.ActiveDocument != null && p.DocumentId==Documents.ActiveDocument.Id)
            {
              ret = p;
              break;
            }
          }
        }

        return ret;
      }
    }

    /// <summary>
    /// Returns the index among all panel children, including any that are not pages. The setter
    /// only brings that child to front and focuses it; the index must be within Controls.
    /// BringToFront moves the control to index 0 of Controls, so indices shift after a set.
    /// </summary>
    public int SelectedIndex
    {
      get
      {
        int ret = -1;

        if (m_editor_panel != null)
        {
          int n = m_editor_panel.Controls.Count;
          for (int i = 0; i < n; i++)
          {
            EditorTabPage p = m_editor_panel.Controls[i] as EditorTabPage;
            if (p != null && Documents.ActiveDocument != null && p.DocumentId == Documents.ActiveDocument.Id)
            {
              ret = i;
              break;
            }
          }
        }

        return ret;
      }
      set
      {
        if (m_editor_panel != null)
        {
          EditorTabPage p = m_editor_panel.Controls[value] as EditorTabPage;
          if (p != null)
          {
            p.BringToFront();
            p.Focus();
          }
        }
      }
    }

    public ControlCollection TabPages
    {
      get { return m_editor_panel.Controls; }
    }

    public int TabCount
    {
      get { return m_editor_panel.Controls.Count; }
    }

    /// <summary>
    /// Tabs are recreated in OpenDocuments order with empty rectangles. Those rectangles are only
    /// valid again after the next paint or GetTabAtPoint lays them out.
    /// </summary>
    void ScriptEvent(Guid scriptId)
    {
      m_tabs.Clear();
      IList<ScriptDocument> open_docs = Documents.OpenDocuments;
      if (open_docs != null)
      {
        foreach (ScriptDocument doc in open_docs)
          m_tabs.Add(new TabItem(doc));
      }
      Invalidate();
    }
    #region internals
    /// <summary>
    /// Repaints on every move so hover shading and the close glyph follow the pointer. The base is
    /// not called, so the MouseMove event is not raised.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      if (!Enabled)
        return;
      Invalidate();
    }
    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      Invalidate();
    }
    /// <summary>
    /// Only the right button acts here, opening a fresh context menu for the tab under the pointer.
    /// Left clicks are handled on release.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      if (!Enabled)
        return;

      if (e.Button != MouseButtons.Right)
        return;

      TabItem dragTab = GetTabAtPoint(e.X);
      if (dragTab != null)
        TabContextMenu.ShowMenu(dragTab.m_fileId, this, e.Location);
    }
    /// <summary>
    /// A left release on a tab's close box closes that document and returns early, so the same
    /// click does not also activate it. Tabs are found by x alone, while the close box is tested
    /// with the full point.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      if (!Enabled)
        return;

      if (MouseButtons.Left == e.Button)
      {
        TabItem dragTab = GetTabAtPoint(e.X);
        if (dragTab != null &&
            dragTab.m_close_rectangle.Contains(e.Location))
        {
          Documents.ScriptCloseEventHelper(dragTab.m_fileId);
          return;
        }
      }
      if (e.Button == MouseButtons.Left)
      {
        TabItem clickTab = GetTabAtPoint(e.X);
        if (clickTab != null)
        {
          Documents.SetActiveDoc(clickTab.m_fileId);
        }
        else
        {
          // Reached only when no tab is under x, so a click on the new-file button opens a new
          // document through the new-file dialog.
          if (m_new_stage.Contains(e.Location))
          {
            Documents.NewDocument(FileNewForm.ShowFileNewDialog);
          }
        }
      }
    }
    /// <summary>
    /// Draw order matters. Inactive tabs go from last to first, so each tab covers the slanted left
    /// edge of its right neighbour. The bottom band comes next, then the active tab last so it sits
    /// above both.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      Brush b = new SolidBrush(BackColor);
      e.Graphics.FillRectangle(b, ClientRectangle);
      b.Dispose();

      e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
      e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

      ComputeFileTabRectangles(e.Graphics);

      // MousePosition is in screen coordinates; the hover tests need client coordinates.
      Point mousePt = PointToClient(MousePosition);
      DrawNewFileButton(e.Graphics, mousePt);
      TabItem activeTab = null;
      if (m_tabs.Count > 0)
      {
        for (int i = m_tabs.Count - 1; i >= 0; i--)//go backwards to draw the open tabs
        {
          TabItem tab = m_tabs[i];
          // Active is detected here by reference, while DrawFileTab compares Ids.
          if (tab.m_File != null && object.ReferenceEquals(tab.m_File, Documents.ActiveDocument))
          {
            activeTab = tab;
            continue;
          }
          DrawFileTab(e.Graphics, tab, mousePt);
        }
      }
      DrawBottomEdge(e.Graphics);
      if (activeTab != null)
        DrawFileTab(e.Graphics, activeTab, mousePt);
    }

    /// <summary>
    /// Tabs abut with no gap. For example, a name measuring 60.4 px at x 0 rounds to 60, giving
    /// width 85 (x 0 to 85), a 12×12 close box at x 69 and y Top+4, and the next tab starting at
    /// 85.
    /// </summary>
    void ComputeFileTabRectangles(Graphics g)
    {
      //compute the tab rectangles
      int xStart = m_offset;
      for (int i = 0; i < m_tabs.Count; i++)
      {
        SizeF s = g.MeasureString(m_tabs[i].m_Tag, Font);
        Rectangle rec = new Rectangle(xStart, ClientRectangle.Y + 2, Convert.ToInt32(s.Width) + 25, ClientSize.Height - 4);
        m_tabs[i].m_tab_rectangle = rec;
        m_tabs[i].m_close_rectangle = new Rectangle(rec.Right - 16, rec.Top + 4, 12, 12);
        xStart = rec.Right;
      }
      m_new_stage = new Rectangle(xStart + 5, ClientRectangle.Y + 2, 40, ClientSize.Height - 4);
    }
    /// <summary>
    /// Gradient factors are 1.2 to 1.0 for the active tab and 1.7 to 0.7 when hovered left of the
    /// close box. Otherwise they are 1.0 to 0.8. Paint order is fill, inner highlight, outline,
    /// text at (X+5, Y+3), then the close glyph.
    /// </summary>
    void DrawFileTab(Graphics g, TabItem tab, Point mouseClientPosition)
    {
      if (tab == null)
        return;
      if (tab.m_tab_rectangle.IsEmpty)
        return;

      Rectangle rec = tab.m_tab_rectangle;

      Pen lowshader = new Pen(MutateColour(BackColor, 0.5));
      Pen highshade = new Pen(Color.FromArgb(180, Color.White));
      Brush textcolout = new SolidBrush(ForeColor);

      Rectangle inflated = rec;
      inflated.Inflate(2, 2);

      double factor_shade_1 = 1.0;
      double factor_shade_2 = 0.8;

      bool isTabActive = false;
      if (Documents.ActiveDocument != null)
        isTabActive = tab.m_fileId == Documents.ActiveDocument.Id;

      if (isTabActive)
      {
        factor_shade_1 = 1.2;
        factor_shade_2 = 1.0;
      }
      else if (rec.Contains(mouseClientPosition) && mouseClientPosition.X < tab.m_close_rectangle.Left)
      {
        factor_shade_1 = 1.7;
        factor_shade_2 = 0.7;
      }

      Brush fillColour = new LinearGradientBrush(inflated, MutateColour(BackColor, factor_shade_1),
          MutateColour(BackColor, factor_shade_2), LinearGradientMode.Vertical);

      GraphicsPath outline = TabEdge(rec);
      GraphicsPath path = TabHighlight(rec);

      g.FillPath(fillColour, outline);
      g.DrawPath(highshade, path);
      g.DrawPath(lowshader, outline);
      g.DrawString(tab.m_Tag, Font, textcolout, rec.X + 5, rec.Y + 3);

      // The resource bitmap replaces the dimmed cross while the pointer is inside the close box.
      if (tab.m_close_rectangle.Contains(mouseClientPosition))
        g.DrawImage(m_active_close_bitmap, tab.m_close_rectangle);
      else
        g.DrawImage(m_inactive_close_bitmap, tab.m_close_rectangle);

      // All pens, brushes and paths are created per call and released here.
      fillColour.Dispose();
      textcolout.Dispose();
      lowshader.Dispose();
      highshade.Dispose();
      outline.Dispose();
      path.Dispose();
    }
    /// <summary>
    /// Uses the same tab shape with factors 1.5 to 1.0, or 1.7 to 0.7 on hover, and an 11×14 icon
    /// at (X+15, Y+2). It is skipped before the first layout.
    /// </summary>
    void DrawNewFileButton(Graphics g, Point mouseClientPosition)
    {
      if (m_new_stage.IsEmpty)
        return;

      Rectangle rec = m_new_stage;
      Rectangle inflated = rec;
      inflated.Inflate(1, 1);

      Pen lowshader = new Pen(MutateColour(BackColor, 0.5));
      Pen highshade = new Pen(Color.FromArgb(180, Color.White));
      Brush textcolout = new SolidBrush(ForeColor);

      double factor_shade_1 = 1.5;
      double factor_shade_2 = 1.0;

      if (rec.Contains(mouseClientPosition))
      {
        factor_shade_1 = 1.7;
        factor_shade_2 = 0.7;
      }

      Brush fillColour = new LinearGradientBrush(inflated, MutateColour(BackColor, factor_shade_1),
          MutateColour(BackColor, factor_shade_2), LinearGradientMode.Vertical);

      GraphicsPath outline = TabEdge(rec);
      GraphicsPath path = TabHighlight(rec);

      g.FillPath(fillColour, outline);
      g.DrawPath(highshade, path);
      g.DrawPath(lowshader, outline);
      g.DrawImage(RhinoDLR_Python.Properties.Resources.Tab_NewFile, rec.X + 15, rec.Y + 2, 11, 14);


      fillColour.Dispose();
      textcolout.Dispose();
      lowshader.Dispose();
      highshade.Dispose();
      outline.Dispose();
      path.Dispose();
    }
    /// <summary>
    /// Fills the bottom 4 px band with BackColor over the inactive tabs, then draws dark, white and
    /// dark lines. OnPaint draws the active tab afterwards so the band does not cover it.
    /// </summary>
    void DrawBottomEdge(Graphics g)
    {
      Pen lowshader = new Pen(MutateColour(BackColor, 0.5));
      Pen highshade = new Pen(Color.FromArgb(180, Color.White));

      SolidBrush textcolout = new SolidBrush(BackColor);
      int top = ClientRectangle.Bottom - 4;
      g.FillRectangle(textcolout, -1, top, ClientSize.Width + 3, 5);
      g.DrawLine(lowshader, -1, top, ClientRectangle.Right, top);
      g.DrawLine(highshade, -1, top + 1, ClientRectangle.Right, top + 1);
      g.DrawLine(lowshader, -1, top + 3, ClientRectangle.Right, top + 3);
      lowshader.Dispose();
      highshade.Dispose();
      textcolout.Dispose();
    }
    /// <summary>
    /// Scales each RGB channel and clamps it to 0–255; alpha is not carried over. For example, with
    /// channel 200: factor 1.2 gives 240, 1.7 gives 340 clamped to 255, and 0.5 gives 100.
    /// </summary>
    Color MutateColour(Color col, double factor)
    {
      int r = Convert.ToInt32(col.R * factor);
      int g = Convert.ToInt32(col.G * factor);
      int b = Convert.ToInt32(col.B * factor);

      r = Rhino.RhinoMath.Clamp(r, 0, 255);
      g = Rhino.RhinoMath.Clamp(g, 0, 255);
      b = Rhino.RhinoMath.Clamp(b, 0, 255);

      return Color.FromArgb(r, g, b);
    }
    /// <summary>
    /// Builds an open path: a slant rising from the bottom-left to (Left+6, Top), the top edge to
    /// Right-3, a 6×6 quarter arc rounding the top-right corner, then the right side down. For
    /// Height 20, the slant starts 11 px left of rec.Left. FillPath closes the figure when filling.
    /// </summary>
    GraphicsPath TabEdge(Rectangle rec)
    {
      GraphicsPath path = new GraphicsPath();
      path.AddLine(rec.Left - rec.Height + CORNER_DIAMETER + 3, rec.Bottom, rec.Left + 6, rec.Top);
      path.AddLine(rec.Left + 6, rec.Top, rec.Right - 3, rec.Top);
      path.AddArc(rec.Right - 6, rec.Y, 6, 6, 270.0F, 90.0F);
      path.AddLine(rec.Right, rec.Y + 3, rec.Right, rec.Bottom);

      return path;
    }
    /// <summary>
    /// Shrinks a copy of the rectangle, since Rectangle is a struct, by 1 px per side to give an
    /// inner highlight line.
    /// </summary>
    GraphicsPath TabHighlight(Rectangle rec)
    {
      rec.Inflate(-1, -1);
      return TabEdge(rec);
    }

    /// <summary>
    /// With no tabs, layout runs first so m_new_stage is positioned for a click before any paint.
    /// Tests at half height, so only x decides. Contains excludes the right edge, so a shared
    /// boundary belongs to the right tab.
    /// </summary>
    TabItem GetTabAtPoint(int iXOnClient)
    {
      if (m_tabs == null || m_tabs.Count == 0)
        using (Graphics g = CreateGraphics())
          ComputeFileTabRectangles(g);

      if (m_tabs != null)
      {
        Point pt = new Point(iXOnClient, Height / 2);
        foreach (TabItem t in m_tabs)
        {
          if (t.m_tab_rectangle.Contains(pt))
            return t;
        }
      }
      return null;
    }
    #endregion
    #region IDE Drag drop
    /// <summary>
    /// Accepts only file-drop data, and only as a copy. When disabled, Effect is left as it
    /// arrived.
    /// </summary>
    protected override void OnDragEnter(DragEventArgs e)
    {
      if (Enabled)
        e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ?
                              DragDropEffects.Copy :
                              DragDropEffects.None;

      base.OnDragEnter(e);
    }
    protected override void OnDragDrop(DragEventArgs e)
    {
      if (Enabled && e.Data.GetDataPresent(DataFormats.FileDrop))
      {
        // Each dropped path is handed to Documents.OpenDocument in drop order.
        string[] data = (string[])e.Data.GetData(DataFormats.FileDrop);
        if (data != null)
        {
          for (int i = 0; i < data.Length; i++)
          {
            Documents.OpenDocument(data[i], true);
          }
        }
      }
      base.OnDragDrop(e);
    }

    #endregion
    #region nested types
    /// <summary>
    /// Snapshot of one document's name and Id, taken when the list is rebuilt; a rename raises
    /// OnDocumentNameChange, which rebuilds it.
    /// </summary>
    class TabItem
    {
      public readonly ScriptDocument m_File;
      public Rectangle m_tab_rectangle=Rectangle.Empty;
      public Rectangle m_close_rectangle = Rectangle.Empty;
      public readonly Guid m_fileId = Guid.Empty;
      public readonly string m_Tag = string.Empty;

      public TabItem(ScriptDocument script)
      {
        m_Tag = script.DisplayName;
        m_fileId = script.Id;
        m_File = script;
      }
    }

    /// <summary>
    /// Menu bound to a single document Id; ShowMenu builds a new instance on every right-click.
    /// </summary>
    sealed class TabContextMenu : ContextMenuStrip
    {
      readonly Guid m_fileId;
      public static void ShowMenu(Guid fileId, Control parent, Point location)
      {
        TabContextMenu menu = new TabContextMenu(fileId);
        menu.Show(parent, location);
      }

      private TabContextMenu(Guid fileId)
      {
        this.m_fileId = fileId;

        List<ToolStripItem> items = new List<ToolStripItem>();

        items.Add(new ToolStripMenuItem("Save", null, new EventHandler(OnMenuSaveEvent)));
        items.Add(new ToolStripMenuItem("SaveAs", null, new EventHandler(OnMenuSaveAsEvent)));
        items.Add(new ToolStripMenuItem("Close", null, new EventHandler(OnMenuCloseEvent)));
        items.Add(new ToolStripSeparator());

        items.Add(new ToolStripMenuItem("SaveAll", null, new EventHandler(OnMenuSaveAllEvent)));

        ToolStripMenuItem other_menu = new ToolStripMenuItem("Close all but this", null, new EventHandler(OnMenuCloseAllOthers));
        // Enabled only when more than one document is open.
        other_menu.Enabled = Documents.DocumentCount > 1;
        items.Add(other_menu);

        // Disabled when this tab's document has no path; it stays enabled if the Id is not found.
        other_menu = new ToolStripMenuItem("Open containing folder", null, OnOpenParentFolder);
        List<ScriptDocument> docs = Documents.OpenDocuments;
        for (int i = 0; i < docs.Count; i++)
        {
          if (docs[i].Id == m_fileId)
          {
            if (string.IsNullOrEmpty(docs[i].FullPath))
              other_menu.Enabled = false;
            break;
          }
        }
        items.Add(other_menu);

        this.Items.AddRange(items.ToArray());
      }

      void OnMenuSaveEvent(object sender, EventArgs e)
      {
        Documents.SaveDocument(m_fileId, false);
      }
      void OnMenuSaveAsEvent(object sender, EventArgs e)
      {
        Documents.SaveDocument(m_fileId, true);
      }
      void OnMenuCloseEvent(object sender, EventArgs e)
      {
        Documents.ScriptCloseEventHelper(m_fileId);
      }


      void OnMenuCloseAllOthers(object sender, EventArgs e)
      {
        List<ScriptDocument> allDocs = Documents.OpenDocuments;
        if (allDocs == null)
          return;

        // Ids are collected before any close, so the loop does not walk the list while documents
        // are being closed.
        List<Guid> m_documentsToClose = new List<Guid>();

        for (int i = 0; i < allDocs.Count; i++)
        {
          ScriptDocument doc = allDocs[i];
          if (doc.Id != m_fileId)
            m_documentsToClose.Add(doc.Id);
        }

        for (int i = 0; i < m_documentsToClose.Count; i++)
          Documents.ScriptCloseEventHelper(m_documentsToClose[i]);
      }

      void OnOpenParentFolder(object sender, EventArgs e)
      {
        List<ScriptDocument> allDocs = Documents.OpenDocuments;
        if (allDocs == null)
          return;

        for (int i = 0; i < allDocs.Count; i++)
        {
          ScriptDocument doc = allDocs[i];
          if (doc != null && doc.Id == m_fileId)
          {
            string full_path = doc.FullPath;
            // Opens Explorer only when the path is set and the file exists on disk.
            if (!string.IsNullOrEmpty(full_path) && File.Exists(full_path))
            {
              string parentDirectory = Path.GetDirectoryName(full_path);
              System.Diagnostics.Process.Start("explorer.exe", parentDirectory);
            }
          }
        }
      }

      void OnMenuSaveAllEvent(object sender, EventArgs e)
      {
        Documents.SaveAll(false);
      }
    }
    #endregion
  }
}
