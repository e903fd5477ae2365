using System;
using System.Windows.Forms;
using System.Drawing;

namespace ExtendedControls
{
  /// <summary>
  /// Summary description for SkinLabel.
  /// </summary>
  public class SkinLabel : Label
  {
    public SkinLabel()
    {
      // Any exception in here is swallowed, including a type-initialization failure from
      // SkinImage. The label then keeps the styles set so far and the inherited font.
      try
      {
        //Control Styles for Redrawing and Double Buffering
        //(Flicker reducing)
        SetStyle(ControlStyles.DoubleBuffer, true);
        SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        SetStyle(ControlStyles.UserPaint, true);
        SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        ResizeRedraw = true;//very important: prevents artefacts on fast redrawing, esp. for CheckBoxes !!!

        // set normal Belrinor font
        base.Font = SkinImage.Instance.BelrinorFont;
      }
      catch { }
    }

    /// <summary>
    /// The setter ignores every value, so the font stays the shared skin font even when the
    /// designer or a parent's font change tries to set one.
    /// </summary>
    public override Font Font
    {
      get
      {
        return base.Font;
      }
      set
      {
       // do not change font here
      }
    }

    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
    {
      base.OnPaint(e);

      Graphics g = e.Graphics;

      TextFormatFlags f = TextFormatFlags.WordBreak | TextFormatFlags.NoPadding;
      // Any of the three right-hand alignments switches to right-aligned text; the others draw
      // left-aligned.
      if ((TextAlign & ContentAlignment.TopRight) == ContentAlignment.TopRight || (TextAlign & ContentAlignment.MiddleRight) == ContentAlignment.MiddleRight || (TextAlign & ContentAlignment.BottomRight) == ContentAlignment.BottomRight)
      {
        f|=TextFormatFlags.Right;
      }

      Rectangle bounds = this.ClientRectangle;

      InvokePaintBackground(this, e);
      // The whole client area is painted in the parent's BackColor, so a Parent must be set before
      // painting.
      using (SolidBrush brush = new SolidBrush(Parent.BackColor))
      {
        g.FillRectangle(brush, bounds);
      }

      // draw text
      SkinDraw.DrawText(e.Graphics, Text, Font, bounds, Enabled ? ForeColor : Color.FromKnownColor(KnownColor.GrayText), f);
    }
  }
}
