/*
 * Wraps one panel's WPF content and binds it to an AvalonDock layout item, either a docked
 * anchorable or a document, copying title, icon, description and the hide, float and auto-hide
 * flags onto whichever item it currently owns. The constructors build Content and MainGrid from a
 * ContentType, and SetLayoutContent swaps the layout item, moving the event subscriptions and the
 * icon along with it. Show(operation) finds or creates the item in the current perspective. Place
 * puts it in a document pane, beside a sibling view, or next to the editor area, and then
 * activation follows the STAY, SHOW or other operation. The Hiding, Closing, Closed and
 * IsActiveChanged handlers report back to the main window and its command manager. gainFocus and
 * WidgetToFocus carry focus intent from Activate into the IsActiveChanged handler, which clears
 * them.
 */
using Rennetor.Util;
using MineLia;
using MineLia.Controls;
using MineLia.Util;
using IxteTia.Bridge;
using IxteTia.Controls;
using CsCustom;
using Xceed.Wpf.AvalonDock;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Layout;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ShowViewOperation = Rennetor.Util.ViewUtil.ShowViewOperation;

namespace IxteTia.ControlsImpl
{
    /// <summary>
    /// The default DesktopView implementation
    /// 
    /// One DesktopView contains a layoutcontent that in turn contains a Grid, so that 
    /// the user can populate the grid with controls.
    /// </summary>
    public class DesktopView : IDesktopView, ICanvasCacheContainer
    {

        /// <summary>
        /// Becomes the layout item's ContentId and is the key for GetStoredView and perspective
        /// lookups; "helpview" gets special handling in activation and closing.
        /// </summary>
        public String ViewID { get; set; }

        /// <summary>
        /// Defaults to true; only read back through BlockingClosing and changed through
        /// SetBlockingClose.
        /// </summary>
        private bool blockingClose = true;
        /// <summary>
        /// When true, LayoutContent_Closing cancels every close attempt while the main window
        /// reports IsBlocked.
        /// </summary>
        private bool disableCloseWhileBlocked = false;
        public String Title { get; set; }
        public String Description { get; set; }
        public String Icon { get; set; }
        public bool CanHide { get; set; }
        public bool CanAutoHide { get; set; }
        public bool CanFloat { get; set; }
        /// <summary>
        /// Assigned only by the main constructor.
        /// </summary>
        public PerspectiveObjectView.Floating DefaultFloating { get; private set; }
        public bool IsOptional { get; set; }
        public bool IsStandalone { get; set; }
        /// <summary>
        /// Set by the temporary-view constructor. The Hiding and Closed handlers call Remove for
        /// such views, and their closes are reported non-silently unless ForceSilentClosing is set.
        /// </summary>
        public bool IsTemporary { get; set; }
        public bool ShouldBeBlocked { get; set; }

        /// <summary>
        /// The grid callers fill with controls: the progress panel's MainPanel for PROGRESS_VIEW,
        /// otherwise the generated root Grid. It stays null for ContentType.NONE until the
        /// temporary-view constructor supplies one.
        /// </summary>
        public System.Windows.Controls.Grid MainGrid { get; set; }
        public System.Windows.FrameworkElement Content { get; set; }
        /// <summary>
        /// Ordered placement candidates tried by Place. When null, as for views built by the main
        /// constructor, Place falls straight back to the "settings" view and then to the first
        /// anchorable pane.
        /// </summary>
        public String[] SiblingViewsOrHomePanes { get; private set; }

        /// <summary>
        /// Created lazily by GetCanvasCache.
        /// </summary>
        private CanvasCache canvasCache;
        /// <summary>
        /// The dock item currently hosting Content. It is replaced only through SetLayoutContent,
        /// and LayoutContent_Closed resets it to null for documents.
        /// </summary>
        private LayoutContent LayoutContent;

        /// <summary>
        /// Makes the Hiding and Closed handlers report the close as silent and stops Closing from
        /// clearing the help-view flag; HideSilently raises it temporarily.
        /// </summary>
        public bool ForceSilentClosing { get; set; }

        public MainWindowView MainWindowView { get; set; }
        public bool IsDefaultWidgetBlockingType { get; set; }

        /// <summary>
        /// Temporary-view constructor. It chains to the main constructor with isOptional false,
        /// isStandalone false and canHide true, so for any type other than NONE the generated
        /// content already exists when this body runs.
        /// </summary>
        public DesktopView(String viewID, FrameworkElement content, Boolean canAutoHide, Boolean canFloat, PerspectiveObjectView.Floating defaultFloat, ContentType type, String style, String[] siblingViewsOrHomePanes, MainWindowView mainWindowView) : this(viewID, false, false, true, canAutoHide, canFloat, defaultFloat, type, style, mainWindowView)
        {
            this.IsTemporary = true;
            // ToArray copies the caller's array, so later changes to it do not affect placement; a
            // null argument makes ToArray throw.
            this.SiblingViewsOrHomePanes = siblingViewsOrHomePanes.ToArray<String>();

            // Only for NONE did the chained constructor leave Content and MainGrid null, so the
            // supplied element is adopted; for every other type the supplied content is ignored.
            if (type == ContentType.NONE)
            {
                // Uses the element itself when it is a Grid, otherwise the first Grid yielded by
                // FindLogicalChildren; First throws if that yields none.
                this.MainGrid = content is System.Windows.Controls.Grid ? (content as System.Windows.Controls.Grid) : content.FindLogicalChildren<System.Windows.Controls.Grid>().First();
                this.Content = content;
            }
        }

