/*
 * Label that paints itself in the skin's font and a fixed grey, both taken from
 * SkinLoader.Instance at construction. The Font and ForeColor setters discard assignments, so
 * callers cannot change either. FontBold is the one way to alter the font, switching between the
 * bold and regular forms of the skin font. OnPaint turns TextAlign into TextFormatFlags, repaints
 * the background and hands the text to SkinDraw.DrawText.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Skinning
{
    public class SkinLabel : Label
    {
        public SkinLabel()
        {
            // User painting with double buffering lets OnPaint draw everything without flicker.
            // ResizeRedraw repaints the whole control on every resize, which wrapped and centred
            // text needs.
            SetStyle(ControlStyles.DoubleBuffer |
            ControlStyles.AllPaintingInWmPaint |
            ControlStyles.UserPaint |
            ControlStyles.SupportsTransparentBackColor |
            ControlStyles.OptimizedDoubleBuffer,
            true);
            this.ResizeRedraw = true;

            base.Font = SkinLoader.Instance.BelrinorFont;
            base.ForeColor = Color.FromArgb(0x64, 0x64, 0x64);
        }

        /// <summary>
        /// The empty setter ignores assignments. The constructor and FontBold write base.Font
        /// directly to get past it.
        /// </summary>
        public override System.Drawing.Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
            }
        }

        public bool FontBold
        {
            get
            {
                return this.Font.Bold;
            }
            set
            {
                // Builds the new Font from the skin font rather than the current one, so any other
                // style is dropped.
                base.Font = new Font(SkinLoader.Instance.BelrinorFont,
                    value ? FontStyle.Bold : FontStyle.Regular);
            }
        }

        /// <summary>
        /// Like Font, the setter is empty, so the grey set in the constructor stays.
        /// </summary>
        public override System.Drawing.Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // WordBreak wraps long text onto further lines, and the switch adds the alignment
            // bits. For example, MiddleRight gives WordBreak|NoPadding|Right|VerticalCenter.
            // TopLeft adds nothing because left and top are the zero defaults.
            TextFormatFlags format = TextFormatFlags.WordBreak
                | TextFormatFlags.NoPadding;
            switch (this.TextAlign)
            {
                case ContentAlignment.TopLeft:
                    break;
                case ContentAlignment.TopCenter:
                    format |= TextFormatFlags.HorizontalCenter;
                    break;

                case ContentAlignment.TopRight:
                    format |= TextFormatFlags.Right;
                    break;
                case ContentAlignment.MiddleLeft:
                    format |= TextFormatFlags.VerticalCenter;
                    break;
                case ContentAlignment.MiddleCenter:
                    format |= TextFormatFlags.HorizontalCenter
                        | TextFormatFlags.VerticalCenter;
                    break;
                case ContentAlignment.MiddleRight:
                    format |= TextFormatFlags.Right
                        | TextFormatFlags.VerticalCenter;
                    break;
                case ContentAlignment.BottomLeft:
                    format |= TextFormatFlags.Bottom;
                    break;
                case ContentAlignment.BottomCenter:
                    format |= TextFormatFlags.Bottom
                        | TextFormatFlags.HorizontalCenter;
                    break;
                case ContentAlignment.BottomRight:
                    format |= TextFormatFlags.Bottom
                        | TextFormatFlags.Right;
                    break;
                default:
                    break;
            }

            Rectangle rect = this.ClientRectangle;
            // Repaints the background right before the text is drawn, so the text lands on a fresh
            // background.
            this.InvokePaintBackground(this, e);

            // A disabled label uses the system GrayText colour instead of its fixed grey.
            SkinDraw.DrawText(e.Graphics, this.Text, this.Font, rect,
                this.Enabled ? this.ForeColor 
                : Color.FromKnownColor(KnownColor.GrayText), format);
        }
    }
}
