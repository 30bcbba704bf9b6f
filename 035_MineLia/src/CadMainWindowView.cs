/*
 * Adapts the CAD view to the IMainWindowView contract. Ribbon, visibility and layout members that
 * have no meaning here are empty or return fixed values. Window, grid, view and perspective
 * operations are left abstract for a subclass. The real work is the graphics context: the
 * constructor stores the CadCallback, SetTargetAxis records the canvas tag, and
 * CreateGraphicsContext builds a CadContext3D from both. SetTargetAxis must therefore come first,
 * or the canvas tag is null. CadCallback receives every renderer reaction, and its hooks do
 * nothing until a subclass overrides them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using static Rennetor.Util.ViewUtil;
using Cadcontext;
using MineLia.Controls;
using static MineLia.Controls.PerspectiveUtil;
using Rennetor.Logging;
using Rennetor.Util;
using System.Collections;

namespace MineLia {
    public abstract class CadMainWindowView : IMainWindowView {

        public ExternalBridge ExternalBridge { get; private set; }

        /// <summary>
        /// Canvas tag handed to CadContext3D; null until SetTargetAxis is called.
        /// </summary>
        private string targetAxis = null;
        /// <summary>
        /// Set by CreateGraphicsContext; every call builds a new instance.
        /// </summary>
        private Cadcontext.CadContext3D cadContext3d = null;
        /// <summary>
        /// Shared with CadContext3D and its render listener, so overrides in this object receive
        /// all renderer reactions.
        /// </summary>
        private CadCallback callBackFunctions = null;

        public Control FocusControl { get; private set; }

        public CadMainWindowView(CadCallback callback) {
            callBackFunctions = callback;
            ExternalBridge = new ExternalBridge();
        }
        
        public void SetTargetAxis(string targetAxis) {
            this.targetAxis = targetAxis;
        }

        public void CreateGraphicsContext() {
            // The desktop tag is always empty here, so every callback the listener makes carries
            // an empty desktop string, and targetAxis becomes the canvas tag. A ManagedException
            // from the native context arrives here as a plain Exception carrying only its message.
            cadContext3d = new CadContext3D("", targetAxis, callBackFunctions);
        }
        
        public void DestroyGraphicsContext() {}

        /// <summary>
        /// Always true for this class and its subclasses, since the method is not virtual.
        /// </summary>
        public bool IsCadWindowView() {
            return true;
        }

        public void StoreCurrentRibbonTab() {}
        
        public void RestoreCurrentRibbonTab() {}

        public void SelectRibbonTab(string name) {}

        public void UpdateRibbonIcon(FrameworkElement control, string icon) {}

        public FrameworkElement GetRibbonControl(string name) {
            return null;
        }

        public void FillRibbon(object nMainWindow) {}

        public void SetQuickAccessMenuItemEnable(FrameworkElement control, bool enabled) {}

        public void UpdateRibbonQuickAccessToolbar(object o) {}

        public void UpdateRibbonQuickAccessPosition(bool above) {}

        public void UpdateRibbonMinimize(bool minimized) {}

        // ********** Life cycle ********** 

        public abstract void InitExternalBridge();
        
        public abstract void PostApplicationStartup(bool shareWithPrimary, bool show);

        public bool GetVisible() {
            return true;
        }

        public void SetVisible(bool visible) {}
        
        public void CloseDesktopWindow() {
            DestroyGraphicsContext();
        }

        public abstract Window GetOwner();

        public abstract Dispatcher GetDispatcher();

        public abstract bool IsClosed();

        public abstract bool IsTopmost();

        public abstract bool Activate();

        public abstract void SetWindowStateAndSize(WindowState state, double width, double height, bool exactSize);
        
        public abstract double GetWidth();
        
        public abstract double GetHeight();
        
        public abstract WindowState GetWindowState();

        public abstract void ForceClose(bool mayContactServer);

        // ********** Blocking ********** 

        public abstract List<FrameworkElement> GetBlockingElements();

        /// <summary>
        /// A fresh empty list on each call, so callers may add to it without affecting later calls.
        /// </summary>
        public List<FrameworkElement> GetBlockingRibbonElements() {
            return new List<FrameworkElement>();
        }

        public Control GetFocusControl() {
            // Created lazily on first request and reused afterwards. This class never places the
            // control in any visual tree.
            return FocusControl ?? (FocusControl = new Control());
        }

        // ********** View = ScrollViewer behind window contents ********** 

        public abstract List<FrameworkElement> GetViewPanels();
        
        public abstract List<string> GetOpenOptionalViews();

        // ********** Resources ********** 
        public abstract object FindResource(string resourceKey);
        
        public abstract object TryFindResource(string resourceKey);
        
        // ********** Grids ********** 

        public abstract Grid GetFullWindowGrid();

        public abstract Grid GetModelBuilderGrid();
        
        public abstract Grid GetResultsTableGrid();

        public abstract Grid GetSelectListGrid();

        public abstract Grid GetSettingsGrid();
        
        public abstract Grid GetGraphicsGrid();

        public abstract Grid GetMessageGrid();

        public abstract Grid GetProgressGrid();

        public abstract Grid GetLogGrid();

        public abstract Grid GetExternalProcessGrid();

        public abstract Grid GetBuilderAreaGrid();

        public abstract Grid GetPreviewGrid();

        public abstract Grid GetMaterialPickerGrid();

        public abstract Grid GetHelpGrid();

        public abstract WebBrowser GetHelpBrowser();

        // ********** Views ********** 

        public abstract IDesktopView GetView(string viewID);

        public abstract IEnumerable<IDesktopView> GetViewsStartingWith(string viewID);
        
        public abstract void ActivateView(string viewID, ShowViewOperation operation, FrameworkElement control);

        public abstract void ShowView(string viewID, Grid grid);

        public abstract void ShowView(string viewID, Grid grid, ShowViewOperation operation);

        public abstract string GetActiveView();

        public abstract DependencyObject GetActiveDependencyObject();

        public abstract void CloseView(string viewID);

        public abstract void RequestClose(string viewID);
        
        public void MoveViewToView(string viewID, string targetViewID) {}

        public void TileView(string viewID, bool vertical) { }

        public void StackViews(string viewID) { }

        public abstract void EnterFullWindowMode();

        public abstract void LeaveFullWindowMode(Controls.PerspectiveUtil.PerspectiveType? newPerspective);

        public abstract void CycleView(bool next);

        // ********** MainWindow ********** 

        public void SetIcon(string icon) {}

        public abstract void SetTitle(string title);

        public void SetFallbackFocus() {}

        public void SetDisableCloseWhileBlocked(bool disableCloseWhileBlocked) {}

        public abstract IDesktopView MakeDesktopView(string viewContainerTag, string widgetBlockingUtil, FrameworkElement content);

        public void SetIsRecordingCode(bool isRecordingCode) { }

        public void HandleDialogKeypress(object sender, KeyEventArgs e) { }

        public abstract Controls.IStatusBar GetStatusBar();

        // ********** Perspectives ********** 

        public abstract void ResetDesktop();

        public abstract void SetPerspective(Controls.PerspectiveUtil.PerspectiveType? perspectiveType);

        public abstract Controls.PerspectiveUtil.PerspectiveType? GetPerspective();

        public abstract Controls.PerspectiveUtil.PerspectiveType? GetLastPerspective();

        public abstract IPerspectiveDefinitionContainer GetPerspectiveDefinitionContainer();

        public void AllowNextContextualTabSwitch() {}

        public abstract bool IsFullWindowPerspective();
        
        public abstract void ShowDialog(Window window);
    }

    /// <summary>
    /// Base for the renderer-facing hooks. Every method is a virtual no-op, so subclasses override
    /// only what they need. Integer arguments follow CadRenderEventListener: renderMode 0 is
    /// standard, 1 mesh and 2 volume; dimensions are 3 domain, 2 boundary, 1 edge, 0 point and -1
    /// none.
    /// </summary>
    public abstract class CadCallback {
        
        public CadCallback() {}

        private Action<object> m_additionalRenderHandlerAction;
        
        /// <summary>
        /// Whether this is null switches repaint handling. When null, CadContext3D repaints on
        /// every context change with the desktop tag. When set, the listener forwards every
        /// renderer event to it and repaints at most once per finished canvas scene, passing an
        /// empty desktop string. When set, it also stops RENDER_MASK from forcing mesh mode while a
        /// SURFACE scene is connected.
        /// </summary>
        public virtual Action<object> AdditionalRenderHandler {
            get { return m_additionalRenderHandlerAction; }
            set { m_additionalRenderHandlerAction = value; }
        }

        public virtual void SetRenderMode(String desktop, int renderMode) {}

        public virtual void ChangeSelectionFilter(String desktop, int selectionDimension) {}

        /// <summary>
        /// type is an MgdMarkType cast to int. A clear arrives as partIds {-1} with clearAll true.
        /// changedDomain is -1 when a scene is disconnected, or a single dimension when all its
        /// parts are unmarked. Otherwise partIds are already translated to real ids wherever a
        /// mapping exists.
        /// </summary>
        public virtual void HighlightSelected(String desktopTag, int type, int[] partIds, bool flag, int changedDomain, bool clearAll = false) {}

        /// <summary>
        /// mouseListenerType is either "addlistener" or "removelistener".
        /// </summary>
        public virtual void ChangeMouseListener(String desktop, String mouseListenerType) {}

        public virtual void SetSymbolsRenderMode(String desktop, bool renderSymbols) {}

        public virtual void Repaint(String desktop) {}
    }
}
