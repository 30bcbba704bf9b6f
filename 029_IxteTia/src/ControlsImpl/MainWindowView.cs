/*
 * Hosts one application window's content inside a ribbon window. The constructor wires up the
 * ribbon, perspectives, status bar and keyboard shortcuts, and a one-time load handler then runs
 * the initial perspective and post-initialize commands. Docked panes are DesktopViews kept in a
 * dictionary keyed by view ID, which the grid getters, the shortcut lookup and disposal all read.
 * Key presses pass through the window key handlers, which resolve a KeyboardAccelerator from an
 * override table or from a table read from a per-window-type XML file, and forward it as a command
 * to the window's command manager. OnClosing cancels a close and sends a command instead, while
 * ForceClose and CloseDesktopWindow do the actual teardown.
 */
namespace IxteTia.ControlsImpl {
    using Rennetor.Util;
    using Rennetor.Command;
    using Rennetor.Communication;
    using IxteTia.Bridge;
    using IxteTia.Controls;
    using Xceed.Wpf.AvalonDock.Controls;
    using Xceed.Wpf.AvalonDock.Layout;
    using Xceed.Wpf.AvalonDock;
    using MineLia.Util;
    using Rennetor.NData;
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.ComponentModel;
    using System;
    using System.Xml;
    using Screen=System.Windows.Forms.Screen;
    using SendKeys=System.Windows.Forms.SendKeys;
    using Drawing=System.Drawing;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Interop;
    using System.Windows.Threading;
    using MineLia;
    using System.Windows.Media.Effects;
    using System.Windows.Input;
    using System.Windows.Documents;
    using System.Windows.Documents.Serialization;
    using System.Windows.Ink;
    using System.Windows.Controls;
    using System.Windows.Controls.Ribbon;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Animation;
    using System.Windows.Media.TextFormatting;
    using System.Windows.Shell;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;


    public partial class MainWindowView : UserControl, IMainWindowView {
        /// <summary>
        /// The application-level window this view belongs to; its command manager receives every
        /// command this class sends.
        /// </summary>
        internal MainWindow mainWindow;
        /// <summary>
        /// Set by OnClosed and CloseDesktopWindow and read through IsClosed.
        /// </summary>
        private bool isClosed = false;
        /// <summary>
        /// Kept in a field so DockManagerGridLoaded can remove the same delegate it was attached
        /// with, which makes the load work run only once.
        /// </summary>
        private RoutedEventHandler dockManagerGridLoadedHandler;
        /// <summary>
        /// True after Left Alt was pressed on its own, so that releasing it opens the ribbon key
        /// tips. Any resolved shortcut clears it, so Alt key combinations don't open the key tips.
        /// </summary>
        private bool registeredAltDown = false;

        /// <summary>
        /// Defaults to null. SetTitle writes it and then copies the result onto the containing
        /// window's title.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(MainWindowView), new UIPropertyMetadata(null));

