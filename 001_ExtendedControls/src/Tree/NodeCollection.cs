using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ExtendedControls.Tree
{
	/// <summary>
	/// Represents a Node collection that notifies the Node that contain it about any change
	/// </summary>
	public class NodeCollection : Collection<Node>
	{
		#region Variables
		private Node _owner;
		#endregion Variables

		#region Constructors
		public NodeCollection(Node owner)
		{
			_owner = owner;
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Batch removal with a single model notification. Each index must be valid against the
		/// collection as it is before any removal.
		/// </summary>
		public void RemoveItems(IEnumerable<int> indices)
		{
			if (indices != null)
			{
				List<int> l1 = new List<int>();
				List<object> l2 = new List<object>();

				foreach (int index in indices)
				{
					l1.Add(index);
				}

				// Removing from the highest index down keeps the lower indices pointing at the
				// same items.
				l1.Sort();
				l1.Reverse();

				// Each removed item goes to the front, so the items end in ascending index order.
				foreach (int index in l1)
				{
					l2.Insert(0, this.Items[index]);
					this.RemoveItem(index, false, true);
				}

				// Sorted back to ascending order for the model notification, as the items are.
				l1.Sort();
				TreeModel model = _owner.FindModel();
				if (model!=null)
					model.OnNodeRemoved(_owner, l1, l2);
			}
		}
	
		/// <summary>
		/// Inserts in the order given, each index applied to the collection as it stands after the
		/// previous inserts. The model then gets one notification for the whole batch.
		/// </summary>
		public void InsertItems(IEnumerable<KeyValuePair<int, Node>> nodes)
		{
			if (nodes != null)
			{
				List<int> l1 = new List<int>();
				List<object> l2 = new List<object>();

				foreach (KeyValuePair<int, Node> val in nodes)
				{
					// A node that already belongs to this owner is not inserted, so the model does
					// not hear of it.
					if (val.Value != null && val.Value.Parent == _owner)
						continue;
					l1.Add((int)val.Key);
					l2.Add(val.Value);
					this.InsertItem((int)val.Key, (Node)val.Value, false);
				}

				TreeModel model = _owner.FindModel();
				if (model != null)
					model.OnNodeInserted(_owner, l1, l2);
			}
		}

		/// <summary>
		/// Notifies the model once with indices 0 to n-1. With an empty collection it still does
		/// so, with empty lists.
		/// </summary>
		protected override void ClearItems()
		{
			List<int> l1 = new List<int>();
			List<object> l2 = new List<object>();

			for (int i = 0; i < this.Items.Count; i++)
			{
				l1.Add(i);
				l2.Add(this.Items[i]);
				// Only clears the parent link; the base list is untouched, so i stays valid until
				// Items.Clear.
				this.RemoveItem(i, false, false);
			}
			this.Items.Clear();

			TreeModel model = _owner.FindModel();
			if (model != null)
				model.OnNodeRemoved(_owner, l1, l2);
		}

		protected override void InsertItem(int index, Node item)
		{
			this.InsertItem(index, item, true);
		}

		protected override void RemoveItem(int index)
		{
			this.RemoveItem(index, true, true);
		}

		/// <summary>
		/// Replacement is reported to the model as a removal followed by an insertion, not as a
		/// replace.
		/// </summary>
		protected override void SetItem(int index, Node item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			this.RemoveAt(index);
			this.InsertItem(index, item);
		}

		#endregion Methods

		#region Private methods

		private void InsertItem(int index, Node item, bool notify)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			// An item that already belongs to this owner is left where it is and nothing is
			// inserted.
			if (item.Parent != _owner)
			{
				// Detaching from the old parent goes through its collection, so that parent's
				// model hears of the removal first.
				if (item.Parent != null)
					item.Parent.Nodes.Remove(item);

				item._parent = _owner;
				base.InsertItem(index, item);

				if (notify)
				{
					TreeModel model = _owner.FindModel();
					if (model != null)
						model.OnNodeInserted(_owner, index, item);
				}
			}
		}

		private void RemoveItem(int index, bool notify, bool baseRemove)
		{
			// An invalid index throws here, before the item or the list is changed.
			Node item = this[index];
			item._parent = null;
			if (baseRemove)
				base.RemoveItem(index);

			if (notify)
			{
				TreeModel model = _owner.FindModel();
				if (model != null)
					model.OnNodeRemoved(_owner, index, item);
			}
		}
		#endregion Private methods
	}
}
