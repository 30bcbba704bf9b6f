/*
 * Turns a menu into a tree of labelled items, shows it through the widget factory, and lets the
 * user filter it, move through it with the arrow keys and run the action behind a chosen item.
 * PopulateExpressionTree(NMenu) converts the menu with NMenuToNTree, which gives each item a
 * unique tag and records each action under its tag in expressionActions. It keeps the result as
 * fullTree. FilterExpressionTree copies only matching branches of fullTree and redisplays the
 * copy, so the menu must be loaded before a non-empty search. Every redisplay replaces treeView,
 * so its handlers are attached again each time. AddSelectedExpression looks up the selected tag
 * and runs its action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MineLia.Util;
using Rennetor.NData;
using IxteTia.Util;
using Util = IxteTia.Util;
using IxteTia;

namespace IxteTia.Controls
{
    /// <summary>
    /// Interaction logic for ExpressionTree.xaml
    /// </summary>
    public partial class ExpressionTree : UserControl
    {
        /// <summary>
        /// Threshold on matched leaves: after a subtree is copied, a count above this ends the
        /// copying and a "more hits" entry is appended.
        /// </summary>
        private const int MAXFILTEREDITEMS = 50;
        /// <summary>
        /// Localized label for the overflow entry, loaded lazily once and shared by all instances.
        /// </summary>
        private static string moreHits;

        /// <summary>
        /// Builds the tree view and supplies the main window and view tag for running actions; must
        /// be set before any populate or action call.
        /// </summary>
        private NWidgetToWpf widgetFactory = null;
        /// <summary>
        /// Maps a tree item's tag to the menu action it stands for; selection and the context menu
        /// look actions up here.
        /// </summary>
        private Dictionary<string, NAction> expressionActions = new Dictionary<string, NAction>();
        /// <summary>
        /// Tags already handed out during the current menu conversion; AssignTreeTag checks it to
        /// keep tags unique.
        /// </summary>
        private HashSet<string> treeTags = new HashSet<string>();
        /// <summary>
        /// Unfiltered tree from the last menu; filtering copies from it and an empty search shows
        /// it again.
        /// </summary>
        private NTree fullTree = null;
        private Popup popup = null;  
        /// <summary>
        /// Stored so the context-menu handler can be attached again to each new tree view made by a
        /// repopulate.
        /// </summary>
        private string contextMenuText = null;
        private string contextMenuIcon = null;

        /// <summary>
        /// Current view; replaced on every PopulateExpressionTree(NTree, bool) call.
        /// </summary>
        private MultiTreeView treeView;

        public ExpressionTree()
        {
            InitializeComponent();
        }

        public ExpressionTree(NWidgetToWpf widgetFactory)
        {
            InitializeComponent();
            this.widgetFactory = widgetFactory;
        }

        public void SetWidgetFactory(NWidgetToWpf widgetFactory)
        {
            this.widgetFactory = widgetFactory;
        }

        public void SetPopup(Popup popup)
        {
            this.popup = popup;
        }

        private static void InitLocalizedStrings()
        {
            if (moreHits == null)
            {
                moreHits = Rennetor.Util.FlLocale.getString("More_hits_are_available");
            }
        }

        /// <summary>
        /// Handling the arrow keys in the preview phase and marking them handled keeps the tree
        /// from acting on them itself; Left and Right collapse and expand, Up and Down walk the
        /// whole tree; other keys pass through.
        /// </summary>
        private void ExpressionTreeGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
          if (e.Key == Key.Left)
          {
              CollapseExpressionNode();
              e.Handled = true;
          }
          else if (e.Key == Key.Right)
          {
              ExpandExpressionNode();
              e.Handled = true;
          }
          else if (e.Key == Key.Down)
          {
              SelectNextExpression();
              e.Handled = true;
          }
          else if (e.Key == Key.Up)
          {
              SelectPreviousExpression();
              e.Handled = true;
          }
        }

        /// <summary>
        /// Word-start matching only, with matchAnySubstring false.
        /// </summary>
        public void FilterExpressionTree(string searchExpr, bool exprOnly)
        {
            FilterExpressionTree(searchExpr, exprOnly, false);
        }

        /// <summary>
        /// A non-empty search builds a new tree holding only branches that contain a matching leaf,
        /// then shows it fully expanded with its first leaf selected; an empty search shows
        /// fullTree again. The search is lowercased once here, and MatchString lowercases each
        /// label before comparing.
        /// </summary>
        public void FilterExpressionTree(string searchExpr, bool exprOnly, bool matchAnySubstring)
        {
            if (searchExpr.Length > 0)
            {
                searchExpr = searchExpr.ToLowerInvariant();
                NTree copyTree = new NTree();
                // One-element array so the count of matched leaves is shared by reference across
                // the whole recursion.
                int[] nAdded = new int[1];

                foreach (NTreeItem item in fullTree.Children)
                {
                    NTreeItem copyItem = new NTreeItem();
                    copyItem.Label = item.Label;
                    copyItem.Tag = item.Tag;
                    // A top-level branch is copied recursively into copyItem.Children and kept
                    // only when some leaf below it matched.
                    if (item.Children.Count > 0)
                    {
                        bool bAdd = CreateFilteredTree(item, copyItem.Children, searchExpr, exprOnly, matchAnySubstring, nAdded);
                        if (bAdd && item.Children.Count > 0) copyTree.Children.Add(copyItem);
                        // Stops scanning further top-level items once the cap is passed; the
                        // branch just copied is kept.
                        if (nAdded[0] > MAXFILTEREDITEMS) break;
                    }
                    else
                    {
                        // A top-level leaf is tested directly and, on a match, added straight to
                        // copyTree.Children.
                        CreateFilteredTree(item, copyTree.Children, searchExpr, exprOnly, matchAnySubstring, nAdded);
                    }
                }
                if (nAdded[0] > MAXFILTEREDITEMS)
                {
                    InitLocalizedStrings();
                    NTreeItem moreHitsItem = new NTreeItem();
                    moreHitsItem.Label = new NTreeLabel();
                    // Tells the user the list was cut short.
                    moreHitsItem.Label.MainText = moreHits + "...";
                    moreHitsItem.Tag = "#morehits#";
                    copyTree.Children.Add(moreHitsItem);
                }
                // true makes the display expand every branch and select the first leaf.
                PopulateExpressionTree(copyTree, true);
            }
            else
            {
                PopulateExpressionTree(fullTree, false);
            }
        }

        /// <summary>
        /// Copies the matching leaves of master into copyList and returns whether any were added. A
        /// leaf master is tested itself. For a branch, leaf children go straight into copyList, and
        /// each branch child gets a fresh copy node that is appended only when its own recursion
        /// added something. Example: a branch whose leaves are "sin(x)" and "cos(x)", searched for
        /// "co", yields one leaf, raises nAdded by one and returns true.
        /// </summary>
        private bool CreateFilteredTree(NTreeItem master, List<NTreeItem> copyList, string searchStr, bool exprOnly, bool matchAnySubstring, int[] nAdded)
        {
            if (master.Children.Count == 0)
            {
                if (MatchString(master.Label.MainText, searchStr, exprOnly, matchAnySubstring))
                {
                    NTreeItem copyItem = new NTreeItem();
                    copyItem.Label = master.Label;
                    copyItem.Tag = master.Tag;
                    copyList.Add(copyItem);
                    nAdded[0]++;
                    return true;
                }
                return false;
            }
            bool bAdd = false;
            foreach (NTreeItem item in master.Children)
            {
                if (item.Children.Count > 0)
                {
                    NTreeItem copyItem = new NTreeItem();
                    copyItem.Label = item.Label;
                    copyItem.Tag = item.Tag;
                    bool bChildAdded = CreateFilteredTree(item, copyItem.Children, searchStr, exprOnly, matchAnySubstring, nAdded);
                    if (bChildAdded) copyList.Add(copyItem);
                    // Unwinds at once when the cap is passed; returning true keeps every ancestor
                    // of the partial branch.
                    if (nAdded[0] > MAXFILTEREDITEMS) return true;
                    bAdd |= bChildAdded;
                }
                else
                {
                    // Leaf children are added to copyList, the list of master's own copy, so they
                    // sit beside its copied sub-branches.
                    bool bChildAdded = CreateFilteredTree(item, copyList, searchStr, exprOnly, matchAnySubstring, nAdded);
                    bAdd |= bChildAdded;
                }
            }
            return bAdd;
        }

        /// <summary>
        /// With exprOnly, only the name part of the label is searched. For a label shaped
        /// name(args) followed by " - ", that is the text before "("; otherwise it is the text
        /// before " - ". A label without " - " never matches. Example: "abs(x) - absolute" has "("
        /// at 3, ")" at 5 and " - " at 6, so only "abs" is searched. searchStr must already be
        /// lowercase.
        /// </summary>
        private bool MatchString(string label, string searchStr, bool exprOnly, bool matchAnySubstring)
        {
            if (exprOnly)
            {
                int parIdx = label.IndexOf("(");
                int rBrktIdx = label.IndexOf(")");
                int rArgsBrktIdx = label.IndexOf(" - ");

                if (rArgsBrktIdx >= 0 && rBrktIdx == rArgsBrktIdx - 1 && parIdx < rBrktIdx)
                    return MatchString(label.Substring(0, parIdx), searchStr, false, matchAnySubstring);
                else
                    return (rArgsBrktIdx >= 0 && MatchString(label.Substring(0, rArgsBrktIdx), searchStr, false, matchAnySubstring));
            }
            // A match counts as the start of a word when it begins the label or follows one of
            // these characters.
            char[] delimiters = new char[] { '(', ')', ' ', ',', '.' };
            label = label.ToLowerInvariant();
            int Idx = label.IndexOf(searchStr);
            if (Idx < 0) return false; // can't match
            if (Idx == 0 || IsDelimeter(label[Idx - 1], delimiters) || matchAnySubstring)
            {
                // This is a match since we either looked for a match anywhere in label
                // or we found the match at the beginning or after a delimeter
                return true;
            }
            // The first hit was mid-word, so later occurrences are tried. Example: "sin" in
            // "asin(x) + sin(x)" first hits at 1 after 'a', then at 10 after a space, which
            // matches.
            while (Idx + 1 < label.Length)
            {
                // Find the next occurrence of the search string in the label string
                Idx = label.IndexOf(searchStr, Idx + 1);
                if (Idx < 0) return false; // can't match
                // Match if found after a delimeter
                if (Idx > 0 && IsDelimeter(label[Idx-1], delimiters)) return true;
            }
            return false;
        }

        private bool IsDelimeter(char ch, char[] delimiters)
        {
            for (int i=0; i<delimiters.Length; i++)
            {
                if (delimiters[i]==ch) return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the action registered for the first selected item's tag with the factory's main
        /// window and view tag, then closes the popup if one is set. Nothing happens without a
        /// selection or when the tag has no entry; NMenuToNTree registers only actions, not
        /// branches.
        /// </summary>
        public void AddSelectedExpression()
        {
            MultiTreeViewModel tree = (MultiTreeViewModel)treeView.DataContext;
            var selectedItems = tree.SelectedItems;
            if (tree.SelectedItems.Count > 0)
            {
                TreeViewItemModel treeViewItem = tree.SelectedItems.ElementAt(0);
                if (expressionActions.ContainsKey(treeViewItem.Tag))
                {
                    NAction action = expressionActions[treeViewItem.Tag];
                    WidgetUtil.RunAction(widgetFactory.GetMainWindow(), action.Tag, widgetFactory.viewTag,
                        action.Context, action.WidgetTag, null, action.IsBlocking,
                        WidgetUtil.GetArguments(widgetFactory.GetMainWindow(), action), false, false);

                    if (popup != null)
                    {
                        popup.IsOpen = false;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds fullTree from a menu. Tags are reset first so AssignTreeTag starts fresh. The
        /// menu node itself is dropped and its children become the top level. A menu with no action
        /// anywhere converts to null and gives an empty tree.
        /// </summary>
        public void PopulateExpressionTree(NMenu menu)
        {
            treeTags.Clear();
            NTreeItem item = NMenuToNTree(menu);
            fullTree = new NTree();
            if (item != null)
            {
                foreach (NTreeItem child in item.Children)
                {
                    fullTree.Children.Add(child);
                }
            }
            PopulateExpressionTree(fullTree, false);
        }

        /// <summary>
        /// Clears the grid and has the widget factory build a new single-selection view, replacing
        /// treeView. Double-click and confirmed selection both run the selected action. A filtered
        /// tree is fully expanded and its first leaf selected; the full tree selects its first
        /// top-level item.
        /// </summary>
        private void PopulateExpressionTree(NTree tree, bool filteredTree)
        {
          ExpressionTreeGrid.Children.Clear();
          tree.SelectionMode = "SINGLE";
          tree.LayoutInfo = new NLayoutInfo();
          tree.LayoutInfo.Grow = "B";
          tree.LayoutInfo.Fill = "B";
          this.treeView = (MultiTreeView)widgetFactory.AddTree(ExpressionTreeGrid, tree, true);

          treeView.DoubleClick += (s, e) => { AddSelectedExpression(); };
          treeView.SelectionConfirmed += (s, e) => { AddSelectedExpression(); };
          // Reattaches the stored context-menu settings to the new view.
          if (contextMenuText != null) InitContextMenuAction(contextMenuText, contextMenuIcon);

          MultiTreeViewModel vm = (MultiTreeViewModel)treeView.DataContext;
          if (filteredTree)
          {
              ExpandAll(vm.Children);
              SelectFirstLeafNode(vm.Children);
          }
          else
          {
              if (vm.Children.Count > 0) SelectTreeItem(vm.Children.ElementAt(0));
          }
        }

        /// <summary>
        /// Expands every level so SelectFirstLeafNode can descend to a real leaf.
        /// </summary>
        private void ExpandAll(System.Collections.ObjectModel.ObservableCollection<TreeViewItemModel> items)
        {
            foreach (TreeViewItemModel item in items)
            {
                item.IsExpanded = true;
                ExpandAll(item.Children);
            }
        }


        /// <summary>
        /// Turns an action into a leaf, registered under its unique tag, and a non-empty menu into
        /// a branch whose Expanded follows DefaultExpandedInTree. Menus with no action anywhere
        /// below, and any other item kinds, give null and are skipped by the caller's loop.
        /// </summary>
        private NTreeItem NMenuToNTree(NMenuItem nMenuItem)
        {
            if (nMenuItem is NAction)
            {
                NAction action = (NAction)nMenuItem;
                NTreeItem item = new NTreeItem();
                NTreeLabel nTreeLabel = new NTreeLabel();
                nTreeLabel.MainText = action.Text;
                nTreeLabel.Enabled = true;
                item.Label = nTreeLabel;
                item.Tag = AssignTreeTag(action);
                expressionActions[item.Tag] = action;
                return item;
            }
            if (nMenuItem is NMenu && !this.IsEmpty((NMenu)nMenuItem))
            {
                NMenu menu = (NMenu)nMenuItem;
                NTreeItem item = new NTreeItem();
                NTreeLabel nTreeLabel = new NTreeLabel();
                nTreeLabel.MainText = menu.Text;
                nTreeLabel.Enabled = true;
                item.Label = nTreeLabel;
                item.Tag = AssignTreeTag(menu);
                item.Expanded = menu.DefaultExpandedInTree;
                foreach (NMenuItem nestedMenuItem in menu.Items)
                {
                    NTreeItem childTreeItem = NMenuToNTree(nestedMenuItem);
                    if (childTreeItem != null)
                    {
                        item.Children.Add(childTreeItem);
                    }
                }
                return item;
            }
            return null;
        }

        /// <summary>
        /// Returns false at the first direct action; otherwise it ANDs the results of all submenus,
        /// so a menu with no items, or only empty submenus, counts as empty.
        /// </summary>
        private bool IsEmpty(NMenu nMenu)
        {
            bool allInvisible = true;

            foreach (NMenuItem menuItem in nMenu.Items)
            {
                if (menuItem is NAction) return false;
                if (menuItem is NMenu)
                    allInvisible &= IsEmpty((NMenu)menuItem);
            }
            return allInvisible;
        }

        /// <summary>
        /// Keeps the item's tag if it is unused, else appends the smallest free number from 2.
        /// Example: after "f" and "f2", another "f" becomes "f3". The result is recorded so no
        /// later item can reuse it.
        /// </summary>
        private string AssignTreeTag(NMenuItem nMenuItem)
        {
            string tag = nMenuItem.Tag;
            if (!treeTags.Contains(tag))
            {
                treeTags.Add(tag);
                return tag;
            }
            int i = 2;
            while (treeTags.Contains(tag + i)) i++; // Find an unused tag string
            treeTags.Add(tag + i);
            return tag + i;
        }

        /// <summary>
        /// Scrolls the view's first selected item into view after selecting the model item.
        /// </summary>
        private void SelectTreeItem(TreeViewItemModel item)
        {
            item.IsSelected = true;
            if (this.treeView.SelectedItems.Count > 0)
            {
                MultiTreeViewItem mtvi = this.treeView.SelectedItems.ElementAt(0);
                mtvi.BringIntoView();
            }
        }

        /// <summary>
        /// Descends through first children while they are expanded branches and selects the first
        /// item that is a leaf or collapsed; an empty list does nothing.
        /// </summary>
        private void SelectFirstLeafNode(System.Collections.ObjectModel.ObservableCollection<TreeViewItemModel> items)
        {
            if (items.Count > 0)
            {
                if (items[0].Children.Count == 0 || !items[0].IsExpanded)
                {
                    SelectTreeItem(items[0]);
                    return;
                }
                SelectFirstLeafNode(items[0].Children);
            }
        }

        /// <summary>
        /// Mirror of SelectFirstLeafNode, following last children down.
        /// </summary>
        private void SelectLastLeafNode(System.Collections.ObjectModel.ObservableCollection<TreeViewItemModel> items)
        {
            if (items.Count > 0)
            {
                if (items[items.Count - 1].Children.Count == 0 || !items[items.Count - 1].IsExpanded)
                {
                    SelectTreeItem(items[items.Count - 1]);
                    return;
                }
                SelectLastLeafNode(items[items.Count - 1].Children);
            }
        }

        /// <summary>
        /// Moves to the next item that is a leaf or a collapsed branch; expanded branches are
        /// stepped into, never selected. From an expanded branch it goes to its first child,
        /// otherwise to the next sibling. From a last sibling it climbs to the nearest ancestor
        /// with a following sibling. Without a selection it selects the first visible leaf, and at
        /// the end of the tree nothing changes.
        /// </summary>
        public void SelectNextExpression()
        {
            MultiTreeViewModel tree = (MultiTreeViewModel)treeView.DataContext;
            var selectedItems = tree.SelectedItems;
            if (tree.SelectedItems.Count == 0)
            {
                SelectFirstLeafNode(tree.Children);
                return;
            }
            TreeViewItemModel treeViewItem = tree.SelectedItems.ElementAt(0);
            ITreeViewItemModelContainer parent = treeViewItem.Parent;

            if (parent != null)
            {
                if ((treeViewItem.Position < parent.Children.Count - 1) ||
                    ((treeViewItem.Position == parent.Children.Count - 1) &&
                     (treeViewItem.Children.Count > 0) && treeViewItem.IsExpanded))
                {
                    // Not the last item in this parent, or it is the last item in this parent but it
                    // has children and is expanded
                    TreeViewItemModel item;

                    if ((treeViewItem.Children.Count > 0) && treeViewItem.IsExpanded)
                        item = treeViewItem.Children[0];
                    else
                        item = parent.Children[treeViewItem.Position + 1];

                    // The old item is deselected first, so the view's first selected item, which
                    // SelectTreeItem scrolls to, is the new one.
                    treeViewItem.IsSelected = false;
                    if ((item.Children.Count > 0) && item.IsExpanded) // Item has children and is expanded
                        this.SelectFirstLeafNode(item.Children);
                    else
                        this.SelectTreeItem(item);
                    return;
                }
                
                // Last item in parent, so go up
                int itemIndex = parent.Position;
                ITreeViewItemModelContainer pParent = parent.Parent;

                // Climbs while the current container is the last child of its parent. Example:
                // from the last leaf of B, where B is last in A and A is not last, it climbs to A
                // and picks the item after A.
                while ((pParent != null) && (itemIndex == (pParent.Children.Count - 1)))
                {
                    parent = pParent;
                    itemIndex = parent.Position;
                    pParent = parent.Parent;
                }
                if (pParent != null)
                {
                    treeViewItem.IsSelected = false;
                    
                    TreeViewItemModel item = pParent.Children[parent.Position+1];
                    if ((item.Children.Count > 0) && item.IsExpanded) // Item has children and is expanded
                        this.SelectFirstLeafNode(item.Children);
                    else
                        this.SelectTreeItem(item);
                    return;
                }
            }
            // Else do nothing
        }

        /// <summary>
        /// Mirror of SelectNextExpression. It moves to the previous sibling, or to that sibling's
        /// last visible leaf when it is an expanded branch. From a first child it climbs to the
        /// nearest ancestor with a preceding sibling and takes that sibling, or its last visible
        /// leaf. Without a selection it selects the first visible leaf.
        /// </summary>
        public void SelectPreviousExpression()
        {
            MultiTreeViewModel tree = (MultiTreeViewModel)treeView.DataContext;
            var selectedItems = tree.SelectedItems;
            if (tree.SelectedItems.Count == 0)
            {
                SelectFirstLeafNode(tree.Children);
                return;
            }
            TreeViewItemModel treeViewItem = tree.SelectedItems.ElementAt(0);
            ITreeViewItemModelContainer parent = treeViewItem.Parent;

            if (parent != null)
            {
                TreeViewItemModel item;
                if (treeViewItem.Position > 0)
                {
                    item = parent.Children[treeViewItem.Position - 1];

                    treeViewItem.IsSelected = false;
                    if (item.Children.Count > 0 && item.IsExpanded) // Item has children and is expanded
                        this.SelectLastLeafNode(item.Children);
                    else
                        this.SelectTreeItem(item);
                    return;
                }
                // First item in this parent, so select parent or parent's last child
                int itemIndex = parent.Position;
                ITreeViewItemModelContainer pParent = parent.Parent;

                while ((pParent != null) && (itemIndex == 0))
                {
                    parent = pParent;
                    itemIndex = parent.Position;
                    pParent = parent.Parent;
                }
                if (pParent != null)
                {
                    treeViewItem.IsSelected = false;

                    item = pParent.Children[parent.Position-1];
                    if (item.Children.Count > 0 && item.IsExpanded) // Item has children and is expanded
                        this.SelectLastLeafNode(item.Children);
                    else
                        this.SelectTreeItem(item);

                    return;
                }
            }     
            // Else do nothing 
        }

        /// <summary>
        /// Expands the first selected item; without a selection it selects the first visible leaf
        /// instead.
        /// </summary>
        public void ExpandExpressionNode()
        {
            MultiTreeViewModel tree = (MultiTreeViewModel)treeView.DataContext;
            var selectedItems = tree.SelectedItems;
            if (tree.SelectedItems.Count == 0)
            {
                SelectFirstLeafNode(tree.Children);
                return;
            }
            TreeViewItemModel treeViewItem = tree.SelectedItems.ElementAt(0);
            treeViewItem.IsExpanded = true;
        }

        /// <summary>
        /// Collapses an expanded branch; otherwise selection moves up to the parent item. A
        /// top-level item whose parent is not a TreeViewItemModel stays selected.
        /// </summary>
        public void CollapseExpressionNode()
        {
            MultiTreeViewModel tree = (MultiTreeViewModel)treeView.DataContext;
            var selectedItems = tree.SelectedItems;
            if (tree.SelectedItems.Count == 0)
            {
                SelectFirstLeafNode(tree.Children);
                return;
            }
            TreeViewItemModel treeViewItem = tree.SelectedItems.ElementAt(0);
            if (treeViewItem.IsExpanded && treeViewItem.Children.Count > 0)
                treeViewItem.IsExpanded = false;
            else if (treeViewItem.Parent != null && treeViewItem.Parent is TreeViewItemModel)
            {
                treeViewItem.IsSelected = false;
                this.SelectTreeItem((TreeViewItemModel)treeViewItem.Parent);
            }
        }

        /// <summary>
        /// Stores the text and icon for later repopulates and hooks the current treeView, so it
        /// must run after a populate. When the menu opens over an item whose tag has an action, a
        /// one-item menu is built from a copy of that action with the given text and icon.
        /// </summary>
        public void InitContextMenuAction(String text, String icon)
        {
            contextMenuText = text;
            contextMenuIcon = icon;
            treeView.ContextMenuOpening += (s, e) =>
            {
                var treeItem = ControlsUtil.VisualUpwardSearch<MultiTreeViewItem>(e.OriginalSource as DependencyObject) as MultiTreeViewItem;
                if (treeItem != null)
                {
                    TreeViewItemModel treeViewItem = ((TreeViewItemModel)treeItem.Header);
                    string tag = treeViewItem.Tag;
                    if (expressionActions.ContainsKey(tag))
                    {
                        NAction action = expressionActions[tag].GetCopy();
                        action.Text = text;
                        NIcon nicon = new NIcon();
                        nicon.Name = icon;
                        action.Icon = nicon;

                        NMenu menu = new NMenu();
                        menu.Items.Add(action);
                        bool bOk = WidgetUtil.GetContextMenu(widgetFactory.GetMainWindow(), treeItem.ContextMenu, menu, widgetFactory.viewTag);
                        treeItem.ContextMenu.Visibility = Visibility.Visible;
                        treeItem.ContextMenu.IsOpen = bOk; // Open the context menu if we have a menu
                    }
		        }
            };
        }
    }
}
