using System;
using System.Windows.Forms;
using System.Drawing;

namespace ExtendedControls
{
  /// <summary>
  /// Common part of the skinned buttons: tracks hover and press, and paints the slice that the
  /// derived class names, stretched to the button, with the text centred inside the inner pattern.
  /// </summary>
  public abstract class SkinButtonBase : Button
  {
    private bool _hover;
    private bool _down;

    protected SkinButtonBase()
    {
      // A type-initialization failure from SkinImage is swallowed, as in SkinLabel; the button
      // then keeps the inherited font.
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

    /// <summary>
    /// The slice of SkinImage this button is drawn with.
    /// </summary>
    internal abstract ImageObject SkinImageObject { get; }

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

    protected override void OnMouseDown(MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        _down = true;
        Invalidate();
      }
      base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      _down = false;
      Invalidate();
      base.OnMouseUp(e);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      Graphics g = e.Graphics;
      Rectangle bounds = ClientRectangle;
      g.Clear(Parent != null ? Parent.BackColor : BackColor);

      SkinState state = !Enabled ? SkinState.Disabled : _down ? SkinState.Selected : _hover ? SkinState.Highlighted : SkinState.Normal;
      Rectangle inner = bounds;
      try
      {
        ImageObject imageObject = SkinImageObject;
        SkinDraw.DrawImage(g, imageObject, bounds, state);
        Rectangle m = imageObject.InnerPattern;
        inner = Rectangle.FromLTRB(bounds.Left + m.Left, bounds.Top + m.Top, bounds.Right - m.Right, bounds.Bottom - m.Bottom);
      }
      catch { }

      if (!string.IsNullOrEmpty(Text))
      {
        SkinDraw.DrawText(g, Text, Font, inner, Enabled ? ForeColor : Color.FromKnownColor(KnownColor.GrayText),
                          TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding);
      }
    }
  }
}
