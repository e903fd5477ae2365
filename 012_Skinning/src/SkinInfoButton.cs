using System;
using System.Windows.Forms;
using System.Drawing;

namespace Skinning
{
    /// <summary>
    /// A simple button which draws from the skin.
    /// </summary>
    /// 
    public class SkinInfoButton : Button
    {
        /// <summary>
        /// The state of the control
        /// </summary>
        State _state = State.Normal;

        #region  Control Creation
        /// <summary>
        /// Creates an instance of the skin info button
        /// </summary>
        public SkinInfoButton()
        {                  
            //Optimise drawing
            try
            {
                // If any style call throws, the remaining ones are skipped and construction
                // continues. UserPaint hands all drawing to OnPaint.
                SetStyle(ControlStyles.DoubleBuffer, true);
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.SupportsTransparentBackColor, true);
                SetStyle(ControlStyles.StandardDoubleClick, false);
                SetStyle(ControlStyles.Selectable, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                ResizeRedraw = true;
            }
            catch
            {
            }

            //Ensure the size of the control is set to the bitmap size
            ImageObject buttonimageObject = SkinLoader.Instance.GetImageObject(typeof(Skinning.SkinInfoButton).Name);
            // Without a skin image the size stays unconstrained.
            if (buttonimageObject != null)
            {
                Size result = buttonimageObject.GetImage(State.Normal).Size;
                // Set through base because the overridden setters discard values. Equal minimum
                // and maximum pin the control to the Normal image size, so resizing has no effect.
                base.MaximumSize = new Size(result.Width,result.Height);
                base.MinimumSize = base.MaximumSize;
            }
        }
        #endregion

        #region Overridden Parent Member Handling
        /// <summary>
        /// Retrieves the size of a rectangular area into which a control can be fitted.
        /// </summary>
        public override Size MinimumSize
        {
            get
            {
                return base.MinimumSize;
            }
            // Empty so the designer or code cannot loosen the fixed size.
            set
            {
                //do not allow changes
            }
        }

        /// <summary>
        /// Retrieves the size of a rectangular area into which a control can be fitted.
        /// </summary>
        public override Size MaximumSize
        {
            get
            {
                return base.MaximumSize;
            }
            // Ignored for the same reason as MinimumSize.
            set
            {
                //do not allow changes
            }
        }
     

        /// <summary>
        /// Called when [mouse enter].
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnMouseEnter(EventArgs e)
        {
            // No pressed state is tracked on this button. Only hover, normal and disabled images
            // are shown.
            _state = State.MouseOver;
            Invalidate();
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Called when [mouse leave].
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            _state = State.Normal;
            Invalidate();
            base.OnMouseLeave(e);
        }
        #endregion

        #region Drawing

        /// <summary>
        /// Handle the painting of the button.
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            //Create the base OnPaint
            base.OnPaint(e);

            //Get the Full rect of the control
            Rectangle baseRect = ClientRectangle;

            //Fetch the button image object
            ImageObject imageObject = SkinLoader.Instance.GetImageObject(typeof(Skinning.SkinInfoButton).Name);

            //If we have one draw it
            if (imageObject != null)
            {
                //ensure we draw at the right state
                State stateover = _state;

                // Disabled overrides any hover state.
                if (!Enabled)
                {
                    stateover = State.Disable;
                }

                //Paint the background behind the control
                InvokePaintBackground(this, new PaintEventArgs(e.Graphics, baseRect));

                //Draw the base control rectangle
                SkinDraw.DrawRect2(e.Graphics, imageObject, baseRect, stateover);
            }
        }
        #endregion
    }
}
