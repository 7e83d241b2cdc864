/*
 * Draws a strip of four labels used as tabs, New, Recent, Open and License, and tracks which of
 * New, Recent or License is active. Clicks set ActiveTab, whose setter raises TabDeactivated for
 * the old tab, stores the new one, raises TabActivated and repaints. The panel's own handlers,
 * subscribed first in the constructor, recolour the labels, while Paint draws the border that
 * leaves the active tab open at the bottom. Open is not a selectable tab: it shows a pressed
 * colour and asks SplashController to show the file-open dialog.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace RhinoSplash
{
  internal partial class TabPanel : System.Windows.Forms.UserControl
  {
    private Tabs m_activeTab = Tabs.None;
    public System.Windows.Forms.Label NewTab;
    public System.Windows.Forms.Label RecentTab;
    public System.Windows.Forms.Label OpenTab;
    public System.Windows.Forms.Label LicenseTab;

    #region TabActivated

    public event EventHandler<TabActivatedEventArgs> TabActivated;
    public event EventHandler<TabDeactivatedEventArgs> TabDeactivated;

    #endregion

    /// <summary>
    /// Colours are read once from UiColors when the panel is built.
    /// </summary>
    private readonly Color activeTabColor = UiColors.ActiveTabColor;
    private readonly Color inactiveTabColor = UiColors.InactiveTabColor;
    private readonly Color hoverTabColor = UiColors.TabHoverColor;

    #region TabPanel

    public TabPanel()
    {
      InitializeComponent();
      
      // These are subscribed before any outside handler, so labels are recoloured before other
      // listeners run.
      TabActivated += TabPanel_TabActivated;
      TabDeactivated += TabPanel_TabDeactivated;

      // initialize the tab controls
      foreach (Control ctrl in Controls)
      {
        if (ctrl is Label)
          ctrl.BackColor = inactiveTabColor;
      }
    }

    #endregion TabPanel

    #region TabPanel Events

    private void TabPanel_TabDeactivated(object sender, TabDeactivatedEventArgs e)
    {
      // e.tab is never None here, because the setter raises these events only for a real tab.
      Label label = GetTabLabel(e.tab);      
      label.BackColor = inactiveTabColor;
    }

    private void TabPanel_TabActivated(object sender, TabActivatedEventArgs e)
    {
      Label label = GetTabLabel(e.tab);
      label.BackColor = activeTabColor;
    }

    #endregion TabPanel Events

    #region Tab Mouse Events

    private void TabMouseOver(object sender, EventArgs e)
    {
      // Only labels are recoloured; any other sender is ignored.
      if (!(sender is Label))
        return;

      Label mouseOverTab = sender as Label;
      // The active tab keeps its colour on hover; with no tab active (None) every tab takes it.
      if (mouseOverTab == GetTabLabel(ActiveTab))
        return;
      mouseOverTab.BackColor = hoverTabColor;
    }

    public Tabs ActiveTab
    {
      get
      {
        return m_activeTab;
      }

      set
      {
        // Going from None raises no deactivation. Setting the current tab again raises both events
        // for it.
        if (m_activeTab != Tabs.None)
        {
          if (TabDeactivated != null)
          {
            TabDeactivatedEventArgs deactivatedArgs = new TabDeactivatedEventArgs();
            deactivatedArgs.tab = this.m_activeTab;
            this.TabDeactivated(this, deactivatedArgs);
          }
        }
        this.m_activeTab = value;

        if (m_activeTab != Tabs.None)
        {
          if (TabActivated != null)
          {
            TabActivatedEventArgs activatedArgs = new TabActivatedEventArgs();
            activatedArgs.tab = ActiveTab;
            this.TabActivated(this, activatedArgs);
          }
        }
        // Repaints so the border gap follows the new tab.
        this.Invalidate();
      }
    }

    /// <summary>
    /// Only New, Recent and License map to a label, and None (no tab active yet) to null. Open is a
    /// button rather than a selectable tab, and any other value throws.
    /// </summary>
    private Label GetTabLabel(Tabs tab)
    {
      switch (tab)
      {
        case Tabs.New:
          return NewTab;
        case Tabs.Recent:
          return RecentTab;
        case Tabs.License:
          return LicenseTab;
        case Tabs.None:
          return null;
        default:
          throw new Exception("Unexpected tab: " + tab);
      }
    }

    private void TabClick(object sender, EventArgs e)
    {
      Label clickedTab = sender as Label;
      // Only New, Recent and License are wired to this handler; any other sender throws.
      if (clickedTab == NewTab)
        this.ActiveTab = Tabs.New;
      else if (clickedTab == RecentTab)
        this.ActiveTab = Tabs.Recent;
      else if (clickedTab == LicenseTab)
        this.ActiveTab = Tabs.License;
      else if (clickedTab == null)
        throw new Exception("Unexpected TabClick");
      else
        throw new Exception("Unexpected TabClick: " + clickedTab.Name);
    }

    private void TabMouseLeave(object sender, EventArgs e)
    {
      Label leftTab = sender as Label;
      if (leftTab == null)
        return;

      // Keeps the active tab's colour; with no tab active, GetTabLabel gives null, so any tab
      // reverts.
      if (leftTab != GetTabLabel(ActiveTab))
        leftTab.BackColor = inactiveTabColor;
    }


  private void m_OpenButton_Click(object sender, EventArgs e)
  {
      SplashController.ShowFileOpenDialog();
  }

  private void OpenButtonMouseDown(object sender, MouseEventArgs e)
  {
    Label openButtonTab = sender as Label;
    if (openButtonTab == null)
      return;
    
    // Shows Open as pressed while the button is held.
    openButtonTab.BackColor = activeTabColor;
  }

  private void OpenButtonMouseUp(object sender, MouseEventArgs e)
  {
    Label openButtonTab = sender as Label;
    if (openButtonTab == null)
      return;
    
    // Returns to the hover colour, since the pointer is still over the button on release.
    openButtonTab.BackColor = hoverTabColor;
  }
#endregion Tab Mouse Events

    #region Form Events

    private void TabPanel_Load(object sender, EventArgs e)
    {
      Rhino.UI.Localization.LocalizeForm(this);
      // Each tab is one pixel shorter than the panel, leaving the bottom row for the border line
      // drawn in Paint.
      RecentTab.Height = this.Height - 1;
      NewTab.Height = this.Height - 1;
      OpenTab.Height = this.Height - 1;
      LicenseTab.Height = this.Height - 1;
      // Tabs are laid out left to right with a one-pixel gap, in which Paint draws the vertical
      // borders.
      RecentTab.Left = NewTab.Right + 1;
      OpenTab.Left = RecentTab.Right + 1;
      LicenseTab.Left = OpenTab.Right + 1;
    }

    private void TabPanel_Paint(object sender, PaintEventArgs e)
    {
      Rectangle rc = ClientRectangle;
      Label activeControl;
      // With no active tab (None) nothing is drawn.
      switch (ActiveTab)
      {
        case Tabs.New: activeControl = NewTab; break;
        case Tabs.Recent: activeControl = RecentTab; break;
        case Tabs.License: activeControl = LicenseTab; break;
        default: return;
      }

      Rectangle activeTab = activeControl.ClientRectangle;
      // Moves the tab's rectangle into panel coordinates.
      activeTab.Offset(activeControl.Location);

      using Pen borderPen = new Pen( UiColors.Border );
      using Pen activePen = new Pen(UiColors.ActiveTabColor);

      // The bottom line is drawn in the active colour under the active tab and in the border
      // colour elsewhere, so that tab looks open toward the content below.
      e.Graphics.DrawLine(activePen, activeTab.Left, rc.Bottom-1, activeTab.Right-1, rc.Bottom-1);
      e.Graphics.DrawLine(borderPen, rc.Left, rc.Bottom-1, activeTab.Left-1, rc.Bottom-1);
      e.Graphics.DrawLine(borderPen, activeTab.Right, rc.Bottom-1, rc.Right, rc.Bottom-1);
      // Right is exclusive, so x = Right and x = Left - 1 fall in the gaps beside the tab.
      e.Graphics.DrawLine(borderPen, activeTab.Left-1, rc.Top, activeTab.Left-1, rc.Bottom);
      e.Graphics.DrawLine(borderPen, activeTab.Right, rc.Top, activeTab.Right, rc.Bottom);
      e.Graphics.DrawLine(borderPen, rc.Left, rc.Top, rc.Left, rc.Bottom);

    }

#endregion Form Events

  }
}
