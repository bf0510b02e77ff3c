/*
 * Keeps an ordered list of selected nodes beside the TreeView's single SelectedNode and shows the
 * extra selection by setting node colors. Mouse handlers send plain, Ctrl and Shift clicks to
 * SelectSingleNode, ToggleNode and SelectRange, and each of these paints nodes through PaintNode.
 * When given at least one node, SelectNodes also moves the Shift anchor and makes the first node
 * the TreeView's SelectedNode. A click on an already selected node is held until mouse-up, so
 * dragging a multi-selection does not collapse it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Ralvanex.Component.MultiSelectTreeView
{
	/// <summary>
	/// 選択されたノードの一覧。並びは選択した順（先頭がドラッグ先での判定に使われる）。
	/// </summary>
	public class MultiTreeNodeCollection : List<TreeNode>
	{
	}

	/// <summary>
	/// 複数のノードを選択できるツリービュー。
	/// クリックで単一選択、Ctrl+クリックで追加・解除、Shift+クリックで範囲選択。
	/// </summary>
	public class MultiSelectTreeView : TreeView
	{
		private MultiTreeNodeCollection _selectedNodes = new MultiTreeNodeCollection();
		/// <summary>
		/// Start point for Shift+click ranges. SelectNodes sets it to the first node, and
		/// ToggleNode sets it to the toggled node.
		/// </summary>
		private TreeNode _anchorNode;
		/// <summary>
		/// A node pressed while already selected. On mouse-up it becomes the single selection,
		/// unless a drag starts first.
		/// </summary>
		private TreeNode _pendingNode;

		public MultiTreeNodeCollection SelectedNodes
		{
			get { return _selectedNodes; }
		}

		/// <summary>
		/// 選択をこのノードひとつにする（null で選択なし）
		/// </summary>
		public void SelectSingleNode(TreeNode node)
		{
			List<TreeNode> list = new List<TreeNode>();
			if (node != null)
			{
				list.Add(node);
			}
			SelectNodes(list);
		}

		/// <summary>
		/// 選択をこれらのノードにする（並びはそのまま選択順になる）
		/// </summary>
		public void SelectNodes(IList<TreeNode> nodes)
		{
			// Old nodes lose their highlight colors before the list is cleared; otherwise they
			// would stay colored.
			foreach (TreeNode tn in _selectedNodes)
			{
				PaintNode(tn, false);
			}
			_selectedNodes.Clear();
			// With an empty list, the anchor and the TreeView's SelectedNode stay as they were.
			if (nodes.Count > 0)
			{
				_anchorNode = nodes[0];
				base.SelectedNode = nodes[0];
			}
			foreach (TreeNode tn in nodes)
			{
				_selectedNodes.Add(tn);
				PaintNode(tn, true);
			}
		}

		/// <summary>
		/// ノードを作り直す前に選択を空にする
		/// </summary>
		public void ClearSelection()
		{
			_selectedNodes.Clear();
			_anchorNode = null;
			_pendingNode = null;
		}

		private void ToggleNode(TreeNode node)
		{
			if (_selectedNodes.Contains(node))
			{
				_selectedNodes.Remove(node);
				PaintNode(node, false);
			}
			else
			{
				_selectedNodes.Add(node);
				PaintNode(node, true);
			}
			_anchorNode = node;
		}

		private void SelectRange(TreeNode from, TreeNode to)
		{
			// 表示順に並べて、from から to までを選択する
			List<TreeNode> visible = new List<TreeNode>();
			// Example: in visible order A, B, C, D with anchor D, Shift+click on B gives a=3, b=1
			// and step -1, so the range is D, C, B. SelectNodes keeps D as the anchor because it
			// comes first.
			for (TreeNode n = Nodes.Count > 0 ? Nodes[0] : null; n != null; n = n.NextVisibleNode)
			{
				visible.Add(n);
			}
			int a = visible.IndexOf(from);
			int b = visible.IndexOf(to);
			// A node inside a collapsed parent is not in the visible list, so the click falls back
			// to selecting only the clicked node.
			if (a < 0 || b < 0)
			{
				SelectSingleNode(to);
				return;
			}
			List<TreeNode> range = new List<TreeNode>();
			int step = a <= b ? 1 : -1;
			for (int i = a; ; i += step)
			{
				range.Add(visible[i]);
				if (i == b)
				{
					break;
				}
			}
			SelectNodes(range);
		}

		// 選択の色にする。SelectedNode はツリービュー自身が選択の色で描くので、そのままにする
		private void PaintNode(TreeNode node, bool selected)
		{
			selected = selected && node != base.SelectedNode;
			node.BackColor = selected ? SystemColors.Highlight : Color.Empty;
			node.ForeColor = selected ? SystemColors.HighlightText : Color.Empty;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			_pendingNode = null;
			TreeViewHitTestInfo hit = HitTest(e.X, e.Y);
			TreeNode node = hit.Node;
			// ＋／－の部分のクリックは展開だけにする
			if (node != null && hit.Location != TreeViewHitTestLocations.PlusMinus && hit.Location != TreeViewHitTestLocations.Indent)
			{
				if ((ModifierKeys & Keys.Control) != 0)
				{
					ToggleNode(node);
				}
				else if ((ModifierKeys & Keys.Shift) != 0 && _anchorNode != null)
				{
					SelectRange(_anchorNode, node);
				}
				else if (!_selectedNodes.Contains(node))
				{
					SelectSingleNode(node);
				}
				else if (e.Button == MouseButtons.Left)
				{
					// 選択中のノードはドラッグのためにそのまま。ドラッグしなければ離したときに単一選択にする
					_pendingNode = node;
				}
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// The pending node is selected only if it is still under the pointer on release.
			// OnItemDrag clears it, so a drag keeps the whole selection.
			if (_pendingNode != null && GetNodeAt(e.X, e.Y) == _pendingNode)
			{
				SelectSingleNode(_pendingNode);
			}
			_pendingNode = null;
			base.OnMouseUp(e);
		}

		protected override void OnItemDrag(ItemDragEventArgs e)
		{
			_pendingNode = null;
			base.OnItemDrag(e);
		}

		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			// キーボードで移動したときは単一選択
			if (e.Action == TreeViewAction.ByKeyboard && e.Node != null)
			{
				SelectSingleNode(e.Node);
			}
			// SelectedNode が替わったので色を付け直す
			foreach (TreeNode tn in _selectedNodes)
			{
				PaintNode(tn, true);
			}
			base.OnAfterSelect(e);
		}
	}
}
