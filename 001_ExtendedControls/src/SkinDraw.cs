using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace ExtendedControls
{
  /// <summary>
  /// Drawing helpers shared by the skinned controls.
  /// </summary>
  internal static class SkinDraw
  {
    public static void DrawText(Graphics g, string text, Font font, Rectangle bounds, Color color, TextFormatFlags flags)
    {
      TextRenderer.DrawText(g, text, font, bounds, color, flags);
    }

    /// <summary>
    /// Draws the state's slice into bounds: the corners keep their size, the edges and the middle
    /// are stretched. The margins come from InnerPattern's Left, Top, Right and Bottom.
    /// </summary>
    public static void DrawImage(Graphics g, ImageObject imageObject, Rectangle bounds, SkinState state)
    {
      Image image = imageObject.GetImage(state);
      Rectangle m = imageObject.InnerPattern;
      int[] sx = { 0, m.Left, image.Width - m.Right, image.Width };
      int[] sy = { 0, m.Top, image.Height - m.Bottom, image.Height };
      int[] dx = { bounds.Left, bounds.Left + m.Left, bounds.Right - m.Right, bounds.Right };
      int[] dy = { bounds.Top, bounds.Top + m.Top, bounds.Bottom - m.Bottom, bounds.Bottom };

      InterpolationMode mode = g.InterpolationMode;
      g.InterpolationMode = InterpolationMode.NearestNeighbor;
      using (ImageAttributes attributes = new ImageAttributes())
      {
        attributes.SetWrapMode(WrapMode.TileFlipXY);
        for (int y = 0; y < 3; y++)
        {
          for (int x = 0; x < 3; x++)
          {
            Rectangle src = Rectangle.FromLTRB(sx[x], sy[y], sx[x + 1], sy[y + 1]);
            Rectangle dest = Rectangle.FromLTRB(dx[x], dy[y], dx[x + 1], dy[y + 1]);
            if (src.Width > 0 && src.Height > 0 && dest.Width > 0 && dest.Height > 0)
            {
              g.DrawImage(image, dest, src.X, src.Y, src.Width, src.Height, GraphicsUnit.Pixel, attributes);
            }
          }
        }
      }
      g.InterpolationMode = mode;
    }

    /// <summary>
    /// Paints a skinned check box or radio button: the slice before the text, at the top for the
    /// top alignments, else in the middle; checked shows the selected state.
    /// </summary>
    public static void DrawCheckable(ButtonBase control, Graphics g, Func<ImageObject> slice, bool isChecked, bool hover, ContentAlignment textAlign)
    {
      Rectangle bounds = control.ClientRectangle;
      g.Clear(control.Parent != null ? control.Parent.BackColor : control.BackColor);

      SkinState state = !control.Enabled ? SkinState.Disabled : isChecked ? SkinState.Selected : hover ? SkinState.Highlighted : SkinState.Normal;
      bool top = (textAlign & (ContentAlignment.TopLeft | ContentAlignment.TopCenter | ContentAlignment.TopRight)) != 0;
      int boxWidth = 0;
      // A type-initialization failure from SkinImage is swallowed, as in SkinLabel.
      try
      {
        ImageObject imageObject = slice();
        Size size = imageObject.GetImage(state).Size;
        DrawImage(g, imageObject, new Rectangle(bounds.Left, bounds.Top + (top ? 0 : (bounds.Height - size.Height) / 2), size.Width, size.Height), state);
        boxWidth = size.Width + 4;
      }
      catch { }

      TextFormatFlags flags = TextFormatFlags.WordBreak | TextFormatFlags.NoPadding | (top ? TextFormatFlags.Default : TextFormatFlags.VerticalCenter);
      Rectangle textBounds = Rectangle.FromLTRB(bounds.Left + boxWidth, bounds.Top, bounds.Right, bounds.Bottom);
      DrawText(g, control.Text, control.Font, textBounds, control.Enabled ? control.ForeColor : Color.FromKnownColor(KnownColor.GrayText), flags);
    }
  }
}
