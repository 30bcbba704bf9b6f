/*
 * Hosts the add-in's WinForms panels inside three Inventor dockable windows: a model-builder tree
 * window, a settings window whose tab control can also receive a library page, and a floating
 * bottom window holding a shared tab control of optional views. Callers pass view identifier
 * strings, and each routing method (SetIcon, SetTitle, GetHostForView, ShowView) classifies the
 * string through DesktopLaunchUtils.Utils.GetRennetorView. It then forwards the id to
 * ModelBuilderControl, to SettingsWindowsControl, or to a page of the bottom tab control keyed by
 * that id. Windows and pages are created on demand and kept in fields so later calls reuse them.
 * CommandEndingIdentifier must be set before any window is created, because it is part of every
 * internal window name.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Rennetor.FendaTix.AddIn;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;
using static Rennetor.FendaTix.AddIn.DesktopHostHandling.UtilsBase;
using Rennetor.FendaTix.AddIn.UserControls;
using Rennetor.InventorOneWindowAddIn.FileHandling;
using DockStyle = System.Windows.Forms.DockStyle;

namespace Rennetor.InventorOneWindowAddIn
{
    /// <summary>
    /// Holds no windows until a creation method runs; the constructor only stores the client id,
    /// the application and the resources.
    /// </summary>
    internal class EmbeddedControlsHandler
    {
        /// <summary>
        /// Appended after a colon to each dockable window's internal name, for example
        /// "RennetorMultiphysicsTree:" plus this value. That same full name is used to look the
        /// window up again right after DockableWindows.Add, so it must not change between creating
        /// a window and attaching its control.
        /// </summary>
        internal string CommandEndingIdentifier { get; set; }
        #region Private Variables

        /// <summary>
        /// Passed to DockableWindows.Add as the client id for every window this class creates.
        /// </summary>
        private readonly string m_clientId;
        private readonly Inventor.Application m_inventorApplication;
        private readonly CsResources m_csResources;
        /// <summary>
        /// Panel that hosts the bottom tab control. It is built once in
        /// CreateBottomPanesDockableWindow, and its null state marks whether the tab control has
        /// been docked into it yet.
        /// </summary>
        private Panel m_RennetorMultiphysicsBottomPanel;
        /// <summary>
        /// Shared tab control for the optional bottom views. Its pages are keyed by view id, so the
        /// ContainsKey and indexer lookups below use the id both as key and as initial caption, and
        /// ShowToolTips lets page tooltips appear.
        /// </summary>
        private readonly TabControl m_rennetorMultiphysicsBottomPanesTabControl = new TabControl { ShowToolTips = true };
        /// <summary>
        /// Minimum sizes, each built as (Width, Height); for example, the tree window's minimum is
        /// width 200 and height 560.
        /// </summary>
        private Size m_minimumSettingsPaneSize = new Size(300, 560),
                     m_minimumBottomPanesSize = new Size(400, 100),
                     m_minimumMphTreePaneSize = new Size(200, 560);
        /// <summary>
        /// Library page built lazily by OpenModelLibrary and placed in the settings tab control,
        /// not the bottom one.
        /// </summary>
        private TabPage m_modelLibraryTabPage;
        /// <summary>
        /// Page references cached by GetOptionalViewsTab when the matching page is added. The
        /// Show*Tab methods do nothing while these are null.
        /// </summary>
        private TabPage m_resultsTabPage;
        private TabPage m_messagesTabPage;
        /// <summary>
        /// Constructed with the bottom panel in CreateBottomPanesDockableWindow and selected by
        /// ShowTestRunnerTab.
        /// </summary>
        private TabPage m_testRunnerTabPage;
        private TabPage m_externalProcessTabPage;
        private TabPage m_progressTabPage;
        private TabPage m_logTabPage;

        public bool IsRennetorModelLibraryCreated { get; set; }
        public bool IsTabControlCreated { get; set; }

        #endregion

        #region Public Variables
        /// <summary>
        /// Window references filled in by the creation methods. Null means that window has not been
        /// created yet, which is what CreateDockableWindows, OpenModelLibrary, GetOptionalViewsTab
        /// and ResetDesktop test.
        /// </summary>
        public Inventor.DockableWindow DockableWindowMphTree { get; set; }
        public Inventor.DockableWindow DockableWindowSettingsTabs { get; set; }
        public Inventor.DockableWindow DockableWindowBottomPanes { get; set; }
        public Inventor.BrowserPane MphTreeBrowserPane { get; set; }

        /// <summary>
        /// Built on the first CreateMphTreeWindow call and reused afterwards, so a second call
        /// embeds the same control into the newly added window.
        /// </summary>
        public ModelBuilderControl ModelBuilderControl { get; private set; }
        /// <summary>
        /// Built in CreateRennetorMultiphysicsPanesWindow. SettingsPanesTabControl and every
        /// settings routing case dereference it, so that method must have run first.
        /// </summary>
        public SettingsWindowsControl SettingsWindowsControl { get; private set; }

        /// <summary>
        /// The bottom tab control exists from construction, so this returns a usable control even
        /// before its dockable window is created.
        /// </summary>
        public TabControl OptionalViewsTabControl
        {
            get { return m_rennetorMultiphysicsBottomPanesTabControl; }
        }
        public TabControl SettingsPanesTabControl
        {
            get { return SettingsWindowsControl.TabControl; }
        }
        #endregion


        #region Public Methods
        /// <summary>
        /// Create EmbeddedControlsHandler instance. 
        /// </summary>
        /// <param name="clientId">Used to identify this add-in with Inventor application</param>
        /// <param name="inventorApplication">Inventor application running this add-in</param>
        public EmbeddedControlsHandler(string clientId, Inventor.Application inventorApplication,
                                       CsResources csResources)
        {
            // Makes WinForms throw InvalidOperationException when a control is touched from a
            // thread other than the one that created it. This is a static, process-wide setting,
            // not a per-instance one.
            Control.CheckForIllegalCrossThreadCalls = true;
            m_clientId = clientId;
            m_inventorApplication = inventorApplication;
            m_csResources = csResources;

        }

        /// <summary>
        /// Creates the tree window every time it is called, but creates the settings and bottom
        /// windows only while their fields are still null. Repeated calls therefore add another
        /// tree window but reuse the other two.
        /// </summary>
        internal void CreateDockableWindows()
        {
            CreateMphTreeWindow();

            // Create Mph Control Panes window
            if (DockableWindowSettingsTabs == null)
            {
                CreateRennetorMultiphysicsPanesWindow();
            }
            if (DockableWindowBottomPanes == null)
            {
                CreateBottomPanesDockableWindow();
            }
        }

      /// <summary>
        /// Display the Model library pane.
        /// </summary>

        internal void OpenModelLibrary()
        {
            // Any exception while building the library page is swallowed. The next call retries,
            // because the Controls.Count test below still finds an empty page.
            try
            {
                // The page lives in the settings tab control, so that window and
                // SettingsWindowsControl must exist before SettingsPanesTabControl is read.
                if (DockableWindowSettingsTabs == null)
                {
                    CreateRennetorMultiphysicsPanesWindow();
                }


                if (m_modelLibraryTabPage == null)
                {
                    m_modelLibraryTabPage = new TabPage
                    {
                        Name = "ModelLibrary",
                        Text =
                            CsResources.LocalizeAndCapitalizeAll("Application_libraries"),
                        ToolTipText = CsResources.LocalizeAndCapitalizeAll(
                            "RENNETOR_model_library")
                    };
                }

                // An empty page means the library control has not been attached yet. After one
                // full pass the page holds one control, so later calls only reselect the tab and
                // the open handler stays subscribed exactly once.
                if (m_modelLibraryTabPage.Controls.Count == 0)
                {
                    DockableWindowSettingsTabs.Visible = true;

                    // Prevents adding the same page twice when the page is already in the tab
                    // control but its library control was never attached.
                    if (!SettingsPanesTabControl.TabPages.Contains(m_modelLibraryTabPage))
                    {
                        SettingsPanesTabControl.TabPages.Add(m_modelLibraryTabPage);
                    }
                    var m_modelLibraryControl = new ModelLibraryControl { Dock = DockStyle.Fill, };
                    m_modelLibraryTabPage.Controls.Add(m_modelLibraryControl);
                    m_modelLibraryControl.Show();
                    // Fills the control with the individual library's models before the open event
                    // is wired.
                    m_modelLibraryControl.AddModelsContent(ModelFilterContent.IndividualLibrary);
                    m_modelLibraryControl.OpenModelCalled += modelLibraryControl_OpenModelCalled;
                }
                m_modelLibraryTabPage.Show();
                SettingsPanesTabControl.SelectedTab = m_modelLibraryTabPage;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles an open request from the library control. It forwards the file's full path to
        /// FileHandler.OpenMphFile, passing false and true as the other two arguments.
        /// </summary>
        private void modelLibraryControl_OpenModelCalled(FileInfo mphmodelfileinfo)
        {
            FileHandler.OpenMphFile(mphmodelfileinfo.FullName, false, true);
        }
        /// <summary>
        /// Create the dockable window for the Rennetor browser
        /// </summary>
        internal void CreateMphTreeWindow()
        {
            // Registers a new Inventor dockable window. Its internal name,
            // "RennetorMultiphysicsTree:" plus CommandEndingIdentifier, is rebuilt below to fetch
            // the same window again, and its caption joins two localized strings with " - ".
            var mphTreeDockableWindow =
                m_inventorApplication.UserInterfaceManager.DockableWindows.Add(m_clientId,
                                                                               "RennetorMultiphysicsTree:" +
                                                                               CommandEndingIdentifier,
                                                                               CsResources.LocalizeAndCapitalizeAll(
                                                                                   "RENNETOR_Multiphysics") + " - " +
                                                                               CsResources.LocalizeAndCapitalize(
                                                                                   "Model_builder"));

            DockableWindowMphTree = mphTreeDockableWindow;

            // The control is kept across calls, so only the first call constructs it.
            if (ModelBuilderControl == null)
            {
                ModelBuilderControl = new ModelBuilderControl { Dock = DockStyle.Fill };
            }

            // Finds the window by its internal name and embeds the WinForms control through its
            // native handle. Reading Handle forces the handle to be created if it does not exist
            // yet.
            m_inventorApplication.UserInterfaceManager.DockableWindows[
                "RennetorMultiphysicsTree:" + CommandEndingIdentifier].AddChild(ModelBuilderControl.Handle);

            mphTreeDockableWindow.ShowTitleBar = true; //Show the title bar.
            // Passes the stored size's Height first and its Width second.
            mphTreeDockableWindow.SetMinimumSize(m_minimumMphTreePaneSize.Height, m_minimumMphTreePaneSize.Width);

            // Only a window with no saved user layout gets the default width of 200. A failure to
            // set the width is ignored so that docking and showing still run.
            if (!mphTreeDockableWindow.IsCustomized)
            {
                try
                {
                    mphTreeDockableWindow.Width = 200;
                }
                catch (Exception)
                {
                }
            }
            // A customized window returns to its last known dock position; a new one docks at the
            // top.
            if (mphTreeDockableWindow.IsCustomized)
            {
                mphTreeDockableWindow.DockingState = Inventor.DockingStateEnum.kDockLastKnown;
            }
            else
            {
                mphTreeDockableWindow.DockingState = Inventor.DockingStateEnum.kDockTop;
            }
            mphTreeDockableWindow.Visible = true; //Make the new window visible.
        }


        /// <summary>
        /// Builds the settings window around SettingsWindowsControl in the same steps as the tree
        /// window, under the internal name "RennetorMultiphysics:" plus CommandEndingIdentifier.
        /// Every exception is swallowed, so if Add throws, DockableWindowSettingsTabs stays null
        /// and callers creating on null will try again.
        /// </summary>
        internal void CreateRennetorMultiphysicsPanesWindow()
        {
            try
            {
                if (SettingsWindowsControl == null)
                {
                    SettingsWindowsControl = new SettingsWindowsControl();
                }
                var testRunnerDockableWindow =
                    m_inventorApplication.UserInterfaceManager.DockableWindows.Add(m_clientId,
                                                                                   "RennetorMultiphysics:" +
                                                                                   CommandEndingIdentifier,
                                                                                   CsResources.LocalizeAndCapitalizeAll(
                                                                                       "RENNETOR_Multiphysics"));

                // Stored before the control is attached. If a later step throws, the window is
                // still recorded, and CreateDockableWindows will not add it a second time.
                DockableWindowSettingsTabs = testRunnerDockableWindow;
                m_inventorApplication.UserInterfaceManager.DockableWindows[
                    "RennetorMultiphysics:" + CommandEndingIdentifier].AddChild(SettingsWindowsControl.Handle);

                testRunnerDockableWindow.ShowTitleBar = true; //Show the title bar.

                testRunnerDockableWindow.SetMinimumSize(m_minimumSettingsPaneSize.Height,
                                                        m_minimumSettingsPaneSize.Width);
                // Same rule as the tree window: saved layouts reopen where they were last docked,
                // new windows dock at the top.
                if (testRunnerDockableWindow.IsCustomized)
                {
                    testRunnerDockableWindow.DockingState = Inventor.DockingStateEnum.kDockLastKnown;
                }
                else
                {
                    testRunnerDockableWindow.DockingState = Inventor.DockingStateEnum.kDockTop;
                }
                testRunnerDockableWindow.Visible = true; //Make the new window visible.
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Create dockable window that contains Messages and TestRunner tabs.
        /// </summary>
        private void CreateBottomPanesDockableWindow()
        {
            // The window is later found again through DockableWindowBottomPanes.InternalName,
            // which holds this same name, when the panel is attached.
            string dockableWindowInternalName = "RennetorMultiphysicsBottomPanes:" + CommandEndingIdentifier;
            var dockableWindow = m_inventorApplication.UserInterfaceManager.DockableWindows.Add(m_clientId,
                                                                                                dockableWindowInternalName,
                                                                                                CsResources.
                                                                                                    LocalizeAndCapitalizeAll
                                                                                                    ("RENNETOR_Multiphysics"));
            DockableWindowBottomPanes = dockableWindow;

            // The panel, the TestRunner page and the tab control's docking are set up once. Later
            // calls attach the same panel to the newly added window.
            if (m_RennetorMultiphysicsBottomPanel == null)
            {
                m_RennetorMultiphysicsBottomPanel = new Panel { Dock = DockStyle.Fill };

                m_testRunnerTabPage = new TabPage("TestRunner");

                m_rennetorMultiphysicsBottomPanesTabControl.Dock = DockStyle.Fill;
                
                m_RennetorMultiphysicsBottomPanel.Controls.Add(m_rennetorMultiphysicsBottomPanesTabControl);
            }
            m_inventorApplication.UserInterfaceManager.DockableWindows[
                DockableWindowBottomPanes.InternalName].AddChild(m_RennetorMultiphysicsBottomPanel.Handle);

            DockableWindowBottomPanes.ShowTitleBar = true; //Show the title bar.
            DockableWindowBottomPanes.SetMinimumSize(m_minimumBottomPanesSize.Height,
                                                     m_minimumBottomPanesSize.Width);

            
            // Unlike the other two windows, this one always starts floating, whatever IsCustomized
            // says.
            DockableWindowBottomPanes.DockingState = Inventor.DockingStateEnum.kFloat;

            DockableWindowBottomPanes.Visible = true; //Make the new window visible.
        }

        /// <summary>
        /// Show Results tab programmatically.
        /// </summary>
        public void ShowResultsTab()
        {
            // Does nothing until GetOptionalViewsTab has added the results page. The next three
            // Show methods follow the same rule with their own cached pages.
            if (m_resultsTabPage != null)
            {
                m_rennetorMultiphysicsBottomPanesTabControl.SelectTab(m_resultsTabPage);
            }
        }

        public void ShowMessagesTab()
        {
            if (m_messagesTabPage != null)
            {
                m_rennetorMultiphysicsBottomPanesTabControl.SelectTab(m_messagesTabPage);
            }
        }

        public void ShowLogTab()
        {
            if (m_logTabPage != null)
            {
                m_rennetorMultiphysicsBottomPanesTabControl.SelectTab(m_logTabPage);
            }
        }

        public void ShowProgressTab()
        {
            if (m_progressTabPage != null)
            {
                m_rennetorMultiphysicsBottomPanesTabControl.SelectTab(m_progressTabPage);
            }
        }
        public void ShowExternalProcess()
        {
            if (m_externalProcessTabPage != null)
            {
                m_rennetorMultiphysicsBottomPanesTabControl.SelectTab(m_externalProcessTabPage);
            }
        }

        /// <summary>
        /// Needs both the bottom window and the TestRunner page. It makes the window visible before
        /// selecting the page, so the selection shows.
        /// </summary>
        public void ShowTestRunnerTab()
        {
            if (DockableWindowBottomPanes != null)
            {
                if (m_testRunnerTabPage != null)
                {
                    DockableWindowBottomPanes.Visible = true;
                    m_testRunnerTabPage.Visible = true;
                    m_rennetorMultiphysicsBottomPanesTabControl.SelectedTab = m_testRunnerTabPage;
                }
            }
        }

        /// <summary>
        /// Routes an icon to the control that owns the view. ModelBuilder, NewModelWizard,
        /// OpenMphFile and Add_Study go to ModelBuilderControl, PropertiesNode goes to
        /// SettingsWindowsControl, and every other kind is ignored.
        /// </summary>
        public void SetIcon(string viewId, string icon)
        {
            RennetorView rennetorView = DesktopLaunchUtils.Utils.GetRennetorView(viewId);
            switch (rennetorView)
            {
                case RennetorView.ModelBuilder:
                    ModelBuilderControl.SetIcon(viewId, icon);
                    break;
                case RennetorView.NewModelWizard:
                    ModelBuilderControl.SetIcon(viewId, icon);
                    break;
                case RennetorView.OpenMphFile:
                    ModelBuilderControl.SetIcon(viewId, icon);
                    break;
                case RennetorView.Undefined:
                    break;
                case RennetorView.Add_Study:
                    ModelBuilderControl.SetIcon(viewId, icon);
                    break;
                case RennetorView.PropertiesNode:
                    SettingsWindowsControl.SetIcon(viewId, icon);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Routes a title to the owner of the view. ModelBuilder goes to ModelBuilderControl;
        /// Settings, NewModelWizard, OpenMphFile, Add_Study and PropertiesNode go to
        /// SettingsWindowsControl. Bottom-pane kinds rename their page, and other kinds are
        /// ignored. Here NewModelWizard, OpenMphFile and Add_Study reach SettingsWindowsControl,
        /// while SetIcon sends them to ModelBuilderControl.
        /// </summary>
        public void SetTitle(string viewId, string title)
        {
            RennetorView rennetorView = DesktopLaunchUtils.Utils.GetRennetorView(viewId);
            switch (rennetorView)
            {
                case RennetorView.ModelBuilder:
                    ModelBuilderControl.SetTitle(viewId, title);
                    break;
                case RennetorView.Settings:
                    SettingsWindowsControl.SetTitle(viewId, title);
                    break;
                case RennetorView.NewModelWizard:
                    SettingsWindowsControl.SetTitle(viewId, title);
                    break;
                case RennetorView.OpenMphFile:
                    SettingsWindowsControl.SetTitle(viewId, title);
                    break;
                case RennetorView.Add_Study:
                    SettingsWindowsControl.SetTitle(viewId, title);
                    break;
                case RennetorView.Undefined:
                    break;
                case RennetorView.PropertiesNode:
                    SettingsWindowsControl.SetTitle(viewId, title);
                    break;
                case RennetorView.Message:
                    // The page is keyed by viewId. A title for a page that has not been added yet
                    // is dropped; no page is created for it.
                    if (m_rennetorMultiphysicsBottomPanesTabControl.TabPages.ContainsKey(viewId))
                        m_rennetorMultiphysicsBottomPanesTabControl.TabPages[viewId].Text = title;
                    break;
                case RennetorView.ResultsTable:
                    if (m_rennetorMultiphysicsBottomPanesTabControl.TabPages.ContainsKey(viewId))
                        m_rennetorMultiphysicsBottomPanesTabControl.TabPages[viewId].Text = title;
                    break;
                case RennetorView.Log:
                    if (m_rennetorMultiphysicsBottomPanesTabControl.TabPages.ContainsKey(viewId))
                        m_rennetorMultiphysicsBottomPanesTabControl.TabPages[viewId].Text = title;
                    break;
                case RennetorView.ExternalProcess:
                    if (m_rennetorMultiphysicsBottomPanesTabControl.TabPages.ContainsKey(viewId))
                        m_rennetorMultiphysicsBottomPanesTabControl.TabPages[viewId].Text = title;
                    break;
                case RennetorView.Progress:
                    if (m_rennetorMultiphysicsBottomPanesTabControl.TabPages.ContainsKey(viewId))
                        m_rennetorMultiphysicsBottomPanesTabControl.TabPages[viewId].Text = title;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Creates the bottom window on demand, then adds a page keyed and captioned by viewId for
        /// tab-bearing kinds when none exists. It caches the page for kinds that have a Show
        /// method, then selects and returns the page. It returns null when the window is still
        /// missing, or when no page exists for the id, for example ConvergencePlot with an id never
        /// added.
        /// </summary>
        public TabPage GetOptionalViewsTab(RennetorView rennetorView, string viewId)
        {
            if (DockableWindowBottomPanes == null)
            {
                CreateBottomPanesDockableWindow();
            }
            // Checked again after the creation attempt, so a missing window returns null before
            // the tab control is touched.
            if (DockableWindowBottomPanes == null)
                return null;

            switch (rennetorView)
            {
                case RennetorView.Message:
                        // A repeated call with the same id adds nothing and returns the existing
                        // page. A call with a new id of the same kind adds a second page and
                        // replaces the cached reference, so ShowMessagesTab then selects the newer
                        // page.
                        if (!m_rennetorMultiphysicsBottomPanesTabControl.TabPages.ContainsKey(viewId))
                        {
                            m_rennetorMultiphysicsBottomPanesTabControl.TabPages.Add(viewId, viewId);
                            m_messagesTabPage = m_rennetorMultiphysicsBottomPanesTabControl.TabPages[viewId];
                        }
                    break;
                case RennetorView.ResultsTable:
                        if (!m_rennetorMultiphysicsBottomPanesTabControl.TabPages.ContainsKey(viewId))
                        {
                            m_rennetorMultiphysicsBottomPanesTabControl.TabPages.Add(viewId, viewId);
                            m_resultsTabPage = m_rennetorMultiphysicsBottomPanesTabControl.TabPages[viewId];
                        }
                    break;
                case RennetorView.Log:
                        if (!m_rennetorMultiphysicsBottomPanesTabControl.TabPages.ContainsKey(viewId))
                        {
                            m_rennetorMultiphysicsBottomPanesTabControl.TabPages.Add(viewId, viewId);
                            m_logTabPage = m_rennetorMultiphysicsBottomPanesTabControl.TabPages[viewId];
                        }
                    break;
                case RennetorView.ExternalProcess:
                    if (!m_rennetorMultiphysicsBottomPanesTabControl.TabPages.ContainsKey(viewId))
                    {
                        m_rennetorMultiphysicsBottomPanesTabControl.TabPages.Add(viewId, viewId);
                        m_externalProcessTabPage = m_rennetorMultiphysicsBottomPanesTabControl.TabPages[viewId];
                    }
                    break;
                case RennetorView.Progress:
                    if (!m_rennetorMultiphysicsBottomPanesTabControl.TabPages.ContainsKey(viewId))
                    {
                        m_rennetorMultiphysicsBottomPanesTabControl.TabPages.Add(viewId, viewId);
                        m_progressTabPage = m_rennetorMultiphysicsBottomPanesTabControl.TabPages[viewId];
                    }
                    break;
                // These kinds get a page but no cached reference, so no Show method reaches them.
                case RennetorView.PropertiesNode:
                case RennetorView.ExternalProcessGraphics:
                    if (!m_rennetorMultiphysicsBottomPanesTabControl.TabPages.ContainsKey(viewId))
                    {
                        m_rennetorMultiphysicsBottomPanesTabControl.TabPages.Add(viewId, viewId);
                    }
                    break;
                case RennetorView.ExternalProcessTable:
                    if (!m_rennetorMultiphysicsBottomPanesTabControl.TabPages.ContainsKey(viewId))
                    {
                        m_rennetorMultiphysicsBottomPanesTabControl.TabPages.Add(viewId, viewId);
                    }
                    break;
                    
                // No page is created for these kinds, so the lookup below returns null unless a
                // page with this id already exists.
                case RennetorView.ConvergencePlot:
                case RennetorView.HighPerformanceComputing:
                    break;
            }

            // Kinds with no case in the switch, such as Settings, also fall through to this
            // lookup, so they return a page only if one already exists under this id.
            if (!m_rennetorMultiphysicsBottomPanesTabControl.TabPages.ContainsKey(viewId))
                return null;
            m_rennetorMultiphysicsBottomPanesTabControl.SelectTab(
                m_rennetorMultiphysicsBottomPanesTabControl.TabPages[viewId]);

            return m_rennetorMultiphysicsBottomPanesTabControl.TabPages[viewId];
        }

        /// <summary>
        /// Returns the WinForms control a view should draw into. Model-builder and settings kinds
        /// come from their owning controls, and bottom-pane kinds get a tab page from
        /// GetOptionalViewsTab. Display-only kinds get null, and an unknown kind throws
        /// ArgumentOutOfRangeException, which this method does not catch.
        /// </summary>
        public Control GetHostForView(string viewId)
        {
            var rennetorView = DesktopLaunchUtils.Utils.GetRennetorView(viewId);

            switch (rennetorView)
            {
                case RennetorView.ModelBuilder:
                {
                        // The tree window, and with it ModelBuilderControl, is built on the first
                        // request.
                        if (ModelBuilderControl == null)
                        {
                            CreateMphTreeWindow();
                        }
                        return ModelBuilderControl.GetControl(viewId);
                    } 
                // These settings cases do not create the settings window, so
                // CreateRennetorMultiphysicsPanesWindow must have run before them.
                case RennetorView.NewModelWizard:
                    {
                        return SettingsWindowsControl.GetControl(viewId);
                    }
                case RennetorView.OpenMphFile:
                    {
                        return SettingsWindowsControl.GetControl(viewId);
                    }
                case RennetorView.Settings:
                    {
                        return SettingsWindowsControl.GetControl(viewId);
                    }
                case RennetorView.Add_Study:
                    {
                        return SettingsWindowsControl.GetControl(viewId);
                    }
                case RennetorView.Message:
                {
                        return GetOptionalViewsTab(rennetorView, viewId);
                    } 

                case RennetorView.ResultsTable:
                {
                        return GetOptionalViewsTab(rennetorView, viewId);
                    }
                case RennetorView.Log:
                    {
                        return GetOptionalViewsTab(rennetorView, viewId);
                    }
                case RennetorView.ExternalProcess:
                    {
                        return GetOptionalViewsTab(rennetorView, viewId);
                    }
                case RennetorView.TestRunner:
                {
                    // Only records, in the static flag, that the TestRunner view was requested; no
                    // host control is returned.
                    IsRennetorStarted = true;
                    return null;
                }
                case RennetorView.Progress:
                {
                        // ProgressContainer is static, so it is built and placed in the first
                        // progress page once per process. Later requests return its ProgressPanel,
                        // even when they use another viewId.
                        if (ProgressContainer == null)
                        {
                            ProgressContainer = new ProgressContainer { Dock = DockStyle.Fill };
                            GetOptionalViewsTab(rennetorView, viewId).Controls.Add(ProgressContainer);
                            // The cancel image is loaded only when the resource path resolves to
                            // non-null.
                            string imagePath = ResourceHandler.GetImagePath("cancel.png");
                            if (imagePath != null)
                            {
                                ProgressContainer.OperationalCancelButton.Image = Image.FromFile(imagePath);
                            }
                        }
                        return ProgressContainer.ProgressPanel;
                    }
                case RennetorView.PropertiesNode:
                    {
                        return SettingsWindowsControl.GetControl(viewId);
                    }
                case RennetorView.Graphics:
                case RennetorView.ConvergencePlot:
                case RennetorView.ExternalProcessGraphics:
                case RennetorView.ExternalProcessTable:
                case RennetorView.HighPerformanceComputing:
                    return null;
                default:
                    throw new ArgumentOutOfRangeException();
            }

        }
        // Need this to get the backgrounds consistent for the TestRunner and Progress Information container
        internal static ProgressContainer ProgressContainer { get; set; }

        /// <summary>
        /// Shows desktop views, like Mph tree.
        /// </summary>
        /// <param name="viewId">Normally URL in "mphtree://localhost/view" format.</param>
        public void ShowView(string viewId)
        {
            // Any exception, including ArgumentOutOfRangeException for an unknown kind, is logged
            // through LogHandler.LogException and not rethrown.
            try
            {
                RennetorView rennetorView = DesktopLaunchUtils.Utils.GetRennetorView(viewId);
                switch (rennetorView)
                {
                    // This method only brings existing views forward and never creates them.
                    // Bottom-pane kinds depend on GetOptionalViewsTab having added and cached
                    // their page.
                    case RennetorView.ModelBuilder:
                        ModelBuilderControl.ShowView(viewId);
                        break;
                    case RennetorView.NewModelWizard:
                        SettingsWindowsControl.ShowView(viewId);
                        break;
                    case RennetorView.OpenMphFile:
                        SettingsWindowsControl.ShowView(viewId);
                        break;
                    case RennetorView.Settings:
                        SettingsWindowsControl.ShowView(viewId);
                        break;
                    case RennetorView.Message:
                        ShowMessagesTab();
                        break;
                    case RennetorView.ResultsTable:
                        ShowResultsTab();
                        break;
                    case RennetorView.Log:
                        ShowLogTab();
                        break;
                    case RennetorView.ExternalProcess:
                        ShowExternalProcess();
                        break;
                    case RennetorView.TestRunner:
                        break;
                    case RennetorView.Progress:
                        ShowProgressTab();
                        break;
                    case RennetorView.Add_Study:
                        SettingsWindowsControl.ShowView(viewId);
                        break;
                    case RennetorView.PropertiesNode:
                        SettingsWindowsControl.ShowView(viewId);
                        break;
                    case RennetorView.Graphics:
                    case RennetorView.ConvergencePlot:
                    case RennetorView.ExternalProcessGraphics:
                    case RennetorView.ExternalProcessTable:
                    case RennetorView.HighPerformanceComputing:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
            }
        }

        /// <summary>
        /// Static, so it is shared by all instances; GetHostForView sets it when the TestRunner
        /// view is requested.
        /// </summary>
        public static bool IsRennetorStarted { get; set; }

        /// <summary>
        /// Resets the desktop
        /// </summary>
        public void ResetDesktop()
        {
            // Windows that are still null are skipped. The bottom window is set floating and
            // shown.
            if (DockableWindowBottomPanes != null)
            {
                DockableWindowBottomPanes.DockingState = Inventor.DockingStateEnum.kFloat;
                DockableWindowBottomPanes.Visible = true;
            }

            // The settings and tree windows are first docked right here, then further down docked
            // at the top and made visible, so the later assignment is the state they end in.
            if (DockableWindowSettingsTabs != null)
            {
                DockableWindowSettingsTabs.DockingState = Inventor.DockingStateEnum.kDockRight;
            }

            if (DockableWindowMphTree != null)
            {
                DockableWindowMphTree.DockingState = Inventor.DockingStateEnum.kDockRight;
            }

            if (DockableWindowMphTree != null)
            {
                DockableWindowMphTree.DockingState = Inventor.DockingStateEnum.kDockTop;
                DockableWindowMphTree.Visible = true;
                // The window's Control is cast with as, so a value that is not a WinForms Control
                // yields null and no repaint is forced.
                Control theControl = DockableWindowMphTree.Control as Control;
                if (theControl != null)
                {
                    theControl.Update();
                }
            }
            if (DockableWindowSettingsTabs != null)
            {
                DockableWindowSettingsTabs.DockingState = Inventor.DockingStateEnum.kDockTop;
                DockableWindowSettingsTabs.Visible = true;
                Control theControl = DockableWindowSettingsTabs.Control as Control;
                if (theControl != null)
                {
                    theControl.Update();
                }
            }

        }

        #endregion
    }
}
