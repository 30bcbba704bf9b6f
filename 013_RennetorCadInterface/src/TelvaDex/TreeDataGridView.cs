/*
 * A DataGridView subclass that shows rows as a tree, where every row is a TreeDataGridViewNode and
 * the top-level nodes sit in a node collection with no parent. Swapping in its own column
 * collection gives the first column tree cells, which paint the glyphs and send double clicks back
 * here. Expanding and collapsing go through the nodes, either on one node or recursively over all
 * of them. A SortCompare handler orders rows with different parents by row index and compares cell
 * text only between rows that share a parent.
 */
using System.Windows.Forms;


namespace Rennetor.CadInterface.TelvaDex {
	public class TreeDataGridView : DataGridView {
		public TreeDataGridView() {
			InitializeComponent();
			_IndentRow = false;
			// The root collection has a null parent node, so nodes added through it get level 0
			// and their visibility is not tied to any parent's expanded state.
			_Nodes = new TreeDataGridViewNodeCollection(null, this);
			// Color is a struct, so this keeps the background color as it is at construction;
			// later BackgroundColor changes do not reach it.
			_AlternatingBackColor1 = BackgroundColor;
			_AlternatingBackColor2 = System.Drawing.Color.LightGray;
			SortCompare += TreeDataGridView_SortCompare;
		}


		/// <summary>
		/// The grid builds its Columns from this, so every column added later goes through
		/// TreeDataGridViewColumnCollection.Add and gets a tree-aware cell template.
		/// </summary>
		protected override DataGridViewColumnCollection CreateColumnsInstance() {
			return new TreeDataGridViewColumnCollection(this);
		}


		public bool IndentRow {
			get { return _IndentRow; }
			set { _IndentRow = value; }
		}


		public bool ExpandOnDoubleClick {
			get { return _ExpandOnDoubleClick; }
			set { _ExpandOnDoubleClick = value; }
		}


		/// <summary>
		/// Called from TreeDataGridViewCell.OnDoubleClick. It only toggles when ExpandOnDoubleClick
		/// is on and the row is a node with children; any other row is ignored.
		/// </summary>
		public void CellDoubleClicked(DataGridViewCell doubleClickedCell) {
			if (_ExpandOnDoubleClick) {
				var row = Rows[doubleClickedCell.RowIndex] as TreeDataGridViewNode;
				if (row != null && row.ChildNodes.Count > 0) {
					if (row.IsExpanded)
						row.Collapse();
					else
						row.Expand();
				}
			}
		}


		public bool AlternatingColumnBackColor {
			get { return _AlternatingColumnBackColor; }
			set { _AlternatingColumnBackColor = value; }
		}


		public System.Drawing.Color AlternatingBackColor1 {
			get { return _AlternatingBackColor1; }
			set { _AlternatingBackColor1 = value; }
		}


		public System.Drawing.Color AlternatingBackColor2 {
			get { return _AlternatingBackColor2; }
			set { _AlternatingBackColor2 = value; }
		}


		[System.ComponentModel.DisplayName("ShowTreeLines"),
		System.ComponentModel.Category(""),
		System.ComponentModel.Description("Tree Properties")]
		public bool ShowTreeLines {
			get { return _ShowTreeLines; }
			set {
				if (_ShowTreeLines != value) {
					_ShowTreeLines = value;
					// Redraws so the cells repaint with or without the dotted connector lines.
					Invalidate();
				}
			}
		}


		public TreeDataGridViewNodeCollection Nodes {
			get { return _Nodes; }
		}


		/// <summary>
		/// Each parent is expanded before its children are recursed into, so a child's row is
		/// already unhidden when its own children are expanded.
		/// </summary>
		public void ExpandAllNodes() {
			foreach (var node in _Nodes)
				ExpandAllSubNodes(node);
		}


		void ExpandAllSubNodes(TreeDataGridViewNode parentNode) {
			parentNode.Expand();
			foreach (var node in parentNode.ChildNodes) {
				ExpandAllSubNodes(node);
			}
		}


		public void CollapseAllNodes() {
			foreach (var node in _Nodes)
				CollapseAllSubNodes(node);
		}


