/*
 * Keeps a WPF tree view and its model in step with the server. A tag-to-node map is filled by
 * CreateNode during Rebuild and Update and lets server deltas and selections address nodes by tag.
 * SelectedItems is a set ordered by node SortKey; SetSelection applies it from tags, while
 * SelectFromView and OnSelectedChanged apply the user's choices. The selectionBatch flag lets
 * SelectFromView make many per-node changes and send just one report. Subclasses receive the
 * reports through HandleExpandChange and HandleSelectionChange.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Rennetor.NData;

namespace IxteTia.Controls
{
    /// <summary>
    /// The data of a multi-select tree view: the nodes built from the server's tree and patched by its
    /// deltas, the selection, and what the user changes. While Mute is set (the server is updating
    /// the tree) user changes are not reported; otherwise expand changes go to HandleExpandChange and
    /// selection changes to HandleSelectionChange.
    /// </summary>
    public abstract class AbstractMultiTreeViewModel : ITreeViewItemModelContainer
    {
        protected MainWindow mainWindow;
        /// <summary>
        /// Its SelectionMode decides whether choosing a node clears the rest of the selection.
        /// </summary>
        protected MultiTreeView treeView;

        /// <summary>
        /// Maps each registered tag to its node. CreateNode overwrites an entry when a tag repeats,
        /// and DUMMY placeholders are never put in.
        /// </summary>
        private readonly Dictionary<string, TreeViewItemModel> nodes = new Dictionary<string, TreeViewItemModel>();
        /// <summary>
        /// While set, OnSelectedChanged skips its report; SelectFromView sets it around its loops
        /// and reports once afterwards.
        /// </summary>
        private bool selectionBatch;

        protected AbstractMultiTreeViewModel(MainWindow mainWindow, MultiTreeView treeView)
        {
            this.mainWindow = mainWindow;
            this.treeView = treeView;
            Children = new ObservableCollection<TreeViewItemModel>();
            SelectedItems = NewSelectionSet();
            // The view binds straight to Children, so changes to that collection appear in the
            // tree without any copying.
            treeView.DataContext = this;
            treeView.ItemsSource = Children;
        }

        public ObservableCollection<TreeViewItemModel> Children { get; private set; }

        /// <summary>
        /// The model itself is the root container: it has no parent and sits at position 0.
        /// </summary>
        ITreeViewItemModelContainer ITreeViewItemModelContainer.Parent
        {
            get { return null; }
        }

        public int Position
        {
            get { return 0; }
        }

        /// <summary>
        /// The selected nodes in the order the tree shows them.
        /// </summary>
        public SortedSet<TreeViewItemModel> SelectedItems { get; private set; }

        public bool Mute { get; set; }

        /// <summary>
        /// Nodes are ordered by SortKey through SortKeyComparer, so GetSelectionObjects lists tags
        /// in that order; two nodes whose keys compare equal take a single place in the set.
        /// </summary>
        private static SortedSet<TreeViewItemModel> NewSelectionSet()
        {
            return new SortedSet<TreeViewItemModel>(
                Comparer<TreeViewItemModel>.Create((a, b) => SortKeyComparer.Instance.Compare(a.SortKey, b.SortKey)));
        }

        protected abstract void HandleExpandChange(TreeViewItemModel item);

        protected abstract void HandleSelectionChange(string[] newSelection);

        /// <summary>
        /// Called when the context menu of a tree item opens; true when the model took care of the menu.
        /// </summary>
        public virtual bool OnContextMenuOpen(MultiTreeViewItem treeViewItem)
        {
            return false;
        }

        public bool HasTreeNode(string tag)
        {
            // A null tag is answered here, because the dictionary would throw on a null key.
            return tag != null && nodes.ContainsKey(tag);
        }

        /// <summary>
        /// The node with the tag, or null.
        /// </summary>
        public TreeViewItemModel GetTreeNode(string tag)
        {
            TreeViewItemModel node;
            return tag != null && nodes.TryGetValue(tag, out node) ? node : null;
        }

        public string[] GetSelectionObjects()
        {
            return SelectedItems.Select(n => n.Tag).ToArray();
        }

        /// <summary>
        /// Replaces all nodes by the given ones.
        /// </summary>
        protected void Rebuild(List<NTreeItem> items)
        {
            // The tag map and the selection are cleared along with Children, so no node from the
            // old tree remains registered or selected.
            Children.Clear();
            nodes.Clear();
            SelectedItems.Clear();
            foreach (NTreeItem item in items)
            {
                Children.Add(CreateNode(this, item));
            }
        }

        private TreeViewItemModel CreateNode(ITreeViewItemModelContainer parent, NTreeItem item)
        {
            TreeViewItemModel node = new TreeViewItemModel(this, parent, item.Tag);
            node.SetLabel(item.Label, item.Icon, item.ToolTip);
            // Each node is registered before its children are built, so the whole subtree can be
            // reached by tag.
            nodes[item.Tag] = node;
            foreach (NTreeItem child in item.Children)
            {
                node.Children.Add(CreateNode(node, child));
            }
            // A node the server marks unloaded that has no children gets one DUMMY child instead.
            if (item.Unloaded && node.Children.Count == 0)
            {
                node.Children.Add(new TreeViewItemModel(this, node, TreeViewItemModel.DUMMY));
            }
            // The server's expanded state is applied through SetExpandedQuietly, not through the
            // normal setter.
            node.SetExpandedQuietly(item.Expanded);
            return node;
        }

        private void Unregister(TreeViewItemModel node)
        {
            // An entry is removed only if it still points to this very node, so a newer node that
            // took over the tag stays registered.
            if (nodes.ContainsKey(node.Tag) && nodes[node.Tag] == node)
            {
                nodes.Remove(node.Tag);
            }
            foreach (TreeViewItemModel child in node.Children)
            {
                Unregister(child);
            }
        }

        private ITreeViewItemModelContainer FindContainer(string parentTag)
        {
            // A null or empty parent tag means the root; an unknown tag gives null, and the caller
            // then skips that delta entry.
            if (string.IsNullOrEmpty(parentTag))
            {
                return this;
            }
            return GetTreeNode(parentTag);
        }

        private static void RemoveDummy(ITreeViewItemModelContainer container)
        {
            // ToArray copies the matches first, so removing them does not change the collection
            // being enumerated.
            foreach (TreeViewItemModel child in container.Children.Where(c => c.Tag == TreeViewItemModel.DUMMY).ToArray())
            {
                container.Children.Remove(child);
            }
        }

        /// <summary>
        /// Applies the server's changes of the tree: cleared or new tree, removed, added and moved
        /// nodes, new labels and icons, expanded and collapsed nodes, and nodes whose children are
        /// unloaded (shown with a placeholder child) or loaded again.
        /// </summary>
        protected void Update(NTreeDelta delta)
        {
            if (delta == null)
            {
                return;
            }
            // The delta is applied in a fixed order: clear or rebuild, removals, additions, moves,
            // labels, unloading, expansion, and the selection last. If both ClearTree and Tree are
            // set, the new tree replaces the cleared one.
            if (delta.ClearTree)
            {
                Rebuild(new List<NTreeItem>());
            }
            if (delta.Tree != null)
            {
                Rebuild(delta.Tree.Children);
            }
            foreach (NRemovedTreeItem removed in delta.Removed)
            {
                ITreeViewItemModelContainer container = FindContainer(removed.Parent);
                // A removal whose position is outside the current children is ignored.
                if (container != null && removed.Position >= 0 && removed.Position < container.Children.Count)
                {
                    TreeViewItemModel node = container.Children[removed.Position];
                    container.Children.RemoveAt(removed.Position);
                    Unregister(node);
                }
            }
            foreach (NAddedTreeItem added in delta.Added)
            {
                ITreeViewItemModelContainer container = FindContainer(added.Parent);
                if (container != null)
                {
                    // The placeholder is taken out before inserting, so the position counts only
                    // real children.
                    RemoveDummy(container);
                    TreeViewItemModel node = CreateNode(container, added);
                    // The position is clamped to 0..Count: with three children, position 7 inserts
                    // at index 3, the end, and -1 inserts at 0.
                    container.Children.Insert(System.Math.Max(0, System.Math.Min(added.Position, container.Children.Count)), node);
                }
            }
            foreach (NMovedTreeItem moved in delta.Moved)
            {
                ITreeViewItemModelContainer container = FindContainer(moved.Parent);
                // A move runs only when both positions fall within the current children; otherwise
                // it is skipped.
                if (container != null && moved.OldPosition >= 0 && moved.OldPosition < container.Children.Count &&
                    moved.NewPosition >= 0 && moved.NewPosition < container.Children.Count)
                {
                    container.Children.Move(moved.OldPosition, moved.NewPosition);
                }
            }
            foreach (NTreeIconLabelUpdate update in delta.IconLabel)
            {
                TreeViewItemModel node = GetTreeNode(update.Tag);
                if (node != null)
                {
                    node.SetLabel(update.Label, update.Icon, update.ToolTip);
                }
            }
            foreach (string tag in delta.Unloaded)
            {
                TreeViewItemModel node = GetTreeNode(tag);
                if (node != null)
                {
                    // The children's subtrees leave the tag map before the node is given a single
                    // DUMMY child.
                    foreach (TreeViewItemModel child in node.Children)
                    {
                        Unregister(child);
                    }
                    node.Children.Clear();
                    node.Children.Add(new TreeViewItemModel(this, node, TreeViewItemModel.DUMMY));
                }
            }
            foreach (string tag in delta.NoUnloaded)
            {
                TreeViewItemModel node = GetTreeNode(tag);
                if (node != null)
                {
                    // Only the placeholder is removed here; any real children are left as they
                    // are.
                    RemoveDummy(node);
                }
            }
            foreach (string tag in delta.Expanded)
            {
                TreeViewItemModel node = GetTreeNode(tag);
                if (node != null)
                {
                    node.SetExpandedQuietly(true);
                }
            }
            foreach (string tag in delta.Collapsed)
            {
                TreeViewItemModel node = GetTreeNode(tag);
                if (node != null)
                {
                    node.SetExpandedQuietly(false);
                }
            }
            // positions changed: sort the selection again and drop removed nodes
            SortedSet<TreeViewItemModel> selection = NewSelectionSet();
            // A node survives only if its tag still maps to that same object, so removed nodes and
            // nodes replaced by a rebuild drop out, and the new set is ordered by the current
            // SortKeys.
            foreach (TreeViewItemModel node in SelectedItems)
            {
                if (GetTreeNode(node.Tag) == node)
                {
                    selection.Add(node);
                }
            }
            SelectedItems = selection;
        }

        /// <summary>
        /// Selects exactly the nodes with the given tags. A selection not coming from the server
        /// is reported like a user's.
        /// </summary>
        public void SetSelection(IEnumerable<string> tags, bool fromServer)
        {
            // Old nodes are deselected quietly from a copy, because SelectedItems is cleared right
            // after.
            foreach (TreeViewItemModel node in SelectedItems.ToArray())
            {
                node.SetSelectedQuietly(false);
            }
            SelectedItems.Clear();
            foreach (string tag in tags)
            {
                TreeViewItemModel node = GetTreeNode(tag);
                if (node != null)
                {
                    node.SetSelectedQuietly(true);
                    SelectedItems.Add(node);
                    // In single mode only the first tag that resolves to a node is selected: for
                    // the tags a, x, b with x unknown, only a ends up selected.
                    if (treeView.SelectionMode == MultiTreeView.SelMode.Single)
                    {
                        break;
                    }
                }
            }
            // Server selections are never echoed back, and while Mute is set none are reported at
            // all.
            if (!fromServer && !Mute)
            {
                HandleSelectionChange(GetSelectionObjects());
            }
        }

        /// <summary>
        /// Selects exactly the given nodes, as the user did in the tree view.
        /// </summary>
        internal void SelectFromView(IEnumerable<TreeViewItemModel> selection)
        {
            // The input is turned into a list once, because it is searched with Contains and then
            // enumerated again.
            List<TreeViewItemModel> newSelection = selection.ToList();
            selectionBatch = true;
            try
            {
                // Nodes left out of the new selection are deselected first, then every new node is
                // set selected.
                foreach (TreeViewItemModel node in SelectedItems.ToArray())
                {
                    if (!newSelection.Contains(node))
                    {
                        node.IsSelected = false;
                    }
                }
                foreach (TreeViewItemModel node in newSelection)
                {
                    node.IsSelected = true;
                }
            }
            finally
            {
                selectionBatch = false;
            }
            // A single report follows the batch, even when the selection did not change.
            if (!Mute)
            {
                HandleSelectionChange(GetSelectionObjects());
            }
        }

        internal void OnSelectedChanged(TreeViewItemModel node)
        {
            if (node.IsSelected)
            {
                // In single mode every other selected node is cleared quietly before this one is
                // added.
                if (treeView.SelectionMode == MultiTreeView.SelMode.Single)
                {
                    foreach (TreeViewItemModel other in SelectedItems.ToArray())
                    {
                        other.SetSelectedQuietly(false);
                    }
                    SelectedItems.Clear();
                }
                SelectedItems.Add(node);
            }
            else
            {
                // RemoveWhere compares by reference; Remove would look the node up through the
                // SortKey comparer instead.
                SelectedItems.RemoveWhere(n => n == node);
            }
            if (!selectionBatch && !Mute)
            {
                HandleSelectionChange(GetSelectionObjects());
            }
        }

        internal void OnExpandedChanged(TreeViewItemModel node)
        {
            // Expand changes are reported unless Mute is set; selectionBatch plays no part here.
            if (!Mute)
            {
                HandleExpandChange(node);
            }
        }
    }
}
