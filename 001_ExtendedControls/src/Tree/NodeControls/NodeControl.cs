using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;

namespace ExtendedControls.Tree.NodeControls
{
	/// <summary>
	/// Draws one value of each row in its Column. The value is the property named by
	/// DataPropertyName on the row's model node, read by reflection at every paint.
	/// </summary>
	public abstract class NodeControl : Component
	{
		#region Variables
		private string _dataPropertyName = string.Empty;
		private int _column;
		#endregion Variables

		#region Properties
		public string DataPropertyName
		{
			get { return _dataPropertyName; }
			set { _dataPropertyName = value; }
		}

		public int Column
		{
			get { return _column; }
			set { _column = value; }
		}
		#endregion Properties

		#region Methods
		/// <summary>
		/// The bound property's value, or null when the node has no public property of that name.
		/// </summary>
		protected object GetValue(TreeNodeAdv node)
		{
			if (node.Tag == null || string.IsNullOrEmpty(_dataPropertyName))
				return null;
			PropertyInfo property = node.Tag.GetType().GetProperty(_dataPropertyName);
			return property == null ? null : property.GetValue(node.Tag, null);
		}

		/// <summary>
		/// The width this control takes in front of the next control of the same column.
		/// </summary>
		public abstract Size MeasureSize(TreeNodeAdv node, DrawContext context);

		public abstract void Draw(TreeNodeAdv node, DrawContext context);
		#endregion Methods
	}
}
