using System;
using System.Drawing;

namespace ExtendedControls.Tree.NodeControls
{
	/// <summary>
	/// Draws the bound Image, centred in the row's height; a null image draws nothing and takes no
	/// room.
	/// </summary>
	public class NodeIcon : NodeControl
	{
		public override Size MeasureSize(TreeNodeAdv node, DrawContext context)
		{
			Image image = GetValue(node) as Image;
			return image == null ? Size.Empty : new Size(image.Width + 2, image.Height);
		}

		public override void Draw(TreeNodeAdv node, DrawContext context)
		{
			Image image = GetValue(node) as Image;
			if (image != null)
			{
				Rectangle b = context.Bounds;
				int height = Math.Min(image.Height, b.Height);
				int width = image.Height == 0 ? 0 : image.Width * height / image.Height;
				context.Graphics.DrawImage(image, new Rectangle(b.Left, b.Top + (b.Height - height) / 2, width, height));
			}
		}
	}
}
