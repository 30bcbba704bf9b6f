/*
 * Wraps one AvalonDock DockingManager layout as a saved perspective: it saves and restores the
 * layout as XML, maps each LayoutContent to a DesktopView by ContentId, and rearranges document
 * panes by tiling, stacking and moving. Maximizing works by building a second DockingManager from
 * the serialized layout, showing it in MainWindowView.DockingManagerGrid and auto-hiding every
 * other anchorable, while OriginalDockingManager keeps the real one. Restoring copies closes,
 * hides and additions made while maximized back onto the original before switching to it again.
 * Each DockingManager this class creates gets this Perspective as an attached property, so a
 * manager can be traced back to its owner.
 */
using MineLia.Controls;
using static MineLia.Controls.PerspectiveUtil;
using Xceed.Wpf.AvalonDock;
using Xceed.Wpf.AvalonDock.Layout;
using Xceed.Wpf.AvalonDock.Layout.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using MineLia;
using Xceed.Wpf.Toolkit;
using IxteTia.Controls;

namespace IxteTia.ControlsImpl {
    public class Perspective {
        /// <summary>
        /// The type
        /// </summary>
        public PerspectiveType Type { get; private set; }
        public DockingManager DockingManager { get; private set; }
        /// <summary>
        /// Non-null only while a view is maximized; it then holds the real layout manager, and
        /// DockingManager points at the temporary copy. ToggleMaximization, Save and the Unloaded
        /// handler all branch on whether this is null.
        /// </summary>
        private DockingManager OriginalDockingManager = null;

        public MainWindowView MainWindowView { get; set; }
        /// <summary>
        /// Serialized layout as produced by Serialize, so it lacks the XML declaration line;
        /// Deserialize adds that line back before parsing.
        /// </summary>
        public String XML { get; set; }
        /// <summary>
        /// Becomes true after the first Save or the first successful Load and never goes back to
        /// false.
        /// </summary>
        public bool Initialized { get; private set; }
        public bool NeedsReplace { get; set; }
        /// <summary>
        /// Set to true for the duration of TileView, MoveViewToView and StackViews and restored in
        /// their finally blocks. Because the previous value is restored rather than cleared, nested
        /// calls (TileView calling StackViews and itself) leave the flag on until the outermost
        /// call ends.
        /// </summary>
        public bool SuspendActivationCommand { get; private set; }

        /// <summary>
        /// The new manager gets the Unloaded handler and the attached perspective here, just as
        /// ToggleMaximization does for the temporary manager it creates.
        /// </summary>
        public Perspective(PerspectiveType type, MainWindowView mainWindowView) {
            Type = type;
            DockingManager = new DockingManager();
            DockingManager.Unloaded += DockingManager_Unloaded;
            SetPerspective(DockingManager, this);
            OriginalDockingManager = null;
            MainWindowView = mainWindowView;
        }

        /// <summary>
        /// Disposes the AutoHideWindow of an unloaded manager only in some cases. In a secondary
        /// window, any manager except the stored original is disposed, even when nothing is
        /// maximized. In the primary window, disposal happens only while OriginalDockingManager is
        /// set and the sender is a different manager, such as the temporary maximized copy.
        /// </summary>
        void DockingManager_Unloaded(object sender, RoutedEventArgs e) {
            if (sender is DockingManager) {
                DockingManager dockingManager = (DockingManager)sender;
                //only get rid of autohide windows if they were not taken over 
                if (MainWindowView.mainWindow.IsSecondary) {
                    if (OriginalDockingManager != null && dockingManager.Equals(OriginalDockingManager)) {
                        return;
                    }
                } else {
                    if (OriginalDockingManager == null || dockingManager.Equals(OriginalDockingManager)) {
                        return;
                    }
                }

                if (dockingManager.AutoHideWindow != null) {
                    dockingManager.AutoHideWindow.Dispose();
                }
            }
        }

        /// <summary>
        /// While maximized, layout changes are first copied back onto the original manager and the
        /// original is serialized, so XML never holds the temporary maximized layout.
        /// </summary>
        public void Save() {
            DockingManager dockingManager = DockingManager;
            if (OriginalDockingManager != null) {
                //this isn't supposed to happen, try anyway
                TransferLayoutChanges();
                dockingManager = OriginalDockingManager;
            }
            XML = Serialize(dockingManager);
            if (!Initialized) {
                Initialized = true;
            }
        }

