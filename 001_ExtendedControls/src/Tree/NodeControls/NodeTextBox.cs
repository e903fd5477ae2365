/*
 * Draws a row's bound value as text in a tree view cell, and measures its width so
 * TreeViewAdv.DrawCell can place the column's next control after it. Each call reads the value
 * afresh through GetValue; a null value measures as empty and draws nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ExtendedControls.Tree.NodeControls
{
	/// <summary>
	/// Draws the bound value's ToString(), vertically centred, aligned by TextAlign, cut off with an
	/// ellipsis when the column is too narrow.
	/// </summary>
	public class NodeTextBox : NodeControl
	{
		private HorizontalAlignment _textAlign = HorizontalAlignment.Left;

		public HorizontalAlignment TextAlign
		{
			get { return _textAlign; }
			set { _textAlign = value; }
		}

		/// <summary>
		/// The width is that of the whole, unclipped text, so a long value can push later controls
		/// of the column past the cell's edge, where DrawCell stops drawing them.
		/// </summary>
		public override Size MeasureSize(TreeNodeAdv node, DrawContext context)
		{
			object value = GetValue(node);
			return value == null ? Size.Empty : TextRenderer.MeasureText(value.ToString(), context.Font);
		}

		public override void Draw(TreeNodeAdv node, DrawContext context)
		{
			object value = GetValue(node);
			if (value == null)
				return;

			TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis;
			// Left adds no flag, because TextRenderer aligns left by default.
			if (_textAlign == HorizontalAlignment.Right)
				flags |= TextFormatFlags.Right;
			else if (_textAlign == HorizontalAlignment.Center)
				flags |= TextFormatFlags.HorizontalCenter;

			// Disabled wins over selection; a selected row gets HighlightText to read against the
			// Highlight fill TreeViewAdv paints behind it.
			Color color = !context.Enabled ? SystemColors.GrayText
				: context.DrawSelection == DrawSelectionMode.Active ? SystemColors.HighlightText : SystemColors.ControlText;
			TextRenderer.DrawText(context.Graphics, value.ToString(), context.Font, context.Bounds, color, flags);
		}
	}
}