        public string Title {
            get { return (string) GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// The ribbon window whose WindowStack holds this view; in shared single-window mode this
        /// is the primary window's ribbon window.
        /// </summary>
        public MainRibbonWindow ContainingWindow { get; private set; }

        public ExternalBridge ExternalBridge { get; private set; }

        public RibbonManager RibbonManager { get; set; }

        public IxteTia.ControlsImpl.StatusBar StatusBar { get; protected set; }

        internal bool IsForceClosing { get; private set; }

        internal bool IsAboutToClose { get; set; }

        /// <summary>
        /// Checks only the containing ribbon window, which must be visible and activated; this
        /// view's own Visibility is not part of the test.
        /// </summary>
        public bool IsActive { get { return (ContainingWindow.Visibility==Visibility.Visible) && ContainingWindow.IsActive; } }

        internal PerspectiveHandler PerspectiveHandler { get; set; }

        /// <summary>
        /// Builds a view together with the window that hosts it. Sharing happens only when it is
        /// requested and the application runs in SINGLE window mode. The view is then added,
        /// collapsed and with the primary view's title, to the stack of the first window whose
        /// ribbon window is primary. Otherwise a new MainRibbonWindow is created and the view
        /// becomes its stack child. SetVisible and PostApplicationStartup show the view later.
        /// </summary>
        public static MainWindowView CreateMainWindowView(MainWindow mainWindow, bool shareWithPrimary) {
            if (shareWithPrimary && App.DesktopApplication.WindowMode == ApplicationWindowMode.SINGLE) {
                MainRibbonWindow ribbonWindow = null;
                MainWindowView primaryMainWindowView = null;
                // The loop stops at the first window whose view sits in the primary ribbon window;
                // that view supplies both the host window and the title.
                foreach (MainWindow window in App.DesktopApplication.WindowManager) {
                    if (window.MainView != null && ((MainWindowView) window.MainView).ContainingWindow.IsPrimary) {
                        primaryMainWindowView = (MainWindowView) window.MainView;
                        ribbonWindow = primaryMainWindowView.ContainingWindow;
                        break;
                    }
                }
                MainWindowView mainView = new MainWindowView(mainWindow, ribbonWindow);
                mainView.Title = primaryMainWindowView.Title;
                // Starts collapsed so it does not appear over the view the shared window is
                // already showing.
                mainView.Visibility = Visibility.Collapsed;
                ribbonWindow.WindowStack.Children.Add(mainView);
                return mainView;
            } else {
                MainRibbonWindow newRibbonWindow = new MainRibbonWindow();
                MainWindowView mainView = new MainWindowView(mainWindow, newRibbonWindow);
                newRibbonWindow.WindowStack.Children.Add(mainView);
                return mainView;
            }
        }

        /// <summary>
        /// DesktopViews of this window keyed by ViewID. SetStoredView replaces an entry that has
        /// the same ID, and GetStoredView returns null for an ID that is not present.
        /// </summary>
        private Dictionary<string,DesktopView> views = new Dictionary<string,DesktopView>();
        /// <summary>
        /// Shortcuts from the keys XML file, grouped by the KeyStroke's KeyValue. Each list keeps
        /// file order, and GetKeyboardAccelerator returns the first entry that fits the event.
        /// </summary>
        private Dictionary<int,List<KeyboardAccelerator>> keyboardAccelerators = new Dictionary<int,List<KeyboardAccelerator>>();
        /// <summary>
        /// Replacement shortcuts set by SetOverrideKeyboardAccelerators. When a key value has an
        /// entry here, the regular table above is not consulted for that key.
        /// </summary>
        private Dictionary<int,List<KeyboardAccelerator>> overrideAccelerators = new Dictionary<int,List<KeyboardAccelerator>>();
        /// <summary>
        /// Starts empty and is overwritten by each SetOverrideKeyboardAccelerators call.
        /// </summary>
        private string overrideAcceleratorsViewTag = "";
        
        /// <summary>
        /// Private, so views are created only through CreateMainWindowView, which picks the host
        /// window and adds the view to its stack.
        /// </summary>
        private MainWindowView(MainWindow mainWindow, MainRibbonWindow ribbonWindow) : base() {
            this.mainWindow = mainWindow;
            ContainingWindow = ribbonWindow;
            InitializeComponent();

            // Application clients get a different 32-pixel window icon; otherwise the icon is left
            // unchanged.
            if( Rennetor.Util.SystemUtil.IsApplicationClient() ) {
                SetIcon( "rennetor_server_32.png" );
            }


            ExternalBridge = new ExternalBridge ();

            // RibbonManager needs this view and the Ribbon element created by InitializeComponent,
            // so it is built after that call.
            RibbonManager = new RibbonManager(mainWindow, this, Ribbon);

            // the order of initialization below is important!
            PerspectiveHandler = new PerspectiveHandler(mainWindow, this);
            // The loaded handler calls into both RibbonManager and PerspectiveHandler, so both
            // must exist before it is attached.
            dockManagerGridLoadedHandler = new RoutedEventHandler(DockManagerGridLoaded);
            DockingManagerGrid.Loaded += dockManagerGridLoadedHandler;
            // end of special order

            StatusBar = new IxteTia.ControlsImpl.StatusBar(this, mainWindow);
            // Reads the keys XML file synchronously; if XmlReader cannot open or parse it, the
            // exception stops construction here.
            ReadAccelerators();

            // Get the transform to device units.
            Matrix m;
            // A temporary HwndSource provides the composition target's device transform. M11 is
            // the horizontal scale from device-independent units to pixels, for example 1.5 at 144
            // DPI, and it becomes the icon size modifier. The using block releases the window
            // handle straight away.
            using(HwndSource s=new HwndSource(new HwndSourceParameters())) {
                m=s.CompositionTarget.TransformToDevice;
            }
            ControlsUtil.IconSizeModifier = m.M11;
            
            // Only a canvas view that is already stored at this point gets the focus hook; a
            // canvas view stored later does not.
            DesktopView view=GetStoredView("canvasview");
            if(view!=null) {
                view.MainGrid.GotFocus+=new RoutedEventHandler(CanvasGotFocus);
            }
        }
        
        #region Public Class Interface
        /// <summary>
        /// When the canvas view's grid takes focus, the element named "main" inside it, treated as
        /// a Canvas3D, receives keyboard focus so that keys reach the 3D canvas. If no such element
        /// is found, nothing happens.
        /// </summary>
        private void CanvasGotFocus(object sender, RoutedEventArgs e) {
            CsCustom.Canvas3D c=(CsCustom.Canvas3D)GetStoredView("canvasview").MainGrid.FindName("main");
            if(c!=null) {
                c.SetKeyboardFocus();
            }
        }

        /// <summary>
        /// Activating a window does not restore it from minimized, so a successful activation of a
        /// minimized window also sets it back to Normal. A failed Activate leaves the window state
        /// as it was.
        /// </summary>
        public bool Activate() {
            bool success = ContainingWindow.Activate();
            if(success && ContainingWindow.WindowState == WindowState.Minimized) {
                ContainingWindow.WindowState = WindowState.Normal;
            }
            return success;
        }

        public Window GetOwner() {
            return ContainingWindow;
        }
        
        public bool IsClosed() {
            return this.isClosed;
        }
        
        /// <summary>
        /// A hidden view is never topmost. Otherwise the view counts as topmost if its ribbon
        /// window is active, or if any floating pane window of the current perspective's docking
        /// manager is active, so focus in a torn-off pane also counts.
        /// </summary>
        public bool IsTopmost() {
            if (!GetVisible()) {
                return false;
            }
            if (ContainingWindow.IsActive) {
                return true;
            }
            if (this.PerspectiveHandler.CurrentPerspective != null) {
                foreach (LayoutFloatingWindowControl floating in this.PerspectiveHandler.CurrentPerspective.DockingManager.FloatingWindows) {
                    if (floating.IsActive) {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool GetVisible() {
            return this.Visibility==Visibility.Visible;
        }

        /// <summary>
        /// The order matters. The layout is saved while the view is still loaded and shown,
        /// floating windows are hidden before the main view changes, and they are shown again after
        /// it. In SINGLE mode only this view collapses inside the shared window; in MULTIPLE mode
        /// the whole ribbon window is hidden or shown.
        /// </summary>
        public void SetVisible(bool visible) {
            if (this.IsLoaded && !visible) {
                this.PerspectiveHandler.SaveDesktopLayout();
            }
            if(!visible) {
                this.PerspectiveHandler.SetFloatingWindowVisibility(visible);
            }
            switch(App.DesktopApplication.WindowMode) {
                case ApplicationWindowMode.SINGLE:
                    if (visible) {
                        this.Visibility = Visibility.Visible;
                    } else {
                        this.Visibility = Visibility.Collapsed;
                    }
                    break;
                case ApplicationWindowMode.MULTIPLE:
                    if (visible) {
                        ContainingWindow.Show();
                    } else {
                        ContainingWindow.Hide();
                    }
                    break;
            }
            if(visible) {
                this.PerspectiveHandler.SetFloatingWindowVisibility(visible);
            }
        }

        /// <summary>
        /// The current desktop size is stored before the state and size change. Afterwards the
        /// perspective handler is set to STORE for the next layout load.
        /// </summary>
        public void SetWindowStateAndSize(WindowState state, double width, double height, bool exactSize) {
            this.PerspectiveHandler.StoreDesktopSize();
            ContainingWindow.WindowState = state;
            setWindowSize(width, height, exactSize);
            this.PerspectiveHandler.IgnoreDeskopSizeOnLoad = PerspectiveHandler.DesktopSizeLoad.STORE;
        }

        /// <summary>
        /// Sizes the window relative to the topmost application window. That window's left or top
        /// edge is copied when a width or height is given, and the screen under it supplies the
        /// limits. A negative width or height leaves that dimension unchanged. Without exactSize
        /// the values are treated as inner sizes, and frame, caption and ribbon or menu heights are
        /// added. Finally the window is moved so it does not run past the screen's right or bottom
        /// edge.
        /// </summary>
        private void setWindowSize(double width, double height, bool exactSize) {
            MainWindow win=App.DesktopApplication.WindowManager.GetTopMostWindow();
            MainWindowView view=(MainWindowView)win.MainView;
            Size maxSize=view.getMaximizedSize();
            Point topLeft=view.getTopLeftPoint();
            if(width>=0) {
                ContainingWindow.Left=view.ContainingWindow.Left;
                if(!exactSize) {
                    // Adds the left and right resize frames; for example 800 + 2*4 = 808 when each
                    // vertical frame is 4 units wide.
                    width+=2.0*SystemParameters.ResizeFrameVerticalBorderWidth;
                }
                // The width is capped at the working-area width of that screen.
                ContainingWindow.Width=Math.Min(width,maxSize.Width);
            }
            // Worked example: a screen at X 0 with working width 1920, Left 1000 and Width 1200
            // give a right edge of 2200, so Left becomes 0 + max(0, 1920 - 1200) = 720.
            if(ContainingWindow.Left+ContainingWindow.Width>topLeft.X+(double)maxSize.Width) {
                ContainingWindow.Left=topLeft.X+Math.Max(0,(double)maxSize.Width-ContainingWindow.Width);
            }
            if(height>=0) {
                ContainingWindow.Top=view.ContainingWindow.Top;
                if(!exactSize) {
                    // Adds the top and bottom frames plus the caption bar.
                    height+=2.0*SystemParameters.ResizeFrameHorizontalBorderHeight+SystemParameters.WindowCaptionHeight;
                    // Before the window is loaded its elements have no ActualHeight yet, so the
                    // chrome heights are added later by adjustHeightOnLoad.
                    if(ContainingWindow.IsLoaded) {
                        // With the ribbon minimized, the menu and toolbar grid height is added
                        // instead of the ribbon's.
                        if(Ribbon.IsMinimized) {
                            height+=StatusBarGrid.ActualHeight+MenuToolbarGrid.ActualHeight;
                        } else {
                            height+=StatusBarGrid.ActualHeight+Ribbon.ActualHeight;
                        }
                    } else {
                        ContainingWindow.Loaded+=new RoutedEventHandler(adjustHeightOnLoad);
                    }
                }
                ContainingWindow.Height=Math.Min(height,maxSize.Height);
            }
            if(ContainingWindow.Top+ContainingWindow.Height>topLeft.Y+(double)maxSize.Height) {
                ContainingWindow.Top=topLeft.Y+Math.Max(0,(double)maxSize.Height-ContainingWindow.Height);
            }
            // The size is reported as whole units, truncated by the int casts, so 808.6 becomes
            // 808. This happens when a height was set, or when a width was set on a loaded window.
            if((ContainingWindow.IsLoaded && width>=0)||height>=0) {
                mainWindow.CommandManager.Run(new WindowSizeCommand(mainWindow,(int)ContainingWindow.Width,(int)ContainingWindow.Height));
            }
        }

        /// <summary>
        /// Uses the screen's full bounds, while getMaximizedSize uses the working area, so
        /// setWindowSize combines the full-screen origin with the usable size.
        /// </summary>
        internal Point getTopLeftPoint() {
            Screen loc=getScreen();
            Drawing.Rectangle bounds=loc.Bounds;
            return new Point(bounds.X,(double)loc.Bounds.Y);
        }

        internal Size getMaximizedSize() {
            Screen loc=getScreen();
            Drawing.Rectangle area=loc.WorkingArea;
            return new Size(area.Width,(double)loc.WorkingArea.Height);
        }

        /// <summary>
        /// Picks the first screen whose bounds contain the window's top-left corner. For example,
        /// with screens spanning X 0–1919 and 1920–3839, Left 2000 selects the second screen. A
        /// corner outside every screen falls back to the primary screen.
        /// </summary>
        internal Screen getScreen() {
            foreach(Screen screen in Screen.AllScreens) {
                if(screen.Bounds.X<=ContainingWindow.Left && screen.Bounds.X+screen.Bounds.Width>ContainingWindow.Left) {
                    if(screen.Bounds.Y<=ContainingWindow.Top && screen.Bounds.Y+screen.Bounds.Height>ContainingWindow.Top) {
                        return screen;
                    }
                }
            }
            return Screen.PrimaryScreen;
        }

        /// <summary>
        /// Runs once, because it unsubscribes first; a new delegate for the same method and target
        /// compares equal, so the removal works. It adds the now-known status bar and ribbon or
        /// menu heights to the height already applied. It then calls setWindowSize again with width
        /// -1 and exactSize true, so the width is kept and nothing is added twice.
        /// </summary>
        private void adjustHeightOnLoad(Object sender, RoutedEventArgs e) {
            ContainingWindow.Loaded-=new RoutedEventHandler(adjustHeightOnLoad);
            double h=ContainingWindow.Height;
            if(Ribbon.IsMinimized) {
                h+=StatusBarGrid.ActualHeight+MenuToolbarGrid.ActualHeight;
            } else {
                h+=StatusBarGrid.ActualHeight+Ribbon.ActualHeight;
            }
            setWindowSize(-1,h,true);
        }

        public double GetWidth() {
            return ContainingWindow.ActualWidth;
        }

        public double GetHeight() {
            return ContainingWindow.ActualHeight;
        }

        public WindowState GetWindowState() {
            return ContainingWindow.WindowState;
        }

        public object FindResource(string resourceKey) {
            return base.FindResource(resourceKey);
        }

        public object TryFindResource(string resourceKey) {
            return base.TryFindResource(resourceKey);
        }

        public Dispatcher GetDispatcher() {
            return this.Dispatcher;
        }

        /// <summary>
        /// These grid getters read MainGrid from the stored view directly, so they expect a view to
        /// be registered under that ID.
        /// </summary>
        public Grid GetFullWindowGrid() {
            return GetStoredView("fullwindow").MainGrid;
        }
        
        /// <summary>
        /// Uses the modeltree view, or the application builder model tree when that one is missing.
        /// </summary>
        public Grid GetModelBuilderGrid() {
            return GetModelTreeView().MainGrid;
        }

        /// <summary>
        /// Reads the same "progress" view as GetProgressGrid.
        /// </summary>
        public Grid GetResultsTableGrid() {
            return GetStoredView("progress").MainGrid;
        }

        public Grid GetSelectListGrid() {
            return GetStoredView("selection").MainGrid;
        }

        public Grid GetSettingsGrid() {
            return GetStoredView("settings").MainGrid;
        }

        public Grid GetGraphicsGrid() {
            return GetStoredView("canvasview").MainGrid;
        }

        public Grid GetMessageGrid() {
            return GetStoredView("message").MainGrid;
        }

        public Grid GetProgressGrid() {
            return GetStoredView("progress").MainGrid;
        }

        public Grid GetLogGrid() {
            return GetStoredView("log").MainGrid;
        }
        
        public Grid GetExternalProcessGrid() {
            return GetStoredView("external_process").MainGrid;
        }

        public Grid GetBuilderAreaGrid() {
            return GetStoredView("builder_area").MainGrid;
        }

        public Grid GetPreviewGrid() {
            return GetStoredView("reportpreview").MainGrid;
        }
        
        public Grid GetMaterialPickerGrid() {
            return GetStoredView("material_picker").MainGrid;
        }

        public Grid GetAddPhysicsGrid() {
            return GetStoredView("add_physics").MainGrid;
        }

        public Grid GetAddStudyGrid() {
            return GetStoredView("add_study").MainGrid;
        }
        
        public Grid GetHelpGrid() {
            return GetStoredView("helpview").MainGrid;
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public System.Windows.Controls.WebBrowser GetHelpBrowser() {
            return null;
        }

        public MineLia.Controls.IStatusBar GetStatusBar() {
            return this.StatusBar;
        }

        /// <summary>
        /// Prefers "modeltree" and falls back to "application_builder_model_tree"; returns null
        /// when neither is stored.
        /// </summary>
        private DesktopView GetModelTreeView() {
            DesktopView tree=GetStoredView("modeltree");
            if(tree==null) {
                tree=GetStoredView("application_builder_model_tree");
            }
            return tree;
        }

        public DesktopView GetStoredView(string viewID) {
            if(views.ContainsKey(viewID)) {
                return views[viewID];
            }
            return null;
        }

        /// <summary>
        /// Keys the view by its own ViewID. A stored view with the same ID is removed from the
        /// dictionary and replaced, with no Dispose call on it.
        /// </summary>
        public void SetStoredView(DesktopView view) {
            string viewID = view.ViewID;
            if(views.ContainsKey(viewID)) {
                views.Remove(viewID);
            }
            views.Add(viewID,view);
        }

        public void RemoveViewFromViewDictionary(DesktopView view) {
            string viewID = view.ViewID;
            if(views.ContainsKey(viewID)) {
                views.Remove(viewID);
            }
        }
        
        /// <summary>
        /// Returns an empty string, not null, when there is no perspective or no active view.
        /// </summary>
        public string GetActiveView() {
            if (this.PerspectiveHandler.CurrentPerspective != null) {
                DesktopView view = getActiveView();
                if (view != null) {
                    return view.ViewID;
                }
            }
            return "";
        }
        
        /// <summary>
        /// Returns the active view's content element, or null when no view is active.
        /// </summary>
        public DependencyObject GetActiveDependencyObject() {
            DesktopView view=getActiveView();
            if(view!=null) {
                return view.Content;
            }
            return null;
        }

        /// <summary>
        /// Looks the view up by ID and shows it.
        /// </summary>
        public void ShowView(string viewID, Grid grid) {
            ((DesktopView) this.GetView(viewID)).Show();
        }

        public void ShowView(string viewID, Grid grid, Rennetor.Util.ViewUtil.ShowViewOperation operation) {
            ((DesktopView) this.GetView(viewID)).Show(operation);
        }

        /// <summary>
        /// Returns the view stored under viewTag and creates it first if it is missing. An existing
        /// view is returned as it is, and the given content is ignored. A new view's placement
        /// comes from the current perspective's definition, where keys are matched as prefixes of
        /// viewTag, so creating a view needs a current perspective.
        /// </summary>
        public MineLia.IDesktopView MakeDesktopView(string viewTag, string widgetBlockingMethod, FrameworkElement content) {
            if (!views.ContainsKey(viewTag)) {
                MineLia.Controls.PerspectiveDefinition perspectiveDef = this.PerspectiveHandler.PerspectiveDefinition[this.PerspectiveHandler.CurrentPerspective.Type];
                // The sibling view decides where the new view docks. Three sources are tried in
                // turn until one of them gives a value.
                string siblingView = null;
                // There is no break, so when several keys are prefixes of the tag, the last one in
                // dictionary order wins.
                foreach (var kvpSibling in perspectiveDef.SiblingToTemporaryViews) {
                    if (viewTag.StartsWith(kvpSibling.Key)) {
                        siblingView = kvpSibling.Value;
                    }
                }
                if (siblingView == null) {
                    // For a matching key, the first stored view whose ID starts with any of the
                    // listed names is taken; once siblingView is set, each later inner loop breaks
                    // at once. Example: names ["a","b"] with only "b1" stored give "b1".
                    foreach (var kvpTemporary in perspectiveDef.TemporaryViewToUnsiblingedViews) {
                        if (viewTag.StartsWith(kvpTemporary.Key)) {
                            foreach (string viewName in kvpTemporary.Value) {
                                foreach (DesktopView desktopView in GetViewsStartingWith(viewName)) {
                                    if (siblingView != null)
                                        break;
                                    siblingView = desktopView.ViewID;
                                    break;
                                }
                            }
                        }
                    }
                }
                if (siblingView == null) {
                    // As a last resort, the view's relation to the editor is turned into the
                    // sibling string.
                    foreach (var kvpRelation in perspectiveDef.TemporaryViewToRelationToEditor) {
                        if (viewTag.StartsWith(kvpRelation.Key)) {
                            siblingView = kvpRelation.Value.ToString();
                        }
                    }
                }
                MineLia.Controls.PerspectiveObjectView temporaryView = null;
                // This is also a prefix match in which the last match wins.
                foreach (var kvp in perspectiveDef.TemporaryViews) {
                    if (viewTag.StartsWith(kvp.Key))
                        temporaryView = kvp.Value;
                }
                DesktopView view;
                // With a definition, the view takes its auto-hide, detach, floating, content type
                // (parsed ignoring case) and style settings, plus one sibling or none. Without a
                // definition it gets defaults: it can auto-hide, it is detachable, it does not
                // float, it has no content type, it uses the SettingsPanel style and it has no
                // siblings.
                if (temporaryView != null)
                    view = new DesktopView(IxteTia.Controls.WidgetUtil.GetWidgetName(viewTag), content,
                        temporaryView.CanAutoHide, temporaryView.Detachable, temporaryView.GetDefaultFloating(),
                        (ContentType)Enum.Parse(typeof(ContentType), temporaryView.ContentType, true), temporaryView.StyleTag,
                        siblingView == null ? new string[0] : new String[] { siblingView }, this);
                else
                    view = new DesktopView(IxteTia.Controls.WidgetUtil.GetWidgetName(viewTag), content, true, true, MineLia.Controls.PerspectiveObjectView.Floating.NONE,
                        ContentType.NONE, "SettingsPanel", new String[] { }, this);
                // The blocking-method string is parsed and attached to the view's main grid. Views
                // with DEFAULT_NON_BLOCKED are flagged as using the default blocking type.
                Controls.WidgetUtil.WidgetBlockingMethod blockingMethod = Controls.WidgetUtil.GetBlockingMethod(widgetBlockingMethod);
                AttachedProperties.SetWidgetBlockingMethod(view.GetMainGrid(), blockingMethod);
                view.IsDefaultWidgetBlockingType = blockingMethod == Controls.WidgetUtil.WidgetBlockingMethod.DEFAULT_NON_BLOCKED;
                SetStoredView(view);
            }
            return views[viewTag];
        }

        /// <summary>
        /// Runs on the first Loaded event of the docking grid, once the template parts and the
        /// docking layout exist. It loads the ribbon with the PART_Icon template part (null if
        /// absent) and loads the perspective handler. It then runs the perspective command and the
        /// post-initialize command, waiting for each, so post-initialize sees the perspective
        /// already set. Finally the handler removes itself.
        /// </summary>
        private void DockManagerGridLoaded(Object sender, RoutedEventArgs e) {
            this.RibbonManager.OnLoad(this.GetTemplateChild("PART_Icon") as System.Windows.Controls.Image);
            this.PerspectiveHandler.OnLoad();

            // A null perspective turns into an empty string through Nullable's ToString.
            mainWindow.CommandManager.RunAndWait(new PerspectiveCommand(mainWindow, GetPerspective().ToString(), GetLastPerspective().ToString()));
            mainWindow.CommandManager.RunAndWait(new PostInitializeCommand(mainWindow,mainWindow.AllowInitialModelWizard()));
            
            DockingManagerGrid.Loaded-=dockManagerGridLoadedHandler;
        }

        /// <summary>
        /// Sets IsForceClosing first so that OnClosing lets the window close. The layout is saved
        /// only while the view is shown, and the graphics are released. With contactServer, the
        /// window closes only after the graphics disconnect event arrives; without it, the window
        /// closes at the end of this method.
        /// </summary>
        public void ForceClose(bool contactServer) {
            IsForceClosing = true;
            if(IsLoaded && GetVisible()) {
                this.PerspectiveHandler.SaveDesktopLayout();
            }
            DestroyGraphicsContext();

            if(contactServer) {
                DesktopApplication.GraphicsDisconnectEventHandler ev = null;
                // ev is assigned in the same statement so the handler can remove itself. It fires
                // once, runs ExitCommand synchronously, closes the command manager and then closes
                // the window.
                App.DesktopApplication.GraphicsDisconnectEventHandlers += ev = delegate() {
                    App.DesktopApplication.GraphicsDisconnectEventHandlers -= ev;
                    IBridgeCommandManager manager = this.mainWindow.CommandManager;
                    manager.RunAndWait(new ExitCommand());

                    manager.Close();
                    ContainingWindow.Close();
                };
                // The dispose and disconnect commands are queued after the handler is registered,
                // so the disconnect event cannot arrive before anyone listens.
                this.mainWindow.CommandManager.Run(new DisposeCommand(false));
                this.mainWindow.CommandManager.Run(new DisconnectGraphicsCommand());
            }
            
            // Local cleanup runs right away in both cases and does not wait for the disconnect.
            mainWindow.Dispose();

            App.DesktopApplication.FileManager.RemoveTemporaryFiles();
            mainWindow.DialogViewManager.CloseAllNonModalWindows();
            FileLockManager.CleanUp();
            TomcatLaunchUtil.CloseDocumentationServer();
            WebServerManager.CleanupApplicationServer();
            
            if(!contactServer) {
                ContainingWindow.Close();
            }
        }

        public bool getForceClose() {
            return this.IsForceClosing;
        }

        /// <summary>
        /// Works only for secondary windows; a primary window throws. It saves the layout, releases
        /// graphics and modal dialogs, and disposes the window. It then marks the view as closed
        /// and force-closing, and closes owned windows other than floating docking panes. If this
        /// is the last stack child it closes the host window. Otherwise it removes itself from the
        /// stack and calls OnClosed directly, because the host window is not closed.
        /// </summary>
        public void CloseDesktopWindow() {
            if(!mainWindow.IsSecondary) {
                throw new Exception("The method 'CloseDesktopWindow()' can only be used to close secondary windows.");
            }
            if(IsLoaded && GetVisible()) {
                this.PerspectiveHandler.SaveDesktopLayout();
            }

            DestroyGraphicsContext();
            mainWindow.DialogViewManager.CloseAllModalDialogs();
            this.mainWindow.Dispose();

            IsForceClosing = true;
            this.isClosed = true;
            foreach (Window window in ContainingWindow.OwnedWindows) {
                if (!(window is LayoutFloatingWindowControl)) {
                    window.Close();
                }
            }
            // Fewer than 2 children means this view is the only one in the stack.
            if(ContainingWindow.WindowStack.Children.Count<2) {
                ContainingWindow.Close();
            } else {
                ContainingWindow.WindowStack.Children.Remove(this);
                this.OnClosed(null);
            }
        }

        /// <summary>
        /// Unless a force close is under way or there is no command manager, the close is cancelled
        /// and turned into a command. A blocked window shows a message instead, unless some
        /// secondary window is already about to close. With more than one window, a
        /// CloseActionCommand closes just this one and marks a secondary view as about to close.
        /// With a single window, the "exit" action runs.
        /// </summary>
        internal void OnClosing(System.ComponentModel.CancelEventArgs e) {
            if (!IsForceClosing && !mainWindow.CommandManager.IsNull()) {
                bool isBlocked = mainWindow.IsBlocked();
                bool isSomeoneAlreadyClosing = false;
                if (isBlocked) {
                    foreach (MainWindow window in App.DesktopApplication.WindowManager) {
                        if (window.IsSecondary && ((MainWindowView) window.MainView).IsAboutToClose) {
                            isSomeoneAlreadyClosing = true;
                            break;
                        }
                    }
                }
                if (isBlocked && !isSomeoneAlreadyClosing) {
                    // The localized text contains literal backslash-n pairs, which are replaced by
                    // real line breaks.
                    string message = FlLocale.getString("Cannot_exit_while_operation_is_in_progress._You_need_to_cancel_the_current_operation_first").Replace("\\n", "\n");
                    string headerText = FlLocale.getString("Cannot_exit");
                    MessageBox.Show(ContainingWindow,message, headerText, MessageBoxButton.OK, MessageBoxImage.Information);
                } else {
                    if (App.DesktopApplication.WindowManager.Count > 1) {
                        if (mainWindow.IsSecondary) {
                            mainWindow.TriggerFocusLost();
                            IsAboutToClose = true;
                        }
                        mainWindow.CommandManager.Run(new CloseActionCommand(this));
                    } else {
                        mainWindow.CommandManager.Run(new RunActionCommand(mainWindow, "exit", null,null,null,null, true,null,false));
                    }
                }
                // The window stays open here in every branch of this block.
                e.Cancel = true;
            }
        }
        
        /// <summary>
        /// Disposes the ribbon manager and every stored view.
        /// </summary>
        internal void OnClosed(EventArgs e) {
            isClosed = true;
            this.RibbonManager.Dispose();
            foreach (DesktopView view in views.Values) {
                view.Dispose();
            }
        }

        /// <summary>
        /// Leaving the window counts as a focus loss for the application window.
        /// </summary>
        internal void OnDeactivated(EventArgs e) {
            mainWindow.TriggerFocusLost();
        }
        
        /// <summary>
        /// Shortcuts can be blocked entirely, which swallows every key. While the window is
        /// blocked, only accelerators marked worksWhenBlocked run. Other keys are swallowed unless
        /// the sender is a hit-test-visible element, which lets modal dialogs keep their keys.
        /// Otherwise every key goes to HandleKeyboardAccelerator.
        /// </summary>
        internal void Window_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (mainWindow.BlockKeyboardShortcuts) {
                e.Handled = true;
            } else if (mainWindow.IsBlocked()) {
                KeyboardAccelerator accelerator = GetKeyboardAccelerator(e);
                if (accelerator != null && accelerator.worksWhenBlocked) {
                    HandleKeyboardAccelerator(sender,e);
                } else {
                    //make an exception for modal dialogs
                    if (sender is FrameworkElement && ((FrameworkElement) sender).IsHitTestVisible) {
                        return;
                    }
                    e.Handled = true;
                }
            } else {
                HandleKeyboardAccelerator(sender,e);
            }
        }

        /// <summary>
        /// Swallows Tab released with exactly the META modifier; all other keys pass through.
        /// </summary>
        internal void Window_PreviewKeyUp(object sender,KeyEventArgs e) {
            // System key events, which occur while Alt is held, report Key.System and put the real
            // key in SystemKey; each key handler here unwraps it the same way.
            Key key=e.Key;
            if(key==Key.System) {
                key=e.SystemKey;
            }
            int modifiers=KeyStrokeEventHandler.KeyStroke.GetCurrentPressedKeyboardModifiers();
            if(Key.Tab==key && modifiers==KeyStrokeEventHandler.KeyStroke.META) {
                e.Handled=true;
                return;
            }
        }

        /// <summary>
        /// Releasing Left Alt on its own after a registered press shows the ribbon key tips by
        /// sending F10, unless the application menu is open. The flag is cleared on every such
        /// release.
        /// </summary>
        internal void Window_KeyUp(object sender,KeyEventArgs e) {
            Key key=e.Key;
            if(key==Key.System) {
                key=e.SystemKey;
            }
            int modifiers=KeyStrokeEventHandler.KeyStroke.GetCurrentPressedKeyboardModifiers();
            if(Key.LeftAlt==key && modifiers==0) {
                if(registeredAltDown && !Ribbon.ApplicationMenu.IsDropDownOpen) {
                    // open Ribbon's KeyTip Badges
                    SendKeys.SendWait("{F10}");
                    e.Handled=true;
                }
                registeredAltDown=false;
            }
        }

        /// <summary>
        /// Left Alt pressed with only Alt held marks the press and handles the event. Alt+F opens
        /// the ribbon's application menu.
        /// </summary>
        internal void Window_KeyDown(object sender,KeyEventArgs e) {
            Key key=e.Key;
            if(key==Key.System) {
                key=e.SystemKey;
            }
            int modifiers=KeyStrokeEventHandler.KeyStroke.GetCurrentPressedKeyboardModifiers();
            if(Key.LeftAlt==key && modifiers==KeyStrokeEventHandler.KeyStroke.ALT) {
                registeredAltDown=true;
                e.Handled=true;
                return;
            }
            if(Key.F==key && modifiers==KeyStrokeEventHandler.KeyStroke.ALT) {
                Ribbon.ApplicationMenu.IsDropDownOpen=true;
                return;
            }
        }

        /// <summary>
        /// Gives dialog key presses the same accelerator handling as the main window.
        /// </summary>
        public void HandleDialogKeypress(object sender, KeyEventArgs e) {
            HandleKeyboardAccelerator(sender,e);
        }

        /// <summary>
        /// Keys typed into a ShortcutTextField are never treated as shortcuts, so a shortcut can be
        /// entered there. An accelerator with excluded views is skipped when the key came from a
        /// dialog with one of those view tags, or, for other senders, when the active view is
        /// excluded.
        /// </summary>
        public void HandleKeyboardAccelerator(object sender, KeyEventArgs e) {
            if (Keyboard.FocusedElement is Controls.ShortcutTextField) return;

            KeyboardAccelerator keyboardAccelerator = GetKeyboardAccelerator(e);

            if (keyboardAccelerator != null && keyboardAccelerator.excludedViews != null) {
                string view;
                if (sender is DialogViewWindow) {
                    view = ((DialogViewWindow) sender).ViewTag;
                } else {
                    view = GetActiveView();
                }
                if (keyboardAccelerator.excludedViews.Contains(view))
                    return;
            }

            if (HandleFoundAccelerator(keyboardAccelerator)) {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Sends a found accelerator as a KeyboardAcceleratorCommand carrying its keys, platform,
        /// context and, if one was resolved, its view tag. The second constructor argument is the
        /// negation of worksWhenBlocked. Returns false for null or filtered accelerators, so the
        /// key event stays unhandled.
        /// </summary>
        public bool HandleFoundAccelerator(KeyboardAccelerator keyboardAccelerator) {
            if (keyboardAccelerator != null && !IsFilteredAccelerator(keyboardAccelerator, keyboardAccelerator.viewTag)) {
                this.mainWindow.TriggerFocusLost();
                IxteTia.Bridge.KeyboardAcceleratorCommand command = new IxteTia.Bridge.KeyboardAcceleratorCommand(mainWindow,!keyboardAccelerator.worksWhenBlocked);
                command.AddParameter("Keys",keyboardAccelerator.keys);
                command.AddParameter("Platform",keyboardAccelerator.platform);
                command.AddParameter("Context",keyboardAccelerator.context);
                if (keyboardAccelerator.viewTag != null) {
                    command.AddParameter("ViewTag", keyboardAccelerator.viewTag);
                }
                (this.mainWindow.CommandManager).Run(command);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Filters only accelerators that are bound to a view and have key value 137, and only when
        /// that view is neither the model tree nor an editor.
        /// </summary>
        private bool IsFilteredAccelerator(KeyboardAccelerator keyboardAccelerator, string viewId) {
            if(viewId != null 
                && keyboardAccelerator.keyStroke.KeyValue == 137 
                && !((GetModelTreeView() != null && viewId.Equals(GetModelTreeView().ViewID 
                    )) || GetStoredView(viewId).IsEditor()
                )) 
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Override shortcuts come first. An override is returned unless a dialog is open and the
        /// key came from outside the top dialog's logical and visual trees; in that case nothing is
        /// returned. Regular shortcuts are looked up only when the override table has no entry for
        /// the key value and the perspective is not MeshStub. Among regular entries, the first one
        /// without a context wins. An entry with a context wins only if the event source lies
        /// inside a matching view, and it is returned as a copy carrying that view's ID.
        /// </summary>
        private KeyboardAccelerator GetKeyboardAccelerator(KeyEventArgs e) {
            int modifiers=KeyStrokeEventHandler.KeyStroke.GetCurrentPressedKeyboardModifiers();
            Key key=e.Key;
            if(key==Key.System) {
                key=e.SystemKey;
            }
            
            List<KeyboardAccelerator> overrideKeyboardAccelerators;
            if(overrideAccelerators.TryGetValue(KeyStrokeEventHandler.KeyStroke.getKeyValue(key,modifiers),out overrideKeyboardAccelerators)) {
                if(overrideKeyboardAccelerators.Count>0) {
                    if(mainWindow.DialogViewManager.DialogWindowStack.Count>0) {
                        DialogViewWindow window=mainWindow.DialogViewManager.Windows[mainWindow.DialogViewManager.DialogWindowStack.Peek()];
                        DependencyObject original=e.OriginalSource as DependencyObject;
                        if(original==null || window==null || (!WidgetUtil.IsLogicalChildOf(original,window) && !WidgetUtil.IsVisualChildOf(original,window))) {
                            return null;
                        }
                    }
                    return overrideKeyboardAccelerators[0];
                }
            } else if(GetPerspective() != MineLia.Controls.PerspectiveUtil.PerspectiveType.MeshStub) {
                List<KeyboardAccelerator> accelerators;
                if(keyboardAccelerators.TryGetValue(KeyStrokeEventHandler.KeyStroke.getKeyValue(key,modifiers),out accelerators)) {
                    foreach(KeyboardAccelerator keyboardAccelerator in accelerators) {
                        if (keyboardAccelerator.context != null) {
                            // Each context names the views to check. modeltreeview checks the
                            // model tree, settings and properties; canvasview checks the canvas
                            // and views whose IDs start with "window"; the two editor contexts
                            // check form or method editors. Any context also matches a stored view
                            // with that ID when the source is its logical child.
                            DesktopView desktopView=null;
                            DependencyObject original=e.OriginalSource as DependencyObject;
                            if(original!=null) {
                                if("modeltreeview".Equals(keyboardAccelerator.context)) {
                                    DesktopView tree=GetModelTreeView();
                                    if(tree!=null) {
                                        if(WidgetUtil.IsLogicalChildOf(original,tree.Content) || WidgetUtil.IsVisualChildOf(original,tree.Content)) {
                                            desktopView=tree;
                                        }
                                    }
                                    if(desktopView==null) {
                                        DesktopView setting=GetStoredView("settings");
                                        if(setting!=null) {
                                            if(WidgetUtil.IsLogicalChildOf(original,setting.Content) || WidgetUtil.IsVisualChildOf(original,setting.Content)) {
                                                desktopView=setting;
                                            }
                                        }
                                    }
                                    if(desktopView==null) {
                                        DesktopView properties=GetStoredView("properties");
                                        if(properties!=null && (WidgetUtil.IsLogicalChildOf(original,properties.Content) || WidgetUtil.IsVisualChildOf(original,properties.Content))) {
                                            desktopView=properties;
                                        }
                                    }
                                } else if("canvasview".Equals(keyboardAccelerator.context)) {
                                    DesktopView canvasView=GetStoredView("canvasview");
                                    if(canvasView!=null) {
                                        if(WidgetUtil.IsLogicalChildOf(original,canvasView.Content) || WidgetUtil.IsVisualChildOf(original,canvasView.Content)) {
                                            desktopView=canvasView;
                                        }
                                    }
                                    if(desktopView==null) {
                                        // There is no break here, so if the source lies in several
                                        // "window" views, the last one checked wins.
                                        foreach(IDesktopView view in GetViewsStartingWith("window")) {
                                            DesktopView dv=(DesktopView)view;
                                            if(WidgetUtil.IsLogicalChildOf(original,dv.Content) || WidgetUtil.IsVisualChildOf(original,dv.Content)) {
                                                desktopView=dv;
                                            }
                                        }
                                    }
                                } else if("formeditorarea".Equals(keyboardAccelerator.context) || "methodeditorarea".Equals(keyboardAccelerator.context)) {
                                    List<DesktopView> editors=this.PerspectiveHandler.CurrentPerspective.GetEditors("formeditorarea".Equals(keyboardAccelerator.context) ? "application_editor_view_form" : "application_editor_view_method");
                                    foreach(DesktopView editor in editors) {
                                        if(WidgetUtil.IsLogicalChildOf(original,editor.Content) || WidgetUtil.IsVisualChildOf(original,editor.Content)) {
                                            desktopView=editor;
                                            break;
                                        }
                                    }
                                }
                                if(desktopView==null) {
                                    DesktopView view=GetStoredView(keyboardAccelerator.context);
                                    if(view!=null && WidgetUtil.IsLogicalChildOf(original,view.Content)) {
                                        desktopView=view;
                                    }
                                }
                            }
                            // This entry's views do not contain the source, so the next registered
                            // accelerator for the same key is tried.
                            if (desktopView == null) continue;
                            // A resolved shortcut cancels a pending Alt key tip.
                            registeredAltDown = false;
                            return new KeyboardAccelerator(keyboardAccelerator, desktopView.ViewID);
                        } else {
                            registeredAltDown = false;
                            return keyboardAccelerator;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same precedence as GetKeyboardAccelerator but without context or dialog checks.
        /// With onlyOverrideAccel the regular table is skipped. Returns null when nothing matches.
        /// </summary>
        public List<KeyboardAccelerator> TryGetKeyboardAccelerators(Key key, int modifiers, bool onlyOverrideAccel) {
            List<KeyboardAccelerator> accelerators;
            if (overrideAccelerators.TryGetValue(KeyStrokeEventHandler.KeyStroke.getKeyValue(key, modifiers), out accelerators)) {
                if (accelerators.Count > 0) {
                    return accelerators;
                }
            } else if(!onlyOverrideAccel && keyboardAccelerators.TryGetValue(KeyStrokeEventHandler.KeyStroke.getKeyValue(key, modifiers), out accelerators)){
                return accelerators;
            }
            return null;
        }

        /// <summary>
        /// Null selects the None perspective.
        /// </summary>
        public void SetPerspective(MineLia.Controls.PerspectiveUtil.PerspectiveType? perspectiveType) {
            if(perspectiveType==null) {
                SetPerspective(MineLia.Controls.PerspectiveUtil.PerspectiveType.None);
            } else {
                this.PerspectiveHandler.SetPerspective((MineLia.Controls.PerspectiveUtil.PerspectiveType)perspectiveType,null,false);
            }
        }

        /// <summary>
        /// Returns null when no perspective is current; GetLastPerspective treats the last
        /// perspective the same way.
        /// </summary>
        public MineLia.Controls.PerspectiveUtil.PerspectiveType? GetPerspective() {
            return (this.PerspectiveHandler.CurrentPerspective==null) ? null : new MineLia.Controls.PerspectiveUtil.PerspectiveType?(this.PerspectiveHandler.CurrentPerspective.Type);
        }
        
        public MineLia.Controls.PerspectiveUtil.PerspectiveType? GetLastPerspective() {
            return (this.PerspectiveHandler.LastPerspective==null) ? null : new MineLia.Controls.PerspectiveUtil.PerspectiveType?(this.PerspectiveHandler.LastPerspective.Type);
        }
        
        public MineLia.Controls.IPerspectiveDefinitionContainer GetPerspectiveDefinitionContainer() {
            return PerspectiveHandler;
        }

        /// <summary>
        /// Saves the current perspective and switches to the full window perspective. It then
        /// collapses the ribbon with its minimize listener muted so RibbonManager does not react to
        /// this change, clears the tab selection, disables the quick access toolbar and hides the
        /// menu and toolbar.
        /// </summary>
        public void EnterFullWindowMode()
        {
            this.PerspectiveHandler.SaveAndSetClientPerspective(MineLia.Controls.PerspectiveUtil.PerspectiveType.FULLWINDOW_PERSPECTIVE,false);
            this.RibbonManager.MuteMinimizeListener(true);
            Ribbon.IsMinimized = true;
            this.RibbonManager.MuteMinimizeListener(false);
            Ribbon.SelectedItem = null;
            this.RibbonManager.SetQuickAccessToolBarEnabled(false);
            if (MainMenu.Visibility == Visibility.Visible)
            {
                MainMenu.Visibility = Visibility.Collapsed;
            }
            if (MainToolbar.Visibility == Visibility.Visible)
            {
                MainToolbar.Visibility = Visibility.Collapsed;
            }
        }

        private CsRibbonTab FindRibbonTab(string findName) {
            foreach (object o in Ribbon.Items) {
                CsRibbonTab tab = o as CsRibbonTab;
                if (tab != null) {
                    string name = tab.Name;
                    if (name.Equals(findName)) {
                        return tab;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns to newPerspective, or, when that is null, to the latest perspective that was not
        /// full window; asking for full window again throws. If no tab is selected, a home tab is
        /// chosen. The ribbon stays minimized only if the preference says so or no tabs are open,
        /// and the menu and toolbar reappear only when they have content.
        /// </summary>
        public void LeaveFullWindowMode(MineLia.Controls.PerspectiveUtil.PerspectiveType? newPerspective)
        {
            if (newPerspective == MineLia.Controls.PerspectiveUtil.PerspectiveType.FULLWINDOW_PERSPECTIVE)
            {
                throw new ArgumentException("Do not leave full window mode for a new full window.");
            }
            this.PerspectiveHandler.SetPerspectiveWhenLeavingFullWindowMode(newPerspective != null ? (MineLia.Controls.PerspectiveUtil.PerspectiveType)newPerspective : this.PerspectiveHandler.LatestNonFullWindowPerspectiveType);
            if(Ribbon.SelectedValue == null) {
                string tabNameToActivate;
                // Switches on the requested value, so a null request picks home_tab even when the
                // restored perspective is Design or Model.
                switch (newPerspective) {
                    case(MineLia.Controls.PerspectiveUtil.PerspectiveType.Design):
                    case(MineLia.Controls.PerspectiveUtil.PerspectiveType.Model):
                        tabNameToActivate = "design_home_tab";
                        break;
                    default:
                        tabNameToActivate = "home_tab";
                        break;
                }
                CsRibbonTab homeTab = FindRibbonTab(tabNameToActivate);
                if (homeTab != null && homeTab.Visibility == Visibility.Visible) {
                    Ribbon.SelectedItem = homeTab;
                } else {
                    // When the home tab is missing or hidden, the first visible tab is selected;
                    // if no tab is visible, the selection stays empty.
                    foreach (CsRibbonTab tab in Ribbon.Items) 
                        if (tab.Visibility == Visibility.Visible) {
                            Ribbon.SelectedItem = tab;
                            break;
                        }
                }
            }
            // Example: with the preference false but no open tabs in RibbonManager, the result is
            // true, so the ribbon stays minimized.
            if(Ribbon.IsMinimized) {
                bool ribbonMinimized=Preferences.GetInstance().GetBoolean("general.custom.minimizeribbon");
                ribbonMinimized |= !this.RibbonManager.HasOpenTabs;
                Ribbon.IsMinimized = ribbonMinimized;
            }
            if (MainMenu.Visibility == Visibility.Collapsed && MainMenu.Items.Count > 0)
            {
                MainMenu.Visibility = Visibility.Visible;
            }
            if (MainToolbar.Visibility == Visibility.Collapsed && MainToolbar.ToolBarPanel.Children.Count > 0)
            {
                MainToolbar.Visibility = Visibility.Visible;
            }
            this.RibbonManager.SetQuickAccessToolBarEnabled(true);
        }

        /// <summary>
        /// Activates the next or previous visible view of the current perspective, wrapping at both
        /// ends. With 3 views and the active one at index 2, next gives (2+1)%3 = 0, and previous
        /// from index 0 gives 2. If the active view is not in the list its index is -1, so next
        /// gives 0 and previous gives the last view.
        /// </summary>
        public void CycleView(bool next) {
            int idx = 0;
            List<DesktopView> currentViews = this.PerspectiveHandler.CurrentPerspective.GetVisibleViews();
            DesktopView currentView = getActiveView();
            int curIdx = currentViews.IndexOf(currentView);
            if (next) {
                idx = (curIdx + 1) % currentViews.Count;
            } else {
                if (curIdx - 1 >= 0)
                    idx = curIdx - 1;
                else
                    idx = currentViews.Count - 1;
            }
            DesktopView view = currentViews[idx];
            view.Activate(Rennetor.Util.ViewUtil.ShowViewOperation.STACK,null);
        }

        public void MoveViewToView(string viewID, string targetViewID) {
            if (this.PerspectiveHandler.CurrentPerspective != null) {
                this.PerspectiveHandler.CurrentPerspective.MoveViewToView(viewID, targetViewID);
            }
        }

        public void TileView(string viewID, bool vertical)
        {
            if (this.PerspectiveHandler.CurrentPerspective != null)
            {
                this.PerspectiveHandler.CurrentPerspective.TileView(viewID, vertical);
            }
        }

        public void StackViews(string viewID)
        {
            if (this.PerspectiveHandler.CurrentPerspective != null)
            {
                this.PerspectiveHandler.CurrentPerspective.StackViews(viewID, true);
            }
        }

        public DesktopView getActiveView() {
            if (this.PerspectiveHandler.CurrentPerspective!= null) {
                return this.PerspectiveHandler.CurrentPerspective.GetActiveView();
            }
            return null;
        }

        /// <summary>
        /// In SINGLE mode within the primary window, only the non-secondary view sets the title,
        /// and it writes it to every view in that window's stack; a secondary view there keeps its
        /// title. Views in other windows, and all views in MULTIPLE mode, set their own title. The
        /// window title then takes this view's Title.
        /// </summary>
        public void SetTitle(string title) {
            switch(App.DesktopApplication.WindowMode) {
                case ApplicationWindowMode.SINGLE:
                    if (ContainingWindow.IsPrimary) {
                        if (!mainWindow.IsSecondary) {
                            foreach (MainWindowView mv in ContainingWindow.RibbonWindow.WindowStack.Children) {
                                mv.Title = title;
                            }
                        }
                    } else {
                        this.Title = title;
                    }
                    break;
                case ApplicationWindowMode.MULTIPLE:
                    this.Title = title;
                    break;
            }
            ContainingWindow.Title = Title;
        }

        public void SetIcon(string icon) {
            ContainingWindow.Icon = ControlsUtil.GetImageSource(icon,32);
        }

        public void ResetDesktop() {
            this.PerspectiveHandler.ResetDesktop();
        }

        /// <summary>
        /// Unknown IDs are ignored, as in CloseView and RequestClose.
        /// </summary>
        public void ActivateView(string viewID, Rennetor.Util.ViewUtil.ShowViewOperation operation, FrameworkElement control) {
            DesktopView view=(DesktopView)GetView(viewID);
            if (view!=null) {
                view.Activate(operation,control);
            }
        }

        /// <summary>
        /// Uses HideSilently, whereas RequestClose uses Hide.
        /// </summary>
        public void CloseView(string viewID) {
            DesktopView view=(DesktopView)GetView(viewID);
            if (view != null) {
                view.HideSilently();
            }
        }

        public void RequestClose(string viewID) {
            DesktopView view=(DesktopView)GetView(viewID);
            if (view != null) {
                view.Hide();
            }
        }

        /// <summary>
        /// Matches IDs by prefix; for example, "window" matches "window1" and "window2". The
        /// matches are copied into an array first, so the dictionary can change while the caller
        /// iterates.
        /// </summary>
        public IEnumerable<IDesktopView> GetViewsStartingWith(string viewID) {
            DesktopView[] matching = (from v in views.Values
                                      where (v != null && v.ViewID.StartsWith(viewID))
                                      select v).ToArray();
            foreach (DesktopView view in matching) {
                yield return view;
            }
        }

        public IDesktopView GetView(string viewID) {
            return GetStoredView(viewID);
        }

        /// <summary>
        /// Reads the live layout when the docking grid is loaded and a perspective exists.
        /// Otherwise it reads the saved desktop preferences file if that file exists, and otherwise
        /// returns null.
        /// </summary>
        public List<string> GetOpenOptionalViews() {
            if(DockingManagerGrid.IsLoaded && this.PerspectiveHandler.CurrentPerspective != null) {
                List<string> openViews=new List<string>();
                openViews.AddRange(this.PerspectiveHandler.CurrentPerspective.GetOpenOptionalViews());
                return openViews;
            } else if(File.Exists(this.PerspectiveHandler.desktopPrefsFile)) {
                return this.PerspectiveHandler.GetOpenViews();
            }
            return null;
        }

        /// <summary>
        /// Answers with a WidgetDataCommand in each case: the exception message if reading the
        /// editors throws, otherwise the editor list, or an empty list in place of null.
        /// </summary>
        public void HandleOpenEditorsRequest() {
            IEnumerable<string> openEditors = null;
            try {
                openEditors = this.GetOpenEditors();
            } catch (Exception e) {
                mainWindow.CommandManager.Run(new IxteTia.Bridge.WidgetDataCommand(mainWindow, null, e.Message));
                return;
            }
            if (openEditors != null) {
                this.mainWindow.CommandManager.Run(new IxteTia.Bridge.WidgetDataCommand(mainWindow, openEditors,null));
            } else {
                this.mainWindow.CommandManager.Run(new IxteTia.Bridge.WidgetDataCommand(mainWindow, new List<string>(),null));
            }
        }

        /// <summary>
        /// Gives the ContentId of every LayoutDocument anywhere in the current docking layout tree.
        /// The query runs when it is enumerated.
        /// </summary>
        public IEnumerable<string> GetOpenEditors() {
            DockingManager dockingManager = this.PerspectiveHandler.CurrentPerspective.DockingManager;
            return from e in dockingManager.Layout.Descendents().OfType<LayoutDocument>() 
                       select e.ContentId;
        }

        /// <summary>
        /// Always returns a new empty list.
        /// </summary>
        public List<FrameworkElement> GetBlockingElements() {
            return new List<FrameworkElement>();
        }

        /// <summary>
        /// Returns the ribbon manager's list with the classic menu and toolbar appended.
        /// </summary>
        public List<FrameworkElement> GetBlockingRibbonElements() {
            List<FrameworkElement> blocking = this.RibbonManager.GetBlockingRibbonElements();
            blocking.Add(MainMenu);
            blocking.Add(MainToolbar);
            return blocking;
        }
 
        public List<FrameworkElement> GetViewPanels() {
            List<FrameworkElement> frameworkElements = new List<FrameworkElement>();
            foreach(DesktopView view in views.Values) {
                frameworkElements.Add(view.Content);
            }
            return frameworkElements;
        }

        private void StatusBarCancelClick(object sender,RoutedEventArgs e) {
            this.StatusBar.Cancel();
        }

        private void StatusBarGoToViewClick(object sender,RoutedEventArgs e) {
            this.StatusBar.GoToView();
        }
        
        public void ShowDialog(Window dialog) {
            dialog.ShowDialog();
        }

        /// <summary>
        /// Loads the TestCore assembly from the test path and, through reflection, calls
        /// TestRunner.RunTests(args, false) on a new thread so the UI thread stays free. Exceptions
        /// inside that thread do not reach the caller.
        /// </summary>
        public void RunTest(string[] args) {
            Assembly assembly=Rennetor.Util.SystemUtil.LoadFrom(Rennetor.Util.SystemUtil.GetTestPath(),"TestCore");
            Type type=assembly.GetType("TestCore.TestRunner");
            object testRunner=Activator.CreateInstance(type);
            MethodInfo mi=type.GetMethod("RunTests");
            ThreadStart ts=delegate() {
                mi.Invoke(testRunner,new Object[] { args, false });
            };
            Thread thread=new Thread(ts);
            thread.Start();
        }

        /// <summary>
        /// On first use, creates the test runner view from TestCore, passing this view to its
        /// constructor and using a non-blocked widget method. It then shows the view stacked.
        /// </summary>
        public void StartTestRunner() {
            DesktopView view=GetStoredView("TestRunner");
            if (view == null) {
                Assembly assembly=Rennetor.Util.SystemUtil.LoadFrom(Rennetor.Util.SystemUtil.GetTestPath(),"TestCore");
                Type type=assembly.GetType("TestCore.Gui.TestRunnerView");
                FrameworkElement content=Activator.CreateInstance(type,new object[] { this }) as FrameworkElement;
                view=MakeDesktopView("testrunner", Controls.WidgetUtil.WidgetBlockingMethod.NON_BLOCKED.ToString(),content) as DesktopView;
                view.Title="Test Runner";
            }
            view.Show(Rennetor.Util.ViewUtil.ShowViewOperation.STACK);
        }

        /// <summary>
        /// Suppresses tooltips over tree items whose data context is a TreeViewItemModel by marking
        /// the event handled.
        /// </summary>
        private void ToolTip_ToolTipOpening(object sender,ToolTipEventArgs e) {
            MultiTreeViewItem item = ControlsUtil.VisualUpwardSearch<MultiTreeViewItem>(e.OriginalSource as DependencyObject) as MultiTreeViewItem;
            if (item != null) {
                TreeViewItemModel tvim = item.DataContext as TreeViewItemModel;
                if (tvim != null) {
                    e.Handled=true;
                }
            }
        }
        #endregion

        #region Public Control Interface

        /// <summary>
        /// Example path: window type "Main" gives keys_main.xml under the resources root. Only
        /// Shortcut elements that have a keys attribute and either no platform or WINDOWS are kept.
        /// worksWhenBlocked must be exactly "true". excludedviews is split on commas and trimmed,
        /// so "a, b" gives ["a","b"]. Entries are appended per key value, so several entries for
        /// one keystroke keep file order.
        /// </summary>
        private void ReadAccelerators() {
            string filepath = Rennetor.Util.SystemUtil.GetResourcesRoot() + "\\keys_" + mainWindow.WindowType.ToLowerInvariant() + ".xml";
            Uri uri = new Uri(filepath,UriKind.Absolute);

            // The absolute URI string lets XmlReader open the local file.
            using (XmlReader reader = XmlReader.Create(uri.ToString())) {
                while (reader.Read()) {
                    if (reader.NodeType == XmlNodeType.Element) {
                        if (reader.Name == "Shortcut") {
                            string accelerator = reader.GetAttribute("keys");
                            string platform = reader.GetAttribute("platform");
                            string context = reader.GetAttribute("context");
                            string worksWhenBlockedS = reader.GetAttribute("worksWhenBlocked");
                            bool workWhenblocked = "true".Equals(worksWhenBlockedS);

                            string[] excludedViews = null;
                            string excludedViewsS = reader.GetAttribute("excludedviews");
                            if (excludedViewsS != null)
                                excludedViews = (from s in excludedViewsS.Split(',') select s.Trim()).ToArray();

                            if (accelerator != null && (platform == null || "WINDOWS".Equals(platform))) {
                                KeyStrokeEventHandler.KeyStroke keyStroke=new KeyStrokeEventHandler.KeyStroke(accelerator);
                                KeyboardAccelerator keyboardAccelerator=new KeyboardAccelerator(keyStroke,accelerator,context,platform,workWhenblocked,excludedViews);
                                List<KeyboardAccelerator> accelerators=null;
                                if(!keyboardAccelerators.TryGetValue(keyStroke.KeyValue,out accelerators)) {
                                    accelerators=new List<KeyboardAccelerator>();
                                    keyboardAccelerators.Add(keyStroke.KeyValue,accelerators);
                                }
                                accelerators.Add(keyboardAccelerator);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Replaces the whole override table; an empty list clears it, so the regular shortcuts
        /// apply again. An override works while blocked if its exact string is in
        /// worksWhenBlockedAccels. Overrides carry no context, platform or excluded views.
        /// </summary>
        public void SetOverrideKeyboardAccelerators(List<string> overrideAccels,List<string> worksWhenBlockedAccels,string viewTag) {
            overrideAcceleratorsViewTag = viewTag;
            overrideAccelerators.Clear();
            if(overrideAccels.Count>0) {
                foreach(string accelerator in overrideAccels) {
                    string acceleratorString=accelerator;
                    KeyStrokeEventHandler.KeyStroke keyStroke=new KeyStrokeEventHandler.KeyStroke(acceleratorString);
                    KeyboardAccelerator keyboardAccelerator=new KeyboardAccelerator(keyStroke,acceleratorString,null,null,worksWhenBlockedAccels.Contains(accelerator),null);
                    List<KeyboardAccelerator> accelerators=null;
                    if(!overrideAccelerators.TryGetValue(keyStroke.KeyValue,out accelerators)) {
                        accelerators=new List<KeyboardAccelerator>();
                        overrideAccelerators.Add(keyStroke.KeyValue,accelerators);
                    }
                    accelerators.Add(keyboardAccelerator);
                }
            }
        }
        /// <summary>
        /// True when the regular table holds an entry without a context (null or empty) for the
        /// action's accelerator value; overrides are not considered.
        /// </summary>
        internal bool hasGlobalAccelerator(NAction nAction) {
            List<KeyboardAccelerator> tryGetKeyboardAccelerators;
            keyboardAccelerators.TryGetValue(nAction.Accelerator, out tryGetKeyboardAccelerators);
            if (tryGetKeyboardAccelerators != null) {
                return (from a in (from a in tryGetKeyboardAccelerators
                                   select a)
                        where a != null && (a.context == null || a.context.Length == 0)
                        select a).Count() > 0;
            }
            return false;
        }

        public void SetTargetAxis(string targetAxis) {
            mainWindow.ViewManager.GetMainCanvas().TargetAxis = targetAxis;
        }

        public void CreateGraphicsContext() {
            mainWindow.ViewManager.GetMainCanvas().ApplyTemplate();
        }

        /// <summary>
        /// Disposes the main canvas, if there is one, and then asks the window to dispose the
        /// canvases of every stored view.
        /// </summary>
        public void DestroyGraphicsContext() {
            CsCustom.Canvas3D canvas=mainWindow.ViewManager.GetMainCanvas();
            if (canvas != null) {
                canvas.Dispose();
            }
	        foreach(DesktopView view in views.Values) {
                mainWindow.DisposeCanvases(view,null);
            }
        }

        public bool IsCadWindowView() {
            return false;
        }

        public void InitExternalBridge() {
        }

        public System.Windows.Controls.Control GetFocusControl() {
            return focusControl;
        }
        #endregion
        
        #region Internal Control
        /// <summary>
        /// Decides between the ribbon and the classic menu and toolbar. A null ribbon or
        /// ShowStandardMenus means ribbon. Otherwise the first GUI tab whose tag starts with one of
        /// the known prefixes decides: application_menu% or application_toolbar gives classic, and
        /// application_filemenu or application_tab% gives ribbon. If no such tab exists, the result
        /// is classic.
        /// </summary>
        private bool IsRibbon(NRibbon ribbon) { 
            if (ribbon == null || ribbon.ShowStandardMenus) {
                return true;
            }
            if (ribbon.Tabs != null) {
                foreach (NMenu tab in ribbon.Tabs) {
                    if (tab.IsTargetGUI() && tab.Tag != null) {
                        if (tab.Tag.StartsWith("application_menu%") || tab.Tag.StartsWith("application_toolbar")) {
                            return false;
                        }
                        if (tab.Tag.StartsWith("application_filemenu") || tab.Tag.StartsWith("application_tab%")) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void StoreCurrentRibbonTab() {
            this.RibbonManager.StoreCurrentSelection();
        }

        public void RestoreCurrentRibbonTab() {            
            this.RibbonManager.RestoreCurrentSelection();
        }

        public void UpdateRibbonIcon(FrameworkElement control, string icon) {
            IxteTia.ControlsImpl.RibbonManager.UpdateIcon(control,icon);
        }

        /// <summary>
        /// Names of classic toolbar or menu controls start with the APPLICATION context type name
        /// followed by application_toolbar or application_menu, and they are searched in those
        /// logical trees. All other names go to RibbonManager.
        /// </summary>
        public FrameworkElement GetRibbonControl(string name) {
            if (name.StartsWith(NAction.ActionContextType.APPLICATION.ToString()+"application_toolbar")) {
                return MainToolbar == null ? null : LogicalTreeHelper.FindLogicalNode(MainToolbar,name) as FrameworkElement;
            }
            if (name.StartsWith(NAction.ActionContextType.APPLICATION.ToString()+"application_menu")) {
                return MainMenu == null ? null :LogicalTreeHelper.FindLogicalNode(MainMenu, name) as FrameworkElement;
            }
            return this.RibbonManager.GetControl(name);
        }

        public void SelectRibbonTab(string name) {
            this.RibbonManager.SelectRibbonTab(name);
        }

        /// <summary>
        /// Rebuilds the window's commands from the NMainWindow. Ribbon mode hides and empties the
        /// classic menu and toolbar before filling the ribbon. Classic mode hides the application
        /// menu, minimizes the ribbon with its listener muted, empties it and marks no open tabs,
        /// then rebuilds the menu and toolbar.
        /// </summary>
        public void FillRibbon(object nmw) {
            this.RibbonManager.EnsureQuickAccessCreated();
            NMainWindow nMainWindow=nmw as NMainWindow;
            if(IsRibbon(nMainWindow.Ribbon)) {
                this.RibbonManager.ensureApplicationMenuCreated(false);
                MenuToolbarGrid.Visibility=Visibility.Collapsed;
                MainMenu.Items.Clear();
                MainMenu.Visibility=Visibility.Collapsed;
                MainToolbar.ToolBarPanel.Children.Clear();
                MainToolbar.Visibility=Visibility.Collapsed;
                this.RibbonManager.FillRibbon(nMainWindow.Ribbon);
            } else {
                this.RibbonManager.ensureApplicationMenuCreated(true);
                Ribbon.ApplicationMenu.Visibility=Visibility.Collapsed;
                this.RibbonManager.MuteMinimizeListener(true);
                Ribbon.IsMinimized=true;
                this.RibbonManager.MuteMinimizeListener(false);
                Ribbon.Items.Clear();
                this.RibbonManager.HasOpenTabs=false;
                Ribbon.HelpPaneContent=null;
                MenuToolbarGrid.Visibility=Visibility.Visible;
                MainMenu.Visibility=Visibility.Visible;
                MainToolbar.Visibility=Visibility.Visible;
                MainMenu.Items.Clear();
                MainToolbar.ToolBarPanel.Children.Clear();

                foreach(NMenu ribbonTab in nMainWindow.Ribbon.Tabs) {
                    if(ribbonTab.IsTargetGUI()) {
                        // Only tabs whose ContextualTab is "mainmenu" are used. Tags with the
                        // application_menu% prefix become top-level menu items, and a tag that is
                        // exactly "application_toolbar" fills the toolbar.
                        if ("mainmenu".Equals(ribbonTab.ContextualTab) && ribbonTab.Tag != null && ribbonTab.Tag.StartsWith("application_menu%")) {
                            MenuItem item=new MenuItem();
                            item.Header=ribbonTab.Text;
                            item.Style=null;
                            MainMenu.Items.Add(item);
                            WidgetUtil.AddMenuItems(mainWindow,ribbonTab,item,"maincoretoolbar");
                        } else if("mainmenu".Equals(ribbonTab.ContextualTab) && ribbonTab.Tag != null && ribbonTab.Tag.Equals("application_toolbar")) {
                            NWidgetToWpf factory=new NWidgetToWpf(mainWindow,null,null,null,false);
                            factory.FillToolbar(MainToolbar,ribbonTab);
                        }
                    }
                }
            }
        }

        public void SetQuickAccessMenuItemEnable(FrameworkElement control, bool enabled) {
            this.RibbonManager.SetQuickAccessMenuItemEnable(control,enabled);
        }

        public void UpdateRibbonQuickAccessToolbar(object o) {
            this.RibbonManager.CreateQuickAccessToolBar((NMenu)o);
        }

        public void UpdateRibbonQuickAccessPosition(bool above) {
            this.RibbonManager.UpdateQuickAccessPosition(above);
        }

        /// <summary>
        /// A request to expand the ribbon is ignored when it has no open tabs.
        /// </summary>
        public void UpdateRibbonMinimize(bool minimized) {
            if(!minimized && !RibbonManager.HasOpenTabs)
                return;
            this.RibbonManager.UpdateRibbonMinimize(minimized);
        }

        /// <summary>
        /// A shared view in SINGLE mode is shown inside the primary window and told to ignore the
        /// stored desktop size; otherwise its own ribbon window is shown. The DesktopCommand runs
        /// whether or not anything was shown.
        /// </summary>
        public void PostApplicationStartup(bool shareWithPrimary, bool show) {
            if(show) {
                if (shareWithPrimary && App.DesktopApplication.WindowMode == ApplicationWindowMode.SINGLE) {
                    this.PerspectiveHandler.IgnoreDeskopSizeOnLoad = PerspectiveHandler.DesktopSizeLoad.IGNORE;
                    this.SetVisible(true);
                } else {
                    ContainingWindow.Show();
                }
            }
            mainWindow.CommandManager.Run(new IxteTia.Bridge.DesktopCommand(this.mainWindow));
        }

        public bool IsFullWindowPerspective() {
            return GetPerspective() == MineLia.Controls.PerspectiveUtil.PerspectiveType.FULLWINDOW_PERSPECTIVE;
        }

        /// <summary>
        /// Outside full window mode, focus goes to the model tree when that view exists and has a
        /// main grid.
        /// </summary>
        public void SetFallbackFocus() {
            if(!IsFullWindowPerspective() && GetStoredView("modeltree")!=null && GetStoredView("modeltree").GetMainGrid()!=null) {
                GetStoredView("modeltree").SetFocus();
            }
        }

        public void SetIsRecordingCode(bool isRecordingCode) {
            if (this.PerspectiveHandler.CurrentPerspective!=null) {
                this.PerspectiveHandler.CurrentPerspective.SetIsRecordingCode(isRecordingCode);
            }
        }

        public void AllowNextContextualTabSwitch() {
            RibbonManager.AllowNextContextualTabSwitch = true;
        }

        #endregion
        
    }
}
