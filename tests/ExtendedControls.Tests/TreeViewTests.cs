using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ExtendedControls.Tree;
using ExtendedControls.Tree.NodeControls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExtendedControls.Tests
{
	public class TreeViewTests
	{
		private const int RowHeight = 32;

		internal class TestNode : Node
		{
			public TestNode(string name) { Name = name; }
			public string Name { get; private set; }
			public void Refresh() { NotifyModel(); }
			public override bool IsLeaf { get { return true; } }
		}

		/// <summary>
		/// The view as the programs set it up, without the header row so that row i is at
		/// i * RowHeight; Click is a left click in row i.
		/// </summary>
		internal class TestTree : TreeViewAdv
		{
			public TestTree()
			{
				TreeColumn column = new TreeColumn();
				column.Header = "Name";
				column.Width = 200;
				Columns.Add(column);
				NodeTextBox text = new NodeTextBox();
				text.DataPropertyName = "Name";
				NodeControls.Add(text);
				RowHeight = TreeViewTests.RowHeight;
				FullRowSelect = true;
				Size = new System.Drawing.Size(300, 20 * TreeViewTests.RowHeight);
			}

			public void ClickRow(int row)
			{
				OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 50, row * TreeViewTests.RowHeight + RowHeight / 2, 0));
			}

			/// <summary>
			/// The names of the rows, read by clicking each one until a click selects nothing.
			/// </summary>
			public List<string> Rows()
			{
				List<string> names = new List<string>();
				for (int row = 0; ; row++)
				{
					SelectedNode = null;
					ClickRow(row);
					if (SelectedNode == null)
						return names;
					names.Add(((TestNode)SelectedNode.Tag).Name);
				}
			}
		}

		[Fact]
		public void RowsFollowTheModelsInsertsRemovalsAndClear()
		{
			TreeModel model = new TreeModel();
			model.Nodes.Add(new TestNode("a"));
			TestTree tree = new TestTree();
			tree.Model = model;
			TestNode b = new TestNode("b");
			model.Nodes.Add(b);
			model.Nodes.Add(new TestNode("c"));
			Assert.Equal(new[] { "a", "b", "c" }, tree.Rows());

			model.Nodes.Insert(0, new TestNode("first"));
			model.Nodes.Remove(b);
			Assert.Equal(new[] { "first", "a", "c" }, tree.Rows());

			model.Nodes.Clear();
			Assert.Empty(tree.Rows());

			tree.Model = null;
			model.Nodes.Add(new TestNode("x"));
			Assert.Empty(tree.Rows());
		}

		[Fact]
		public void ClickSelectsTheRowAndRaisesSelectionChanged()
		{
			TreeModel model = new TreeModel();
			TestNode a = new TestNode("a"), b = new TestNode("b");
			model.Nodes.Add(a);
			model.Nodes.Add(b);
			TestTree tree = new TestTree();
			tree.Model = model;
			int changes = 0;
			tree.SelectionChanged += (sender, e) => changes++;

			Assert.NotNull(tree.SelectedNodes);
			Assert.Empty(tree.SelectedNodes);
			tree.ClickRow(1);
			Assert.Same(b, tree.SelectedNode.Tag);
			Assert.Single(tree.SelectedNodes);
			Assert.Equal(1, changes);

			// A click below the last row keeps the selection.
			tree.ClickRow(5);
			Assert.Same(b, tree.SelectedNode.Tag);
			Assert.Equal(1, changes);
		}

		[Fact]
		public void RemovingTheSelectedRowClearsTheSelection()
		{
			TreeModel model = new TreeModel();
			TestNode a = new TestNode("a"), b = new TestNode("b");
			model.Nodes.Add(a);
			model.Nodes.Add(b);
			TestTree tree = new TestTree();
			tree.Model = model;
			tree.ClickRow(1);
			int changes = 0;
			tree.SelectionChanged += (sender, e) => changes++;

			model.Nodes.Remove(a);
			Assert.Same(b, tree.SelectedNode.Tag);
			Assert.Equal(0, changes);

			// The programs refresh by Clear and rely on hearing that the selection went.
			model.Nodes.Clear();
			Assert.Null(tree.SelectedNode);
			Assert.Empty(tree.SelectedNodes);
			Assert.Equal(1, changes);
		}

		[Fact]
		public void BatchInsertAndRemoveNotifyTheModelOnce()
		{
			TreeModel model = new TreeModel();
			TestTree tree = new TestTree();
			tree.Model = model;
			List<TreeModelEventArgs> inserted = new List<TreeModelEventArgs>(), removed = new List<TreeModelEventArgs>();
			model.NodesInserted += (sender, e) => inserted.Add(e);
			model.NodesRemoved += (sender, e) => removed.Add(e);

			TestNode a = new TestNode("a"), b = new TestNode("b"), c = new TestNode("c");
			model.Nodes.InsertItems(new[] {
				new KeyValuePair<int, Node>(0, a), new KeyValuePair<int, Node>(1, c), new KeyValuePair<int, Node>(1, b) });
			Assert.Single(inserted);
			Assert.Equal(new[] { 0, 1, 1 }, inserted[0].Indices);
			Assert.Equal(new[] { "a", "b", "c" }, tree.Rows());

			model.Nodes.RemoveItems(new[] { 2, 0 });
			Assert.Single(removed);
			Assert.Equal(new[] { 0, 2 }, removed[0].Indices);
			Assert.Equal(new[] { "b" }, tree.Rows());
			Assert.Null(a.Parent);
			Assert.Same(model.Nodes, b.Parent.Nodes);

			model.Nodes.Clear();
			Assert.Equal(2, removed.Count);
			Assert.Same(b, removed[1].Children[0]);
		}

		[Fact]
		public void NotifyModelRaisesChangedOnlyAndKeepsTheNodeInPlace()
		{
			TreeModel model = new TreeModel();
			TestNode a = new TestNode("a"), b = new TestNode("b");
			model.Nodes.Add(a);
			model.Nodes.Add(b);
			List<TreeModelEventArgs> changed = new List<TreeModelEventArgs>();
			int others = 0;
			model.NodesChanged += (sender, e) => changed.Add(e);
			model.NodesInserted += (sender, e) => others++;
			model.NodesRemoved += (sender, e) => others++;

			// As MxPagefileManager does: inside a foreach over the nodes.
			foreach (TestNode node in model.Nodes)
				node.Refresh();

			Assert.Equal(2, changed.Count);
			Assert.Equal(new[] { 1 }, changed[1].Indices);
			Assert.Same(b, changed[1].Children[0]);
			Assert.Equal(0, others);

			// A node in no model notifies nobody.
			new TestNode("free").Refresh();
			Assert.Equal(2, changed.Count);
		}

		[Fact]
		public void MovingANodeToAnotherParentRemovesItFromTheOldOne()
		{
			TreeModel model = new TreeModel();
			TestNode parent = new TestNode("parent"), child = new TestNode("child");
			model.Nodes.Add(parent);
			model.Nodes.Add(child);
			TestTree tree = new TestTree();
			tree.Model = model;

			parent.Nodes.Add(child);
			Assert.Same(parent, child.Parent);
			Assert.Equal(new[] { "parent" }, tree.Rows());
		}
	}
}