        /// <summary>
        /// Title, Description and Icon are not set here and stay null until the setters run, so a
        /// first SetLayoutContent builds its icon from a null Icon.
        /// </summary>
        public DesktopView(String viewID, Boolean isOptional, Boolean isStandalone, Boolean canHide, Boolean canAutoHide, Boolean canFloat, PerspectiveObjectView.Floating defaultFloat, ContentType type, String style, MainWindowView mainWindowView)
        {
            this.ViewID = viewID;
            this.IsOptional = isOptional;
            this.IsStandalone = isStandalone;
            this.CanHide = canHide;
            this.CanAutoHide = canAutoHide;
            this.CanFloat = canFloat;
            this.DefaultFloating = defaultFloat;
            this.MainWindowView = mainWindowView;
            // The temporary-view constructor overwrites this after chaining.
            this.SiblingViewsOrHomePanes = null;

            // NONE leaves both Content and MainGrid null, so the caller has to provide the
            // content.
            if (type == ContentType.NONE)
            {
                this.MainGrid = null;
                this.Content = null;
                return;
            }
            
            this.CreateGrid(type, style);
            
        }

        /// <summary>
        /// Builds Content for the given type. MainGrid ends up as the progress panel's MainPanel
        /// for PROGRESS_VIEW, and as Content cast to Grid in every other case.
        /// </summary>
        private void CreateGrid(ContentType type, String style)
        {
            // Reset so that the check at the end can tell whether a case already picked a specific
            // grid.
            this.MainGrid = null;

            switch (type)
            {
                case ContentType.CANVAS_VIEW:
                    // Canvas layout: an auto-height row 0 left empty, and the Canvas3D in star row
                    // 1 taking the remaining height.
                    System.Windows.Controls.Grid mg = new System.Windows.Controls.Grid();

                    RowDefinition mgrd = new RowDefinition();
                    mgrd.Height = new GridLength(1, GridUnitType.Auto);
                    mg.RowDefinitions.Add(mgrd);

                    mgrd = new RowDefinition();
                    mgrd.Height = new GridLength(1, GridUnitType.Star);
                    mg.RowDefinitions.Add(mgrd);

                    Canvas3D mCanvas = new Canvas3D();
                    mCanvas.Name = "main";
                    mCanvas.TargetAxis = "main";
                    System.Windows.Controls.Grid.SetRow(mCanvas, 1);

                    mg.Children.Add(mCanvas);

                    this.Content = mg;
                    break;

                case ContentType.GRID_VIEW:
                    System.Windows.Controls.Grid g = new System.Windows.Controls.Grid();
                    g.HorizontalAlignment = HorizontalAlignment.Stretch;
                    g.Visibility = Visibility.Visible;
                    // These attached properties sit on g itself and take effect only if g is later
                    // placed inside a parent Grid.
                    System.Windows.Controls.Grid.SetRow(g, 1);
                    System.Windows.Controls.Grid.SetColumn(g, 0);
                    this.Content = g;
                    break;

                case ContentType.PROGRESS_VIEW:
                    ProgressPanel pp = new ProgressPanel();
                    // Callers fill the panel's MainPanel rather than the ProgressPanel root, which
                    // stays as Content.
                    this.MainGrid = pp.MainPanel;
                    this.Content = pp;
                    break;

                case ContentType.STRETCH_VIEW:
                    // A single star row stretched both ways, so one child fills the whole view.
                    System.Windows.Controls.Grid gf = new System.Windows.Controls.Grid();
                    gf.HorizontalAlignment = HorizontalAlignment.Stretch;
                    gf.VerticalAlignment = VerticalAlignment.Stretch;
                    RowDefinition row = new RowDefinition();
                    row.Height = new GridLength(1, GridUnitType.Star);
                    gf.RowDefinitions.Add(row);
                    this.Content = gf;
                    break;

                case ContentType.VIEW_WITH_TOOLBAR:
                    // The same two-row split as the canvas layout, auto row 0 over star row 1, but
                    // both rows are left empty for the caller.
                    System.Windows.Controls.Grid gp = new System.Windows.Controls.Grid();
                    RowDefinition r = new RowDefinition();
                    r.Height = new GridLength(1, GridUnitType.Auto);
                    gp.RowDefinitions.Add(r);
                    r = new RowDefinition();
                    r.Height = new GridLength(1, GridUnitType.Star);
                    gp.RowDefinitions.Add(r);

                    this.Content = gp;
                    break;

                case ContentType.FULL_WINDOW_VIEW:
                    // A bare grid with no row or column definitions.
                    System.Windows.Controls.Grid wrapper = new System.Windows.Controls.Grid();
                    this.Content = wrapper;
                    break;
            }

            // style is a resource key resolved through MainWindowView. TryFindResource returns
            // null for an unknown key, so the cast then yields a null Style rather than throwing.
            if (this.Content != null && style != null)
            {
                this.Content.Style = (Style)this.MainWindowView.TryFindResource(style);
            }

            // Every case except PROGRESS_VIEW produces a Grid, so MainGrid falls back to the root;
            // a type not handled by the switch leaves both null.
            if (MainGrid == null)
            {
                this.MainGrid = this.Content as System.Windows.Controls.Grid;
            }
        }

        internal LayoutContent GetLayoutContent()
        {
            return this.LayoutContent;
        }

        /// <summary>
        /// Null when the current item is a document or no item is set.
        /// </summary>
        internal LayoutAnchorable GetLayoutAnchorable()
        {
            return LayoutContent as LayoutAnchorable; ;
        }

        /// <summary>
        /// True only while the current item is a LayoutDocument; anchorables and an unset item give
        /// false.
        /// </summary>
        internal Boolean IsEditor()
        {
            return LayoutContent is LayoutDocument;
        }
        
