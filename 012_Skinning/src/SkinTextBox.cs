/*
 * Two skinned pieces for text entry: a borderless multiline text box whose font and color are
 * fixed to the skin values, and a panel that fills its parent and paints the skin's text box
 * background image in a normal or disabled state.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Skinning
{
    public class SkinTextBox : TextBox
    {
        
        private System.ComponentModel.IContainer components;

        public SkinTextBox()
            : base()
        {
            InitializeComponent();
            // With no border and Multiline on, the box's height is no longer tied to its font, so
            // it can be set freely.
            BorderStyle = BorderStyle.None;
            Multiline = true;
          
            // Set through base because the Font and ForeColor overrides ignore assignments.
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
    }

    /// <summary>
    /// Класс для отображения фона под стандартный текстовый блок
    /// </summary>
    public class SkinTextBoxBackground : Panel
    {
        /// <summary>
        /// Класс для отображения фона под стандартный текстовый блок
        /// </summary>
        public SkinTextBoxBackground():base()
        {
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

                ResizeRedraw = true;
            }
            catch
            {
            }
            // Fills its parent; the 2-pixel padding insets any docked child so the painted
            // background shows around it.
            Dock = DockStyle.Fill;
            Padding = new Padding(2);
            
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The lookup is keyed by the class name. Because the panel is Opaque, its background
            // is painted here explicitly before the skin image, and the Disable image is used
            // while the panel is disabled.
            ImageObject background = SkinLoader.Instance.GetImageObject(typeof(SkinTextBoxBackground).Name);
            if (background != null)
            {
                Rectangle rect = ClientRectangle;
                Graphics gfx = e.Graphics;
                InvokePaintBackground(this, new PaintEventArgs(gfx, rect));

                SkinDraw.DrawRect2(gfx, background, rect, Enabled ? State.Normal : State.Disable);
            }
        }
    }
}
