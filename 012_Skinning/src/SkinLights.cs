/*
 * Draws a fixed-size skinned status light. The constructor takes its font, text colour and size
 * from the shared SkinLoader, and the size is locked to the normal skin image. Level picks the
 * state image that OnPaint stretches over the client area, and Count is drawn as centred white
 * text only while the light is Red. Setting Count or Level invalidates the control, so the next
 * paint shows the change. FontBold and FontSize rebuild the font from the skin family, while
 * assignments to Font, ForeColor, MinimumSize and MaximumSize are discarded.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Skinning
{
	public class SkinLights : Label
	{
		private IContainer components;

		/// <summary>
		/// Numbered from 1 so that OnPaint can cast each value straight to the State that picks a
		/// skin image: Green 1, Yellow 2, Red 3, None 4.
		/// </summary>
		public enum Levels
		{
			Green=1,
			Yellow,
			Red,
			None,
		}

		/// <summary>
		/// _bold and _size keep the last requested style and size, so FontBold and FontSize can
		/// each rebuild the font without losing the other setting.
		/// </summary>
		private bool _bold = false;

		private float _size = 0;
		private uint _count = 0;

		private Levels _level = Levels.None;


		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		public SkinLights()
		{
			InitializeComponent();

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


			// Writes through base because this class's own Font and ForeColor setters discard any
			// value.
			base.Font=SkinLoader.Instance.BelrinorFont;
			base.ForeColor=SkinLoader.Instance.ForegroundColor;


			_bold=base.Font.Bold;
			_size=base.Font.Size;

			ImageObject control=SkinLoader.Instance.GetImageObject(typeof(SkinLights).Name);
			if (control!=null)
			{

				// Setting both the minimum and the maximum to the normal image's size fixes the
				// control at exactly that size, and the overridden setters ignore later changes.
				Size size=control.GetImage(State.Normal).Size;
				base.MinimumSize=new Size(size.Width, size.Height);

				base.MaximumSize=base.MinimumSize;



			}



		}

		public uint Count
		{
			get
			{
				return _count;
			}
			set
			{
				_count=value;
				// Invalidate queues a repaint so the new count appears without any extra call.
				Invalidate();
			}
		}

		public Levels Level
		{
			get
			{
				return _level;
			}
			set
			{
				_level=value;
				Invalidate();
			}
		}

		public bool FontBold
		{
			get
			{
				return base.Font.Bold;
			}
			set
			{

				_bold=value;
				// The size is in pixels, matching the 11-pixel font that SkinLoader builds.
				base.Font=new Font(SkinLoader.Instance.BelrinorFont.FontFamily, _size, _bold?FontStyle.Bold:FontStyle.Regular, GraphicsUnit.Pixel);
			}
		}

		public float FontSize
		{
			get
			{
				return base.Font.Size;
			}
			set
			{

				_size=value;
				base.Font=new Font(SkinLoader.Instance.BelrinorFont.FontFamily, _size, _bold?FontStyle.Bold:FontStyle.Regular, GraphicsUnit.Pixel);
			}
		}

		public override Font Font
		{
			get
			{
				return base.Font;
			}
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



		public override Size MaximumSize
		{
			get
			{
				return base.MaximumSize;
			}
			set
			{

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

			}
		}







		private void InitializeComponent()
		{
			this.components=new System.ComponentModel.Container();
		}


		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g=e.Graphics;

			// The Opaque style stops automatic background erasing, so the background is painted
			// here before the skin image goes over it.
			InvokePaintBackground(this, new PaintEventArgs(g, this.ClientRectangle));

			ImageObject control=SkinLoader.Instance.GetImageObject(typeof(SkinLights).Name);
			if (control!=null)
			{
				Rectangle rect=this.ClientRectangle;

				// The light state picks the image, and high-quality interpolation smooths it when
				// it is scaled to the client rectangle.
				SkinDraw.DrawRect2(g,
					control,
					rect,
					(State)this.Level,
					System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic,
					System.Drawing.Drawing2D.PixelOffsetMode.HighQuality);


				// A count is shown only when it is above zero and the light is Red, so Green,
				// Yellow and None never show a number.
				if (_count>0 && Level==Levels.Red)
				{
					Size textSize=TextRenderer.MeasureText(e.Graphics, this._count.ToString(), this.Font, rect.Size, TextFormatFlags.HorizontalCenter|TextFormatFlags.SingleLine|TextFormatFlags.VerticalCenter);

					// When the measured text does not fill the whole client area, a text-sized
					// rectangle is centred inside it.
					if (textSize!=rect.Size)
					{
						// For example, a width of 20 with text 9 wide gives x=(20-9+2)/2=6, and a
						// height of 20 with text 13 high gives y=(20-13+1)/2=4, so odd leftovers
						// shift the text one pixel right or down.
						int x=(rect.Width-textSize.Width+2)/2;
						int y=(rect.Height-textSize.Height+1)/2;
						rect=new Rectangle(x, y, textSize.Width, textSize.Height);
					}

					TextRenderer.DrawText(e.Graphics, this._count.ToString(), this.Font, rect, Color.FromKnownColor(KnownColor.WhiteSmoke), TextFormatFlags.HorizontalCenter|TextFormatFlags.SingleLine|TextFormatFlags.VerticalCenter);
				}



			}
		}
	}
}