        /// <summary>
        /// Does nothing when lc is the item already held. Otherwise it detaches handlers and
        /// Content from the old item, carries its icon over (or builds one from Icon on the first
        /// attach), copies the view's flags onto lc, and subscribes to lc's events.
        /// </summary>
        internal void SetLayoutContent(LayoutContent lc)
        {
            if (!Object.Equals(lc, this.LayoutContent))
            {
                if (this.LayoutContent != null)
                {
                    if (this.LayoutContent is LayoutAnchorable)
                    {
                        this.GetLayoutAnchorable().Hiding -= LayoutAnchorable_Hiding;
                    }
                    // Unsubscribing matters: a stale item's events would reach
                    // LayoutContentSanityCheck with a sender that no longer matches LayoutContent,
                    // and it would throw.
                    this.LayoutContent.Closing -= LayoutContent_Closing;
                    this.LayoutContent.Closed -= LayoutContent_Closed;
                    this.LayoutContent.IsActiveChanged -= LayoutContent_IsActiveChanged;
                    // Releases the shared element from the old item; Show assigns Content to the
                    // new item.
                    this.LayoutContent.Content = null;

                    // Moving the existing IconSource keeps an icon set through SetIcon across the
                    // swap without rebuilding it.
                    ImageSource i = this.LayoutContent.IconSource;
                    this.LayoutContent.IconSource = null;

                    lc.IconSource = i;

                }
                else
                {
                    lc.IconSource = WidgetUtil.GetImageSource(this.Icon);
                }

                // CanAutoHide, CanHide, description and standalone state apply only to
                // anchorables; documents receive CanFloat, ContentId and Title.
                if (lc is LayoutAnchorable)
                {
                    LayoutAnchorable la = lc as LayoutAnchorable;

                    la.CanAutoHide = this.CanAutoHide;
                    la.CanHide = this.CanHide;
                    DockablePaneBehavior.SetDescription(la, this.Description);
                    DockablePaneBehavior.SetIsStandalone(la, this.IsStandalone);
                }

                lc.CanFloat = this.CanFloat;
                // ContentId carries ViewID, which LayoutContent_IsActiveChanged and
                // LayoutContent_Closing pass to ViewActivatedCommand.
                lc.ContentId = this.ViewID;
                lc.Title = this.Title;

                // Assigned before subscribing so that GetLayoutAnchorable returns the new item.
                this.LayoutContent = lc;

                if (this.LayoutContent is LayoutAnchorable)
                {
                    this.GetLayoutAnchorable().Hiding += LayoutAnchorable_Hiding;
                }
                this.LayoutContent.Closing += LayoutContent_Closing;
                this.LayoutContent.Closed += LayoutContent_Closed;
                this.LayoutContent.IsActiveChanged += LayoutContent_IsActiveChanged;
                
            }
        }

        /// <summary>
        /// The handlers are detached before Close, so LayoutContent_Closing and
        /// LayoutContent_Closed do not run for this close and CloseDesktopView is not called.
        /// </summary>
        internal void Dispose()
        {
            if (this.LayoutContent != null)
            {
                this.LayoutContent.Closing -= LayoutContent_Closing;
                this.LayoutContent.Closed -= LayoutContent_Closed;
                this.LayoutContent.IsActiveChanged -= LayoutContent_IsActiveChanged;
                this.LayoutContent.Close();
            }
        }


        /// <summary>
        /// Always gives the view a fresh anchorable and appends it to the given pane. An invisible
        /// start goes through HideSilently, so the Hiding handler reports it as silent.
        /// </summary>
        internal void AddAnchorableToNewPane(LayoutAnchorablePane leftPane, Boolean visible)
        {
            this.SetLayoutContent(new LayoutAnchorable());
            leftPane.Children.Add(this.GetLayoutAnchorable());

            if (!visible)
            {
                this.HideSilently();
            }
        }

        /// <summary>
        /// Always gives the view a fresh document and appends it to the given pane; unlike the
        /// anchorable variant, there is no hidden start.
        /// </summary>
        internal void AddDocumentToNewPane(LayoutDocumentPane pane)
        {
            this.SetLayoutContent(new LayoutDocument());
            pane.Children.Add(this.GetLayoutContent());
        }

        /// <summary>
        /// Only anchorables are shown; documents and an unset item are left unchanged.
        /// </summary>
        internal void Show()
        {
            if (this.LayoutContent is LayoutAnchorable)
            {
                this.GetLayoutAnchorable().Show();
            }
        }

        /// <summary>
        /// Sets ForceSilentClosing for the duration, so the handlers fired by this call report
        /// silently. Anchorables are hidden and stay in the layout, while documents are closed.
        /// </summary>
        public void HideSilently()
        {
            Boolean oldValue = this.ForceSilentClosing;
            this.ForceSilentClosing = true;
            try
            {
                if (this.LayoutContent is LayoutAnchorable)
                {
                    this.GetLayoutAnchorable().Hide(true);
                }
                else if (this.LayoutContent != null)
                {
                    this.LayoutContent.Close();
                }
            }
            finally
            {
                // Restored in finally so that an exception from Hide or Close does not leave every
                // later close silent.
                this.ForceSilentClosing = oldValue;
            }
        }

        /// <summary>
        /// Hides an anchorable only while it belongs to a layout root, does nothing with no item,
        /// and throws for documents.
        /// </summary>
        public void Hide()
        {
            if (this.LayoutContent != null)
            {
                if (this.LayoutContent is LayoutAnchorable)
                {
                    if (this.LayoutContent.Root != null)
                    {
                        this.GetLayoutAnchorable().Hide(true);
                    }
                }
                else
                {
                    throw new Exception("Functionality not available to documents");
                }
            }
        }

        /// <summary>
        /// Does nothing when no item is set or the item is detached from a layout root.
        /// </summary>
        public void Close()
        {
            if (this.LayoutContent != null && this.LayoutContent.Root != null)
            {
                this.LayoutContent.Close();
            }
        }

        /// <summary>
        /// Takes the view out of MainWindowView's view dictionary and detaches the event handlers,
        /// but leaves LayoutContent assigned and does not close it. The Hiding and Closed handlers
        /// call it for temporary views.
        /// </summary>
        public void Remove()
        {
            this.MainWindowView.RemoveViewFromViewDictionary(this);
            
            if (this.LayoutContent != null)
            {
                if (this.LayoutContent is LayoutAnchorable)
                {
                    this.GetLayoutAnchorable().Hiding -= LayoutAnchorable_Hiding;
                }
                this.LayoutContent.Closing -= LayoutContent_Closing;
                this.LayoutContent.Closed -= LayoutContent_Closed;
                this.LayoutContent.IsActiveChanged -= LayoutContent_IsActiveChanged;
            }
        }