		/// <summary>
		/// The parent collapses first, which hides all its descendants, and then each child is
		/// collapsed too. Clearing their expanded flags means a later Expand of the parent shows
		/// just one level again.
		/// </summary>
		void CollapseAllSubNodes(TreeDataGridViewNode parentNode) {
			parentNode.Collapse();
			foreach (var node in parentNode.ChildNodes)
				CollapseAllSubNodes(node);
		}


		/// <summary>
		/// The child lists are emptied depth-first, then the root list, then the grid rows
		/// themselves. The node lists and Rows must be cleared together because nodes locate
		/// themselves by row Index.
		/// </summary>
		public void ClearDataList() {
			foreach (var node in _Nodes)
				node.RemoveAllChildNodes();
			_Nodes.Clear();
			Rows.Clear();
			ClearSelection();
		}


		public TreeDataGridViewNode GetNodeForDataRow(DataGridViewRow dataRow) {
			// The explicit cast throws InvalidCastException for a row that is not a
			// TreeDataGridViewNode.
			return (TreeDataGridViewNode) dataRow;
		}


		public TreeDataGridViewNode GetNodeForDataRow(int index) {
			return (TreeDataGridViewNode)Rows[index];
		}

		#region Sorting

		/// <summary>
		/// mult is -1 for a descending sort. Index ordering applies when either row is top-level,
		/// when the parents differ, or when a cell value is null. Example: two root rows at index 2
		/// and 5, sorted ascending, give -1, so row 2 stays first. Only siblings with two non-null
		/// values are compared by their text.
		/// </summary>
		void TreeDataGridView_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
		{
			var grid = e.Column.DataGridView;
			var node1 = (TreeDataGridViewNode)grid.Rows[e.RowIndex1];
			var node2 = (TreeDataGridViewNode)grid.Rows[e.RowIndex2];

			int mult = 1;
			int idx1 = node1.Index;
			int idx2 = node2.Index;
			var parent1 = node1.ParentNode;
			var parent2 = node2.ParentNode;

			// this code assumes the tree to not get re-ordered while sorting...
			if (e.Column.DataGridView.SortOrder == SortOrder.Descending)
				mult = -1;

			// if one of the nodes has no parent node, sort by their Index-value...
			if (parent1 == null || parent2 == null) {
				if (idx1 > idx2)
					e.SortResult = mult;
				else if (idx1 < idx2)
					e.SortResult = mult * -1;
				else
					e.SortResult = 0;
				e.Handled = true;
				return;
			}
			// if the two cells above don't have equal parent nodes, sort by their Index-value...
			if (parent1 != parent2) {
				if (idx1 > idx2)
					e.SortResult = mult;
				else
					e.SortResult = mult * -1;
				e.Handled = true;
				return;
			}

			// if the two cells from above have a cell-value that is null, sort by their Index-value...
			if (e.CellValue1 == null || e.CellValue2 == null) {
				if (idx1 > idx2)
					e.SortResult = mult;
				else
					e.SortResult = mult * -1;
				e.Handled = true;
				return;
			}

			// Values are compared as strings, so the numbers 10 and 9 sort as "10" before "9".
			e.SortResult = string.Compare(e.CellValue1.ToString(), e.CellValue2.ToString());
			e.Handled = true;
		}
		#endregion


		#region Private Member

		bool _IndentRow;
		bool _ExpandOnDoubleClick;

		/// <summary>
		/// Tree lines are drawn unless this is turned off.
		/// </summary>
		bool _ShowTreeLines = true;

		bool _AlternatingColumnBackColor = false;

		/// <summary>
		/// In alternating mode, leaf rows use this for even-indexed columns and
		/// AlternatingBackColor2 for odd ones; rows marked ConstantRowColor always use
		/// AlternatingBackColor2.
		/// </summary>
		System.Drawing.Color _AlternatingBackColor1;
		System.Drawing.Color _AlternatingBackColor2;

		TreeDataGridViewNodeCollection _Nodes;

		#endregion


		#region Windows Form Designer generated code


		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}


		System.ComponentModel.IContainer components;

		#endregion
	}
}