        /// <summary>
        /// Returns false and leaves Initialized unchanged when Deserialize rejects the XML. On
        /// success, the DesktopViews have already been re-pointed at the new LayoutContents by the
        /// deserialization callback.
        /// </summary>
        public bool Load() {
            if (Deserialize(MainWindowView, DockingManager, XML)) {
                if (!Initialized) {
                    Initialized = true;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the type to be stored in the desktop file.
        /// </summary>
        /// <returns></returns>
        public PerspectiveType GetMphType() {
            // Encapsulated maps to desktop, both presentation types map to normal, and every other
            // type is stored as it is.
            switch (Type) {
                case PerspectiveType.encapsulated:
                    return PerspectiveType.desktop;
                case PerspectiveType.presentation:
                case PerspectiveType.presentationFullScreen:
                    return PerspectiveType.normal;
                default:
                    return Type;
            }
        }

        #region Perspective Query Methods
        /// <summary>
        /// A method for searching the Layout for a LayoutContent based on its ContentId
        /// </summary>
        /// <param name="viewTag"> The ContentId of the LayoutContent </param>
        /// <returns> The LayoutContent object </returns>
        internal LayoutContent GetLayoutContent(String viewTag) {
            // viewTag must not be null, since Equals is called on it. When several contents share
            // the ContentId, the first one in Descendents order wins; when none match, the result
            // is null.
            var viewsQuery = from v in DockingManager.Layout.Descendents().OfType<LayoutContent>() where viewTag.Equals(v.ContentId) select v;
            return viewsQuery.Count() > 0 ? viewsQuery.First() : null;
        }

        internal bool Contains(LayoutContent LayoutContent) {
            // A null argument returns false without walking the layout.
            return LayoutContent != null && DockingManager.Layout.Descendents().OfType<LayoutContent>().Contains(LayoutContent);
        }

        internal List<String> GetOpenOptionalDocumentViews() {
            List<String> optionalDocumentViews = new List<string>();
            // Only LayoutDocuments are considered, whether or not they are selected, and the
            // result holds the DesktopView's ViewID rather than the ContentId.
            foreach (LayoutDocument view in DockingManager.Layout.Descendents().OfType<LayoutDocument>()) {
                DesktopView desktopView = MainWindowView.GetStoredView(view.ContentId);
                if (desktopView != null && desktopView.IsOptional) {
                    optionalDocumentViews.Add(desktopView.ViewID);
                }
            }
            return optionalDocumentViews;
        }

        public List<String> GetOpenOptionalViews() {
            List<String> optionalViews = new List<string>();

            foreach (LayoutContent view in DockingManager.Layout.Descendents().OfType<LayoutContent>()) {
                DesktopView desktopView = MainWindowView.GetStoredView(view.ContentId);
                if (desktopView != null && desktopView.IsOptional) {
                    // Only LayoutAnchorables carry IsHidden here; documents and any other
                    // LayoutContent count as not hidden. A hidden anchorable is skipped, while
                    // documents are always kept.
                    bool hidden = view as LayoutAnchorable == null ? false : ((LayoutAnchorable)view).IsHidden;
                    if (!(view is LayoutDocument) && hidden)
                        continue;

                    optionalViews.Add(desktopView.ViewID);
                }
            }
            return optionalViews;
        }

        /// <summary>
        /// Returns a list of DesktopViews whose layoutContents are currently visible.
        /// Visibility is determined by checking whether LayoutContent is an instance 
        /// of LayoutAnchorable while also IsHidden being false.
        /// </summary>
        /// <returns>The list of visible views.</returns>
        internal List<DesktopView> GetVisibleViews() {
            List<DesktopView> visibleLayoutViews = new List<DesktopView>();
            // Every non-document is cast to LayoutAnchorable, so this assumes the layout holds
            // only documents and anchorables. The result is whatever GetStoredView returns for
            // each one.
            foreach (LayoutContent view in DockingManager.Layout.Descendents().OfType<LayoutContent>().ToArray()) {
                if (view is LayoutDocument || !((LayoutAnchorable)view).IsHidden) {
                    visibleLayoutViews.Add(MainWindowView.GetStoredView(view.ContentId));
                }
            }
            return visibleLayoutViews;
        }

        /// <summary>
        /// Scans the layout for the list of editors whose ContentIds start with the
        /// given string.
        /// </summary>
        /// <param name="viewTag">the string with which the editors' ContentIds start</param>
        /// <returns>the list of DesktopViews whose LayoutContents match the search criteria.</returns>
        internal List<DesktopView> GetEditors(String viewTag) {
            var editors = new List<DesktopView>();
            // Only documents are searched. The match is a prefix test on ContentId, so a tag of
            // "editor" also matches "editor1" and "editor_x".
            foreach (LayoutContent document in DockingManager.Layout.Descendents().OfType<LayoutDocument>().ToArray()) {
                if (document.ContentId.StartsWith(viewTag)) {
                    editors.Add(MainWindowView.GetStoredView(document.ContentId));
                }
            }
            return editors;
        }
        #endregion

        #region Set Content
        /// <summary>
        /// Removes all views from the Layout that have no matching DesktopView.
        /// </summary>
        internal void KillDeadViews() {
            // The list is copied with ToArray before the loop because RemoveChild changes the
            // layout tree being walked.
            var layoutContents = DockingManager.Layout.Descendents().OfType<LayoutContent>().ToArray();
            foreach (LayoutContent view in layoutContents) {
                if (MainWindowView.GetStoredView(view.ContentId) == null) {
                    view.Parent.RemoveChild(view);
                }
            }
        }

        #region Take Over Views
        /// <summary>
        /// Iterates through the current perspective to find matches with DesktopViews and 
        /// set their LayoutContent to coincide. 
        /// </summary>
        internal void TakeOverViews() {
            // After this call, each DesktopView that has a matching ContentId refers to the
            // LayoutContent in this manager's layout. ToggleMaximization depends on this when
            // switching back to the original manager.
            var layoutContents = DockingManager.Layout.Descendents().OfType<LayoutContent>();
            foreach (LayoutContent view in layoutContents) {
                DesktopView desktopView = MainWindowView.GetStoredView(view.ContentId);
                desktopView?.SetLayoutContent(view);
            }
        }
        #endregion Take Over Views

        #region Content Clearing
        /// <summary>
        /// takes content from the local views and puts it in the Layout.
        /// </summary>
        internal void GrabContent() {
            // Only empty contents are filled. This relies on every empty LayoutContent having a
            // stored DesktopView for its ContentId. ClearContent does the reverse, so a
            // perspective that is not shown can drop its visual content.
            var layoutContents = DockingManager.Layout.Descendents().OfType<LayoutContent>();
            foreach (LayoutContent view in layoutContents) {
                if (view.Content == null) {
                    view.Content = MainWindowView.GetStoredView(view.ContentId).Content;
                }
            }
        }

        /// <summary>
        /// Erases content from all LayoutContent objects in this perspective.
        /// </summary>
        internal void ClearContent() {
            var layoutContents = DockingManager.Layout.Descendents().OfType<LayoutContent>();
            foreach (LayoutContent layoutContent in layoutContents) {
                if (layoutContent.Content != null) {
                    layoutContent.Content = null;
                }
            }
        }

        /// <summary>
        /// Makes the Perspective's DockingManager visible and invisible
        /// DockingManagers that are siblings of any nonNull members of 
        /// this Perspective.
        /// </summary>
        internal void MakeVisible() {
            // Afterwards the grid holds exactly this DockingManager; any manager shown before is
            // removed, which can raise its Unloaded event.
            if (MainWindowView.DockingManagerGrid.Children.Count > 0) {
                MainWindowView.DockingManagerGrid.Children.Clear();
            }
            MainWindowView.DockingManagerGrid.Children.Add(DockingManager);
        }
        #endregion
        #endregion

        #region Query LayoutManager
        /// <summary>
        /// A method for scanning the layout content for common errors such
        /// as null content objects or mismatching docking manager objects.
        /// </summary>
        /// <param name="isCurrent"> A flag indicating whether this layout is the current one </param>
        internal void ScanContentForErrors(bool isCurrent) {
            // Three rules are checked for each element. Every element must belong to this
            // DockingManager. For the current perspective, each LayoutContent must be the same
            // object its DesktopView holds. Content must be non-null exactly when isCurrent is
            // true, so a non-current perspective with content left in place also throws.
            var layoutContents = DockingManager.Layout.Descendents().OfType<LayoutElement>();
            foreach (LayoutElement layoutElement in layoutContents) {
                if (layoutElement != null) {
                    if (!DockingManager.Equals(layoutElement.Root.Manager)) {
                        throw new Exception("The layout element " + layoutElement.ToString() + 
                            " does not have the right docking manager.");
                    }
                    if (layoutElement is LayoutContent) {
                        LayoutContent layoutContent = layoutElement as LayoutContent;
                        // Only evaluated when isCurrent is true; it expects GetStoredView to find
                        // a view for every ContentId.
                        if (isCurrent && !MainWindowView.GetStoredView(layoutContent.ContentId).GetLayoutContent().Equals(layoutContent)) {
                            throw new Exception("The layout anchorable " + layoutContent.ContentId +
                                " is not the same as that of the matching Desktop View.");
                        }
                        if ((layoutContent.Content == null) == isCurrent) {
                            throw new Exception("The content of " + layoutContent.ContentId + " is null.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the currently active view from the perspective.
        /// </summary>
        /// <returns>The DesktopView corresponding with the active LayoutContent.</returns>
        internal DesktopView GetActiveView() {
            // Returns the view for the first active content in Descendents order, or null when no
            // content is active.
            foreach (LayoutContent layoutContent in DockingManager.Layout.Descendents().OfType<LayoutContent>()) {
                if (layoutContent != null && layoutContent.IsActive) {
                    return MainWindowView.GetStoredView(layoutContent.ContentId);
                }
            }
            return null;
        }


        #endregion

        #region Layout Manipulation

        /// <summary>
        /// Splits a document into its own pane next to its current pane within a
        /// LayoutDocumentPaneGroup, oriented by the vertical flag. For example, in a horizontal
        /// group with one pane A(doc1, doc2), tiling doc2 vertically sets the group to Vertical,
        /// inserts a new pane after A and moves doc2 there, giving A(doc1), B(doc2).
        /// </summary>
        internal void TileView(String viewID, bool vertical) {
            bool oldValue = SuspendActivationCommand;
            SuspendActivationCommand = true;
            try {
                DesktopView desktopView = MainWindowView.GetStoredView(viewID);
                if (desktopView != null && desktopView.GetLayoutContent() is LayoutDocument) {
                    LayoutDocument layoutDocument = desktopView.GetLayoutContent() as LayoutDocument;

                    LayoutDocumentPane documentPane = layoutDocument.Parent as LayoutDocumentPane;
                    if (documentPane == null)
                        return;

                    // A pane sitting directly in a LayoutPanel is wrapped in a new group at the
                    // pane's old index, so the split pane has a group to live in. A lone document
                    // in such a pane has nothing to split from, so the method stops.
                    if (documentPane.Parent is LayoutPanel) {
                        if (documentPane.ChildrenCount > 1) {
                            LayoutPanel panel = documentPane.Parent as LayoutPanel;
                            var newDocumentPanelGroup = new LayoutDocumentPaneGroup();
                            panel.InsertChildAt(panel.IndexOfChild(documentPane), newDocumentPanelGroup);
                            newDocumentPanelGroup.Children.Add(documentPane);
                        } else {
                            return;
                        }
                    }

                    var oldGroup = documentPane.Parent as LayoutDocumentPaneGroup;

                    // Empty panes are removed first so that ChildrenCount below counts only panes
                    // holding documents. This assumes every child of the group is a
                    // LayoutDocumentPane.
                    var emptyPanes = from v in oldGroup.Children.Select(v => v as LayoutDocumentPane) where v.ChildrenCount == 0 select v;
                    foreach (LayoutDocumentPane emptyPane in emptyPanes.ToArray()) {
                        oldGroup.RemoveChild(emptyPane);
                    }

                    Orientation orientation = vertical ? Orientation.Vertical : Orientation.Horizontal;
                    if (oldGroup.Orientation != orientation) {
                        // A multi-pane group can't change orientation without rearranging its
                        // panes. StackViews merges them back into this document's pane, leaving
                        // one child, so the recursive call reaches the branch that sets the
                        // orientation and ends.
                        if (oldGroup.ChildrenCount > 1) {
                            //reverse whatever we just did and try again being much smarter about it.
                            StackViews(viewID, false);
                            TileView(viewID, vertical);
                            return;
                        } else {
                            //we're alone, set the group so that we're added properly
                            oldGroup.Orientation = orientation;
                        }
                    }

                    var newPane = new LayoutDocumentPane();
                    // The new pane goes right after the source pane, so the tiled document appears
                    // beside or below where it came from.
                    oldGroup.InsertChildAt(oldGroup.IndexOfChild(documentPane) + 1, newPane);
                    newPane.Children.Add(layoutDocument);
                }
            } finally {
                SuspendActivationCommand = oldValue;
            }
        }

        /// <summary>
        /// Both views must exist and both must be documents; otherwise nothing happens. The moved
        /// document is appended to the target's pane and selected. Its old pane is then removed if
        /// that left it empty.
        /// </summary>
        internal void MoveViewToView(String viewToMoveID, String viewToMoveToID) {
            bool oldValue = SuspendActivationCommand;
            SuspendActivationCommand = true;
            try {
                DesktopView moveViewDV = MainWindowView.GetStoredView(viewToMoveID);
                DesktopView moveToViewDV = MainWindowView.GetStoredView(viewToMoveToID);
                if (moveViewDV != null && moveViewDV.GetLayoutContent() is LayoutDocument
                    && moveToViewDV != null && moveToViewDV.GetLayoutContent() is LayoutDocument) {

                    LayoutDocument moveViewLD = moveViewDV.GetLayoutContent() as LayoutDocument;
                    LayoutDocument moveToViewLD = moveToViewDV.GetLayoutContent() as LayoutDocument;

                    var newDocumentPane = moveToViewLD.Parent as LayoutDocumentPane;
                    if (newDocumentPane != null) {
                        var oldDocumentPane = moveViewLD.Parent as LayoutDocumentPane;
                        // When both documents already share a pane, nothing moves; the empty-pane
                        // check below then finds the shared pane still holding at least one
                        // document.
                        if (oldDocumentPane != newDocumentPane) {
                            newDocumentPane.Children.Add(moveViewLD);
                            moveViewLD.IsSelected = true;
                        }

                        if (oldDocumentPane != null && oldDocumentPane.ChildrenCount == 0) {
                            oldDocumentPane.Parent.RemoveChild(oldDocumentPane);
                        }
                    }
                }
            } finally {
                SuspendActivationCommand = oldValue;
            }
        }

        /// <summary>
        /// Gathers every pane of the document's group into the document's own pane, keeping
        /// document order, and removes the emptied panes. When includeFloatsInStack is true,
        /// floating documents are docked first.
        /// </summary>
        internal void StackViews(String viewID, bool includeFloatsInStack) {
            bool oldValue = SuspendActivationCommand;
            SuspendActivationCommand = true;
            try {
                if (includeFloatsInStack) {
                    // Both the floating windows and their documents are copied with ToArray,
                    // because docking a document changes those collections while they are being
                    // read.
                    var floatingDocuments = from floater in DockingManager.Layout.FloatingWindows.ToArray()
                                            let veiws = from floatview in floater.Descendents().OfType<LayoutDocument>() select floatview
                                            from floatview in veiws.ToArray()
                                            where floatview.IsFloating
                                            select floatview;

                    foreach (LayoutDocument floater in floatingDocuments.ToArray()) {
                        try {
                            floater.Dock();
                        } catch (Exception) {
                            // If Dock throws, the document is added to the first document pane
                            // found in the layout instead. This assumes at least one document pane
                            // exists.
                            var documentPane = DockingManager.Layout.Descendents().OfType<LayoutDocumentPane>().First();
                            documentPane.Children.Add(floater);
                        }
                    }
                }
                DesktopView desktopView = MainWindowView.GetStoredView(viewID);

                if (desktopView != null && desktopView.GetLayoutContent() is LayoutDocument) {
                    LayoutDocument layoutDocument = desktopView.GetLayoutContent() as LayoutDocument;
                    LayoutDocumentPane documentPane = layoutDocument.Parent as LayoutDocumentPane;
                    // A pane directly in a LayoutPanel has no sibling panes to merge, and a group
                    // with one pane is already stacked, so both cases return without change.
                    if (documentPane.Parent is LayoutPanel) {
                        return;
                    }
                    var oldParent = documentPane.Parent as LayoutDocumentPaneGroup;
                    if (oldParent.ChildrenCount <= 1) {
                        return;
                    }
                    int index = 0;
                    // Panes before the target pane insert their documents at the front in order,
                    // and the target pane moves index past its own documents; panes after it
                    // therefore append. For example, with P1(a,b), T(x), P2(c): a goes to 0 and b
                    // to 1, giving T(a,b,x) and index 2; T raises index to 5; c is appended,
                    // giving T(a,b,x,c).
                    foreach (ILayoutDocumentPane groupPane in oldParent.Children.ToArray()) {
                        LayoutDocumentPane pane = (LayoutDocumentPane)groupPane;
                        if (pane == documentPane) {
                            index += pane.ChildrenCount;
                        } else {
                            foreach (LayoutContent document in pane.Children.ToArray()) {
                                if (index < documentPane.ChildrenCount) {
                                    documentPane.InsertChildAt(index++, document);
                                } else {
                                    documentPane.Children.Add(document);
                                }
                            }
                            oldParent.RemoveChild(pane);
                        }
                    }
                }
            } finally {
                SuspendActivationCommand = oldValue;
            }
        }

        /// <summary>
        /// The first call maximizes and the next call restores, depending on whether
        /// OriginalDockingManager is set. element is the pane or anchorable whose contents stay
        /// visible.
        /// </summary>
        internal void ToggleMaximization(ILayoutElement element) {
            if (OriginalDockingManager == null) {
                //we are maximizing
                List<String> viewsToMaximize = new List<string>();
                //save all of the original layout configuration
                //because the following two steps cause ugly layout errors
                String saved = Serialize(DockingManager);
                if (element != null) {
                    foreach (LayoutContent layoutContent in element.Descendents().OfType<LayoutContent>()) {
                        layoutContent.CanFloat = false;
                        // ContentIds are collected here so Maximize can later find the matching
                        // contents in the copied layout, which holds different objects.
                        viewsToMaximize.Add(layoutContent.ContentId);
                    }
                }
                //switch to a new docking manager that is clean
                OriginalDockingManager = DockingManager;
                DockingManager = new DockingManager();
                DockingManager.Unloaded += DockingManager_Unloaded;
                SetPerspective(DockingManager, this);
                //set it up exactly as it was before
                Deserialize(MainWindowView, DockingManager, saved);
                GrabContent();
                MakeVisible();
                //hide everything else
                Maximize(viewsToMaximize);
            } else {
                if (element != null) {
                    foreach (LayoutContent layoutContent in element.Descendents().OfType<LayoutContent>()) {
                        layoutContent.CanFloat = false;
                    }
                }
                //scan all views for the true active one.
                String activeViewTag = null;
                // The view to activate after restoring is taken from what element shows now: the
                // selected content of a document pane, or the anchorable itself. Any other element
                // type leaves it null.
                if (element is LayoutDocumentPane) {
                    LayoutDocumentPane documentPane = element as LayoutDocumentPane;
                    if (documentPane.SelectedContent != null) {
                        activeViewTag = documentPane.SelectedContent.ContentId;
                    }
                } else if (element is LayoutAnchorable) {
                    LayoutAnchorable documentPane = element as LayoutAnchorable;
                    activeViewTag = documentPane.ContentId;
                }
                // Changes made while maximized have to be copied onto the original before
                // switching back. Otherwise views closed, hidden or opened in the maximized copy
                // would come back in their old state.
                TransferLayoutChanges();

                DockingManager = OriginalDockingManager;
                // The DesktopViews still point into the temporary layout; TakeOverViews points
                // them back at the original's contents before GrabContent moves the visual content
                // over.
                TakeOverViews();
                GrabContent();
                MakeVisible();
                if (activeViewTag != null) {
                    //set currently active view
                    MainWindowView.GetStoredView(activeViewTag).Activate(null);
                }
                OriginalDockingManager = null;
            }
        }

        /// <summary>
        /// Copies the state of the temporary maximized layout onto OriginalDockingManager in three
        /// passes. First it removes contents whose view is gone, then it aligns hidden and shown
        /// state with each view's current anchorable, and finally it adds anchorables that exist
        /// only in the temporary layout. It does nothing when not maximized.
        /// </summary>
        private void TransferLayoutChanges() {
            //locate all of the panes that were removed and remove them
            if (OriginalDockingManager != null) {
                var layoutContents = OriginalDockingManager.Layout.Descendents().OfType<LayoutContent>().ToArray();
                foreach (LayoutContent layoutContent in layoutContents) {
                    DesktopView desktopView = MainWindowView.GetStoredView(layoutContent.ContentId);
                    // A view that is no longer stored, or that no longer has a LayoutContent,
                    // counts as closed while maximized.
                    if (desktopView == null || desktopView.GetLayoutContent() == null) {
                        layoutContent.Parent.RemoveChild(layoutContent);
                    }
                }

                var layoutAnchorables = OriginalDockingManager.Layout.Descendents().OfType<LayoutAnchorable>().ToArray();
                foreach (LayoutAnchorable layoutAnchorable in layoutAnchorables) {
                    DesktopView desktopView = MainWindowView.GetStoredView(layoutAnchorable.ContentId);
                    //align shown/hidden state
                    if (desktopView.GetLayoutAnchorable().IsHidden && !layoutAnchorable.IsHidden) {
                        layoutAnchorable.Hide();
                    }
                    if (desktopView.GetLayoutAnchorable().IsVisible && !layoutAnchorable.IsVisible) {
                        layoutAnchorable.Show();
                    }
                }

                //locate the views that were added and add them
                var layoutAnchorablesRevised = DockingManager.Layout.Descendents().OfType<LayoutAnchorable>().ToArray();
                for (int i = 0; i < layoutAnchorablesRevised.Length; i++) {
                    LayoutAnchorable anchorable = layoutAnchorablesRevised[i];
                    var query = from v in OriginalDockingManager.Layout.Descendents().OfType<LayoutAnchorable>() where anchorable.ContentId.Equals(v.ContentId) select v;
                    // An anchorable whose ContentId is missing from the original layout was opened
                    // while maximized and needs a place in the original layout.
                    if (query.Count() == 0) {
                        DesktopView desktopView = MainWindowView.GetStoredView(anchorable.ContentId);
                        if (desktopView != null) {
                            string[] siblingLocations = desktopView.SiblingViewsOrHomePanes;
                            // With no sibling or home pane listed, "settings" is the only place
                            // tried.
                            if (siblingLocations == null || siblingLocations.Count() == 0) {
                                siblingLocations = new String[] { "settings" };
                            }
                            foreach (string viewOrPane in siblingLocations) {
                                var siblingQuery = from v in OriginalDockingManager.Layout.Descendents().OfType<LayoutAnchorable>() where viewOrPane.Equals(v.ContentId) select v;
                                LayoutAnchorable sibling = siblingQuery.Count() > 0 ? siblingQuery.First() : null;
                                // The new anchorable goes next to the first listed sibling that
                                // exists and is visible in the original layout. If none qualifies,
                                // it is not added at all.
                                if (sibling != null && !sibling.IsHidden) {
                                    // A fresh anchorable is built because the found one belongs to
                                    // the temporary manager. Only the ContentId and the four
                                    // capability flags are copied.
                                    LayoutAnchorable replacement = new LayoutAnchorable();
                                    replacement.ContentId = anchorable.ContentId;
                                    replacement.CanHide = anchorable.CanHide;
                                    replacement.CanClose = anchorable.CanClose;
                                    replacement.CanAutoHide = anchorable.CanAutoHide;
                                    replacement.CanFloat = anchorable.CanFloat;
                                    DesktopView.PutAnchorableNextTo(replacement, sibling);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void Maximize(List<String> viewsToMaximize) {
            var anchorables = DockingManager.Layout.Descendents().OfType<LayoutAnchorable>().ToArray();
            foreach (LayoutAnchorable layoutAnchorable in anchorables) {
                // Only anchorables are collapsed, so documents stay in place. The anchorables that
                // stay visible are those listed, those already hidden and those already
                // auto-hidden.
                if (!viewsToMaximize.Contains(layoutAnchorable.ContentId) && layoutAnchorable.IsVisible && !layoutAnchorable.IsAutoHidden) {
                    layoutAnchorable.ToggleAutoHide();
                }
            }
        }
        #endregion

        /// <summary>
        /// Checks whether a DesktopView has a matching LayoutContent that is in the Perspective.
        /// </summary>
        /// <param name="desktopView">the DesktopView that will be checked</param>
        internal void SanityCheckView(DesktopView desktopView) {
            // Three rules are checked. The view's content must belong to this DockingManager. A
            // hidden anchorable's parent must be the layout root itself. When the content's parent
            // has a root, that root must also belong to this manager.
            if (!DockingManager.Equals(desktopView.GetLayoutContent().Root.Manager)) {
                throw new Exception("The layout content of desktop view " + desktopView.ViewID +
                    " does not have the right docking manager.");
            }
            if ((desktopView.GetLayoutContent() is LayoutAnchorable) &&
                desktopView.GetLayoutAnchorable().IsHidden &&
                !DockingManager.Layout.Equals(desktopView.GetLayoutContent().Parent)) {
                throw new Exception("The hidden layout anchorable of desktop view " + desktopView.ViewID +
                    " does not have the right root panel.");
            }
            if (desktopView.GetLayoutContent().Parent.Root != null && !DockingManager.Equals(desktopView.GetLayoutContent().Parent.Root.Manager)) {
                throw new Exception("The layout content pane of desktop view " + desktopView.ViewID +
                    " does not have the right docking manager.");
            }
        }

        #region Xml Serialization Methods
        /// <summary>
        /// Writes the layout through XmlLayoutSerializer into a StringWriter and drops the first
        /// line, the XML declaration. Because StringWriter reports UTF-16, that line would read
        /// encoding="utf-16", which is the same text Deserialize adds back.
        /// </summary>
        public static String Serialize(DockingManager dockingManager) {
            string rawData = null;
            XmlLayoutSerializer xmlLayout = new XmlLayoutSerializer(dockingManager);
            StringBuilder sb = new StringBuilder();
            using (TextWriter writer = new StringWriter(sb)) {
                xmlLayout.Serialize(writer);
            }
            using (TextReader reader = new StringReader(sb.ToString())) {
                reader.ReadLine();
                rawData = reader.ReadToEnd();
            }
            return rawData;
        }

        /// <summary>
        /// Loads the layout into dockingManager, catching only InvalidOperationException, which
        /// XmlSerializer raises for unreadable XML; any other exception propagates. Returns true
        /// after a complete load.
        /// </summary>
        private bool Deserialize(MainWindowView mainWindowView, DockingManager dockingManager, string xml) {
            try {
                var xmlLayout = new XmlLayoutSerializer(dockingManager);
                bool helpOpen = false;
                bool reportOpen = false;
                // Called for each content model as it is read. A model is bound to its DesktopView
                // when one is stored for its ContentId. Otherwise Cancel is set on the callback
                // arguments.
                xmlLayout.LayoutSerializationCallback += (s, args) => {
                    if (args.Model != null) {
                        LayoutContent layoutModel = args.Model;
                        DesktopView desktopView = mainWindowView.GetStoredView(layoutModel.ContentId);
                        if (desktopView != null) {
                            desktopView.SetLayoutContent(layoutModel);
                        } else {
                            args.Cancel = true;
                        }
                        // The helpview and reportpreview checks also run for models cancelled
                        // above.
                        if (layoutModel.ContentId == "helpview" && layoutModel is LayoutAnchorable && !((LayoutAnchorable)layoutModel).IsHidden) {
                            helpOpen = true;
                        }
                        if (layoutModel.ContentId == "reportpreview" && layoutModel is LayoutAnchorable && !((LayoutAnchorable)layoutModel).IsHidden) {
                            reportOpen = true;
                        }
                    }
                };

                using (TextReader reader = new StringReader("<?xml version=\"1.0\" encoding=\"utf-16\"?>\n" + xml)) {
                    xmlLayout.Deserialize(reader);
                }

                // A help view or report preview that was saved as open is hidden once loading has
                // finished, so neither one reopens from a saved layout.
                if (helpOpen) {
                    mainWindowView.GetStoredView("helpview").HideSilently();
                }
                if (reportOpen) {
                    mainWindowView.GetStoredView("reportpreview").HideSilently();
                }

                return true;
            } catch (InvalidOperationException) {
            }
            return false;
        }
        #endregion

        #region Dependency Properties
        /// <summary>
        /// The attached perspective of a DockingManager
        /// </summary>
        public static readonly DependencyProperty PerspectiveProperty = DependencyProperty.RegisterAttached("Perspective",
        typeof(Perspective),
        typeof(Perspective),
        new UIPropertyMetadata(null, OnPerspectiveChanged));

        /// <summary>
        /// Gets the perspective.
        /// </summary>
        /// <param name="dockingManager">The DockingManager.</param>
        /// <returns></returns>
        public static Perspective GetPerspective(DockingManager dockingManager) {
            return (Perspective)dockingManager.GetValue(PerspectiveProperty);
        }

        /// <summary>
        /// Sets the perspective.
        /// </summary>
        /// <param name="dockingManager">The dockingManager.</param>
        /// <param name="perspective"></param>
        private static void SetPerspective(DockingManager dockingManager, Perspective perspective) {
            dockingManager.SetValue(PerspectiveProperty, perspective);
        }

        /// <summary>
        /// Called when [perspective changed].
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        private static void OnPerspectiveChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
        }

        /// <summary>
        /// Gets the value of the Is Recording Code flag.
        /// </summary>
        /// <returns>whether the code is being recorded</returns>
        public bool GetIsRecordingCode() {
            // The flag lives on the current DockingManager. After ToggleMaximization swaps
            // managers, reads and writes go to the new manager, not the one that held the earlier
            // value.
            return (bool)DockingManager.GetValue(AttachedProperties.IsRecordingCode);
        }

        /// <summary>
        /// Sets the value of the Is Recording Code flag.
        /// </summary>
        /// <param name="value"> whether the code is being recorded </param>
        public void SetIsRecordingCode(bool value) {
            // Writes to whichever manager is current, so a value set while maximized stays on the
            // temporary manager after restoring.
            DockingManager.SetValue(AttachedProperties.IsRecordingCode, value);
        }
        #endregion
    }
}
