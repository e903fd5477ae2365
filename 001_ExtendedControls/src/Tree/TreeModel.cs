using System;
using System.Collections.Generic;

namespace ExtendedControls.Tree
{
	/// <summary>
	/// The nodes of one model and the parent they were inserted into, removed from or changed in,
	/// with their indices.
	/// </summary>
	public class TreeModelEventArgs : EventArgs
	{
		private Node _parent;
		private int[] _indices;
		private object[] _children;

		public TreeModelEventArgs(Node parent, int[] indices, object[] children)
		{
			_parent = parent;
			_indices = indices;
			_children = children;
		}

		public Node Parent
		{
			get { return _parent; }
		}

		public int[] Indices
		{
			get { return _indices; }
		}

		public object[] Children
		{
			get { return _children; }
		}
	}

	/// <summary>
	/// A tree of Nodes under a root node; NodeCollection reports every insert and removal here, and
	/// the model raises them as events for the view.
	/// </summary>
	public class TreeModel
	{
		#region Variables
		private Node _root;
		#endregion Variables

		#region Events
		public event EventHandler<TreeModelEventArgs> NodesInserted;
		public event EventHandler<TreeModelEventArgs> NodesRemoved;
		public event EventHandler<TreeModelEventArgs> NodesChanged;
		#endregion Events

		#region Constructors
		public TreeModel()
		{
			_root = new Node();
			_root._model = this;
		}
		#endregion Constructors

		#region Properties
		internal Node Root
		{
			get { return _root; }
		}

		public NodeCollection Nodes
		{
			get { return _root.Nodes; }
		}
		#endregion Properties

		#region Methods
		internal void OnNodeInserted(Node parent, int index, Node node)
		{
			Raise(NodesInserted, parent, new int[] { index }, new object[] { node });
		}

		internal void OnNodeInserted(Node parent, List<int> indices, List<object> nodes)
		{
			Raise(NodesInserted, parent, indices.ToArray(), nodes.ToArray());
		}

		internal void OnNodeRemoved(Node parent, int index, Node node)
		{
			Raise(NodesRemoved, parent, new int[] { index }, new object[] { node });
		}

		internal void OnNodeRemoved(Node parent, List<int> indices, List<object> nodes)
		{
			Raise(NodesRemoved, parent, indices.ToArray(), nodes.ToArray());
		}

		internal void OnNodeChanged(Node parent, int index, Node node)
		{
			Raise(NodesChanged, parent, new int[] { index }, new object[] { node });
		}

		private void Raise(EventHandler<TreeModelEventArgs> handler, Node parent, int[] indices, object[] nodes)
		{
			if (handler != null)
				handler(this, new TreeModelEventArgs(parent, indices, nodes));
		}
		#endregion Methods
	}
}