        public System.Windows.Controls.Grid GetMainGrid()
        {
            return this.MainGrid;
        }

        public String GetViewContainerTag()
        {
            return this.ViewID;
        }

        /// <summary>
        /// A view that doesn't exists is either currently being created / built
        /// or has been queued for closing by the perspective handler.
        /// 
        /// You can use this method to check for this case when dealing with async stuff
        /// such as the model builder.
        /// </summary>
        public Boolean ViewExists()
        {
            // False when no item is set, when no perspective is current, or when the current
            // perspective does not contain the item.
            return this.LayoutContent != null && this.MainWindowView.PerspectiveHandler.CurrentPerspective != null && this.MainWindowView.PerspectiveHandler.CurrentPerspective.Contains(this.LayoutContent);
        }

        public Boolean IsViewVisible()
        {
            // A contained document always counts as visible; an anchorable also needs IsVisible.
            return this.LayoutContent != null && 
                    this.MainWindowView.PerspectiveHandler.CurrentPerspective.Contains(this.LayoutContent) &&
                    (this.LayoutContent is LayoutDocument || this.GetLayoutAnchorable().IsVisible);
        }

        public Boolean IsViewHidden()
        {
            // No item counts as hidden. Otherwise only a contained anchorable with IsHidden set
            // counts, so a document always gives false.
            return this.LayoutContent == null || 
                    (this.MainWindowView.PerspectiveHandler.CurrentPerspective.Contains(this.LayoutContent) && 
                        (this.LayoutContent is LayoutAnchorable && this.GetLayoutAnchorable().IsHidden));
        }

        /// <summary>
        /// The setters below store the value first and push it to the current item if there is one,
        /// so SetLayoutContent can reapply it to a later item.
        /// </summary>
        public void SetIcon(String image)
        {
            this.Icon = image;

            if (this.LayoutContent != null)
            {
                this.LayoutContent.IconSource = WidgetUtil.GetImageSource(image);
            }
        }

        public void SetTitle(String title)
        {
            this.Title = title;

            if (this.LayoutContent != null)
            {
                this.LayoutContent.Title = title;
            }
        }

        /// <summary>
        /// The description only reaches anchorables; for documents it is stored but not displayed.
        /// </summary>
        public void SetDescription(String description)
        {
            this.Description = description;

            if(this.LayoutContent is LayoutAnchorable)
            {
                DockablePaneBehavior.SetDescription(this.GetLayoutAnchorable(), this.Description);
            }
        }

        /// <summary>
        /// The value is stored before the throw for documents, so a later anchorable still receives
        /// it.
        /// </summary>
        public void SetCanHide(Boolean canHide)
        {
            this.CanHide = canHide;

            if (this.LayoutContent is LayoutAnchorable)
            {
                this.GetLayoutAnchorable().CanHide = canHide;
            }
            else if (this.LayoutContent != null)
            {
                throw new Exception("Functionality not available to documents");
            }
        }

        public void SetBlockingClose(Boolean blockingClose)
        {
            this.blockingClose = blockingClose;
        }

        public void SetDisableCloseWhileBlocked(Boolean disableCloseWhileBlocked)
        {
            this.disableCloseWhileBlocked = disableCloseWhileBlocked;
        }

        public Boolean BlockingClosing()
        {
            return this.blockingClose;
        }

        public Boolean GetCanHide()
        {
            return this.CanHide;
        }
        
        private MainWindow GetMainWindow()
        {
            return this.MainWindowView.mainWindow;
        }


        /// <summary>
        /// Created on first request and reused afterwards.
        /// </summary>
        public CanvasCache GetCanvasCache()
        {
            if (this.canvasCache == null)
            {
                this.canvasCache = new CanvasCache();
            }
            return this.canvasCache;
        }

