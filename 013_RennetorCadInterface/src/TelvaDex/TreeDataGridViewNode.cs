/*
 * A grid row that is also a tree node, holding its parent, its child collection, its level and an
 * expanded flag. Expand and collapse do not add or remove rows; they only toggle Visible on
 * descendant rows. Equality and sibling-position checks use row Index, and IsLastChild also relies
 * on the MaxIndex of the collection the node belongs to.
 */
using System;
using System.Windows.Forms;

namespace Rennetor.CadInterface.TelvaDex {
	public class TreeDataGridViewNode : DataGridViewRow {
		public TreeDataGridViewNode() {
			_ChildNodes = new TreeDataGridViewNodeCollection(this, _TreeDataGridView);
			_NodeLevel = 0;
			_IsExpanded = false;
			_HideCheckBox = false;
			_ConstantRowColor = false;
		}

		/// <summary>
		/// Nodes are equal when their row Index matches. Rows not yet in a grid have Index -1, so
		/// any two such nodes compare equal.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj == null)
				return false;
			TreeDataGridViewNode node = obj as TreeDataGridViewNode;
			if (node == null)
				return false;
			return Index == node.Index;
		}


		public bool Equals(TreeDataGridViewNode node) {
			if (node == null)
				return false;
			return Index == node.Index;
		}


		/// <summary>
		/// The level comes from the parent. Example: a parent at level 0 gives 1, and no parent
		/// gives 0.
		/// </summary>
		public TreeDataGridViewNode(TreeDataGridViewNode parentNode, TreeDataGridView treeDataGridView) {
			_TreeDataGridView = treeDataGridView;
			_ChildNodes = new TreeDataGridViewNodeCollection(this, _TreeDataGridView);

			_ParentNode = parentNode;
			if (parentNode != null)
				_NodeLevel = parentNode.NodeLevel + 1;
			else
				_NodeLevel = 0;

			_IsExpanded = false;
			_HideCheckBox = false;
			_ConstantRowColor = false;
		}


		public bool ConstantRowColor {
			get { return _ConstantRowColor; }
			set { _ConstantRowColor = value; }
		}


		public bool HideCheckBox {
			get { return _HideCheckBox; }
			set { _HideCheckBox = value; }
		}


		/// <summary>
		/// Read-only; only Expand and Collapse change it.
		/// </summary>
		public bool IsExpanded {
			get { return _IsExpanded; }
		}


		public int NodeLevel {
			get { return _NodeLevel; }
			set { _NodeLevel = value; }
		}


		/// <summary>
		/// Setting a parent recomputes the level from it; setting null leaves the level unchanged.
		/// </summary>
		public TreeDataGridViewNode ParentNode {
			get { return _ParentNode; }
			set
			{
				_ParentNode = value;
				if (_ParentNode != null)
					this._NodeLevel = _ParentNode.NodeLevel + 1;
			}
		}


		public TreeDataGridView TreeDataGridView {
			get { return _TreeDataGridView; }
			set { _TreeDataGridView = value; }
		}


		public TreeDataGridViewNodeCollection ChildNodes {
			get { return _ChildNodes; }
		}


		/// <summary>
		/// MaxIndex is the row index of the last node added to that collection. Example: siblings
		/// at rows 3, 4 and 7 give a MaxIndex of 7, so only the node at row 7 counts as the last
		/// child.
		/// </summary>
		public bool IsLastChild() {
			if (_ParentNode != null)
				return (_ParentNode.ChildNodes.Count > 0 && Index == _ParentNode.ChildNodes.MaxIndex);
			else
				return (_TreeDataGridView.Nodes.Count > 0 && Index == _TreeDataGridView.Nodes.MaxIndex);
		}


		/// <summary>
		/// Follows the last child down each level to the deepest last descendant, which is the
		/// subtree's final row; returns null for a leaf.
		/// </summary>
		public TreeDataGridViewNode LastChildInSubTree() {
			if (ChildNodes.Count == 0)
				return null;

			TreeDataGridViewNode lastChild = _ChildNodes[ChildNodes.Count - 1];
			while (lastChild.ChildNodes.Count > 0)
				lastChild = lastChild.ChildNodes[lastChild.ChildNodes.Count - 1];

			return lastChild;
		}


		public bool IsFirstNode() {
			return Index == 0;
		}


		public bool IsRootNode() {
			return _ParentNode == null;
		}


		/// <summary>
		/// Hides all descendants recursively but leaves their expanded flags alone, so re-expanding
		/// can restore the previous shape.
		/// </summary>
		protected void Hide() {
			foreach (var childNode in _ChildNodes) {
				childNode.Hide();
			}
			Visible = false;
		}


		/// <summary>
		/// Children are shown only when this node is expanded, and a collapsed child is made
		/// visible without its own children.
		/// </summary>
		protected void UnHide() {
			if (_ChildNodes.Count == 0) {
				Visible = true;
				return;
			}

			if (_IsExpanded) {
				foreach (var childNode in _ChildNodes) {
					if (childNode.ChildNodes.Count == 0)
						childNode.Visible = true;
					else if (childNode.IsExpanded)
						childNode.UnHide();
					else
						childNode.Visible = true;
				}
			}
			Visible = true;
		}


		/// <summary>
		/// Does nothing for a leaf or an already expanded node. The node's own Visible is not
		/// changed here.
		/// </summary>
		public void Expand() {
			if (ChildNodes.Count == 0)
				return;
			if (_IsExpanded)
				return;

			foreach (var node in _ChildNodes)
				node.UnHide();

			_IsExpanded = true;
		}


		/// <summary>
		/// Empties the child lists depth-first but leaves the rows in the grid; ClearDataList
		/// clears Rows separately.
		/// </summary>
		public void RemoveAllChildNodes() {
			foreach (var node in _ChildNodes) {
				node.RemoveAllChildNodes();
			}
			_ChildNodes.Clear();
		}


		public bool IsParentNode() {
			return ChildNodes.Count > 0;
		}


		/// <summary>
		/// Does nothing for a leaf or an already collapsed node; otherwise it hides every
		/// descendant row.
		/// </summary>
		public void Collapse() {
			if (ChildNodes.Count == 0)
				return;
			if (!_IsExpanded)
				return;

			foreach (var node in _ChildNodes)
				node.Hide();

			_IsExpanded = false;
		}


		#region Private Members

		TreeDataGridView _TreeDataGridView;
		TreeDataGridViewNodeCollection _ChildNodes;
		TreeDataGridViewNode _ParentNode;
		bool _IsExpanded;
		int _NodeLevel;
		bool _HideCheckBox;
		bool _ConstantRowColor;

		#endregion
	}
}
