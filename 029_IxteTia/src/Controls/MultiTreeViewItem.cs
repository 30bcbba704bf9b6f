/*
 * Implements a WPF tree item that reports selection, focus, mouse and keyboard events to the
 * enclosing MultiTreeView, which it finds by walking up the ItemsControl containers, and leaves
 * the view to decide the selection. Keyboard navigation and type-ahead search walk the realized
 * item containers in visual order through Position, FindNextItem and FindDeepestVisibleChild. When
 * the view allows drag and drop, Initialized attaches drag and drop behaviors, and the IDraggable
 * and IDroppable members pass each operation to the shared DragDropHandler while showing adorners
 * over the item header. SetFocus and the left click run with the view's NoScrollStatusSave flag
 * set. TreeItemToolTip turns a string into a tooltip that is collapsed when the string is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;
using MineLia.Util;

using IxteTia.Controls.DragDrop;
using System.Windows.Documents;

namespace IxteTia.Controls {
    public class MultiTreeViewItem : TreeViewItem, IDraggable, IDroppable {
	    /// <summary>
	    /// Turned on in OnGotFocus and off in OnLostFocus, so a template can style the focused item
	    /// apart from the selected ones; defaults to false.
	    /// </summary>
	    public static readonly DependencyProperty FocusHighlightProperty = DependencyProperty.Register("FocusHighlight",
		    typeof(bool), typeof(MultiTreeViewItem), new FrameworkPropertyMetadata(false));
        public bool FocusHighlight {
		    get { return (bool)GetValue(FocusHighlightProperty); }
		    set { SetValue(FocusHighlightProperty, value); }
	    }

        /// <summary>
        /// The handler is passed on to every child container built by GetContainerForItemOverride,
        /// so one handler serves the whole subtree. The context menu is created collapsed.
        /// </summary>
        public MultiTreeViewItem(DragDropHandler dragDropHandler) {
            this.dragDropHandler = dragDropHandler;
            this.ContextMenu = new ContextMenu();
            this.ContextMenu.Visibility = Visibility.Collapsed;
            this.Initialized += new EventHandler(MultiTreeViewItem_Initialized);
            this.RequestBringIntoView += new RequestBringIntoViewEventHandler(MultiTreeViewItem_RequestBringIntoView);
        }
        /// <summary>
        /// Before the item is brought into view, asks the parent view to store its scroll status.
        /// Nothing happens when there is no view yet.
        /// </summary>
        void MultiTreeViewItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e) {
            if (this.ParentView != null)
            {
                this.ParentView.StoreScrollStatus(true, false);
            }
        }
        /// <summary>
        /// The behaviors are created only if a parent view with AllowDragDrop already exists at
        /// initialization. Otherwise dragBehavior stays null, and the mouse handlers check that to
        /// mark their events handled.
        /// </summary>
        protected void MultiTreeViewItem_Initialized(object sender, EventArgs e) {           
            if (ParentView != null && ParentView.AllowDragDrop) {
                dragBehavior = new DragBehavior(this);
                dropBehavior = new DropBehavior(this);               
            }
        }

        /// <summary>
        /// Non-null only when the owning container is itself a MultiTreeViewItem; for a top-level
        /// item the owner is the view, so this returns null.
        /// </summary>
        public MultiTreeViewItem ParentItem {
            get { return ItemsControl.ItemsControlFromItemContainer(this) as MultiTreeViewItem; }
        }
        /// <summary>
        /// Climbs container owners until it reaches a MultiTreeView. It returns null while the item
        /// is not hosted in one, which is why callers check for null.
        /// </summary>
        public MultiTreeView ParentView {
            get {
                ItemsControl selfParent = ItemsControl.ItemsControlFromItemContainer(this);
                while (selfParent != null && !(selfParent is MultiTreeView)) {
                    selfParent = ItemsControl.ItemsControlFromItemContainer(selfParent);
                }
                return selfParent as MultiTreeView;
            }
        }
        /// <summary>
        /// Index of this item among its siblings in the owning ItemsControl; the item must have an
        /// owner.
        /// </summary>
        public int Position {
            get {
                return ItemsControl.ItemsControlFromItemContainer(this).ItemContainerGenerator.IndexFromContainer(this);
            }
        }
        /// <summary>
        /// Counts MultiTreeViewItem ancestors: 0 for a top-level item, 2 for a grandchild.
        /// </summary>
        public int Depth {
            get {
                int depth = 0;
                MultiTreeViewItem parent = ParentItem;
                while (parent != null) {
                    depth++;
                    parent = parent.ParentItem;
                }
                return depth;
            }
        }
        /// <summary>
        /// Uses the model's key when a TreeViewItemModel is bound. Otherwise it builds the index
        /// path from the root, e.g. the second child of the first top-level item gives [0, 1].
        /// </summary>
        public int[] SortKey {
            get {
                TreeViewItemModel model = this.DataContext as TreeViewItemModel;
                if (model != null) {
                    return model.SortKey;
                }
                int depth = Depth;
                int[] path = new int[depth + 1];
                ItemsControl current = this;
                // Fills the array from the end: slot depth holds this item's own index, and slot 0
                // holds the top-level ancestor's index in the view.
                for (int i = depth; i >= 0; i--) {
                    ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(current);
                    if (parent == null) {
                        break;
                    }
                    path[i] = parent.ItemContainerGenerator.IndexFromContainer(current);
                    current = parent;
                }
                return path;
            }
        }
        /// <summary>
        /// Child containers are MultiTreeViewItems with the same drag drop handler, so every level
        /// behaves alike.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride() {
            return new MultiTreeViewItem(dragDropHandler);
        }
        protected override bool IsItemItsOwnContainerOverride(object item) {
            return item is MultiTreeViewItem;
        }
        /// <summary>
        /// Both unselecting and selecting pass this item to the view's HandleSelectionChange after
        /// the base TreeViewItem handling.
        /// </summary>
        protected override void OnUnselected(RoutedEventArgs e) {
            base.OnUnselected(e);
            MultiTreeView parent = ParentView;
            if (parent != null) {
                parent.HandleSelectionChange(this);
            }
        }
        protected override void OnSelected(RoutedEventArgs e) {
            base.OnSelected(e);
            MultiTreeView parent = ParentView;
            if (parent != null) {
                parent.HandleSelectionChange(this);
            }
        }
        /// <summary>
        /// Scroll status is stored before the base focus handling runs. The view is told about the
        /// focus afterwards, and then the highlight is turned on.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e) {
            MultiTreeView parent = ParentView;
            if (parent != null) { 
                parent.StoreScrollStatus(true, true);
            }
            base.OnGotFocus(e);
            if (parent != null) {
                parent.HandleGotFocus(this);
            }
            FocusHighlight = true;
        }
        protected override void OnLostFocus(RoutedEventArgs e) {
            base.OnLostFocus(e);
            FocusHighlight = false;
        }
        /// <summary>
        /// Focuses the item with scroll-status saving turned off on the view; the finally block
        /// resets the flag even if Focus throws.
        /// </summary>
        public void SetFocus() {
            NoScrollStatusSave(true);
            try {
                Focus();
            } finally {
                NoScrollStatusSave(false);
            }
        }        
        private void NoScrollStatusSave(bool noScrollStatusSave) {
            MultiTreeView parent = ParentView;
			if (parent != null) {
                parent.NoScrollStatusSave = noScrollStatusSave;
			}
        }
        /// <summary>
        /// The upward search finds the nearest item around the click target, so a parent whose
        /// child was clicked sees that child and does nothing. Only an unselected item that was
        /// itself clicked becomes the selection.
        /// </summary>
        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e) {
            MultiTreeViewItem clickedItem = ControlsUtil.VisualUpwardSearch<MultiTreeViewItem>(e.OriginalSource as DependencyObject) as MultiTreeViewItem;
            if (clickedItem == this && !IsSelected) {
                MultiTreeView parent = ParentView;
                if (parent != null) {
                    parent.HandleSelectionSet(this, false);
                }
            }           
        }
        /// <summary>
        /// Leaving the item cancels the pending press, so a button released after coming back does
        /// not select. Without drag support the event is marked handled.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e) {
            base.OnMouseLeave(e);
            if (dragBehavior == null) {
                e.Handled = true;
            }
            isLeftButtonDown = false;
        }
        /// <summary>
        /// The base click runs with scroll saving suppressed. With drag support the event is marked
        /// unhandled again after the base call, so later handlers still see it. A second click in a
        /// row is passed to the view as a double click.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            NoScrollStatusSave(true);
            try {
                base.OnMouseLeftButtonDown(e);
            } finally {
                NoScrollStatusSave(false);
            }
            if (dragBehavior != null) {
                e.Handled = false;
            }
            isLeftButtonDown = true;
            if (e.ClickCount == 2) {
                MultiTreeView parent = ParentView;
                if (parent != null) {
				    parent.HandleDoubleClick(this);
                }
			}
        }
        /// <summary>
        /// Selection is applied on button up, and only if the press started on this item. Ctrl
        /// toggles, Shift extends, and otherwise the item becomes the selection. Mouse calls pass
        /// false, and keyboard navigation passes true.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
            base.OnMouseLeftButtonUp(e);
            if (dragBehavior == null) {
                e.Handled = true;
            }
            if (!isLeftButtonDown) {
                return;
        }
            isLeftButtonDown = false;
            MultiTreeView parent = ParentView;
            if (parent != null) {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) {
                    parent.HandleToggleSelection(this, false);
                } else if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) {
                    parent.HandleSelectionExtend(this, false);
                } else {
                    parent.HandleSelectionSet(this, false);
                }
	        }
        }
        /// <summary>
        /// Arrow keys move through realized containers and are always marked handled. Enter is
        /// passed to the view as a confirmation.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e) {
        MultiTreeView parent = ParentView;
            // Left collapses an expanded item that has children; otherwise it selects the parent
            // item. A top-level item has no parent item, so nothing is selected.
            if (e.Key == Key.Left) {
                e.Handled = true;
                if (IsExpanded && Items.Count > 0) {
					IsExpanded = false;
				} else {
					MultiTreeViewItem prevParent = ParentItem;
                    if (prevParent != null && parent != null) {
                        parent.HandleSelectionSet(prevParent, true);
					}
				}
            } else if (e.Key == Key.Right) {
                // Right expands a collapsed item that has children. On an expanded item it selects
                // the first child container, if that container has been generated.
                e.Handled = true;
                if (!IsExpanded) {
                    if (Items.Count > 0) {
						IsExpanded = true;
					}
				} else if (Items.Count > 0 && parent != null) {
                    MultiTreeViewItem next = ItemContainerGenerator.ContainerFromIndex(0) as MultiTreeViewItem;
                    if (next != null) {
						parent.HandleSelectionSet(next, true);
					}
				}
            } else if (e.Key == Key.Up) {
                // Up goes to the parent when the item is first among its siblings. Otherwise it
                // goes to the deepest visible descendant of the previous sibling, such as that
                // sibling's expanded last child's last child. Shift extends the selection instead
                // of setting it.
                e.Handled = true;
                int currentIndex = Position;
				MultiTreeViewItem prevItem;
                if (currentIndex == 0) {
					prevItem = ParentItem;
                } else {
                    prevItem = ItemsControl.ItemsControlFromItemContainer(this).ItemContainerGenerator.ContainerFromIndex(currentIndex - 1) as MultiTreeViewItem;
					prevItem = FindDeepestVisibleChild(prevItem);
				}
                if (prevItem != null && parent != null) {
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) {
						parent.HandleSelectionExtend(prevItem, true);
                    } else {
						parent.HandleSelectionSet(prevItem, true);
					}
                }
			} else if (e.Key == Key.Down) {
                // Down uses the same visual-order walk as type-ahead but without wrapping, so
                // nothing moves past the last visible item.
                e.Handled = true;
                MultiTreeViewItem nextItem = FindNextItem(this, false);
                if (nextItem != null && parent != null) {
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) {
						parent.HandleSelectionExtend(nextItem, true);
                    } else {
						parent.HandleSelectionSet(nextItem, true);
					}
                }
            } else if (e.Key == Key.Enter) {
                e.Handled = true;
                // Looking up the container at this item's own Position gives back this item.
                MultiTreeViewItem current = ItemsControl.ItemsControlFromItemContainer(this).ItemContainerGenerator.ContainerFromIndex(Position) as MultiTreeViewItem;
                parent.HandleSelectionConfirmed(current);
            }
        }
        /// <summary>
        /// The view turns the typed text and its timestamp into navigation strings. These are
        /// joined into one prefix and matched against item labels.
        /// </summary>
        protected override void OnTextInput(TextCompositionEventArgs e) {
            MultiTreeView parent = ParentView;
            string[] texts = parent.GetNavigationStrings(e.Text, e.Timestamp);
            if (texts.Length > 0) {
                string candidate = string.Concat(texts);
                if (candidate != null && candidate.Length > 0) {
                    MultiTreeViewItem match = FindNextItemMatchingPattern(this, candidate);
                    if (match != null) {
                        parent.HandleSelectionSet(match, true);
                    }
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Label used by type-ahead: the model's MainLabel, else a string Header, else an empty
        /// string.
        /// </summary>
        private string getText() {
            string text = "";
            if (DataContext is TreeViewItemModel) {
                TreeViewItemModel model = (TreeViewItemModel)DataContext;
                text = model.MainLabel;
            } else if (Header is string) {
                text = (string)Header;
            }
            return text;
        }
        /// <summary>
        /// Prefixes are compared in lower case. The current item counts as a match only for
        /// prefixes of two or more characters, so a single letter, e.g. "a", moves on to the next
        /// label starting with "a". The walk wraps and can end back on the starting item if it
        /// matches. It returns null when it reaches the start without a match or when FindNextItem
        /// returns null.
        /// </summary>
        private static MultiTreeViewItem FindNextItemMatchingPattern(MultiTreeViewItem item, string pattern) {
            MultiTreeViewItem result = item;
            pattern = pattern.ToLower();
            string resultText = result.getText();
            bool found = pattern.Length > 1 && resultText.ToLower().StartsWith(pattern);
            while (!found) {
                result = FindNextItem(result, true);
                if (result == null) {
                    break;
                }
                resultText = result.getText();
                if (resultText.Length >= pattern.Length && resultText.ToLower().StartsWith(pattern)) {
                    found = true;
                    continue;
                } 
                if (result == item) {
                    result = null;
                    found = true;
                }
            }
            return result;
        }
        /// <summary>
        /// Next item in visual order: the first child if the item is expanded with children, else
        /// the next sibling, else the next sibling of the nearest ancestor that has one. With wrap,
        /// running off the end returns the view's first top-level container.
        /// </summary>
        public static MultiTreeViewItem FindNextItem(MultiTreeViewItem item, bool wrap) {
            MultiTreeViewItem nextItem = null;
            if (item.IsExpanded && item.Items.Count > 0) {
                nextItem = item.ItemContainerGenerator.ContainerFromIndex(0) as MultiTreeViewItem;
            } else  {
                ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(item);
                int next = item.Position;
                // Items.Count - 1 is the last index, so only items before it have a following
                // sibling.
                if (next < parent.Items.Count - 1) {
                    nextItem = parent.ItemContainerGenerator.ContainerFromIndex(next + 1) as MultiTreeViewItem;
                } else {
                    nextItem = FindNextSiblingOfParent(item);                    
                    if (wrap && (nextItem == null)) {
                        nextItem = item.ParentView.ItemContainerGenerator.ContainerFromIndex(0) as MultiTreeViewItem;
                    }
                }
            }
            return nextItem;
        }
        /// <summary>
        /// Goes down through last children while they are expanded and realized. It returns the
        /// item itself when the item is collapsed or childless, or when its last child has no
        /// container yet.
        /// </summary>
        public static MultiTreeViewItem FindDeepestVisibleChild(MultiTreeViewItem item) {
            if (!item.IsExpanded || item.Items.Count == 0) {
                return item;
            }
            MultiTreeViewItem lastItem = item.ItemContainerGenerator.ContainerFromIndex(item.Items.Count - 1) as MultiTreeViewItem;
            if (lastItem == null) {
                return item;
            }
            return FindDeepestVisibleChild(lastItem);
        }
        /// <summary>
        /// Climbs ParentItem links to the top-level item; a null item gives null.
        /// </summary>
        public static MultiTreeViewItem FindRoot(MultiTreeViewItem item) {
            while (item != null && item.ParentItem != null) {
                item = item.ParentItem;
            }
            return item;
        }
        /// <summary>
        /// Finds the position of the given container's parent among the grandparent's items, and
        /// recurses one level higher when that parent is last. It returns null at the top, where
        /// the view has no owning ItemsControl.
        /// </summary>
        private static MultiTreeViewItem FindNextSiblingOfParent(ItemsControl item) {
            ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(item);
            if (parent == null) {
                return null;
            }
            ItemsControl grandParent = ItemsControl.ItemsControlFromItemContainer(parent);
            if (grandParent == null) {
                return null;
            }
            int nextIndex = grandParent.ItemContainerGenerator.IndexFromContainer(parent);
            if (nextIndex < grandParent.Items.Count - 1) {
                return grandParent.ItemContainerGenerator.ContainerFromIndex(nextIndex + 1) as MultiTreeViewItem;
            } else {
                return FindNextSiblingOfParent(parent);
            }
        }

        public bool IsAmbientPropertyAvailable(string propertyName) {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Returns the header's StackPanel when PART_Header has exactly one visual child and that
        /// child is a StackPanel, else null; callers then fall back to the item itself.
        /// </summary>
        private UIElement GetTreeViewItemContentPanel() {
            //Get the presenter for the item header
            ContentPresenter presenter = Template.FindName("PART_Header", this) as ContentPresenter;
            if ((presenter != null) && (VisualTreeHelper.GetChildrenCount(presenter) == 1)) {
                //In case the header was actually declared with a template, the headerPanel will be the panel that was
                //used to wrap all the elements therein
                StackPanel headerPanel = VisualTreeHelper.GetChild(presenter, 0) as StackPanel;
                return (headerPanel);
            }
            return null;
        }

        /// <summary>
        /// Among the given item's siblings, collects every realized container from the first
        /// selected one to the last selected one, including unselected items between them. For
        /// example, with 1 and 3 of 5 selected it returns 1, 2 and 3. An item with no owner yields
        /// only itself, and only if selected. With no selected siblings the list is empty.
        /// </summary>
        private static List<MultiTreeViewItem> FindAllSiblingsBetweenFirstAndLastSelection(MultiTreeViewItem item) {
            List<MultiTreeViewItem> ret = new List<MultiTreeViewItem>();
            if (item == null) {
                return ret;
            }
            ItemsControl pear = ItemsControl.ItemsControlFromItemContainer(item);
            if (pear == null) {
                if (item.IsSelected) {
                    ret.Add(item);
                }
                return ret;
            }
            int first = -1;
            int last = -1;

            for (int i = 0; i < pear.Items.Count; i++) {
                MultiTreeViewItem subItem = pear.ItemContainerGenerator.ContainerFromIndex(i) as MultiTreeViewItem;
                if (subItem != null && subItem.IsSelected) {
                    if (first == -1) {
                        first = i;
                        last = i;
                    } else {
                        last = i;
                    }
                }
            }
            if (first == -1) {
                return ret; //empty list
            }
            for (int i = first; i <= last; i++) {
                MultiTreeViewItem subItem = pear.ItemContainerGenerator.ContainerFromIndex(i) as MultiTreeViewItem;
                if (subItem != null) {
                    ret.Add(subItem);
                }
            }
            return ret;
        }
        /// <summary>
        /// Builds the drag highlight from the header presenters of that sibling range, pairing each
        /// with its IsSelected flag. Leading unselected items are skipped. Items without a
        /// PART_Header presenter are left out of both lists, which keeps the two arrays aligned.
        /// </summary>
        private DragSourceHighlightAdorner CreateHighlightAdorner(Point dragPoint) {
            List<ContentPresenter> lc = new List<ContentPresenter>();
            List<bool> lm = new List<bool>();
            if (ParentView != null && ParentView.SelectedItems.Count >= 1) {
                List<MultiTreeViewItem> allit = new List<MultiTreeViewItem>();
                allit.AddRange(FindAllSiblingsBetweenFirstAndLastSelection(this));
                foreach (MultiTreeViewItem mtvi in allit) {
                    if (lc.Count == 0) {
                        if (!mtvi.IsSelected) {
                            continue;
                        }
                    }
                    ContentPresenter cp = mtvi.Template.FindName("PART_Header", mtvi) as ContentPresenter;
                    if (cp != null) {
                        lc.Add(cp);
                        lm.Add(mtvi.IsSelected);
                    }
                }
            }
            return new DragSourceHighlightAdorner(((IDraggable)this).VisualSource, dragPoint, lc.ToArray(),
                lm.ToArray());
        }

        private DragDropHandler dragDropHandler;

        /// <summary>
        /// True from a left press on this item until the release or a mouse leave;
        /// OnMouseLeftButtonUp selects only while it is set.
        /// </summary>
        private bool isLeftButtonDown = false;

        #region drag stuff here
        Type IDraggable.DragSourceType {
            get { return typeof(MultiTreeViewItem); }
        }

        /// <summary>
        /// The drag visual is the header panel when one is found, otherwise the whole item.
        /// </summary>
        UIElement IDraggable.VisualSource {
            get {
                UIElement ret = GetTreeViewItemContentPanel();
                if (ret == null) {
                    ret = this;
                }
                return ret;
            }
        }
        /// <summary>
        /// Fetch all information about the item begin dragged.
        /// </summary>
        /// <param name="dragPoint">The point where the drag started</param>
        /// <returns>Whether the drag operation was started</returns>
        bool IDraggable.DragStart(Point dragPoint) {
            // Dragging an unselected item first makes it the selection. No drag starts when the
            // item's window exists but is not active.
            MultiTreeView parent;
                if (!IsSelected) {
                parent = ParentView;
                if (parent != null) {
                    parent.HandleSelectionSet(this, false);
                }
            }
            System.Windows.Window activeWindow = WidgetUtil.GetParentWindow(this);
            if (activeWindow != null && !activeWindow.IsActive) {
                return false;
            }
            string[] selection = null;
            parent = ParentView;
            // Without a view or a model of that type, the handler receives a null selection.
            AbstractMultiTreeViewModel model = parent != null ? parent.DataContext as AbstractMultiTreeViewModel : null;
            if (model != null)
            {
                selection = model.GetSelectionObjects();
            }
            bool ret = dragDropHandler.DragStart(selection);
            // The adorner is built once per successful drag and cleared in DragFinished.
            if (ret && dragSourceHighlightAdorner == null) {
                dragSourceHighlightAdorner = CreateHighlightAdorner(dragPoint);
            }
            return ret;
        }

        /// <summary>
        /// Updates the position of the drag source highlight.
        /// </summary>
        void IDraggable.UpdatePosition(bool visible, Point mousePoint) {
            if (dragSourceHighlightAdorner != null) {
                dragSourceHighlightAdorner.UpdatePosition(visible, mousePoint);
            }
        }
        /// <summary>
        /// Informs the draggable object that the drag & drop operation has entered its final stage, 
        /// completing the operation.
        /// </summary>
        void IDraggable.DragFinished() {
            // Removes the adorner and clears the field, so the next DragStart builds a new one,
            // then tells the handler.
            if (dragSourceHighlightAdorner != null) {
                dragSourceHighlightAdorner.Remove();
                dragSourceHighlightAdorner = null;
            }
            dragDropHandler.DragFinished();
        }

        private DragSourceHighlightAdorner dragSourceHighlightAdorner = null;
        DragBehavior dragBehavior;
        #endregion

        #region drop stuff here
        Type IDroppable.AllowedDragSourceType {
            get { return typeof(MultiTreeViewItem); }
        }

        object IDroppable.DropTargetData {
            get {
                return this;
            }
        }
        /// <summary>
        /// Read from the bound TreeViewItemModel's Tag.
        /// </summary>
        string IDroppable.DropTargetTag {
            get {
                return (DataContext as TreeViewItemModel).Tag;
            }
        }
        /// <summary>
        /// Creates the drag-over adorner once, on the header panel or on the item; RemoveFeedback
        /// clears it so a later hover builds a new one.
        /// </summary>
        void IDroppable.CreateFeedback() {
            if (feedbackAdorner == null) {
                UIElement ret = GetTreeViewItemContentPanel();
                if (ret == null) {
                    ret = this;
                }
                feedbackAdorner = new DragOverFeedbackAdorner(ret);
            }
        }
        void IDroppable.UpdateFeedback(DragDropFeedBack feedback) {
            if (feedbackAdorner != null) {
                feedbackAdorner.UpdateFeedback(feedback);
            }
        }

        void IDroppable.RemoveFeedback() {
            if (feedbackAdorner != null) {
                feedbackAdorner.Remove();
                feedbackAdorner = null;
            }
        }

        /// <summary>
        /// The shared handler decides the effect, with this item as the target.
        /// </summary>
        DragDropEffect IDroppable.DragOver(DragDropStatus status) {
            return dragDropHandler.DragOver(this, status);
        }

        DragDropEffect IDroppable.DragOperationChanged(DragDropStatus status) {
            return dragDropHandler.DragOperationChanged(this, status);
        }

        /// <summary>
        /// Feedback is removed before the handler processes the drop.
        /// </summary>
        void IDroppable.Drop(DragDropStatus status) {
            (this as IDroppable).RemoveFeedback();
            dragDropHandler.Drop(this, status);
        }

        DropBehavior dropBehavior;
        DragOverFeedbackAdorner feedbackAdorner = null;
        #endregion drop stuff here

    }

    #region converters
    /// <summary>
    /// A null or non-string value becomes an empty string, and an empty tooltip is collapsed so
    /// nothing shows.
    /// </summary>
    [ValueConversion(typeof(string), typeof(System.Windows.Controls.ToolTip))]
    public class TreeItemToolTip : IValueConverter {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            string vl = value as string;
            if (vl == null) {
                vl = "";
            }
            return new ToolTip() {
                Content = vl,
                Visibility = vl.Length == 0 ? Visibility.Collapsed : Visibility.Visible,
            };
        }
        /// <summary>
        /// Conversion works one way only; converting back returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            return null;
        }
    }
    #endregion
}
