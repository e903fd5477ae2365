/*
 * Owner-drawn check box that paints a skin image for the box and draws its text beside it. The
 * font, text color, box image and disabled text color all come from SkinLoader.Instance. The Font
 * and ForeColor setters ignore assignments, so the skin values set in the constructor stay in
 * force. Mouse enter and leave update a hover state, which OnPaint combines with Checked and
 * Enabled to pick the image state to draw.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;

namespace Skinning
{
    public class SkinCheckBox : CheckBox
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        State _state = State.Normal;
        public SkinCheckBox()
        {
            InitializeComponent();
            // Any exception from these style settings is ignored, and construction continues with
            // the skin font and color.
            try
            {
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
            // Assigned through base because the overridden setters below discard values.
            base.Font = SkinLoader.Instance.BelrinorFont;
            base.ForeColor = SkinLoader.Instance.ForegroundColor;
            
        }

        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                // Info: Not working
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
                // Info: Not working
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // Hover is recorded only for an unchecked box; a checked box is drawn with its checked
            // image either way.
            if (!Checked)
            {
                _state = State.MouseOver;
            }
            this.Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs eventargs)
        {
            // Leaving always returns to Normal, even if no hover was recorded.
            _state = State.Normal;
            this.Invalidate();
            base.OnMouseLeave(eventargs);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The image lookup is keyed by the class name; without a skin entry only the base
            // painting is done.
            ImageObject checkBox = SkinLoader.Instance.GetImageObject(typeof(SkinCheckBox).Name);
            if (checkBox != null)
            {

                State currentState = _state;
                // Checked maps to the MouseDown image and disabled overrides both, so a disabled
                // checked box shows the Disable image.
                if (Checked)
                {
                    currentState = State.MouseDown;
                }
                if (!Enabled)
                { // Info: Disable
                    currentState = State.Disable;
                }
                // The box takes the Normal image's size at the client origin. Only that area gets
                // its background repainted before the image is drawn.
                int checkBoxWidth = checkBox.GetImage(State.Normal).Width;
                int checkBoxHeight = checkBox.GetImage(State.Normal).Height;

                Rectangle rect = new Rectangle(ClientRectangle.Location, new Size(checkBoxWidth, checkBoxHeight));
                Graphics gfx = e.Graphics;
                InvokePaintBackground(this, new PaintEventArgs(gfx, rect));

                SkinDraw.DrawRect2(gfx, checkBox, rect, currentState);
                
                Image image = null;
                Size imageSize = Size.Empty;
                Size textSize = Size.Empty;
                if (Image != null)
                {
                    image = Image;
                }
                else if (ImageList != null && ImageIndex != -1)
                {
                    image = ImageList.Images[ImageIndex];
                }
                if (image != null)
                {
                    imageSize.Width = image.Width;
                    imageSize.Height = image.Height;
                }
                // Text is measured within the width left beside the box and then aligned by
                // TextAlign inside that strip. Disabled text uses the skin's disabled color.
                SizeF textSizeF = TextRenderer.MeasureText(this.Text, this.Font, new Size(ClientRectangle.Width - checkBoxWidth, ClientRectangle.Height));
                textSize = Size.Ceiling(textSizeF);

                rect = new Rectangle(ClientRectangle.X + checkBoxWidth, ClientRectangle.Y, ClientRectangle.Width - checkBoxWidth+1, ClientRectangle.Height);
                rect = SkinDraw.HAlignWithin(textSize, rect, this.TextAlign);
                rect = SkinDraw.VAlignWithin(textSize, rect, this.TextAlign);

                TextRenderer.DrawText(e.Graphics, Text, Font, rect,
                    Enabled ? ForeColor : SkinLoader.Instance.DisabledColor, TextFormatFlags.Default);
            }
        }
    }
}
