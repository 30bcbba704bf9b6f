/*
 * Lets CAD desktop views run inside a host-provided desktop instead of a normal main window, by
 * mapping view IDs to CadDesktopView containers. A hidden, minimized, topmost owner window is
 * created in the constructor and supplies the owner, dispatcher and close signal. Closing that
 * window tears down every cached view. GetView is the central factory: it creates containers
 * lazily and caches them, and most grid accessors, ShowView, ActivateView and CloseView look views
 * up in that cache. A separate tool window holds the full-window grid and is collapsed rather than
 * closed so it can be reused, while sizing, titles, status and dialogs are forwarded to the
 * HostDesktopCommunicator when one is present.
 */
using Rennetor.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;
using MineLia;
using MineLia.Controls;
using System.Windows.Threading;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;

namespace MainWindowInitializer
{
    #region CadMainWindow
    public class CadMainWindow : CadMainWindowView, IPerspectiveDefinitionContainer
    {
        /// <summary>
        /// Hides the base member. It is written only by SetPerspective and is reported by
        /// GetPerspective unless the full-window view is visible.
        /// </summary>
        public new PerspectiveUtil.PerspectiveType? Perspective { get; private set; }
        public new Dictionary<PerspectiveUtil.PerspectiveType, PerspectiveDefinition> PerspectiveDefinition { get; private set; }
        /// <summary>
        /// Cache of views keyed by view ID, filled by GetView and emptied by CloseDesktop. The
        /// model wizard and material manager are kept outside it, and the dialog IDs that GetView
        /// answers with null never enter it.
        /// </summary>
        private Dictionary<string, CadDesktopView> m_gridContainers = new Dictionary<string, CadDesktopView>();
        public HostDesktopCommunicator HostDesktopCommunicator { get; private set; }
        /// <summary>
        /// Invisible owner window: it is shown in the constructor but stays minimized and
        /// collapsed. Its Dispatcher, Activate and WindowState back several overrides below.
        /// </summary>
        private System.Windows.Window m_window = new System.Windows.Window { WindowState = WindowState.Minimized, Visibility = Visibility.Collapsed, Topmost = true };
        private System.Windows.Window m_fullWindowView;
        private System.Windows.Controls.Grid m_fullWindowGrid;
        /// <summary>
        /// Records the container last returned from the cached path of GetView.
        /// </summary>
        private CadDesktopView m_currentDesktopView = null;
        /// <summary>
        /// Set by CloseDesktop. While it is true, GetStatusBar returns null, so no new status bar
        /// is built during teardown.
        /// </summary>
        private bool Closing = false;

        /// <summary>
        /// Kept apart from m_gridContainers, so CloseDesktop, GetBlockingElements and GetViewPanels
        /// never see these two views. They are created without the communicator and reconnected to
        /// the full-window grid on each later GetView call.
        /// </summary>
        private CadDesktopView m_modelWizard, m_materialManager;
        private SpecialDialogHandling m_specialDialogHandling;
        private CadStatusBar m_cadStatusBar;
        private CadCallback m_callback;
        
        /// <summary>
        /// Set once ShowTestRunner has searched a loaded test assembly, so the runner window is not
        /// opened twice.
        /// </summary>
        private bool m_testRunnerCreated = false;
        /// <summary>
        /// Becomes true only when the owner window's Closed event fires; IsClosed reports it.
        /// </summary>
        private bool isClosed;


