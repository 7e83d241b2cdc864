using System;
using System.Drawing;
using System.Windows.Forms;

namespace RhinoSplash
{
  internal class AutoGrowLinkLabel : LinkLabel
  {
    private bool m_Growing;

    public AutoGrowLinkLabel()
    {
      // Let the label work out how big it needs to be.
      AutoSize = false;
    }

    /// <summary>
    /// Sealed so the call in the constructor can never reach an override in a derived class.
    /// </summary>
    public sealed override bool AutoSize
    {
      get { return base.AutoSize; }
      set { base.AutoSize = value; }
    }

    private void ResizeLabel()
    {
      // Setting ClientSize below raises OnSizeChanged, which calls back in here. The flag stops
      // that recursion.
      if (m_Growing)
        return;
      try
      {
        m_Growing = true;

        Size sz = ClientSize;

        // Start with an unconstrained height, but keep the
        // current label width.
        sz = new Size(sz.Width, int.MaxValue);

        // Let the framework work out how big the display
        // rectangle needs to be, now we've set it's width.
        sz = TextRenderer.MeasureText(
            Text, Font, sz,
            TextFormatFlags.WordBreak);

        // Only the height changes: measured text height plus vertical padding, e.g. 30 + (4 + 2) =
        // 36.
        ClientSize = new Size(
            ClientSize.Width,
            sz.Height + Padding.Vertical);
      }
      finally
      {
        m_Growing = false;
      }
    }

    protected override void OnPaddingChanged(EventArgs e)
    {
      base.OnPaddingChanged(e);
      ResizeLabel();
    }

    protected override void OnTextChanged(EventArgs e)
    {
      base.OnTextChanged(e);
      ResizeLabel();
    }

    protected override void OnFontChanged(EventArgs e)
    {
      base.OnFontChanged(e);
      ResizeLabel();
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      ResizeLabel();
    }
  }
}
