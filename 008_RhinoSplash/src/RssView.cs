/*
 * Fills the panel with one bulleted link row per feed item, stopping once the rows would no longer
 * fit its height, and opens an item's address through SplashController.Data when clicked.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

namespace RhinoSplash
{
  internal class RssView : Panel
  {
    public void SetRssData(List<LinkData> data)
    {

      Color fontColor = Color.Gray;
      // A null list yields a single empty label filling the panel.
      if (data == null)
      {
        Label nodata = new Label();
        nodata.Dock = DockStyle.Fill;
        nodata.Padding = new Padding(10, 0, 0, 0);
        nodata.ForeColor = fontColor;
        nodata.Text = "";
        this.Controls.Add(nodata);
        return;
      }
      int height = 0;
      int index = 0;
      List<BulletedLinkCtrl> controlList = new List<BulletedLinkCtrl>();
      // The stacked height is tested after adding each row of 18: with a panel height of 60, rows
      // 1 to 3 reach 54 and are kept, row 4 reaches 72 and ends the loop unkept.
      while (Height > 0 && height < Height && index < data.Count && index >= 0)
      {
        LinkData item = data[index];
        BulletedLinkCtrl bc = new BulletedLinkCtrl();
        bc.LinkLabel.AutoEllipsis = true;
        bc.LinkLabel.AutoSize = true;
        bc.LinkText = "• " + item.Label;
        // Skips the two-character bullet prefix, so "• News" (6 chars) links only from index 2 for
        // 4 chars.
        bc.LinkArea = new LinkArea(2, bc.LinkText.Length - 2);
        bc.LinkData = item.Url;
        bc.LinkLabel.Font = new Font("MS Sans Serif", 8f, FontStyle.Regular);
        bc.LinkLabel.LinkBehavior = LinkBehavior.HoverUnderline;
        bc.LinkLabel.ForeColor = fontColor;
        bc.LinkLabel.LinkColor = fontColor;
        bc.Dock = DockStyle.Top;
        bc.LinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(rssView_LinkClicked);
        bc.Width = Width;
        bc.Height = 18;
        height += bc.Height;
        if (height < Height)
        {
          controlList.Add(bc);
          index++;
        }
      }
      // Controls are added in reverse because Top docking places the last-added control highest,
      // which leaves data[0] at the top.
      for (int i = (controlList.Count - 1); i > -1; i--)
      {
        this.Controls.Add(controlList[i]);
      }

    }

    private void rssView_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      SplashController.Data.OpenLink(e.Link.LinkData.ToString());
    }
  }
}
