/*
 * Shows a list of files or links as icon-and-text LinkLabels and reports clicks, hover, enter and
 * leave to subscribers. Each added label carries its url as the LinkData of its first link, and
 * every handler reads it back from there to fill a LinkClickedEventArgs. When no one subscribes to
 * enter or leave, the panel shades the row itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace RhinoSplash
{
  internal class IconView : FlowLayoutPanel
  {
    private const int m_spacing = 0;
    /// <summary>
    /// Running y offset for the next label's Location; grows by each label's height and is reset by
    /// Clear.
    /// </summary>
    private int m_next_y = 0;

    public IconView()
    {
      SetStyle(ControlStyles.OptimizedDoubleBuffer,
        true);

      SetStyle(ControlStyles.AllPaintingInWmPaint,
        true);

      WrapContents = true;
    }

    public void Clear()
    {
      // Disposes children from the end so the indices stay valid if a disposed child drops out of
      // Controls.
      for (int i = Controls.Count - 1; i >= 0; i--)
        Controls[i].Dispose();
      Controls.Clear();
      m_next_y = 0;
    }

    /// <summary>
    /// A null list adds nothing. Each path gets a link titled by its file name without extension,
    /// e.g. "C:\work\Part.3dm" shows as "Part" and keeps the full path as its url.
    /// </summary>
    public void SetFileList(List<string> files)
    {
      if (files == null)
        return;

      foreach (var fileName in files)
        AddLink(Path.GetFileNameWithoutExtension(fileName), fileName);
    }

    public LinkLabel AddLink(string title, string url,
      LinkLabelLinkClickedEventHandler handler, bool Bold)
    {
      LinkLabel l = new LinkLabel();
      // The icon sits on the left, and the left padding of 20 below keeps the text clear of it.
      l.Image = SplashController.Data.GetFileIcon(url);
      l.ImageAlign = ContentAlignment.MiddleLeft;
      l.TextAlign = ContentAlignment.MiddleLeft;
      

      if (Bold)
      {
        l.Font = new Font(l.Font, FontStyle.Bold);
      }

      l.Padding = new Padding(20,4,4,2);
      l.Text = title;
      // The whole title is one link whose data is the url string, which the handlers read back
      // with "as string".
      l.Links.Add(0, l.Text.Length, url);
      l.LinkBehavior = LinkBehavior.HoverUnderline;
      l.LinkColor = Color.FromArgb(0, 0, 0);
      l.AutoSize = true;
      l.AutoEllipsis = true;
      l.Height = 22;

      // Labels narrower than the panel minus 40 are stretched to that width: in a 300-wide panel a
      // 120-wide label becomes 260. Wider labels keep their auto-sized width.
      if (l.Width < Width - 40)
      {
        l.AutoSize = false;
        l.Width = Width - 40;
      }

      l.LinkClicked += handler;
      l.MouseHover += l_LinkHover;
      l.MouseEnter += l_MouseEnter;
      l.MouseLeave += l_MouseLeave;
      l.Cursor = Cursors.Hand;

      l.Location = new Point(0, m_next_y);
      m_next_y += l.Height;
      Controls.Add(l);

      return l;
    }

    /// <summary>
    /// Spans the first child's top-left to the last child's bottom-right; with no children it is an
    /// empty rectangle at the origin.
    /// </summary>
    public Rectangle GetIconBounds()
    {
      if (Controls.Count == 0)
        return new Rectangle(0, 0, 0, 0);

      Control first = Controls[0];
      Control last = Controls[Controls.Count - 1];

      Rectangle rc = Rectangle.FromLTRB(first.Left, first.Top, last.Right, last.Bottom);

      return rc;
    }

    // mouse leaves the link control
		void l_MouseLeave(object sender, EventArgs e)
		{
      // Without subscribers the row's shading is undone here; with them, only the event is raised
      // and the colour is left alone.
      if (LinkMouseLeave == null)
      { //use legacy behavior if no one is listening to mouse leave events
        LinkLabel mouseLeave = sender as LinkLabel;
  			if (mouseLeave == null) return;
  			mouseLeave.BackColor = Color.Transparent;
      }
      else
      {
        LinkLabel mouseLeave = sender as LinkLabel;
        if (mouseLeave == null)
          return;

        LinkClickedEventArgs linkArgs = new LinkClickedEventArgs();
        linkArgs.title = mouseLeave.Text;
        linkArgs.url = mouseLeave.Links[0].LinkData as string;

        this.LinkMouseLeave(sender, linkArgs);
      }
		}

    // mouse passes over the link control
		void l_MouseEnter(object sender, EventArgs e)
		{
      // Without subscribers the row is shaded light grey; with them, the event is raised instead.
      if (LinkMouseEnter == null)
      { //use legacy behavior if no one is listening to mouse enter events
  			LinkLabel mouseEnter = sender as LinkLabel;
  			if (mouseEnter == null) return;
  			mouseEnter.BackColor = Color.FromArgb(245, 245, 245);
      }
      else
      {
        LinkLabel mouseEnter = sender as LinkLabel;
        if (mouseEnter == null)
          return;

        LinkClickedEventArgs linkArgs = new LinkClickedEventArgs();
        linkArgs.title = mouseEnter.Text;
        linkArgs.url = mouseEnter.Links[0].LinkData as string;

        this.LinkMouseEnter(sender, linkArgs);
      }

		}

    private void l_LinkHover(object sender, EventArgs e)
    {
      if (LinkHovered != null)
      {
        LinkLabel linkClicked = sender as LinkLabel;
        
        if (linkClicked == null)
          return;

        LinkClickedEventArgs linkArgs = new LinkClickedEventArgs();
        linkArgs.title = linkClicked.Text;
        linkArgs.url = linkClicked.Links[0].LinkData as string;

        this.LinkHovered(sender, linkArgs);
      }
    }

    public LinkLabel AddLink(string title, string url, bool Bold)
    {
      return AddLink(title, url, LinkLabel_LinkClicked, Bold);
    }

    public LinkLabel AddLink(string title, string url)
    {
      return AddLink(title, url, false);
    }
    
    /// <summary>
    /// Reads the url from the link actually clicked, not from Links[0] as the hover handlers do.
    /// </summary>
    private void LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      if (LinkClicked != null)
      {
        LinkLabel linkClicked = sender as LinkLabel;
        
        if (linkClicked == null)
          return;

        LinkClickedEventArgs linkArgs = new LinkClickedEventArgs();
        linkArgs.title = linkClicked.Text;
        linkArgs.url = e.Link.LinkData as string;

        this.LinkClicked(sender,  linkArgs);
      }
    }

    public event EventHandler<LinkClickedEventArgs> LinkClicked;
    public event EventHandler<LinkClickedEventArgs> LinkHovered;
		public event EventHandler<LinkClickedEventArgs> LinkMouseLeave;
		public event EventHandler<LinkClickedEventArgs> LinkMouseEnter;
  }
}
