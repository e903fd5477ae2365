/*
 * Label-based title bar that paints a skin image across its area and draws its text inside the
 * image's inner margins. Brand switches to an image key with a "Brand" suffix and dark text;
 * otherwise near-white text is used. During painting the bar's height is locked to the image
 * height through the base size limits. The public MinimumSize, MaximumSize, Font, ForeColor and
 * TextAlign setters all ignore assignments.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Skinning
{
    class SkinTitlebar : Label
    {
        private System.ComponentModel.IContainer components;
        bool _brand;
        /// <summary>
        /// Besides the component container, this also disposes the bold font the constructor
        /// creates.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            if (disposing)
            {
                base.Font.Dispose();
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        public SkinTitlebar()
        {
            InitializeComponent();
            Brand = false;
            try
            {
                SetStyle(ControlStyles.ContainerControl, true);
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.DoubleBuffer, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                SetStyle(ControlStyles.Opaque, true);
                SetStyle(ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.SupportsTransparentBackColor, true);
                SetStyle(ControlStyles.StandardDoubleClick, false);
                SetStyle(ControlStyles.Selectable, false);

                ResizeRedraw = true;
            }
            catch
            {
            }

            // A new bold Font is built from the skin font, and Dispose releases it.
            base.Font = new Font(SkinLoader.Instance.BelrinorFont, FontStyle.Bold);
            base.ForeColor = Color.WhiteSmoke;
            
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
        public override Size MinimumSize
        {
            get
            {
                return base.MinimumSize;
            }
            set
            {
                // Info: Not working
            }
        }
        public override Size MaximumSize
        {

            get
            {
                return base.MaximumSize;
            }
            set
            {
                // Info: Not working
            }
        }
        /// <summary>
        /// Always MiddleLeft, so text is centered vertically and starts at the inner left margin.
        /// </summary>
        public override ContentAlignment TextAlign
        {
            get
            {
                return ContentAlignment.MiddleLeft;
            }
            set
            {
            }
        }
        public bool Brand
        {
            get
            {
                return _brand;
            }
            set
            {
                _brand = value;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {

            // The Brand flag picks both the image key and the text color on each paint.
            string skinFieldName = typeof(SkinTitlebar).Name;
            if (Brand)
            {
                skinFieldName += "Brand";
                base.ForeColor = System.Drawing.Color.FromArgb(60, 60, 60);
            }
            else
            {
                base.ForeColor = Color.WhiteSmoke;
            }
            ImageObject imageObj = SkinLoader.Instance.GetImageObject(skinFieldName);
            if (imageObj != null)
            {

                // A width of 0 leaves the width unlimited, while equal minimum and maximum heights
                // pin the height to the image height. This takes effect from the first paint that
                // finds the image.
                base.MinimumSize = new Size(0, imageObj.GetImage(State.Normal).Height);
                base.MaximumSize = new Size(0, imageObj.GetImage(State.Normal).Height);


                Rectangle rect = ClientRectangle;
                Graphics gfx = e.Graphics;
                InvokePaintBackground(this, new PaintEventArgs(gfx, rect));

                SkinDraw.DrawRect2(gfx, imageObj, rect, State.Normal);
                Size txtSize = TextRenderer.MeasureText(Text, Font, rect.Size);
                Size newTextSize = Size.Ceiling(txtSize);
                // The inner pattern's Left and Top give the text offsets, and its Right and Bottom
                // are subtracted from the size. For example, a 200x30 bar with an inner pattern at
                // (8,4) sized 10x6 gets a text area at (8,4) of 174x16.
                Rectangle innerRect = imageObj.InnerPattern;
                rect = new Rectangle(ClientRectangle.Left + innerRect.Left, ClientRectangle.Top + innerRect.Top,
                    ClientRectangle.Width - innerRect.Right - innerRect.Left, ClientRectangle.Height - innerRect.Bottom - innerRect.Top);
                Rectangle textBounds = rect;
                textBounds = SkinDraw.HAlignWithin(newTextSize, textBounds, TextAlign);
                textBounds = SkinDraw.VAlignWithin(newTextSize, textBounds, TextAlign);

                // Disabled text uses the system gray text color rather than the skin's disabled
                // color.
                TextRenderer.DrawText(e.Graphics, Text, Font, textBounds, (Enabled) ? ForeColor : System.Drawing.SystemColors.GrayText,
                     TextFormatFlags.Default);

            }
        }
    }
}
