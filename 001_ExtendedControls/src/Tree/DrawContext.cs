/*
 * Carries the settings needed to paint one tree element: the graphics surface, the bounds, the
 * font, the selection mode, focus and enabled flags, and the node control that owns the active
 * editor. It is a struct, so passing it copies all the values.
 */
using System.Drawing;
using ExtendedControls.Tree.NodeControls;

namespace ExtendedControls.Tree
{
	public struct DrawContext
	{
		#region Variables

		private Graphics _graphics;

		private Rectangle _bounds;

		private Font _font;

		private DrawSelectionMode _drawSelection;

		private bool _drawFocus;

		/// <summary>
		/// Stays null when no editor is set; it is kept with the other drawing settings.
		/// </summary>
		private NodeControl _currentEditorOwner;

		private bool _enabled;

		#endregion

		#region Properties

		public Graphics Graphics
		{
			get { return _graphics; }
			set { _graphics = value; }
		}

		public Rectangle Bounds
		{
			get { return _bounds; }
			set { _bounds = value; }
		}

		public Font Font
		{
			get { return _font; }
			set { _font = value; }
		}

		public DrawSelectionMode DrawSelection
		{
			get { return _drawSelection; }
			set { _drawSelection = value; }
		}

		public bool DrawFocus
		{
			get { return _drawFocus; }
			set { _drawFocus = value; }
		}

		public NodeControl CurrentEditorOwner
		{
			get { return _currentEditorOwner; }
			set { _currentEditorOwner = value; }
		}

		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		#endregion
	}
}
