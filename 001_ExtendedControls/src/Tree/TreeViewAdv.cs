using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using ExtendedControls.Tree.NodeControls;

namespace ExtendedControls.Tree
{
	/// <summary>
	/// An owner-drawn column list bound to a TreeModel: a header row from the Columns, then one row
	/// per node of the model's root, RowHeight pixels high. Each NodeControl draws its value in its
	/// Column. A click selects a row. The rows follow the model's inserts, removals and changes.
	/// </summary>
	public class TreeViewAdv : Control
	{
		#region Variables
		private TreeColumnCollection _columns;
		private Collection<NodeControl> _nodeControls = new Collection<NodeControl>();
		private TreeModel _model;
		private List<TreeNodeAdv> _rows = new List<TreeNodeAdv>();
		private List<TreeNodeAdv> _selection = new List<TreeNodeAdv>();
		private ReadOnlyCollection<TreeNodeAdv> _readOnlySelection;
		private VScrollBar _vScrollBar;
		private int _rowHeight = 16;
		private int _indent = 19;
		private bool _fullRowSelect;
		private bool _showLines = true;
		private bool _useColumns;
		private Color _lineColor = SystemColors.ControlDark;
		private Color _dragDropMarkColor = Color.Black;
		#endregion Variables

		public event EventHandler SelectionChanged;

		#region Constructors
		public TreeViewAdv()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			_columns = new TreeColumnCollection(this);
			_readOnlySelection = _selection.AsReadOnly();
			_vScrollBar = new VScrollBar();
			_vScrollBar.Dock = DockStyle.Right;
			_vScrollBar.Visible = false;
			_vScrollBar.ValueChanged += (sender, e) => Invalidate();
			Controls.Add(_vScrollBar);
			BackColor = SystemColors.Window;
		}
		#endregion Constructors

		#region Properties
		public TreeColumnCollection Columns
		{
			get { return _columns; }
		}

		public Collection<NodeControl> NodeControls
		{
			get { return _nodeControls; }
		}

		/// <summary>
		/// Setting a model shows its nodes and clears the selection; null shows no rows.
		/// </summary>
		public TreeModel Model
		{
			get { return _model; }
			set
			{
				if (_model == value)
					return;
				if (_model != null)
				{
					_model.NodesInserted -= ModelNodesInserted;
					_model.NodesRemoved -= ModelNodesRemoved;
					_model.NodesChanged -= ModelNodesChanged;
				}
				_model = value;
				_rows.Clear();
				if (_model != null)
				{
					_model.NodesInserted += ModelNodesInserted;
					_model.NodesRemoved += ModelNodesRemoved;
					_model.NodesChanged += ModelNodesChanged;
					foreach (Node node in _model.Nodes)
						_rows.Add(new TreeNodeAdv(node));
				}
				ClearSelection();
				UpdateScrollBar();
				Invalidate();
			}
		}

		public int RowHeight
		{
			get { return _rowHeight; }
			set
			{
				_rowHeight = value;
				UpdateScrollBar();
				Invalidate();
			}
		}

		public int Indent
		{
			get { return _indent; }
			set { _indent = value; }
		}

		public bool FullRowSelect
		{
			get { return _fullRowSelect; }
			set { _fullRowSelect = value; }
		}

		public bool ShowLines
		{
			get { return _showLines; }
			set { _showLines = value; }
		}

		/// <summary>
		/// Shows the header row.
		/// </summary>
		public bool UseColumns
		{
			get { return _useColumns; }
			set
			{
				_useColumns = value;
				UpdateScrollBar();
				Invalidate();
			}
		}

		public Color LineColor
		{
			get { return _lineColor; }
			set { _lineColor = value; }
		}

		public Color DragDropMarkColor
		{
			get { return _dragDropMarkColor; }
			set { _dragDropMarkColor = value; }
		}

		/// <summary>
		/// The first selected row, or null. Setting null clears the selection; a row that is not in
		/// the view also clears it.
		/// </summary>
		public TreeNodeAdv SelectedNode
		{
			get { return _selection.Count > 0 ? _selection[0] : null; }
			set
			{
				if (value == SelectedNode && _selection.Count <= 1)
					return;
				_selection.Clear();
				if (value != null && _rows.Contains(value))
					_selection.Add(value);
				OnSelectionChanged();
			}
		}

		public ReadOnlyCollection<TreeNodeAdv> SelectedNodes
		{
			get { return _readOnlySelection; }
		}

		private int HeaderHeight
		{
			get { return _useColumns ? Font.Height + 8 : 0; }
		}

		private int FirstRow
		{
			get { return _vScrollBar.Visible ? _vScrollBar.Value : 0; }
		}
		#endregion Properties

		#region Model events
		private void ModelNodesInserted(object sender, TreeModelEventArgs e)
		{
			if (e.Parent != _model.Root)
				return;
			// The indices apply one after the other, as NodeCollection inserted them.
			for (int i = 0; i < e.Children.Length; i++)
				_rows.Insert(Math.Min(e.Indices[i], _rows.Count), new TreeNodeAdv(e.Children[i]));
			UpdateScrollBar();
			Invalidate();
		}

