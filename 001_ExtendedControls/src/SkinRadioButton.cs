using System;
using System.Windows.Forms;
using System.Drawing;

namespace ExtendedControls
{
  /// <summary>
  /// A skinned radio button: the radio button slice (18 by 18) before the text; checked shows the selected state.
  /// </summary>
  public class SkinRadioButton : RadioButton
  {
    private bool _hover;

    public SkinRadioButton()
    {
      // A type-initialization failure from SkinImage is swallowed, as in SkinLabel.
      try
      {
        SetStyle(ControlStyles.DoubleBuffer, true);
        SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        SetStyle(ControlStyles.UserPaint, true);
        SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        ResizeRedraw = true;
        base.Font = SkinImage.Instance.BelrinorFont;
      }
      catch { }
    }

    /// <summary>
    /// Assignments are ignored, so the skin font always stays.
    /// </summary>
    public override Font Font
    {
      get
      {
        return base.Font;
      }
      set
      {
      }
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      _hover = true;
      Invalidate();
      base.OnMouseEnter(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      _hover = false;
      Invalidate();
      base.OnMouseLeave(e);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      Graphics g = e.Graphics;
      Rectangle bounds = ClientRectangle;
      g.Clear(Parent != null ? Parent.BackColor : BackColor);

      SkinState state = !Enabled ? SkinState.Disabled : Checked ? SkinState.Selected : _hover ? SkinState.Highlighted : SkinState.Normal;
      int boxWidth = 0;
      try
      {
        ImageObject imageObject = SkinImage.Instance.Radiobutton;
        Size size = imageObject.GetImage(state).Size;
        // The box sits at the left, at the top for the top alignments, else in the middle.
        int top = (TextAlign & (ContentAlignment.TopLeft | ContentAlignment.TopCenter | ContentAlignment.TopRight)) != 0 ? 0 : (bounds.Height - size.Height) / 2;
        SkinDraw.DrawImage(g, imageObject, new Rectangle(bounds.Left, bounds.Top + top, size.Width, size.Height), state);
        boxWidth = size.Width + 4;
      }
      catch { }

      TextFormatFlags flags = TextFormatFlags.WordBreak | TextFormatFlags.NoPadding;
      if ((TextAlign & (ContentAlignment.TopLeft | ContentAlignment.TopCenter | ContentAlignment.TopRight)) == 0)
      {
        flags |= TextFormatFlags.VerticalCenter;
      }
      Rectangle textBounds = Rectangle.FromLTRB(bounds.Left + boxWidth, bounds.Top, bounds.Right, bounds.Bottom);
      SkinDraw.DrawText(g, Text, Font, textBounds, Enabled ? ForeColor : Color.FromKnownColor(KnownColor.GrayText), flags);
    }
  }
}
