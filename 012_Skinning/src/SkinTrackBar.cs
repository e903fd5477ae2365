/*
 * Repaints a TrackBar with a skin image chosen only by its enabled state. It then marks the
 * current value with a 20x10 blue rectangle along the top edge.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Skinning
{
    public class SkinTrackBar : TrackBar
    {
        public SkinTrackBar()
        {
            ResizeRedraw = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ImageObject imageObject = SkinLoader.Instance.GetImageObject(typeof(SkinTrackBar).Name);
            if (imageObject == null)
                return;
            State state = State.Normal;
            if (!Enabled)
            {
                state = State.Disable;
            }
            Rectangle rect = ClientRectangle;
            Graphics g = e.Graphics;
            InvokePaintBackground(this, new PaintEventArgs(g, rect));
            SkinDraw.DrawRect2(g, imageObject, rect, state);

            // The width is split into one slot per value. With Width 110, Minimum 0 and Maximum
            // 10, step is 10, so Value 5 puts the marker at x 40 to 60.
            double step = (double)Width / (Maximum - Minimum + 1);
            int v = (int)Math.Round((Value - Minimum) * step);

            Rectangle r = new Rectangle(v - 10, 0, 20, 10);
            g.FillRectangle(Brushes.Blue, r);
        }
    }
}
