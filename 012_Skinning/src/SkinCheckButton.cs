using System;
using System.Windows.Forms;
using System.Drawing;

namespace Skinning
{
    public partial class SkinCheckButton : CheckBox
    {
        /// <summary>
        /// The state of the control
        /// </summary>
        State _state = State.Normal;
      

        /// <summary>
        /// Creates an Instance of a Skin Check Button
        /// </summary>
        public SkinCheckButton()
        {
            InitializeComponent();
            // Button appearance makes the CheckBox act as a toggle push button, so Checked flips
            // on each click. OnPaint draws the whole face.
            Appearance = System.Windows.Forms.Appearance.Button;

            //Optimise drawing
            try
            {
                // If any style call throws, the rest are skipped and construction still succeeds.
                // UserPaint with AllPaintingInWmPaint routes all drawing through OnPaint, which
                // paints its own background.
                SetStyle(ControlStyles.DoubleBuffer, true);
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.SupportsTransparentBackColor, true);
                // With this off, a quick second click is handled as a click and toggles again
                // instead of being reported as a double-click.
                SetStyle(ControlStyles.StandardDoubleClick, false);
                SetStyle(ControlStyles.Selectable, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                ResizeRedraw = true;
            }
            catch
            {
            }

            // Assigned through base because the overridden setters below discard every value. The
            // skin's font and colour are set only here.
            base.Font = SkinLoader.Instance.BelrinorFont;
            base.ForeColor = SkinLoader.Instance.ForegroundColor;
        }

        #region Overridden Parent Member Handling
        /// <summary>
        /// Gets or sets the font of the text displayed by the control
        /// </summary>
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            // Empty on purpose, so assignments from the designer or code are ignored and the skin
            // font stays.
            set
            { 
                //overridden do not allow changes
            }
        }

        /// <summary>
        /// Gets or sets the foreground color of the control.
        /// </summary>
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            // Ignored like the Font setter. Disabled text is drawn with the skin's disabled colour
            // regardless.
            set
            {
                //do not allow 
            }
        }

        /// <summary>
        /// Called when [mouse enter].
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnMouseEnter(EventArgs e)
        {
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
            // Leaving always resets to Normal, even while the left button is still held.
            _state = State.Normal;
            Invalidate();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Called when [mouse down].
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only the left button shows the pressed look. Other buttons still reach the base
            // handler.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {                
                _state = State.MouseDown;
                Invalidate();
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Called when [mouse up].
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {            
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {                
                // Release returns to Normal, not MouseOver, although the pointer is still over the
                // control.
                _state = State.Normal;
                Invalidate();
            }
            base.OnMouseUp(e);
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
            ImageObject imageObject = SkinLoader.Instance.GetImageObject(typeof(Skinning.SkinButton).Name);

            //If we have one draw it
            if (imageObject != null)
            {
                //ensure we draw at the right state
                State stateover = _state;

                // Checked is drawn with the pressed image. Disabled is checked last, so it
                // overrides both checked and the mouse state.
                if (Checked)
                {
                    stateover = State.MouseDown;
                }

                if (!Enabled)
                {
                    stateover = State.Disable;
                }

                //Paint the background behind the control
                InvokePaintBackground(this, new PaintEventArgs(e.Graphics, baseRect));

                //Draw the base control rectangle
                SkinDraw.DrawRect2(e.Graphics, imageObject, baseRect, stateover);

                //Hold the image and size the content will be added
                Image imageToShow = null;
                Size contentSize = Size.Empty;

                //Hold the image size
                Size imageSize = Size.Empty;

                //Work out weher to get the image value
                if (Image != null)
                {
                    imageToShow = Image;
                }
                else if (ImageList != null && ImageIndex != -1)
                {
                    // ImageIndex -1 means no list image. Image takes priority over ImageList.
                    imageToShow = ImageList.Images[ImageIndex];
                }

                //set the width and height of the image
                if (imageToShow != null)
                {
                    imageSize.Width = imageToShow.Width;
                    imageSize.Height = imageToShow.Height;
                }

                //Calculate the text size
                Size textSize = TextRenderer.MeasureText(Text, Font, baseRect.Size);

                //round up the size value
                contentSize = Size.Ceiling(textSize);

                //Get the patterned area
                Rectangle rectInner = imageObject.InnerPattern;

                //Create the button draw area
                Rectangle newFrameRect = Rectangle.Empty;
                Rectangle drawFrameRect = Rectangle.Empty;
                // Rectangle.Right and Bottom are X+Width and Y+Height. With a 100x30 client and
                // InnerPattern at (4,3) size 2x2, the frame is at (4,3), size 90x22.
                Rectangle drawFrameRect1 = ClientRectangle;

                //Make sure that it aligns with the control 
                drawFrameRect = new Rectangle(drawFrameRect1.Left + rectInner.Left, ClientRectangle.Top + rectInner.Top, ClientRectangle.Width - rectInner.Right - rectInner.Left, ClientRectangle.Height - rectInner.Bottom - rectInner.Top);

                //Do we need to draw and image
                if ((imageSize.Width*imageSize.Height)!=0)
                {
                    //Get the size and location of the image draw area
                    newFrameRect = drawFrameRect;
                    // Reached only when both image dimensions are non-zero. The image is aligned
                    // inside the frame by ImageAlign.
                    newFrameRect = SkinDraw.HAlignWithin(imageSize, newFrameRect, ImageAlign);
                    newFrameRect = SkinDraw.VAlignWithin(imageSize, newFrameRect, ImageAlign);
                  
                    //draw the image
                    if (!Enabled)
                    {
                        // Disabled images are drawn greyed against BackColor.
                        ControlPaint.DrawImageDisabled(e.Graphics, imageToShow, newFrameRect.Left, newFrameRect.Top, BackColor);
                    }
                    else
                    {
                        // Drawn at its own size with no scaling to the frame.
                        e.Graphics.DrawImage(imageToShow, newFrameRect.Left, newFrameRect.Top, imageToShow.Width, imageToShow.Height);
                    }

                }

                //Get the text location
                Rectangle drawRect = drawFrameRect;
                // Text is aligned in the same frame by TextAlign, independently of where the image
                // went.
                drawRect = SkinDraw.HAlignWithin(contentSize, drawRect, TextAlign);
                drawRect = SkinDraw.VAlignWithin(contentSize, drawRect, TextAlign);

                //draw the text
                TextRenderer.DrawText(e.Graphics, Text, Font, drawRect, Enabled ? ForeColor : SkinLoader.Instance.DisabledColor, TextFormatFlags.Default);
            }
        }
        #endregion
    }
}