		private void ModelNodesRemoved(object sender, TreeModelEventArgs e)
		{
			if (e.Parent != _model.Root)
				return;
			// The rows go by their nodes, not by the indices, so a batch in any order removes the
			// right rows.
			HashSet<object> removed = new HashSet<object>(e.Children);
			_rows.RemoveAll(row => removed.Contains(row.Tag));
			int unselected = _selection.RemoveAll(row => removed.Contains(row.Tag));
			UpdateScrollBar();
			if (unselected > 0)
				OnSelectionChanged();
			Invalidate();
		}

		private void ModelNodesChanged(object sender, TreeModelEventArgs e)
		{
			Invalidate();
		}
		#endregion Model events

		#region Methods
		private void ClearSelection()
		{
			if (_selection.Count > 0)
			{
				_selection.Clear();
				OnSelectionChanged();
			}
		}

		protected virtual void OnSelectionChanged()
		{
			Invalidate();
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// The index of the row at y, or -1 for the header and below the last row.
		/// </summary>
		private int RowAt(int y)
		{
			if (y < HeaderHeight)
				return -1;
			int index = (y - HeaderHeight) / _rowHeight + FirstRow;
			return index < _rows.Count ? index : -1;
		}

		private void UpdateScrollBar()
		{
			int visibleRows = Math.Max(1, (ClientSize.Height - HeaderHeight) / _rowHeight);
			if (_rows.Count > visibleRows)
			{
				_vScrollBar.Maximum = _rows.Count - 1;
				_vScrollBar.LargeChange = visibleRows;
				_vScrollBar.SmallChange = 1;
				_vScrollBar.Value = Math.Min(_vScrollBar.Value, _rows.Count - visibleRows);
				_vScrollBar.Visible = true;
			}
			else
			{
				_vScrollBar.Value = 0;
				_vScrollBar.Visible = false;
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			UpdateScrollBar();
			base.OnSizeChanged(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			if (e.Button == MouseButtons.Left)
			{
				int index = RowAt(e.Y);
				if (index >= 0)
					SelectedNode = _rows[index];
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(BackColor);

			DrawContext context = new DrawContext();
			context.Graphics = g;
			context.Font = Font;
			context.Enabled = Enabled;

			int y = HeaderHeight;
			for (int i = FirstRow; i < _rows.Count && y < ClientSize.Height; i++, y += _rowHeight)
			{
				TreeNodeAdv row = _rows[i];
				context.DrawSelection = DrawSelectionMode.None;
				if (_selection.Contains(row))
				{
					context.DrawSelection = DrawSelectionMode.Active;
					g.FillRectangle(SystemBrushes.Highlight, 0, y, ClientSize.Width, _rowHeight);
				}
				if (_columns.Count == 0)
				{
					DrawCell(row, 0, new Rectangle(0, y, ClientSize.Width, _rowHeight), context);
				}
				int x = 0;
				for (int c = 0; c < _columns.Count; c++)
				{
					DrawCell(row, c, new Rectangle(x, y, _columns[c].Width, _rowHeight), context);
					x += _columns[c].Width;
				}
			}

			if (_useColumns)
				DrawHeader(g);
		}

		/// <summary>
		/// The column's node controls draw one after the other, from the left, each one's measured
		/// width apart: the icon before the text.
		/// </summary>
		private void DrawCell(TreeNodeAdv row, int column, Rectangle cell, DrawContext context)
		{
			context.Graphics.SetClip(cell);
			int left = cell.Left + 2;
			foreach (NodeControl control in _nodeControls)
			{
				if (control.Column != column)
					continue;
				context.Bounds = Rectangle.FromLTRB(left, cell.Top, cell.Right - 2, cell.Bottom);
				if (context.Bounds.Width <= 0)
					break;
				control.Draw(row, context);
				left += control.MeasureSize(row, context).Width;
			}
			context.Graphics.ResetClip();
		}

		private void DrawHeader(Graphics g)
		{
			int height = HeaderHeight;
			g.FillRectangle(SystemBrushes.Control, 0, 0, ClientSize.Width, height);
			int x = 0;
			foreach (TreeColumn column in _columns)
			{
				Rectangle cell = new Rectangle(x, 0, column.Width, height);
				TextRenderer.DrawText(g, column.Header, Font, Rectangle.FromLTRB(cell.Left + 3, cell.Top, cell.Right - 3, cell.Bottom),
					Enabled ? SystemColors.ControlText : SystemColors.GrayText,
					TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
				g.DrawLine(SystemPens.ControlDark, cell.Right - 1, 2, cell.Right - 1, height - 3);
				x += column.Width;
			}
			g.DrawLine(SystemPens.ControlDark, 0, height - 1, ClientSize.Width, height - 1);
		}
		#endregion Methods
	}
}
