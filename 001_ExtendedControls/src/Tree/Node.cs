using System;

namespace ExtendedControls.Tree
{
	/// <summary>
	/// A node of a TreeModel. Its children are in Nodes; the model is found through the root, which
	/// is the model's own root node.
	/// </summary>
	public class Node
	{
		#region Variables
		internal Node _parent;
		internal TreeModel _model;
		private NodeCollection _nodes;
		#endregion Variables

		#region Constructors
		public Node()
		{
			_nodes = new NodeCollection(this);
		}
		#endregion Constructors

		#region Properties
		public Node Parent
		{
			get { return _parent; }
		}

		public NodeCollection Nodes
		{
			get { return _nodes; }
		}

		public virtual bool IsLeaf
		{
			get { return false; }
		}
		#endregion Properties

		#region Methods
		/// <summary>
		/// Walks up to the root and returns its model, or null when the node is in no model.
		/// </summary>
		internal TreeModel FindModel()
		{
			Node node = this;
			while (node._parent != null)
				node = node._parent;
			return node._model;
		}

		/// <summary>
		/// Tells the model that this node's values changed, so the view repaints it. The node stays
		/// where it is, so this may run inside a foreach over its parent's Nodes.
		/// </summary>
		protected void NotifyModel()
		{
			TreeModel model = FindModel();
			if (model != null && _parent != null)
				model.OnNodeChanged(_parent, _parent.Nodes.IndexOf(this), this);
		}
		#endregion Methods
	}
}
