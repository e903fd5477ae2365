using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Skinning
{
    /// <summary>
    /// Drawing helpers of the skinned controls.
    /// </summary>
    internal static class SkinDraw
    {
        /// <summary>
        /// Draws the state's image into rect in nine parts: the corners keep their size, the
        /// edges and the middle are stretched. The margins come from the inner pattern.
        /// </summary>
        public static void DrawRect2(Graphics g, ImageObject imageObject, Rectangle rect, State state)
        {
            Image image = imageObject.GetImage(state);
            Rectangle m = imageObject.InnerPattern;
            int[] sx = { 0, m.Left, image.Width - m.Right, image.Width };
            int[] sy = { 0, m.Top, image.Height - m.Bottom, image.Height };
            int[] dx = { rect.Left, rect.Left + m.Left, rect.Right - m.Right, rect.Right };
            int[] dy = { rect.Top, rect.Top + m.Top, rect.Bottom - m.Bottom, rect.Bottom };
            for (int row = 0; row < 3; row++)
            {
                for (int col = 0; col < 3; col++)
                {
                    Rectangle src = Rectangle.FromLTRB(sx[col], sy[row], sx[col + 1], sy[row + 1]);
                    Rectangle dst = Rectangle.FromLTRB(dx[col], dy[row], dx[col + 1], dy[row + 1]);
                    if (src.Width > 0 && src.Height > 0 && dst.Width > 0 && dst.Height > 0)
                    {
                        // Each part is cut out and drawn whole: libgdiplus clips a part drawn
                        // through a source rectangle that is stretched in one direction only.
                        // Mirrored edges keep the stretched part from fading at its borders.
                        using (Bitmap part = ((Bitmap)image).Clone(src, image.PixelFormat))
                        using (ImageAttributes attributes = new ImageAttributes())
                        {
                            attributes.SetWrapMode(WrapMode.TileFlipXY);
                            g.DrawImage(part, dst, 0, 0, part.Width, part.Height, GraphicsUnit.Pixel, attributes);
                        }
                    }
                }
            }
        }

        public static void DrawRect2(Graphics g, ImageObject imageObject, Rectangle rect, State state,
            InterpolationMode interpolationMode, PixelOffsetMode pixelOffsetMode)
        {
            InterpolationMode oldInterpolation = g.InterpolationMode;
            PixelOffsetMode oldPixelOffset = g.PixelOffsetMode;
            g.InterpolationMode = interpolationMode;
            g.PixelOffsetMode = pixelOffsetMode;
            DrawRect2(g, imageObject, rect, state);
            g.InterpolationMode = oldInterpolation;
            g.PixelOffsetMode = oldPixelOffset;
        }

        /// <summary>
        /// Places a box of the given width left, centred or right in rect, as the alignment says.
        /// </summary>
        public static Rectangle HAlignWithin(Size size, Rectangle rect, ContentAlignment align)
        {
            if ((align & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
            {
                rect.X = rect.Right - size.Width;
            }
            else if ((align & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0)
            {
                rect.X += (rect.Width - size.Width) / 2;
            }
            rect.Width = size.Width;
            return rect;
        }

        /// <summary>
        /// Places a box of the given height at the top, middle or bottom of rect.
        /// </summary>
        public static Rectangle VAlignWithin(Size size, Rectangle rect, ContentAlignment align)
        {
            if ((align & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0)
            {
                rect.Y = rect.Bottom - size.Height;
            }
            else if ((align & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0)
            {
                rect.Y += (rect.Height - size.Height) / 2;
            }
            rect.Height = size.Height;
            return rect;
        }

        public static void DrawText(Graphics g, string text, Font font, Rectangle rect, Color color, TextFormatFlags flags)
        {
            TextRenderer.DrawText(g, text, font, rect, color, flags);
        }
    }
}
