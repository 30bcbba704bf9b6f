using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using IxteTia.Controls.DragDrop;

namespace IxteTia.Controls
{
    /// <summary>
    /// A tree view whose items can be selected several at a time (Ctrl toggles, Shift extends from the
    /// last clicked item). Its data context is the tree's AbstractMultiTreeViewModel; selecting items
    /// goes through that model. It keeps the selected item containers in tree order, the item that had
    /// the focus, the letters typed for type-ahead navigation and, while an item comes into view or gets
    /// the focus, the scroll offsets to keep.
    /// </summary>
    public class MultiTreeView : ItemsControl
    {
        public enum SelMode
        {
            Single,
            Multiple
        }

        private const int NavigationTimeoutMs = 1000;

        private readonly List<string> navigationStrings = new List<string>();
        private int lastNavigationTimestamp;
        private MultiTreeViewItem anchor;

        /// <summary>
        /// The item that had the focus last.
        /// </summary>
        public MultiTreeViewItem inFocus;

        public event RoutedEventHandler DoubleClick;

        public event RoutedEventHandler SelectionConfirmed;

        public MultiTreeView()
        {
            SelectionMode = SelMode.Multiple;
            SelectedItems = new SortedSet<MultiTreeViewItem>(
                Comparer<MultiTreeViewItem>.Create((a, b) => a == b ? 0 : SortKeyComparer.Instance.Compare(a.SortKey, b.SortKey)));
        }

        public SelMode SelectionMode { get; set; }

        /// <summary>
        /// A tree of the desktop only: its changes are not sent to the server.
        /// </summary>
        public bool ClientOnlyTree { get; set; }

        /// <summary>
        /// Set for trees whose items can be dragged and dropped (the model tree).
        /// </summary>
        public DragDropHandler DragDropHandler { get; set; }

        public bool AllowDragDrop
        {
            get { return DragDropHandler != null; }
        }

        /// <summary>
        /// The selected item containers in tree order.
        /// </summary>
        public SortedSet<MultiTreeViewItem> SelectedItems { get; private set; }

        /// <summary>
        /// Set while an item takes the focus on purpose, so the scroll offsets are not kept.
        /// </summary>
        public bool NoScrollStatusSave { get; set; }

        private AbstractMultiTreeViewModel Model
        {
            get { return DataContext as AbstractMultiTreeViewModel; }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultiTreeViewItem(DragDropHandler);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MultiTreeViewItem;
        }

        /// <summary>
        /// An item was selected or unselected.
        /// </summary>
        public void HandleSelectionChange(MultiTreeViewItem item)
        {
            SelectedItems.RemoveWhere(i => i == item || !i.IsSelected);
            if (item.IsSelected)
            {
                SelectedItems.Add(item);
            }
        }

        public void HandleGotFocus(MultiTreeViewItem item)
        {
            inFocus = item;
        }

        /// <summary>
        /// Selects only the item.
        /// </summary>
        public void HandleSelectionSet(MultiTreeViewItem item, bool keyboard)
        {
            anchor = item;
            Select(new[] { item });
            if (keyboard)
            {
                item.SetFocus();
            }
        }

        /// <summary>
        /// Adds the item to the selection or takes it out (Ctrl+click).
        /// </summary>
        public void HandleToggleSelection(MultiTreeViewItem item, bool keyboard)
        {
            if (SelectionMode == SelMode.Single)
            {
                HandleSelectionSet(item, keyboard);
                return;
            }
            anchor = item;
            List<MultiTreeViewItem> selection = SelectedItems.ToList();
            if (item.IsSelected)
            {
                selection.Remove(item);
            }
            else
            {
                selection.Add(item);
            }
            Select(selection);
            if (keyboard)
            {
                item.SetFocus();
            }
        }