        /// <summary>
        /// Does nothing without a current perspective. If the view is not in that perspective, it
        /// adopts the item the perspective already holds for ViewID, or reuses or creates its own
        /// item and places it, and then attaches Content. Activation then follows the operation.
        /// </summary>
        public void Show(ShowViewOperation operation)
        {
            if (this.MainWindowView.PerspectiveHandler.CurrentPerspective != null)
            {
                ILayoutPane pane = null;

                // ViewExists is false both when no item is set and when the current perspective
                // lacks the item, so both cases are handled here.
                if (!this.ViewExists())
                {
                    LayoutContent l = this.MainWindowView.PerspectiveHandler.CurrentPerspective.GetLayoutContent(this.ViewID);
                    if (l != null)
                    {
                        if (!object.Equals(l, this.GetLayoutContent()))
                        {
                            this.SetLayoutContent(l);
                        }
                    }
                    else
                    {
                        // The perspective has no item for this ID: the view's own item is reused,
                        // and a new one is created only when none exists, as a document if the
                        // perspective definition marks the ID as such.
                        l = this.GetLayoutContent();
                        if (l == null)
                        {
                            if (this.MainWindowView.PerspectiveHandler.PerspectiveDefinition[this.MainWindowView.PerspectiveHandler.CurrentPerspective.Type].Data.IsDocument(this.ViewID))
                            {
                                l = new LayoutDocument();
                            }
                            else
                            {
                                l = new LayoutAnchorable();
                            }
                            this.SetLayoutContent(l);
                        }


                        // Placement runs only on this branch. When the perspective already held
                        // the item, pane stays null, which the STAY branch uses to detect that
                        // nothing new was placed.
                        pane = this.Place();
                        if (pane == null)
                        {
                            // A null pane means every placement route failed, such as a document
                            // when the layout has no document pane.
                            throw new Exception("Placing of desktop view " + this.ViewID + " failed in Perspective " + this.MainWindowView.GetPerspective().ToString() + ".");
                        }
                    }

                    // Content is attached on both branches, whether the item was adopted or
                    // placed.
                    this.GetLayoutContent().Content = this.Content;
                    this.MainWindowView.PerspectiveHandler.CurrentPerspective.SanityCheckView(this);
                }


                // STAY throws for documents. For anchorables, it acts only when the view was not
                // freshly placed and is currently hidden.
                if (ShowViewOperation.STAY == operation)
                {
                    if (this.LayoutContent is LayoutAnchorable)
                    {
                        // hack to make LayoutAnchorablePane.SelectedContent be set regardless of what Activate does.
                        // the hack remembers SelectedContent on all other LayoutAnchorablePane entries and if a pane changes
                        // we check if what view is now selected in order to activate it.
                        if (pane == null && this.GetLayoutAnchorable().IsHidden)
                        {
                            // Records each anchorable pane's selected ContentId before showing.
                            // Example: if pane P had "a" selected and this hidden view reappears
                            // in P, "a" is activated again afterwards.
                            Dictionary<LayoutAnchorablePane, String> selectionMap = new Dictionary<LayoutAnchorablePane, String>();
                            // The panes are snapshotted with ToArray before Show changes the
                            // layout tree.
                            foreach (LayoutAnchorablePane p in this.LayoutContent.Root.Manager.Layout.Descendents().OfType<LayoutAnchorablePane>().ToArray<LayoutAnchorablePane>())
                            {
                                if (p.SelectedContent != null)
                                {
                                    selectionMap.Add(p, p.SelectedContent.ContentId);
                                }
                            }

                            this.Show();

                            // Only the entry for the pane the view lands in is read back; if that
                            // pane had nothing selected, no view is reactivated.
                            LayoutAnchorablePane parent = this.LayoutContent.Parent as LayoutAnchorablePane;
                            if (parent != null && selectionMap.ContainsKey(parent))
                            {
                                this.MainWindowView.GetStoredView(selectionMap[parent]).Activate(null);
                            }
                        }
                    }
                    else
                    {
                        throw new Exception("Functionality not available to documents");
                    }
                }
                else if (ShowViewOperation.SHOW == operation)
                {
                    // SHOW remembers the active view, shows this one, and then reactivates the
                    // previous view with whatever element has keyboard focus after the show, so
                    // the previous view stays active.
                    DesktopView activeView = this.MainWindowView.getActiveView();
                    this.Show();

                    if (activeView != null)
                    {
                        activeView.Activate(Keyboard.FocusedElement as FrameworkElement);
                    }
                }
                else
                {
                    // Any other operation shows the view and activates it with no specific widget
                    // to focus.
                    this.Show();
                    this.Activate(null);
                }
            }
        }

        /// <summary>
        /// Documents go into the first document pane in the layout and return null if there is
        /// none. Anchorables try SiblingViewsOrHomePanes in order, then the "settings" view's pane,
        /// then the first anchorable pane. The result is null when all of these fail.
        /// </summary>
        internal ILayoutPane Place()
        {
            ILayoutPane pane = null;
            DockingManager dockingManager = this.MainWindowView.PerspectiveHandler.CurrentPerspective.DockingManager;

            if (this.LayoutContent is LayoutDocument)
            {
                IEnumerable<LayoutDocumentPane> docPanes = dockingManager.Layout.Descendents().OfType<LayoutDocumentPane>();
                if (docPanes.Count<LayoutDocumentPane>() > 0)
                {
                    PerspectiveData data = this.MainWindowView.PerspectiveHandler.PerspectiveDefinition[this.MainWindowView.PerspectiveHandler.CurrentPerspective.Type].Data;
                    PerspectiveObjectEditorArea pArea = data.GetContainerOfView(this.ViewID) as PerspectiveObjectEditorArea;
                    
                    if (pArea != null && pArea.SingletonViews.Any(v => this.ViewID == v.ViewTag))
                    {
                        // Singleton views of the editor area are inserted as the first tab; all
                        // other documents are appended.
                        docPanes.First().Children.Insert(0, this.LayoutContent);
                    }
                    else
                    {
                        docPanes.First().Children.Add(this.LayoutContent);
                    }
                    
                    pane = docPanes.First();
                }
            }
            else
            {
                if (SiblingViewsOrHomePanes != null)
                {
                    foreach (String suggestedView in SiblingViewsOrHomePanes)
                    {
                        // The loop keeps running after a pane is found but skips the remaining
                        // entries.
                        if (pane == null)
                        {
                            MineLia.Controls.PerspectiveDefinition.ViewToEditorPaneRelation? result = PerspectiveDefinition.GetViewToEditorPaneRelation(suggestedView);
                            if (result.HasValue)
                            {
                                // LEFT_OF_EDITOR gives before and horizontal, RIGHT_OF_EDITOR
                                // gives after and horizontal, OVER_EDITOR gives before and
                                // vertical, and any other relation gives after and vertical.
                                bool before = (result == MineLia.Controls.PerspectiveDefinition.ViewToEditorPaneRelation.LEFT_OF_EDITOR || result == MineLia.Controls.PerspectiveDefinition.ViewToEditorPaneRelation.OVER_EDITOR);
                                bool horizontal = (result == MineLia.Controls.PerspectiveDefinition.ViewToEditorPaneRelation.LEFT_OF_EDITOR || result == MineLia.Controls.PerspectiveDefinition.ViewToEditorPaneRelation.RIGHT_OF_EDITOR);
                                pane = putAnchorableNextToDocumentPane(before, horizontal, dockingManager);
                            }
                            else
                            {
                                // An entry without an editor relation is treated as a view ID
                                // whose pane is joined only if that view is visible.
                                pane = PlaceAnchorableByOrIn(suggestedView, dockingManager);
                            }
                        }

                    }
                }

                if (pane == null)
                {
                    pane = PlaceAnchorableByOrIn("settings", dockingManager);
                    if (pane == null)
                    {
                        IEnumerable<LayoutAnchorablePane> anchorPanes = dockingManager.Layout.Descendents().OfType<LayoutAnchorablePane>();
                        if (anchorPanes.Count<LayoutAnchorablePane>() > 0)
                        {
                            pane = anchorPanes.First();
                            // Last resort: the view is appended to the first anchorable pane
                            // found, whatever its visibility.
                            anchorPanes.First().Children.Add(this.GetLayoutAnchorable());
                        }
                    }
                }
            }

            return pane;
        }

