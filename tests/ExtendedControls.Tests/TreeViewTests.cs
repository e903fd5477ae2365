/*
 * Tests TreeViewAdv bound to a TreeModel: rows follow inserts, removals and Clear, batch removal
 * reports indices with nodes, and clicks select rows. The view's rows are read back by simulated
 * clicks, since a click's selected node names the row under it. The assembly attribute makes all
 * test classes of this assembly run one after another.
 */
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
		/// <summary>
		/// Row i spans y = 32·i to 32·i + 31; a click at its middle is y = 32·i + 16, e.g. row 1 at
		/// 48.
		/// </summary>
		private const int RowHeight = 32;

		internal class TestNode : Node
		{
			public TestNode(string name) { Name = name; }
			public string Name { get; private set; }
			/// <summary>
			/// Leaf nodes have nothing to expand, so each node is exactly one row.
			/// </summary>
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
				// Sets the view's inherited RowHeight property from the outer constant; the
				// qualified name is needed here because RowHeight alone means the property.
				RowHeight = TreeViewTests.RowHeight;
				FullRowSelect = true;
				// Twenty rows high, so clicks up to row 19, such as the row 5 below, still land
				// inside the control.
				Size = new System.Drawing.Size(300, 20 * TreeViewTests.RowHeight);
			}

			public void ClickRow(int row)
			{
				// x = 50 falls inside the 200-pixel column; y is the row's middle, e.g. row 2 at
				// 2·32 + 16 = 80.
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
					// Cleared before each click, so a click on empty space leaves null and ends
					// the loop at the first row without a node.
					SelectedNode = null;
					ClickRow(row);
					if (SelectedNode == null)
						return names;
					// The view's node carries the model's node in Tag.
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
			// Set after the first Add, so the view must pick up existing nodes on binding and
			// later ones through the model's events.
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

			// Once detached, the view no longer follows the model, so the new node shows no row.
			tree.Model = null;
			model.Nodes.Add(new TestNode("x"));
			Assert.Empty(tree.Rows());
		}

		[Fact]
		public void BatchRemovalReportsEachIndexWithItsNode()
		{
			TreeModel model = new TreeModel();
			TestNode a = new TestNode("a"), b = new TestNode("b"), c = new TestNode("c");
			model.Nodes.Add(a);
			model.Nodes.Add(b);
			model.Nodes.Add(c);
			TreeModelEventArgs removed = null;
			model.NodesRemoved += (sender, e) => removed = e;

			// Indices are passed out of order; the event reports them ascending, 0 and 2, with a
			// and c in the same order, and b is left.
			model.Nodes.RemoveItems(new[] { 2, 0 });
			Assert.Equal(new[] { 0, 2 }, removed.Indices);
			Assert.Equal(new object[] { a, c }, removed.Children);
			Assert.Equal(new[] { b }, model.Nodes);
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
			// No SelectionChanged is raised, since the selection did not change.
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

			// Removing another row keeps the selected node and raises no event.
			model.Nodes.Remove(a);
			Assert.Same(b, tree.SelectedNode.Tag);
			Assert.Equal(0, changes);

			// The programs refresh by Clear and rely on hearing that the selection went.
			model.Nodes.Clear();
			Assert.Null(tree.SelectedNode);
			Assert.Empty(tree.SelectedNodes);
			Assert.Equal(1, changes);
		}
	}
}
