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
      SkinDraw.DrawCheckable(this, e.Graphics, () => SkinImage.Instance.Radiobutton, Checked, _hover, TextAlign);
    }
  }
}
