/*
 * Wraps a LinkLabel and a ToolTip in a user control and exposes the label's text, link area, link
 * target and tooltip as properties, so a caller fills one row without reaching into the inner
 * controls.
 */
using System;
using System.Windows.Forms;

namespace RhinoSplash
{
  internal partial class BulletedLinkCtrl : System.Windows.Forms.UserControl
  {
    private System.Windows.Forms.ToolTip m_ToolTip;
    private System.Windows.Forms.LinkLabel m_LinkLabel;

    public BulletedLinkCtrl()
    {
      InitializeComponent();

      // Times are in milliseconds: the tip appears after 400 and hides after 5000.
      m_ToolTip.AutoPopDelay = 5000;
      m_ToolTip.InitialDelay = 400;
      m_ToolTip.ReshowDelay = 10;
      m_ToolTip.UseAnimation = true;
      m_ToolTip.UseFading = true;
      m_ToolTip.ShowAlways = true;
    }

    public string LinkText
    {
      get
      {
        return m_LinkLabel.Text;
      }

      set
      {
        m_LinkLabel.Text = value;
      }
    }

    public LinkArea LinkArea
    {
      get
      {
        return m_LinkLabel.LinkArea;
      }

      set
      {
        m_LinkLabel.LinkArea = value;
      }
    }

    public string LinkData
    {
      get
      {
        // Reads the first link's target, which the setter stores as a Uri, so the text comes back
        // in Uri form.
        return m_LinkLabel.Links[0].LinkData.ToString();
      }
      set
      {
        // The Uri constructor throws for text it cannot parse as an absolute address.
        m_LinkLabel.Links[0].LinkData = new Uri(value);
      }
    }

    public LinkLabel LinkLabel
    {
      get
      {
        return m_LinkLabel;
      }
      set
      {
        m_LinkLabel = value;
      }
    }

    public string ToolTip
    {
      get
      {
        return m_ToolTip.GetToolTip(m_LinkLabel);
      }

      set
      {
        m_ToolTip.SetToolTip(m_LinkLabel, value);
      }
    }

    /// <summary>
    /// Hides Control.Width: reading gives the inner label's width, and assignments are ignored.
    /// </summary>
    public int Width
    {
      get
      {
        return m_LinkLabel.Width;
      }

      set
      {
        //no-op
      }
    }

    private void BulletedLinkCtrl_Load(object sender, EventArgs e)
    {
      Rhino.UI.Localization.LocalizeForm(this);
    }
  }
}
