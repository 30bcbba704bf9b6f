/*
 * Turns a grid row into a tree node that keeps its parent, its children, its depth and an expanded
 * flag. Branches open and close by switching row Visible, not by adding or removing rows. Expand
 * and Collapse act on the direct children, which recurse through UnHide and Hide so that collapsed
 * branches stay hidden. Position checks compare grid row indexes, so they mean something only once
 * the row is in a grid.
 */
using System.Windows.Forms;

namespace Rennetor.CadInterface.TelvaDex
{
    public class TreeDataGridViewNode : DataGridViewRow
    {
        private TreeDataGridView _TreeDataGridView;
        private TreeDataGridViewNodeCollection _ChildNodes;
        private TreeDataGridViewNode _ParentNode;
        /// <summary>
        /// Changes only through Expand and Collapse and is not reset when an ancestor collapses, so
        /// a subtree reopens in its earlier state.
        /// </summary>
        private bool _IsExpanded;
        /// <summary>
        /// Depth below the root: 0 for roots, otherwise the parent's level + 1, so a grandchild of
        /// a root is level 2.
        /// </summary>
        private int _NodeLevel;
        private bool _HideCheckBox;
        private bool _ConstantRowColor;
        #region Constructor

        public TreeDataGridViewNode()
        {
            _ChildNodes = new TreeDataGridViewNodeCollection(this, _TreeDataGridView);
            _NodeLevel = 0;
            _IsExpanded = false;
            _HideCheckBox = false;
            _ConstantRowColor = false;
        }

        public TreeDataGridViewNode(TreeDataGridViewNode parentNode, TreeDataGridView treeDataGridView)
        {
            _TreeDataGridView = treeDataGridView;
            _ChildNodes = new TreeDataGridViewNodeCollection(this, _TreeDataGridView);
            _ParentNode = parentNode;

            if (parentNode != null)
            {
                _NodeLevel = parentNode.NodeLevel + 1;
            }
            else
            {
                _NodeLevel = 0;
            }

            _IsExpanded = false;
            _HideCheckBox = false;
            _ConstantRowColor = false;
        }

        #endregion

        #region Properties

        public bool ConstantRowColor
        {
            get
            {
                return _ConstantRowColor;
            }

            set
            {
                _ConstantRowColor = value;
            }
        }

        public bool HideCheckBox
        {
            get
            {
                return _HideCheckBox;
            }

            set
            {
                _HideCheckBox = value;
            }
        }

        public bool IsExpanded
        {
            get
            {
                return _IsExpanded;
            }
        }

        public int NodeLevel
        {
            get
            {
                return _NodeLevel;
            }
            set
            {
                _NodeLevel = value;
            }
        }

        public TreeDataGridViewNode ParentNode
        {
            get
            {
                return _ParentNode;
            }
            // A non-null parent recomputes the level from that parent; setting null leaves the old
            // level as it was.
            set
            {
                _ParentNode = value;
                if (_ParentNode != null)
                    _NodeLevel = _ParentNode.NodeLevel + 1;
            }
        }

        public TreeDataGridView TreeDataGridView
        {
            get
            {
                return _TreeDataGridView;
            }
            set
            {
                _TreeDataGridView = value;
            }
        }

        public TreeDataGridViewNodeCollection ChildNodes
        {
            get
            {
                return _ChildNodes;
            }
        }

        #endregion

        #region Methods        

        /// <summary>
        /// Compares this row's grid Index with MaxIndex, which is the Index of the most recently
        /// added sibling. Siblings added at rows 4, 7 and 9 give MaxIndex 9, so only the row at 9
        /// returns true. Root nodes are checked against the grid's Nodes collection.
        /// </summary>
        public bool IsLastChild()
        {
            if (_ParentNode != null)
                return (_ParentNode.ChildNodes.Count>0) && (this.Index == _ParentNode.ChildNodes.MaxIndex);
            else
                return (_TreeDataGridView.Nodes.Count>0) && (this.Index == _TreeDataGridView.Nodes.MaxIndex);
        }