        /// <summary>
        /// The order matters: the owner window must be shown before CreateFullWindowView assigns it
        /// as Owner, because WPF rejects an owner that has never been shown.
        /// </summary>
        public CadMainWindow(CadCallback callback, HostDesktopCommunicator hostDesktopCommunicator) : base(callback)
        {
            PerspectiveDefinition = new Dictionary<PerspectiveUtil.PerspectiveType, PerspectiveDefinition>();
            m_callback = callback;
            HostDesktopCommunicator = hostDesktopCommunicator;

            m_window.Show();
            // Show can change the visibility, so the window is collapsed again immediately after
            // it.
            m_window.Visibility = Visibility.Collapsed;
            // Closing of the owner window cascades into CloseDesktop, while Closed only flips the
            // isClosed flag.
            m_window.Closing += OwnerWindow_Closing;
            m_window.Closed += OwnerWindow_Closed;

            CreateFullWindowView();

            m_specialDialogHandling = new SpecialDialogHandling(hostDesktopCommunicator);
        }

        void OwnerWindow_Closed(object sender, EventArgs e)
        {
            isClosed = true;
        }

        private void OwnerWindow_Closing(object sender, CancelEventArgs e)
        {
            CloseDesktop();
        }

        /// <summary>
        /// Tears down all cached views: popup views have their parent window closed, and docked
        /// views have their grid emptied. Finally the cache is cleared, so a later GetView creates
        /// fresh containers.
        /// </summary>
        public void CloseDesktop()
        {
            Closing = true;
            // FullWindowView_Closing cancels every close, so it is unhooked first to let the owned
            // full-window view close along with its owner.
            if (m_fullWindowView != null)
                m_fullWindowView.Closing -= FullWindowView_Closing;
            // Dropping the status bar together with the Closing flag keeps GetStatusBar from
            // recreating it.
            m_cadStatusBar = null;
            foreach (KeyValuePair<string, CadDesktopView> view in m_gridContainers)
            {
                if (view.Value.IsPopup)
                {
                    Window window = view.Value.GetMainGrid().Parent as Window;
                    if (window != null)
                        window.Close();
                }
                else
                {
                    view.Value.GetMainGrid().Children.Clear();
                }
            }
            m_gridContainers.Clear();
        }

        /// <summary>
        /// Reuses any existing window and grid, and adds a row and a column to the grid. The
        /// content is wired to the grid, and the Closing handler is subscribed so that closing
        /// turns into hiding.
        /// </summary>
        public void CreateFullWindowView()
        {
            if (m_fullWindowView == null)
                m_fullWindowView = new Window { WindowState = WindowState.Normal, Visibility = Visibility.Collapsed, Owner = m_window, WindowStyle = WindowStyle.ToolWindow, Topmost = true };

            if (m_fullWindowGrid == null)
                m_fullWindowGrid = new DesktopViewGrid();
            
            m_fullWindowGrid.RowDefinitions.Add(new RowDefinition());
            m_fullWindowGrid.ColumnDefinitions.Add(new ColumnDefinition());
            m_fullWindowView.Content = m_fullWindowGrid;
            m_fullWindowView.Closing += FullWindowView_Closing;
        }

        /// <summary>
        /// Close does not destroy the window: FullWindowView_Closing cancels it and collapses the
        /// window, leaving it ready for the next EnterFullWindowMode.
        /// </summary>
        public void HideFullWindowView()
        {
            if (m_fullWindowView != null)
                m_fullWindowView.Close();
        }
        
        /// <summary>
        /// Turns every user or code close into a collapse and tells ExternalBridge that full-window
        /// mode ended. Cancelling keeps the single window and its grid alive.
        /// </summary>
        private void FullWindowView_Closing(object sender, CancelEventArgs e)
        {
            m_fullWindowView.Visibility = Visibility.Collapsed;
            ExternalBridge.LeaveFullWindowMode();
            e.Cancel = true;
        }

        /// <summary>
        /// Full-window mode is defined purely by the visibility of the tool window, as
        /// GetPerspective also assumes.
        /// </summary>
        public override bool IsFullWindowPerspective()
        {
            if (m_fullWindowView != null && m_fullWindowView.Visibility == Visibility.Visible)
                return true;
            return false;
        }

