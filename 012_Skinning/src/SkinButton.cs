/*
 * A Button that paints itself from a skin image, which it looks up by its type name in
 * SkinLoader.Instance. It picks the frame from a state field that the mouse handlers set; each
 * change calls Invalidate to trigger a repaint. OnPaint draws the skinned frame, then places the
 * button's image and text inside the frame's InnerPattern margins with the SkinDraw alignment
 * helpers. Font and foreground color come from SkinLoader in the constructor, and the properties
 * cannot change them afterwards.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Skinning
{
    public class SkinButton : Button
    {
        private System.ComponentModel.IContainer components;

        protected override  void Dispose(bool disposing) 
        { 
            if (disposing && (components != null)) 
            { 
                components.Dispose(); 
            } 
            base.Dispose(disposing); 	
        } 

        private void InitializeComponent() 
        { 
            components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Set by the mouse handlers. OnPaint replaces it with Disable while the control is not
        /// enabled.
        /// </summary>
        private State state = State.Normal;

        public SkinButton()
        {
            InitializeComponent();

            try 
            { 
                // UserPaint and AllPaintingInWmPaint send all drawing through OnPaint, and double
                // buffering keeps each Invalidate from flickering.
                this.SetStyle(ControlStyles.DoubleBuffer | 
                    ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | 
                    ControlStyles.SupportsTransparentBackColor 
                    , true); 
                // With this off, no DoubleClick event is raised, so quick repeated presses arrive
                // as separate clicks.
                this.SetStyle(ControlStyles.StandardDoubleClick , false);
                this.SetStyle(ControlStyles.Selectable, true);
                this.SetStyle(ControlStyles.OptimizedDoubleBuffer , true );
                this.ResizeRedraw = true;
            } 
            catch 
            {
            }

            // These are written to base because the overridden setters below discard any value
            // assigned.
            base.Font = SkinLoader.Instance.BelrinorFont;
            base.ForeColor = SkinLoader.Instance.ForegroundColor;
        }

        public override Font Font
        {
            get
            {
                return base.Font;
            }
            // Assignments are ignored, so the skin font set in the constructor stays in place.
            set
            {
            }
        }

        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            state = State.MouseOver;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            state = State.Normal;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only the left button switches to the pressed look. Other buttons still reach
            // base.OnMouseDown.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                state = State.MouseDown;
                Invalidate();
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                // Releasing returns to Normal even while the pointer is still over the button.
                // MouseOver comes back only on the next MouseEnter.
                state = State.Normal;
                Invalidate();
            }
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            ImageObject imageObject = SkinLoader.Instance.GetImageObject(typeof(SkinButton).Name);
            // With no skin entry for this type, nothing beyond the base painting is drawn.
            if (imageObject == null)
                return;
            State state = this.state;
            if (!Enabled)
            {
                state = State.Disable;
            }
            Rectangle rect = ClientRectangle;
            Graphics g = e.Graphics;
            // The background is painted first, so the skin frame is drawn on top of it.
            InvokePaintBackground(this, new PaintEventArgs(g, rect));

            SkinDraw.DrawRect2(g, imageObject, rect, state);

            Image img = null;
            Size imgSize = Size.Empty;
            Size textSize = Size.Empty;

            // Image takes precedence over ImageList, and an ImageIndex of -1 means there is no
            // list image.
            if (Image != null)
            {
                img = Image;
            }
            else if (ImageList != null && ImageIndex != -1)
            {
                img = ImageList.Images[ImageIndex];
            }

            if (img != null)
            {
                imgSize.Width = img.Width;
                imgSize.Height = img.Height;
            }

            Size size = TextRenderer.MeasureText(Text, Font, rect.Size);
            textSize = Size.Ceiling(size);

            Rectangle region = imageObject.InnerPattern;
            // Rectangle.Right and Bottom are X+Width and Y+Height. So an InnerPattern of (4, 3, 0,
            // 0) on a 100x30 client gives a content rect of (4, 3, 92, 24).
            rect = new Rectangle(ClientRectangle.Left + region.Left, ClientRectangle.Top + region.Top, ClientRectangle.Width - region.Right - region.Left, ClientRectangle.Height - region.Bottom - region.Top);

            // A zero width or height means there is no image, so only the text is drawn.
            if (imgSize.Width * imgSize.Height != 0)
            {
                //imageの場所決め
                Rectangle rectImage = rect;
                // The image is aligned horizontally, then vertically, inside the content rect,
                // both times using ImageAlign.
                rectImage = SkinDraw.HAlignWithin(imgSize, rectImage, ImageAlign);
                rectImage = SkinDraw.VAlignWithin(imgSize, rectImage, ImageAlign);

                //imageを@draw
                if (!Enabled)
                {
                    // Draws a grayed version of the image against BackColor.
                    ControlPaint.DrawImageDisabled(g, img, rectImage.Left, rectImage.Top, BackColor);
                }
                else
                {
                    g.DrawImage(img, rectImage.Left, rectImage.Top, img.Width, img.Height);
                }
            }

            //textの場所決め
            Rectangle rectText = rect;
            // The text is aligned in the same content rect as the image, independently of it, so
            // the two can overlap.
            rectText = SkinDraw.HAlignWithin(textSize, rectText, TextAlign);
            rectText = SkinDraw.VAlignWithin(textSize, rectText, TextAlign);

            //textのdraw
            TextRenderer.DrawText(e.Graphics, Text, Font, rectText, Enabled ? ForeColor : SkinLoader.Instance.DisabledColor);
        }
    }
}