        /// <summary>
        /// Follows the last child at each level down to a leaf. If A has children B and C, and C
        /// has D and E, the result is E. A node with no children gives null, not itself.
        /// </summary>
        public TreeDataGridViewNode LastChildInSubTree()
        {
            if (ChildNodes.Count == 0)
                return null;
            TreeDataGridViewNode node = _ChildNodes[ChildNodes.Count - 1];
            while (node.ChildNodes.Count > 0)
                node = node.ChildNodes[node.ChildNodes.Count - 1];
            return node;
        }

        /// <summary>
        /// Index 0 is the first row of the whole grid, not the first of its siblings.
        /// </summary>
        public bool IsFirstNode()
        {
            return this.Index == 0;
        }

        public bool IsRootNode()
        {
            return _ParentNode == null;
        }

        /// <summary>
        /// Hides descendants depth-first before the node itself and leaves every IsExpanded flag as
        /// it was.
        /// </summary>
        protected void Hide()
        {
            foreach (TreeDataGridViewNode node in _ChildNodes)
            {
                node.Hide();
            }
            this.Visible = false;
        }

        /// <summary>
        /// A leaf just becomes visible. A node with children shows them only when it is expanded,
        /// and it recurses into children that have children of their own, so anything under a
        /// collapsed node stays hidden.
        /// </summary>
        protected void UnHide()
        {
            if (_ChildNodes.Count == 0)
            {
                this.Visible = true;
                return;
            }
            if (_IsExpanded)
            {
                foreach (TreeDataGridViewNode node in _ChildNodes)
                {
                    if (node.ChildNodes.Count == 0)
                    {
                        node.Visible = true;
                    }
                    else
                    {
                        node.UnHide();
                    }
                }
            }
            this.Visible = true;
        }
        /// <summary>
        /// Returns early when there are no children or the node is already expanded, so a leaf
        /// never becomes expanded.
        /// </summary>
        public void Expand()
        {
            if (ChildNodes.Count == 0)
                return;
            if (_IsExpanded)
                return;
            foreach (TreeDataGridViewNode node in _ChildNodes)
            {
                node.UnHide();
            }
            _IsExpanded = true;
        }

        /// <summary>
        /// Empties descendants before this node's own list. Only the child lists are cleared here;
        /// the rows stay in the grid's Rows.
        /// </summary>
        public void RemoveAllChildNodes()
        {
            foreach (TreeDataGridViewNode node in _ChildNodes)
            {
                node.RemoveAllChildNodes();
            }
            _ChildNodes.Clear();
        }

        public bool IsParentNode()
        {
            return ChildNodes.Count > 0;
        }

        /// <summary>
        /// Hiding each child hides its whole subtree, but the children keep their own expanded
        /// flags for the next Expand.
        /// </summary>
        public void Collapse()
        {
            if (ChildNodes.Count == 0)
                return;

            if (!_IsExpanded)
                return;

            foreach (TreeDataGridViewNode node in _ChildNodes)
            {
                node.Hide();
            }

            _IsExpanded = false;
        }

        /// <summary>
        /// Nodes match when they are the same object or sit at the same non-negative row Index of
        /// the same grid. A row outside a grid has Index -1, so two distinct detached nodes never
        /// match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            TreeDataGridViewNode objAsPart = obj as TreeDataGridViewNode;
            if (objAsPart == null) return false;
            else return ReferenceEquals(this, objAsPart) || (this.Index >= 0 && this.Index == objAsPart.Index && this.DataGridView == objAsPart.DataGridView);
        }

        public bool Equals(TreeDataGridViewNode node)
        {
            if (node == null)
            {
                return false;
            }
            else
            {
                return ReferenceEquals(this, node) || (this.Index >= 0 && this.Index == node.Index && this.DataGridView == node.DataGridView);
            }
        }

        #endregion
    }
}