        /// <summary>
        /// Climbs from the first document pane to the element c that sits directly inside a
        /// LayoutPanel. If that panel's orientation differs from the one requested, c is wrapped in
        /// a new panel. The view then joins the neighbouring anchorable pane on the requested side,
        /// or a new pane inserted there, and null is returned when no document pane exists.
        /// </summary>
        private ILayoutPane putAnchorableNextToDocumentPane(Boolean before, Boolean horizontal, DockingManager dockingManager)
        {
            ILayoutPane desiredPane = null;

            IEnumerable<LayoutDocumentPane> docPanes = dockingManager.Layout.Descendents().OfType<LayoutDocumentPane>();
            if (docPanes.Count<LayoutDocumentPane>() > 0)
            {
                ILayoutPanelElement c = docPanes.First();
                // Stops at the first ancestor that is a LayoutPanel, so c is always that panel's
                // direct child.
                while (c.Parent != null && !(c.Parent is LayoutPanel))
                {
                    c = c.Parent as ILayoutPanelElement;
                }
                LayoutPanel panel = c.Parent as LayoutPanel;

                // Example: for horizontal=true in a vertical panel, c is wrapped in a new
                // horizontal panel that takes c's old slot and its dock size.
                if (horizontal != (panel.Orientation == System.Windows.Controls.Orientation.Horizontal))
                {
                    LayoutPanel newPanel = new LayoutPanel();
                    newPanel.DockHeight = panel.DockHeight;
                    newPanel.DockWidth = panel.DockWidth;
                    newPanel.Orientation = horizontal ? System.Windows.Controls.Orientation.Horizontal : System.Windows.Controls.Orientation.Vertical;
                    // The index is read before c moves into newPanel, so the wrapper lands in the
                    // slot c occupied.
                    int index = panel.IndexOfChild(c);
                    newPanel.Children.Add(c);
                    panel.InsertChildAt(index, newPanel);
                    panel = newPanel;
                }

                int i = panel.IndexOfChild(c);
                LayoutAnchorablePane p = null;

                // Example: with c at index 2 and before=true, o is 1; the pane there is reused
                // only if it is a LayoutAnchorablePane.
                int o = i + (before ? (-1) : 1);
                if (o >= 0 && o < panel.ChildrenCount && panel.Children[o] is LayoutAnchorablePane)
                {
                    p = panel.Children[o] as LayoutAnchorablePane;
                }
                
                if (p == null)
                {
                    p = new LayoutAnchorablePane();
                    PerspectiveDefinition pDef = this.MainWindowView.PerspectiveHandler.PerspectiveDefinition[this.MainWindowView.PerspectiveHandler.CurrentPerspective.Type];
                    // The first temporary-view key that is a prefix of ViewID sizes the new pane.
                    // A positive AbsoluteSize gives a fixed pixel length, otherwise RelativeSize
                    // is used as a star weight, applied as width when horizontal and height when
                    // vertical. Without a match, the pane keeps its default size.
                    foreach (String viewId in pDef.TemporaryViews.Keys)
                    {
                        if (this.ViewID.StartsWith(viewId))
                        {
                            AbstractPerspectiveObjectGroup aGroup = pDef.Data.GetContainerOfView(viewId);

                            GridLength gridLength = aGroup.AbsoluteSize > 0 ? new GridLength((double)aGroup.AbsoluteSize) : new GridLength(aGroup.RelativeSize, GridUnitType.Star);
                            if (horizontal)
                            {
                                p.DockWidth = gridLength;
                            }
                            else
                            {
                                p.DockHeight = gridLength;
                            }
                            break;
                        }
                    }

                    // Inserting at i pushes c to i+1, leaving the new pane left of or above c; i+1
                    // puts it right of or below c.
                    panel.InsertChildAt(before ? i : i + 1, p);
                }

                p.Children.Add(this.LayoutContent as LayoutAnchorable);
                desiredPane = p;
            }
            
            return desiredPane;
        }

        /// <summary>
        /// Joins the pane of the stored view named viewOrPane only when that view exists and is
        /// visible; otherwise it returns null so Place tries its next candidate.
        /// </summary>
        private ILayoutPane PlaceAnchorableByOrIn(String viewOrPane, DockingManager dockingManager)
        {
            DesktopView view = this.MainWindowView.GetStoredView(viewOrPane);
            if(view != null)
            {

                LayoutAnchorable thisAnchorable = this.GetLayoutAnchorable();
                LayoutAnchorable otherAnchorable = view.GetLayoutAnchorable();
                if (view.IsViewVisible())
                {
                    return PutAnchorableNextTo(thisAnchorable, otherAnchorable); 
                }
            }

            return null;
        }

        /// <summary>
        /// If the target is auto-hidden, it is docked for the moment so that its Parent is an
        /// anchorable pane. The new anchorable is added there, the target is returned to auto-hide,
        /// and that pane is returned.
        /// </summary>
        public static LayoutAnchorablePane PutAnchorableNextTo(LayoutAnchorable layoutAnchorableToPlace, LayoutAnchorable layoutAnchorableToPutNextTo)
        {
            bool hiddenByKeepDesktopViews = false;
            if (layoutAnchorableToPutNextTo.IsAutoHidden)
            {
                hiddenByKeepDesktopViews = true;
                layoutAnchorableToPutNextTo.ToggleAutoHide();
            }

            LayoutAnchorablePane container = layoutAnchorableToPutNextTo.Parent as LayoutAnchorablePane;
            container.Children.Add(layoutAnchorableToPlace);

            if (hiddenByKeepDesktopViews)
            {
                layoutAnchorableToPutNextTo.ToggleAutoHide();
            }

            return container;
        }

