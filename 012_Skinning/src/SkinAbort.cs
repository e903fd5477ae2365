/*
 * A close button that tracks mouse state and paints itself from the skin's image object. Mouse
 * enter, mouse leave and left-button events set the state and invalidate the control. Painting
 * draws the image for the current state, or the disabled image when the control is disabled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Skinning
{
    /// <summary>
    /// The close button of the skinned title bar, drawn from the "SkinAbort" image object.
    /// </summary>
    class SkinAbort : Button
    {
        private State _state = State.Normal;

        public SkinAbort()
        {
            // UserPaint together with AllPaintingInWmPaint routes all drawing through OnPaint, and
            // double buffering avoids flicker when the state image changes.
            SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint |
                ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            _state = State.MouseOver;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            _state = State.Normal;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only the left button changes the state; other buttons leave it as it is.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                _state = State.MouseDown;
                Invalidate();
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                _state = State.Normal;
                Invalidate();
            }
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Looked up by type name on every paint; a null result leaves only what base.OnPaint
            // drew.
            ImageObject imageObject = SkinLoader.Instance.GetImageObject(typeof(SkinAbort).Name);
            if (imageObject == null)
                return;
            // Paints the background over the base button's drawing so that only the skin image
            // shows.
            InvokePaintBackground(this, new PaintEventArgs(e.Graphics, ClientRectangle));
            SkinDraw.DrawRect2(e.Graphics, imageObject, ClientRectangle, Enabled ? _state : State.Disable);
        }
    }
}
