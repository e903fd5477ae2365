using System;
using System.Windows.Forms;
using System.Drawing;

namespace ExtendedControls
{
  /// <summary>
  /// The 22 pixel title bar of SkinForm: a container for the title, the caption buttons and any
  /// SkinComboBox docked there, painted with the title bar slice (99 by 22).
  /// </summary>
  public class SkinTitleBar : Panel
  {
    public SkinTitleBar()
    {
      // A type-initialization failure from SkinImage is swallowed, as in SkinLabel.
      try
      {
        SetStyle(ControlStyles.DoubleBuffer, true);
        SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        SetStyle(ControlStyles.UserPaint, true);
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

    protected override void OnPaint(PaintEventArgs e)
    {
      e.Graphics.Clear(BackColor);
      try
      {
        SkinDraw.DrawImage(e.Graphics, SkinImage.Instance.TitleBar, ClientRectangle, Enabled ? SkinState.Normal : SkinState.Disabled);
      }
      catch { }
    }
  }
}