        /// <summary>
        /// Selects the shown items from the last clicked one to this one (Shift+click).
        /// </summary>
        public void HandleSelectionExtend(MultiTreeViewItem item, bool keyboard)
        {
            List<MultiTreeViewItem> shown = ShownItems();
            int from = anchor == null ? -1 : shown.IndexOf(anchor);
            int to = shown.IndexOf(item);
            if (SelectionMode == SelMode.Single || from < 0 || to < 0)
            {
                HandleSelectionSet(item, keyboard);
                return;
            }
            Select(shown.GetRange(Math.Min(from, to), Math.Abs(to - from) + 1));
            if (keyboard)
            {
                item.SetFocus();
            }
        }

        public void HandleDoubleClick(MultiTreeViewItem item)
        {
            RoutedEventHandler handler = DoubleClick;
            if (handler != null)
            {
                handler(item, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Enter was pressed on the item.
        /// </summary>
        public void HandleSelectionConfirmed(MultiTreeViewItem item)
        {
            RoutedEventHandler handler = SelectionConfirmed;
            if (handler != null)
            {
                handler(item, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// The letters typed in quick succession, this one included, for type-ahead navigation.
        /// </summary>
        public string[] GetNavigationStrings(string text, int timestamp)
        {
            if (string.IsNullOrEmpty(text) || char.IsControl(text[0]))
            {
                return new string[0];
            }
            if (timestamp - lastNavigationTimestamp > NavigationTimeoutMs)
            {
                navigationStrings.Clear();
            }
            lastNavigationTimestamp = timestamp;
            navigationStrings.Add(text);
            return navigationStrings.ToArray();
        }

        /// <summary>
        /// Keeps the horizontal and/or vertical scroll offset while an item is brought into view or
        /// focused: they are set back once the tree has been laid out.
        /// </summary>
        public void StoreScrollStatus(bool keepHorizontal, bool keepVertical)
        {
            if (NoScrollStatusSave)
            {
                return;
            }
            ScrollViewer scrollViewer = FindScrollViewer(this);
            if (scrollViewer == null)
            {
                return;
            }
            double horizontal = scrollViewer.HorizontalOffset;
            double vertical = scrollViewer.VerticalOffset;
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                if (keepHorizontal)
                {
                    scrollViewer.ScrollToHorizontalOffset(horizontal);
                }
                if (keepVertical)
                {
                    scrollViewer.ScrollToVerticalOffset(vertical);
                }
            }));
        }

        private static ScrollViewer FindScrollViewer(DependencyObject element)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                ScrollViewer scrollViewer = child as ScrollViewer ?? FindScrollViewer(child);
                if (scrollViewer != null)
                {
                    return scrollViewer;
                }
            }
            return null;
        }

        private void Select(IEnumerable<MultiTreeViewItem> items)
        {
            MultiTreeViewItem[] selection = items.ToArray();
            TreeViewItemModel[] models = selection.Select(i => i.DataContext as TreeViewItemModel).ToArray();
            if (Model != null && models.All(m => m != null))
            {
                Model.SelectFromView(models);
                return;
            }
            foreach (MultiTreeViewItem selected in SelectedItems.ToArray())
            {
                if (!selection.Contains(selected))
                {
                    selected.IsSelected = false;
                }
            }
            foreach (MultiTreeViewItem item in selection)
            {
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// The item containers shown (roots and children of expanded items) in tree order.
        /// </summary>
        private List<MultiTreeViewItem> ShownItems()
        {
            List<MultiTreeViewItem> shown = new List<MultiTreeViewItem>();
            AddShownItems(this, shown);
            return shown;
        }

        private static void AddShownItems(ItemsControl parent, List<MultiTreeViewItem> shown)
        {
            for (int i = 0; i < parent.Items.Count; i++)
            {
                MultiTreeViewItem item = parent.ItemContainerGenerator.ContainerFromIndex(i) as MultiTreeViewItem;
                if (item != null)
                {
                    shown.Add(item);
                    if (item.IsExpanded)
                    {
                        AddShownItems(item, shown);
                    }
                }
            }
        }
    }
}