        /// <summary>
        /// Queues the dialog on the application dispatcher with BeginInvoke, so the caller returns
        /// before the dialog opens. Nothing is shown when no communicator exists, and exceptions
        /// raised while showing are caught and discarded.
        /// </summary>
        public override void ShowDialog(System.Windows.Window window)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (HostDesktopCommunicator != null)
                {
                    try
                    {
                        // The host asks for its dialogs (or only the error dialogs) to be shown in its own domain.
                        HostDesktopWrapper hostDesktopWrapper = HostDesktopCommunicator.HostDesktopWrapper;
                        // Example: if the host sets only
                        // ErrorDialogsNeedToBeHandledInDefaultDomain, a window of type
                        // SaveErrorDialog goes to m_specialDialogHandling, while an OptionsWindow
                        // falls through to the modal ShowDialog below.
                        if (hostDesktopWrapper != null && (hostDesktopWrapper.DialogsNeedToBeHandledInDefaultDomain ||
                            (hostDesktopWrapper.ErrorDialogsNeedToBeHandledInDefaultDomain && window.GetType().Name.EndsWith("ErrorDialog"))))
                        {
                            m_specialDialogHandling.ShowDialog(window);
                            return;
                        }
                        window.Topmost = true; // Inherit does not work; IsTopmost does not return topmost the first time, so we are forced to always be topmost
                        window.ShowDialog();
                    }
                    catch (Exception)
                    {

                    }
                }
            }));
        }
        
        /// <summary>
        /// Looks only at the cache and never creates a view. Unknown IDs, the model wizard and the
        /// material manager all yield null.
        /// </summary>
        public Grid GetGrid(string viewID)
        {
            if (m_gridContainers.ContainsKey(viewID))
            {
                return m_gridContainers[viewID].GetMainGrid();
            }
            return null;
        }

        public override Window GetOwner()
        {
            return m_window;
        }

        public override Dispatcher GetDispatcher()
        {
            return m_window.Dispatcher;
        }

        public override bool IsClosed()
        {
            return isClosed;
        }

        public override bool IsTopmost()
        {
            return true;
        }

        public override bool Activate()
        {
            return m_window.Activate();
        }

        /// <summary>
        /// Negative width or height leaves that dimension unchanged. For example, (Normal, -1, 600)
        /// sets only the state and the height.
        /// </summary>
        public override void SetWindowStateAndSize(WindowState state, double width, double height, bool exactSize)
        {
            m_window.WindowState = state;
            if (width >= 0)
                m_window.Width = width;
            if (height >= 0)
                m_window.Height = height;
        }

        public override WindowState GetWindowState()
        {
            return m_window.WindowState;
        }

        /// <summary>
        /// The size comes from the host desktop, not from the hidden owner window;
        /// EnterFullWindowMode uses it to size the full-window view.
        /// </summary>
        public override double GetWidth()
        {
            return HostDesktopCommunicator.GetWidth();
        }

        public override double GetHeight()
        {
            return HostDesktopCommunicator.GetHeight();
        }

        public override void ForceClose(bool mayContactServer)
        {
        }

        /// <summary>
        /// Returns the grids of cached views that should block input, skipping the log and progress
        /// views and any view flagged IsDefaultWidgetBlockingType. Example: with settings, log and
        /// canvasview cached and none flagged, the result is the settings and canvasview grids.
        /// </summary>
        public override List<FrameworkElement> GetBlockingElements()
        {
            List<FrameworkElement> blockingForms = new List<FrameworkElement>();
            foreach (KeyValuePair<string, CadDesktopView> form in m_gridContainers)
            {
                if (form.Value.GetViewContainerTag() != "log" && form.Value.GetViewContainerTag() != "progress" && !form.Value.IsDefaultWidgetBlockingType)
                    blockingForms.Add(form.Value.GetMainGrid());
            }
            return blockingForms;
        }
        
        /// <summary>
        /// A fixed list that is independent of which views are actually cached.
        /// </summary>
        public override List<string> GetOpenOptionalViews()
        {
            return new List<string>
                       {
                           "results_table",
                           "message"
                       };
        }

        /// <summary>
        /// Searches only the application-level resource dictionary and returns null when the key is
        /// missing, instead of throwing.
        /// </summary>
        public override object FindResource(string resourceKey)
        {
            if (Application.Current.Resources.Contains(resourceKey))
                return Application.Current.Resources[resourceKey];
            else
                return null;
        }

        public override object TryFindResource(string resourceKey)
        {
            if (Application.Current.Resources.Contains(resourceKey))
                return Application.Current.Resources[resourceKey];
            else
                return null;
        }

        public override void InitExternalBridge()
        {
            // Starts the bridge with this window as its desktop and fixed connection arguments.
            ExternalBridge.Start(this, "2038", "localhost");
        }

        public override Grid GetFullWindowGrid()
        {
            // The constructor already creates the view, so this branch runs only if the view is
            // somehow missing.
            if (m_fullWindowView == null)
                CreateFullWindowView();
            return m_fullWindowGrid;
        }
        
        /// <summary>
        /// Calling GetView here creates and caches the modeltree container if it is absent. In the
        /// shown GetView, null comes back only for the dialog IDs, so this accessor yields a grid
        /// in practice. The grid accessors below follow the same pattern with their own IDs.
        /// </summary>
        public override Grid GetModelBuilderGrid()
        {
            if (GetView("modeltree") != null)
            {
                return GetView("modeltree").GetMainGrid();
            }
            else
                return null;
        }

        public override Grid GetResultsTableGrid()
        {
            // The ID matches the first entry of GetOpenOptionalViews.
            string id = "results_table";
            if (GetView(id) != null)
            {
                return GetView(id).GetMainGrid();
            }
            else
                return null;
        }

        public override Grid GetSelectListGrid()
        {
            return null;
        }

        public override Grid GetSettingsGrid()
        {
            string id = "settings";
            if (GetView(id) != null)
            {
                return GetView(id).GetMainGrid();
            }
            else
                return null;
        }

        public override Grid GetGraphicsGrid()
        {
            string id = "canvasview";
            if (GetView(id) != null)
            {
                return GetView(id).GetMainGrid();
            }
            else
                return null;
        }

        public override Grid GetMessageGrid()
        {
            string id = "message";
            if (GetView(id) != null)
            {
                return GetView(id).GetMainGrid();
            }
            else
                return null;

        }

        public override Grid GetProgressGrid()
        {
            string id = "progress";
            if (GetView(id) != null)
            {
                return GetView(id).GetMainGrid();
            }
            else
                return null;
        }

        public override Grid GetLogGrid()
        {
            string id = "log";
            if (GetView(id) != null)
            {
                return GetView(id).GetMainGrid();
            }
            else
                return null;
        }

        public override Grid GetExternalProcessGrid()
        {
            string id = "external_process";
            if (GetView(id) != null)
            {
                return GetView(id).GetMainGrid();
            }
            else
                return null;
        }

        public override Grid GetBuilderAreaGrid()
        {
            string id = "builder_area";
            if (GetView(id) != null)
            {
                return GetView(id).GetMainGrid();
            }
            else
                return null;
        }

        public override Grid GetPreviewGrid()
        {
            string id = "reportpreview";
            if (GetView(id) != null)
            {
                return GetView(id).GetMainGrid();
            }
            else
                return null;

        }

        public override Grid GetMaterialPickerGrid()
        {
            string id = "material_picker";
            if (GetView(id) != null)
            {
                return GetView(id).GetMainGrid();
            }
            else
                return null;
        }

        public override Grid GetHelpGrid()
        {
            string id = "helpview";
            if (GetView(id) != null)
            {
                return GetView(id).GetMainGrid();
            }
            else
                return null;
        }
        
        public override WebBrowser GetHelpBrowser()
        {
            return null;
        }

        /// <summary>
        /// Resolves a view ID in four ways. The model wizard and material manager are lazy
        /// singletons outside the cache. Five dialog IDs return null. Any other ID is created once,
        /// cached and remembered as current. Example: "settings" gets a docked container tied to
        /// the communicator, while "window_plot" gets a popup owned by m_window.
        /// </summary>
        public override IDesktopView GetView(string viewID)
        {
            if (viewID == "modelwizard")
            {
                // The first request creates an unconnected view. Every later request connects it
                // to the full-window grid, so these views appear in full-window mode.
                if (m_modelWizard == null)
                    m_modelWizard = new CadDesktopView(viewID, null);
                else
                    m_modelWizard.Connect(m_fullWindowGrid);
                return m_modelWizard;
            }
            else if (viewID == "material_manager")
            {
                if (m_materialManager == null)
                    m_materialManager = new CadDesktopView(viewID, null);
                else
                    m_materialManager.Connect(m_fullWindowGrid);
                return m_materialManager;
            }
            else if (viewID == "paste_selection_view" || viewID == "create_selection_view" || viewID == "renameentity" || viewID == "confirm_delete" ||  viewID == "vectorinput")
            {
                return null;
            }
            else
            {
                CadDesktopView containerControl;
                if (m_gridContainers.ContainsKey(viewID))                
                {
                    containerControl = m_gridContainers[viewID];
                }
                else
                {
                    // IDs beginning with "window" become standalone popup windows without the host
                    // communicator; all others are hosted views.
                    if (!viewID.StartsWith("window"))
                    {
                        containerControl = new CadDesktopView(viewID, HostDesktopCommunicator);
                    }
                    else
                    {
                        containerControl = new CadDesktopView(viewID, null);
                        // PlotWindowClosing turns the popup's close into a collapse, so ShowView
                        // and ActivateView can reveal the same window again.
                        containerControl.ShowAsPopup(m_window, PlotWindowClosing);
                    }
                    m_gridContainers.Add(viewID, containerControl);                    
                }
                m_currentDesktopView = containerControl;
                return containerControl;
            }
        }

        /// <summary>
        /// Static handler shared by all popups. It cancels the close only when the sender is a
        /// Window, leaving the popup intact for reuse.
        /// </summary>
        private static void PlotWindowClosing(object sender, CancelEventArgs e)
        {
            Window caller = sender as Window;
            if (caller != null)
            {
                caller.Visibility = Visibility.Collapsed;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// A deferred query over the cache, so its result reflects the dictionary at the time it is
        /// enumerated.
        /// </summary>
        public override IEnumerable<IDesktopView> GetViewsStartingWith(string viewID)
        {
            return m_gridContainers.Where(view => view.Key.StartsWith(viewID)).Select(pair => pair.Value);
        }

        public override List<FrameworkElement> GetViewPanels()
        {
            List<FrameworkElement> viewPanels = new List<FrameworkElement>();
            foreach (CadDesktopView containerControl in m_gridContainers.Values)
            {
                viewPanels.Add(containerControl.GetMainGrid());
            }
            return viewPanels;
        }
        
        /// <summary>
        /// Focuses the view only for a SHOW operation. A cached popup window is additionally
        /// restored from minimized, activated and made visible, whatever the operation.
        /// </summary>
        public override void ActivateView(string viewID, ViewUtil.ShowViewOperation operation, FrameworkElement control)
        {
            if (m_gridContainers.ContainsKey(viewID))
            {
                if (!m_gridContainers[viewID].IsFocus && operation == ViewUtil.ShowViewOperation.SHOW)
                    m_gridContainers[viewID].doSetFocus();
            
                if (viewID.StartsWith("window"))
                {
                    Window window = m_gridContainers[viewID].GetMainGrid().Parent as Window;
                    if (window != null)
                    {
                        if (window.WindowState == WindowState.Minimized)
                            window.WindowState = WindowState.Normal;
                        window.Activate();
                        window.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        
        /// <summary>
        /// Does nothing for uncached IDs and ignores the grid argument. Popup windows are made
        /// visible locally, and every other view is shown by the host.
        /// </summary>
        public override void ShowView(string viewID, Grid grid)
        {
            if (m_gridContainers.ContainsKey(viewID))
            {
                if (m_gridContainers[viewID].IsPopup && viewID.StartsWith("window"))
                {
                    Window window = m_gridContainers[viewID].GetMainGrid().Parent as Window;
                    if (window != null)
                    {
                        window.Visibility = Visibility.Visible;
                    }
                }
                else if (HostDesktopCommunicator != null)
                {
                    HostDesktopCommunicator.ShowView(viewID);
                }
            }
        }

        /// <summary>
        /// Same as the overload above, except that the popup window is also activated when the
        /// operation is SHOW.
        /// </summary>
        public override void ShowView(string viewID, Grid grid, ViewUtil.ShowViewOperation operation)
        {            
            if (m_gridContainers.ContainsKey(viewID))
            {
                if (m_gridContainers[viewID].IsPopup && viewID.StartsWith("window"))
                {
                    Window window = m_gridContainers[viewID].GetMainGrid().Parent as Window;
                    if (window != null)
                    {
                        window.Visibility = Visibility.Visible;
                        if (operation == ViewUtil.ShowViewOperation.SHOW)
                            window.Activate();
                    }
                }
                else if (HostDesktopCommunicator != null)
                {
                    HostDesktopCommunicator.ShowView(viewID);
                }
            }
        }
        
        /// <summary>
        /// Returns the first cached view whose grid reports focus. If none is focused, it returns
        /// "settings" even when that view was never created.
        /// </summary>
        public override string GetActiveView()
        {
            foreach (KeyValuePair<string, CadDesktopView> view in m_gridContainers)
            {
                if (view.Value.GetMainGrid().IsFocused)
                    return view.Key;
            }
            return "settings";
        }

        /// <summary>
        /// Mirrors GetActiveView but returns the focused grid itself, or null when nothing is
        /// focused.
        /// </summary>
        public override DependencyObject GetActiveDependencyObject()
        {
            foreach (KeyValuePair<string, CadDesktopView> view in m_gridContainers)
            {
                if (view.Value.GetMainGrid().IsFocused)
                    return view.Value.GetMainGrid();
            }
            return null;
        }

        /// <summary>
        /// For a cached ID, ExternalBridge is told first and a popup window is then closed; the
        /// container stays in the cache. "fullwindow" goes through Close, which the Closing handler
        /// turns into a collapse.
        /// </summary>
        public override void CloseView(string viewID)
        {
            if (m_gridContainers.ContainsKey(viewID))
            {
                ExternalBridge.CloseDesktopView(GetView(viewID), true);
                if (m_gridContainers[viewID].IsPopup)
                    m_gridContainers[viewID].ClosePopupWindow();
            }
            else if (viewID == "fullwindow")
            {
                if (m_fullWindowView != null)
                    m_fullWindowView.Close();
            }
        }

        public override void RequestClose(string viewID)
        {
        }

        /// <summary>
        /// Pins the full-window view to the host desktop's bounds: equal minimum and maximum values
        /// lock the size. Without a communicator the location stays (0, 0). Example: a host
        /// reporting 1280×800 at (100, 50) yields a fixed 1280×800 window at left 100, top 50.
        /// </summary>
        public override void EnterFullWindowMode()
        {
            double height = GetHeight();
            double width = GetWidth();
            int[] fullWindowLocation = new int[2] { 0, 0 };

            if (HostDesktopCommunicator != null)
            {
                fullWindowLocation = HostDesktopCommunicator.GetDesktopLocation();
            }

            m_fullWindowView.Left = fullWindowLocation[0];
            m_fullWindowView.Top = fullWindowLocation[1];
            m_fullWindowView.MinHeight = height;
            m_fullWindowView.MaxHeight = height;
            m_fullWindowView.MinWidth = width;
            m_fullWindowView.MaxWidth = width;
            m_fullWindowView.Topmost = true;
            m_fullWindowView.Activate();
            m_fullWindowView.Show();
        }

        /// <summary>
        /// Collapses the view directly rather than calling Close, and notifies ExternalBridge just
        /// as the Closing handler does. The newPerspective argument is not consulted.
        /// </summary>
        public override void LeaveFullWindowMode(PerspectiveUtil.PerspectiveType? newPerspective)
        {
            m_fullWindowView.Visibility = Visibility.Collapsed;
            ExternalBridge.LeaveFullWindowMode();
        }

        public override void CycleView(bool next)
        {
        }

        public override void SetTitle(string title)
        {
            if (HostDesktopCommunicator != null)
            {
                HostDesktopCommunicator.SetTitle(title);
            }
        }

        /// <summary>
        /// GetView supplies or creates the container, and content that is not a Grid arrives at
        /// Connect as null. The widgetBlockingMethod argument is not consulted.
        /// </summary>
        public override IDesktopView MakeDesktopView(string viewContainerTag, string widgetBlockingMethod, FrameworkElement content)
        {
            IDesktopView containerControl = GetView(viewContainerTag);            
            containerControl.Connect(content as Grid);
            return containerControl;
        }

        /// <summary>
        /// Lazily creates one status bar per desktop lifetime and reuses it until CloseDesktop
        /// clears it.
        /// </summary>
        public override IStatusBar GetStatusBar()
        {
            if (Closing)
                return null;
            return m_cadStatusBar ?? (m_cadStatusBar = new CadStatusBar(HostDesktopCommunicator));
        }

        public override void ResetDesktop()
        {
        }

        public override void SetPerspective(PerspectiveUtil.PerspectiveType? perspectiveType)
        {
            Perspective = perspectiveType;
        }

        /// <summary>
        /// A visible full-window view overrides the stored perspective. For example, with
        /// Perspective set to a modeling perspective and the full window shown,
        /// FULLWINDOW_PERSPECTIVE is returned.
        /// </summary>
        public override PerspectiveUtil.PerspectiveType? GetPerspective()
        {
            if (m_fullWindowView.Visibility == Visibility.Visible)
            {
                return PerspectiveUtil.PerspectiveType.FULLWINDOW_PERSPECTIVE;
            }
            else
                return Perspective;
        }

        /// <summary>
        /// No history is kept, so the last perspective is the current one.
        /// </summary>
        public override PerspectiveUtil.PerspectiveType? GetLastPerspective()
        {
            return GetPerspective();
        }
        
        public override IPerspectiveDefinitionContainer GetPerspectiveDefinitionContainer()
        {
            return this;
        }

        public override void PostApplicationStartup(bool shareWithPrimary, bool show)
        {
            if (HostDesktopCommunicator != null)
            {
                HostDesktopCommunicator.PostApplicationStartup();
            }
        }

        /// <summary>
        /// Looks up an already loaded assembly whose name starts with "TestCore" and opens its
        /// TestRunnerView type in a new window, passing this desktop to its constructor. If no such
        /// assembly is loaded yet, the flag stays false and a later call retries.
        /// </summary>
        public void ShowTestRunner()
        {
            if (m_testRunnerCreated)
                return;

            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().Where(candidate => candidate.GetName().Name.StartsWith("TestCore")).FirstOrDefault();
            if (assembly == null)
                return;
            Type[] types = assembly.GetTypes();
            foreach (Type type in types)
            {
                if (type.Name == "TestRunnerView")
                {
                    Object o = Activator.CreateInstance(type, this);
                    new Window() { Content = o }.Show();
                    break;
                }
            }
            // The flag is set even when no TestRunnerView type was found, so that assembly is
            // searched only once.
            m_testRunnerCreated = true;
        }
    }
    #endregion
}