        /// <summary>
        /// Null for documents, for an unset item, or when the item's parent is not an anchorable
        /// pane.
        /// </summary>
        internal LayoutAnchorablePane getParentLayoutAnchorablePane()
        {
            if (this.LayoutContent != null)
            {
                ILayoutElement pane = this.LayoutContent.Parent;
                if (pane != null && pane is LayoutAnchorablePane)
                {
                    return pane as LayoutAnchorablePane;
                }
            }
            return null;
        }

        public void Activate(ShowViewOperation operation, FrameworkElement control)
        {
            /*
             * STAY will stay in the same desktop view regardless of what is being activated
             * SHOW will activate the new desktop view if the current desktop viw is in same pane, else stay
             * GAIN will always activate the new desktop view
             */

            if (this.LayoutContent != null)
            {
                // STAY makes this overload do nothing at all.
                if (operation != ShowViewOperation.STAY)
                {
                    // hack to make desktop views not activate their windows
                    if (!this.MainWindowView.IsActive && App.DesktopApplication.WindowManager.Count > 1)
                    {
                        foreach (MainWindow m in App.DesktopApplication.WindowManager)
                        {
                            if (((MainWindowView)m.MainView).IsActive)
                            {
                                return;
                            }
                        }
                    }

                    DesktopView desktopView = null;
                    FrameworkElement focusedElement = null;
                    if (operation != ShowViewOperation.GAIN)
                    {
                        LayoutAnchorablePane desktopPane = this.getParentLayoutAnchorablePane();

                        desktopView = this.MainWindowView.getActiveView();
                        focusedElement = Keyboard.FocusedElement as FrameworkElement;
                        // A previously active view in the same anchorable pane is not restored,
                        // because only one tab of a pane can be shown; views in other panes are
                        // reactivated afterwards.
                        if (desktopView != null && desktopPane != null && desktopPane.Children.Contains(desktopView.LayoutContent))
                        {
                            desktopView = null;
                        }
                    }
                    // Only GAIN sets gainFocus, which LayoutContent_IsActiveChanged reads to move
                    // keyboard focus when the activation arrives and then resets.
                    this.gainFocus = ShowViewOperation.GAIN == operation;
                    try
                    {
                        this.Activate(control);
                    }
                    finally
                    {
                        // Runs in finally, so the earlier view is reactivated even if activating
                        // this one throws.
                        if (desktopView != null)
                        {
                            desktopView.Activate(focusedElement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hand-off fields between Activate and LayoutContent_IsActiveChanged; the handler clears
        /// both each time it runs.
        /// </summary>
        Boolean gainFocus = false;
        FrameworkElement WidgetToFocus = null;

        /// <summary>
        /// An auto-hidden anchorable is docked first. An inactive item gets the widget stored and
        /// IsActive set, leaving focus to the change handler. An item that is already active raises
        /// no change, so the widget is focused directly and gainFocus is cleared.
        /// </summary>
        public void Activate(FrameworkElement widgetToFocus)
        {
            if (this.LayoutContent != null)
            {
                if (this.LayoutContent is LayoutAnchorable)
                {
                    LayoutAnchorable la = this.GetLayoutAnchorable();
                    if (la.IsAutoHidden)
                    {
                        la.ToggleAutoHide();
                    }
                }

                
                if (!this.LayoutContent.IsActive)
                {
                    this.WidgetToFocus = widgetToFocus;
                    this.LayoutContent.IsActive = true;
                }
                else
                {
                    if (widgetToFocus != null)
                    {
                        this.MainWindowView.mainWindow.SetFocus(widgetToFocus);
                        this.gainFocus = false;
                    }
                }

                // The help view registers itself with HelpManager under the current perspective
                // type on every activation.
                if(this.ViewID.Equals("helpview"))
                {
                    Perspective currentPerspective = this.MainWindowView.PerspectiveHandler.CurrentPerspective;
                    if (currentPerspective != null)
                    {
                        this.MainWindowView.mainWindow.HelpManager.AddHelpView(currentPerspective.Type, this);
                    }
                }
            }
        }

        /// <summary>
        /// Throws when this object is not the stored view for its ViewID, or when the event's
        /// sender is not the current item. This catches handlers still attached to outdated items
        /// or views.
        /// </summary>
        private void LayoutContentSanityCheck(LayoutContent lc)
        {
            if (!Object.Equals(this, this.MainWindowView.GetStoredView(this.ViewID)))
            {
                throw new Exception("A DesktopView " + this.ViewID + " not in views collection listened to event.");
            }

            if (lc == null || !lc.Equals(this.LayoutContent))
            {
                throw new Exception("Wrong LayoutContent in DesktopView " + this.ViewID + " that listened to event.");
            }
        }

        /// <summary>
        /// Never cancels the hide. Temporary views are removed from the view dictionary first, the
        /// help view clears the showing flag, and the main window is then told to close the view.
        /// </summary>
        private void LayoutAnchorable_Hiding(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.LayoutContentSanityCheck(sender as LayoutAnchorable);

            if (this.IsTemporary)
            {
                this.Remove();
            }

            if (this.ViewID.Equals("helpview"))
            {
                this.MainWindowView.mainWindow.HelpManager.IsShowingHelpView = false;
            }

            // Example: a non-optional, non-temporary view gives silent true; a temporary view
            // gives false unless ForceSilentClosing is set.
            Boolean silent = this.ForceSilentClosing || (!this.IsOptional && !this.IsTemporary);
            this.MainWindowView.mainWindow.CloseDesktopView(this, silent);
        }

        /// <summary>
        /// Reports the close the same way as hiding. Documents additionally lose their handlers and
        /// their item, so the next Show fetches or creates a new one; anchorables keep theirs.
        /// </summary>
        private void LayoutContent_Closed(object sender, EventArgs e)
        {
            this.LayoutContentSanityCheck(sender as LayoutContent);

            if (this.IsTemporary)
            {
                this.Remove();
            }

            Boolean silent = this.ForceSilentClosing || (!this.IsOptional && !this.IsTemporary);
            this.MainWindowView.mainWindow.CloseDesktopView(this, silent);

            // only documents die (removed by perspective)
            if (this.LayoutContent is LayoutDocument)
            {
                // For temporary documents, Remove has already detached these handlers, and
                // removing an absent handler is a no-op.
                this.LayoutContent.Closing -= LayoutContent_Closing;
                this.LayoutContent.Closed -= LayoutContent_Closed;
                this.LayoutContent.IsActiveChanged -= LayoutContent_IsActiveChanged;
                this.LayoutContent = null;
            }
        }
        
        // hack to make choose tag activate editor
        private void LayoutContent_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The cancellation comes before the sanity check, so a blocked window keeps the item
            // open without validating the sender.
            if (this.disableCloseWhileBlocked && this.GetMainWindow().IsBlocked())
            {
                e.Cancel = true;
                return;
            }

            this.LayoutContentSanityCheck(sender as LayoutContent);

            // A silent close leaves HelpManager's showing flag untouched.
            if (!this.ForceSilentClosing && this.ViewID.Equals("helpview"))
            {
                this.MainWindowView.mainWindow.HelpManager.IsShowingHelpView = false;
            }

            if (this.LayoutContent is LayoutDocument)
            {
                if (this.LayoutContent.IsActive)
                {
                    // Example: a group holds pane A with only this document and pane B with
                    // document x selected; closing this document runs ViewActivatedCommand for x,
                    // unless the window is force-closing.
                    if (this.LayoutContent.Parent.ChildrenCount == 1)
                    {

                        if (this.LayoutContent.Parent.Parent is LayoutDocumentPaneGroup)
                        {
                            LayoutDocumentPaneGroup group = this.LayoutContent.Parent.Parent as LayoutDocumentPaneGroup;

                            if (group.ChildrenCount > 1)
                            {
                                IEnumerable<LayoutDocument> docs = (from v in @group.Descendents().OfType<LayoutDocument>() select v);
                                // Documents in this document's own pane are excluded, so the
                                // choice falls on another pane's selected tab.
                                LayoutDocument desiredDocument = (from v in docs where v.IsSelected && !this.LayoutContent.Parent.Equals(v.Parent) select v).FirstOrDefault<LayoutDocument>();

                                if (desiredDocument != null && !this.MainWindowView.IsForceClosing)
                                {
                                    this.MainWindowView.mainWindow.CommandManager.Run(new ViewActivatedCommand(this.MainWindowView.mainWindow, desiredDocument.ContentId, true));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ignored when there is no current perspective or when activation commands are suspended.
        /// On activation it handles focus and context help. In both directions it runs
        /// ViewActivatedCommand with the current IsActive state, unless the window is
        /// force-closing.
        /// </summary>
        private void LayoutContent_IsActiveChanged(object sender, EventArgs e)
        {
            if (this.MainWindowView.PerspectiveHandler.CurrentPerspective != null)
            {
                if (!this.MainWindowView.PerspectiveHandler.CurrentPerspective.SuspendActivationCommand)
                {
                    this.LayoutContentSanityCheck(sender as LayoutContent);

                    bool isActive = this.LayoutContent.IsActive;
                    if (isActive)
                    {
                        if (this.LayoutContent is LayoutDocument)
                        {
                            // Activating a document triggers TriggerFocusLost(false) on the main
                            // window before any focus is moved.
                            this.MainWindowView.mainWindow.TriggerFocusLost(false);
                        }

                        // Focus moves only on GAIN activations, either to the widget passed to
                        // Activate or, if none was given, to MainGrid.
                        if (gainFocus)
                        {
                            if (this.WidgetToFocus != null)
                            {
                                this.MainWindowView.mainWindow.SetFocus(WidgetToFocus);
                            }
                            else
                            {
                                this.SetFocus();
                            }
                        }

                        //hack in order to avoid endless show/activate loop
                        if (!this.MainWindowView.IsForceClosing && !SystemUtil.IsCadDesktop)
                        {
                            // Context help is refreshed only while the help view is showing, this
                            // view is neither "helpview" nor "canvasview", and the active view's
                            // ID does not start with "application_editor_view".
                            if (this.MainWindowView.mainWindow.HelpManager.IsShowingHelpView && !"helpview".Equals(this.ViewID) && !"canvasview".Equals(this.ViewID) && !this.MainWindowView.GetActiveView().StartsWith("application_editor_view"))
                            {
                                this.MainWindowView.mainWindow.HelpManager.UpdateContextHelpOnFocusChange();
                            }
                        }
                    }

                    if (!this.MainWindowView.IsForceClosing)
                    {
                        this.MainWindowView.mainWindow.CommandManager.Run(new ViewActivatedCommand(this.MainWindowView.mainWindow, this.LayoutContent.ContentId, this.LayoutContent.IsActive));
                    }
                }
            }
            // Cleared after every event, including skipped ones, so stale focus intent cannot
            // apply to a later activation.
            WidgetToFocus = null;
            gainFocus = false;
        }

        /// <summary>
        /// Here for textcontrol canvas freeze hack
        /// </summary>
        public void Connect(System.Windows.Controls.Grid grid)
        {
        }

        public void SetFocus()
        {
            this.SetFocus(false);
        }

        /// <summary>
        /// The false path goes through mainWindow.SetFocus and the true path through
        /// mainWindow.ForceFocus, both aimed at MainGrid.
        /// </summary>
        public void SetFocus(Boolean forceFocusToTopGrid)
        {
            if (!forceFocusToTopGrid)
            {
                this.MainWindowView.mainWindow.SetFocus(this.MainGrid);
            }
            else
            {
                this.MainWindowView.mainWindow.ForceFocus(this.MainGrid);
            }
        }
    }
}
