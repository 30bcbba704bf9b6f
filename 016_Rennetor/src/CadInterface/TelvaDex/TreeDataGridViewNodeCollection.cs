/*
 * Holds the children of one node, or a top-level list when there is no parent node, and adds each
 * new node both to its own list and to the grid's Rows. A new child starts visible only when its
 * parent is expanded. MaxIndex records the grid row Index of the last node added, which
 * IsLastChild on the node compares against.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

namespace Rennetor.CadInterface.TelvaDex
{
    public class TreeDataGridViewNodeCollection
    {
        List<TreeDataGridViewNode> _Nodes;
        TreeDataGridView _TreeDataGridViewParent;
        TreeDataGridViewNode _ParentNode;
        /// <summary>
        /// Stays -1 until the first Add. It is read after Rows.Add because a row gets its Index
        /// only once it is in the grid.
        /// </summary>
        int _MaxIdx = -1;

        public TreeDataGridViewNodeCollection(TreeDataGridView treeDataGridViewParent)
        {
            _TreeDataGridViewParent = treeDataGridViewParent;
            _Nodes = new List<TreeDataGridViewNode>();
        }

        public TreeDataGridViewNodeCollection(TreeDataGridViewNode parentNode, TreeDataGridView treeDataGridViewParent)
        {
            _TreeDataGridViewParent = treeDataGridViewParent;
            _ParentNode = parentNode;
            _Nodes = new List<TreeDataGridViewNode>();
        }

        public TreeDataGridViewNode ParentNode
        {
            get
            {
                return _ParentNode;
            }
            set
            {
                _ParentNode = value;
            }
        }

        public void Clear()
        {
            _Nodes.Clear();
        }

        /// <summary>
        /// Removes the node from the list only; neither the grid row nor MaxIndex changes, and an
        /// empty list throws ArgumentOutOfRangeException.
        /// </summary>
        public void removeLastNode()
        {
            _Nodes.RemoveAt(_Nodes.Count - 1);
        }

        public int Count
        {
            get
            {
                return _Nodes.Count;
            }
        }

        public int MaxIndex
        {
            get
            {
                return _MaxIdx;
            }
        }

        public TreeDataGridViewNode this[int index]
        {
            get
            {
                return _Nodes[index];
            }
        }

        /// <summary>
        /// Cells come from the grid's current columns. The first cell is swapped for a
        /// TreeDataGridViewCell, then the values fill the cells left to right; passing more values
        /// than there are columns fails on the cell indexer.
        /// </summary>
        public TreeDataGridViewNode Add(params object[] values)
        {
            TreeDataGridViewNode node = new TreeDataGridViewNode(_ParentNode, _TreeDataGridViewParent);
            node.CreateCells(_TreeDataGridViewParent);
            if (_ParentNode != null)
            {
                // Root-level nodes keep the default visible state.
                node.Visible = _ParentNode.IsExpanded;
            }

            int i = 0;
            foreach (Object value in values)
            {
                if (i == 0)
                {
                    node.Cells[i] = new TreeDataGridViewCell();
                }
                node.Cells[i].Value = value;
                i++;
            }
            _Nodes.Add(node);

            _TreeDataGridViewParent.Rows.Add(node);
            _MaxIdx = node.Index;
            return node;
        }

        public TreeDataGridViewNode Add(string text)
        {
            TreeDataGridViewNode node = new TreeDataGridViewNode(_ParentNode, _TreeDataGridViewParent);
            node.CreateCells(_TreeDataGridViewParent);
            if (_ParentNode != null)
            {
                if (_ParentNode != null)
                {
                    node.Visible = _ParentNode.IsExpanded;
                }
            }
            node.Cells[0] = new TreeDataGridViewCell(text);
            _Nodes.Add(node);
            _TreeDataGridViewParent.Rows.Add(node);
            _MaxIdx = node.Index;
            return node;
        }

        /// <summary>
        /// Creates or fills no cells. Assigning ParentNode also recomputes the node's level from
        /// the parent.
        /// </summary>
        public void Add(TreeDataGridViewNode newNode)
        {
            if (_ParentNode != null)
            {
                if (_ParentNode != null)
                    newNode.Visible = _ParentNode.IsExpanded;
            }
            newNode.ParentNode = _ParentNode;
            newNode.TreeDataGridView = _TreeDataGridViewParent;
            _Nodes.Add(newNode);
            _TreeDataGridViewParent.Rows.Add(newNode);
            _MaxIdx = newNode.Index;
        }

        /// <summary>
        /// This public method lets foreach walk the nodes even though the class implements no
        /// collection interface; changing the list during a loop throws.
        /// </summary>
        public IEnumerator<TreeDataGridViewNode> GetEnumerator()
        {
            return _Nodes.GetEnumerator();
        }
    }
}
