/*
 * A DataGridView whose rows are expected to be tree nodes. The grid keeps a collection of root
 * nodes and swaps in its own column collection, and any row can be cast back to a node. Expand and
 * collapse recurse through every node's children, and ClearDataList empties children, roots and
 * rows in that order. A SortCompare handler keeps non-sibling rows in their current order and
 * compares cell text only between siblings. The tree cell reads the indent, tree-line and
 * alternating-colour options when it paints.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Rennetor.CadInterface.TelvaDex
{
    /// <summary>
    /// Create a DataGridView with tree functionality in it.
    /// </summary>
    public class TreeDataGridView : DataGridView
    {
        #region Variables

        /// <summary>
        /// When true, tree cells paint their content in an area shifted right by node level instead
        /// of using left text padding.
        /// </summary>
        private bool _IndentRow;
        private bool _ExpandOnDoubleClick;
        /// <summary>
        /// When true, leaf rows alternate the two colours by column index.
        /// </summary>
        private bool _AlternatingColumnBackColor;
        private Color _AlternatingBackColor1;
        private Color _AlternatingBackColor2;
        /// <summary>
        /// Root nodes, created with a null parent and this grid as the owner.
        /// </summary>
        private TreeDataGridViewNodeCollection _Nodes;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Defaults to true. The setter invalidates only on an actual change, so the new value
        /// shows at once.
        /// </summary>
        private bool _ShowTreeLines = true;

        #endregion Variables

        #region Constructor

        public TreeDataGridView()
        {
            InitializeComponent();
            _IndentRow = false;

            _Nodes = new TreeDataGridViewNodeCollection(null, this);

            // Read after InitializeComponent, so colour 1 starts as the grid's current background.
            // Setting the property later overrides it.
            _AlternatingBackColor1 = BackgroundColor;
            _AlternatingBackColor2 = Color.LightGray;

            // Subscribing here sends column sorts through the tree-aware comparison below.
            this.SortCompare += new DataGridViewSortCompareEventHandler(this.TreeDataGridView_SortCompare);
        }

        #endregion Constructor

        #region Overrides

        /// <summary>
        /// The base class calls this factory to build Columns, so every column goes through
        /// TreeDataGridViewColumnCollection.
        /// </summary>
        protected override DataGridViewColumnCollection CreateColumnsInstance()
        {
            return new TreeDataGridViewColumnCollection(this);
        }

        #endregion Overrides

        #region Properties

        public bool IndentRow
        {
            get
            {
                return _IndentRow;
            }
            set
            {
                _IndentRow = value;
            }
        }

        public bool ExpandOnDoubleClick
        {
            get
            {
                return _ExpandOnDoubleClick;
            }
            set
            {
                _ExpandOnDoubleClick = value;
            }
        }
        #region Methods

        public void CellDoubleClicked(DataGridViewCell doubleClickedCell)
        {

        }

        #endregion

        public bool AlternatingColumnBackColor
        {
            get
            {
                return _AlternatingColumnBackColor;
            }
            set
            {
                _AlternatingColumnBackColor = value;
            }
        }

        public Color AlternatingBackColor1
        {
            get
            {
                return _AlternatingBackColor1;
            }
            set
            {
                _AlternatingBackColor1 = value;
            }
        }

        public Color AlternatingBackColor2
        {
            get
            {
                return _AlternatingBackColor2;
            }
            set
            {
                _AlternatingBackColor2 = value;
            }
        }

        [Description("Tree Properties"), Category(""), DisplayName("ShowTreeLines")]
        public bool ShowTreeLines
        {
            get
            {
                return _ShowTreeLines;
            }
            set
            {
                if (_ShowTreeLines != value)
                {
                    _ShowTreeLines = value;
                    Invalidate();
                }
            }
        }

        public TreeDataGridViewNodeCollection Nodes
        {
            get
            {
                return _Nodes;
            }
        }
        #endregion

        #region Expand / Collapse Methods

        /// <summary>
        /// Depth first: each node is expanded before its children.
        /// </summary>
        public void ExpandAllNodes()
        {
            foreach (TreeDataGridViewNode parentNode in _Nodes)
            {
                ExpandAllSubNodes(parentNode);
            }
        }

        private void ExpandAllSubNodes(TreeDataGridViewNode parentNode)
        {
            parentNode.Expand();
            foreach (TreeDataGridViewNode childNode in parentNode.ChildNodes)
            {
                ExpandAllSubNodes(childNode);
            }
        }

        /// <summary>
        /// Uses the same depth-first order as ExpandAllNodes, collapsing each parent before its
        /// children.
        /// </summary>
        public void CollapseAllNodes()
        {
            foreach (TreeDataGridViewNode parentNode in _Nodes)
            {
                CollapseAllSubNodes(parentNode);
            }
        }

        private void CollapseAllSubNodes(TreeDataGridViewNode parentNode)
        {
            parentNode.Collapse();
            foreach (TreeDataGridViewNode childNode in parentNode.ChildNodes)
            {
                CollapseAllSubNodes(childNode);
            }
        }

        #endregion Expand / Collapse Methods

        #region Data Manipulation

        /// <summary>
        /// Children are removed from every root first, then the root list and the rows are cleared,
        /// and finally any leftover selection is dropped.
        /// </summary>
        public void ClearDataList()
        {
            foreach (TreeDataGridViewNode node in _Nodes)
            {
                node.RemoveAllChildNodes();
            }

            _Nodes.Clear();
            Rows.Clear();
            ClearSelection();
        }

        #endregion Data Manipulation

        #region Node Manipulation

        /// <summary>
        /// A direct cast, which throws InvalidCastException if the row is not a node.
        /// </summary>
        public TreeDataGridViewNode GetNodeForDataRow(DataGridViewRow dataRow)
        {
            return (TreeDataGridViewNode)dataRow;
        }

        public TreeDataGridViewNode GetNodeForDataRow(int index)
        {
            return (TreeDataGridViewNode)Rows[index];
        }

        #endregion

        /// <summary>
        /// Example, ascending order, rows 3 and 5 with different parents: 3 &lt; 5 gives SortResult
        /// -1, so row 3 stays before row 5. In descending order, sortresult -1 flips the sign of
        /// that result.
        /// </summary>
        void TreeDataGridView_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            DataGridView dataGridView = e.Column.DataGridView;
                        
            TreeDataGridViewNode node1 = dataGridView.Rows[e.RowIndex1] as TreeDataGridViewNode;

            // Leaving Handled false lets the grid use its default comparison for rows that are not
            // nodes.
            if(node1 == null)
            {
                e.Handled = false;
                return;
            }

            // A direct cast, which assumes that once one row is a node, the other is a node too.
            TreeDataGridViewNode node2 = (TreeDataGridViewNode)dataGridView.Rows[e.RowIndex2];
                        
            int sortresult = 1;
            int rowIndex1 = node1.Index;
            int rowIndex2 = node2.Index;

            TreeDataGridViewNode parent1 = node1.ParentNode;
            TreeDataGridViewNode parent2 = node2.ParentNode;
                        
            if (e.Column.DataGridView.SortOrder == SortOrder.Descending)
            {
                sortresult = -1;
            }

            // If either row is a root, the pair keeps its order by row index.
            if (parent1 == null || parent2 == null)
            {
                if (rowIndex1 > rowIndex2)
                {
                    e.SortResult = sortresult;
                }
                else
                {
                    e.SortResult = sortresult * -1;
                }
                e.Handled = true;
                return;
            }

            // Rows under different parents also keep their order by index.
            if (parent1 != parent2)
            {
                if (rowIndex1 > rowIndex2)
                {
                    e.SortResult = sortresult;
                }
                else
                {
                    e.SortResult = sortresult * -1;
                }
                e.Handled = true;
                return;
            }
            
            // Sibling rows with a null cell keep their index order instead of being compared.
            if (e.CellValue1 == null || e.CellValue2 == null)
            {
                if (rowIndex1 > rowIndex2)
                {
                    e.SortResult = sortresult;
                }
                else
                {
                    e.SortResult = sortresult * -1;
                }
                e.Handled = true;
                return;
            }

            // Siblings compare by their text, culture-sensitively and without the sortresult
            // multiplier. For example, "10" sorts before "9".
            e.SortResult = string.Compare(e.CellValue1.ToString(), e.CellValue2.ToString());
            e.Handled = true;
        }


        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
