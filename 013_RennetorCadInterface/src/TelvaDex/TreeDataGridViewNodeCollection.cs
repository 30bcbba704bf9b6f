using System.Collections.Generic;
using System.Windows.Forms;

namespace Rennetor.CadInterface.TelvaDex {
	public class TreeDataGridViewNodeCollection {
		public TreeDataGridViewNodeCollection(TreeDataGridView treeDataGridViewParent) {
			_TreeDataGridViewParent = treeDataGridViewParent;
			_Nodes = new List<TreeDataGridViewNode>();
		}


		public TreeDataGridViewNodeCollection(TreeDataGridViewNode parentNode, TreeDataGridView treeDataGridViewParent) {
			_TreeDataGridViewParent = treeDataGridViewParent;
			_ParentNode = parentNode;
			_Nodes = new List<TreeDataGridViewNode>();
		}


		public TreeDataGridViewNode ParentNode {
			get { return _ParentNode; }
			set { _ParentNode = value; }
		}


		public void Clear() {
			_Nodes.Clear();
		}

		/// <summary>
		/// delete last node; you can call this method several times...
		/// </summary>
		public void removeLastNode() {
			_Nodes.RemoveAt(_Nodes.Count - 1);
		}


		public int Count {
			get { return _Nodes.Count; }
		}


		public int MaxIndex {
			get { return _MaxIdx; }
		}


		public TreeDataGridViewNode this[int index] {
			get {
				return _Nodes[index];
			}
		}


		public TreeDataGridViewNode Add(params object[] values) {
			TreeDataGridViewNode tdvn = new TreeDataGridViewNode(this._ParentNode, _TreeDataGridViewParent);
			tdvn.CreateCells(_TreeDataGridViewParent);

			if (_ParentNode != null)
				tdvn.Visible = _ParentNode.IsExpanded;

			int idx = 0;
			foreach (var cellValue in values) {
				// Mono's cell collection inserts on an indexed set: keep the column's tree cell already there
				if (idx == 0 && !(tdvn.Cells[0] is TreeDataGridViewCell)) {
					tdvn.Cells[idx] = new TreeDataGridViewCell();
				}
				tdvn.Cells[idx].Value = cellValue;
				idx++;
			}

			_Nodes.Add(tdvn);
			_TreeDataGridViewParent.Rows.Add(tdvn);
			_MaxIdx = tdvn.Index;
			return tdvn;
		}


		public TreeDataGridViewNode Add(string text) {
			// create a new node below the parent node of this collection...
			TreeDataGridViewNode tdvn = new TreeDataGridViewNode(_ParentNode, _TreeDataGridViewParent);
			// add enough cells to the row...
			tdvn.CreateCells(_TreeDataGridViewParent);

			if (_ParentNode != null) {
				// set visibility according to state of the parent node
				tdvn.Visible = _ParentNode.IsExpanded;
			}
			// assign the new cell 'text'
			tdvn.Cells[0] = new TreeDataGridViewCell(text);

			_Nodes.Add(tdvn);
			_TreeDataGridViewParent.Rows.Add(tdvn);
			_MaxIdx = tdvn.Index;
			return tdvn;
		}


		public void Add(TreeDataGridViewNode newNode) {
			if (_ParentNode != null) {
				newNode.Visible = _ParentNode.IsExpanded;
			}

			newNode.ParentNode = _ParentNode;
			newNode.NodeLevel = _ParentNode != null ? _ParentNode.NodeLevel + 1 : 0;
			newNode.TreeDataGridView = _TreeDataGridViewParent;
			_Nodes.Add(newNode);

			_TreeDataGridViewParent.Rows.Add(newNode);
			_MaxIdx = newNode.Index;
		}


		public IEnumerator<TreeDataGridViewNode> GetEnumerator() {
			return _Nodes.GetEnumerator();
		}


		#region Private Members

		List<TreeDataGridViewNode> _Nodes;
		TreeDataGridView _TreeDataGridViewParent;

		TreeDataGridViewNode _ParentNode;

		int _MaxIdx = -1;

		#endregion
	}
}
