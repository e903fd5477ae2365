/*
 * Clips a control to a rounded rectangle by building a four-arc path over its client area and
 * assigning it as the control's Region; DrawEdges without a radius uses 4.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Skinning
{
    class Edges
    {
        public static void DrawEdges(Control control)
        {
            DrawEdges(control, 4);
        }
        public static void DrawEdges(Control control, int radius)
        {
            control.Region = RoundRegionOf(control, radius);
        }
        private static Region RoundRegionOf(Control control, int radius)
        {

            Rectangle bounds = control.ClientRectangle;

            // The radius is capped at half the smaller client side, so a 30x10 control allows at
            // most 5. A zero result, as for an empty control, returns the existing Region
            // unchanged.
            int maxRadius = Math.Min(bounds.Width, control.ClientRectangle.Height) / 2;
            radius = Math.Min(radius, maxRadius);
            if (radius <= 0)
                return control.Region;

            using GraphicsPath region = new GraphicsPath();

            Rectangle bRect = new Rectangle(control.ClientRectangle.Location, new Size(2 * radius, 2 * radius));
            region.StartFigure();
            region.AddArc(bRect, 180, 90);

            bRect.X = control.ClientRectangle.Right - 2 * radius;
            region.AddArc(bRect, 270, 90);

            bRect = new Rectangle(bRect.X, bRect.Y, 2 * radius, 2 * radius);
            bRect.Y = control.ClientRectangle.Bottom - 2 * radius;
            region.AddArc(bRect, 0, 90);

            bRect.X = control.ClientRectangle.Left;
            region.AddArc(bRect, 90, 90);

            region.CloseFigure();

            return new Region(region);
        }

    }
}
