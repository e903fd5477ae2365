using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ExtendedControls.Tree
{
	/// <summary>
	/// One column of a TreeViewAdv: the header text and the width in pixels. A change repaints the
	/// view the column belongs to.
	/// </summary>
	public class TreeColumn : Component
	{
		#region Variables
		private string _header = string.Empty;
		private int _width = 50;
		internal TreeViewAdv _owner;
		#endregion Variables

		#region Properties
		public string Header
		{
			get { return _header; }
			set
			{
				_header = value;
				if (_owner != null)
					_owner.Invalidate();
			}
		}

		public int Width
		{
			get { return _width; }
			set
			{
				_width = value;
				if (_owner != null)
					_owner.Invalidate();
			}
		}
		#endregion Properties
	}

	/// <summary>
	/// The columns of a TreeViewAdv; an added column repaints the view when it changes.
	/// </summary>
	public class TreeColumnCollection : Collection<TreeColumn>
	{
		private TreeViewAdv _owner;

		internal TreeColumnCollection(TreeViewAdv owner)
		{
			_owner = owner;
		}

		protected override void InsertItem(int index, TreeColumn item)
		{
			base.InsertItem(index, item);
			item._owner = _owner;
			_owner.Invalidate();
		}
	}
}
