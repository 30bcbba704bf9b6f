using System;
using System.Collections.Generic;
using System.Linq;
using MineLia.Controls;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows;

namespace MineLia {
    public interface IMainWindowView {
        ExternalBridge ExternalBridge { get; }

        Window GetOwner();
        Dispatcher GetDispatcher();
        bool Activate();

        void SetVisible(bool visible);
        bool GetVisible();
        void SetWindowStateAndSize(WindowState state, double width, double height, bool exactSize);
        bool IsClosed();
        bool IsTopmost();
        double GetWidth();
        double GetHeight();
        WindowState GetWindowState();
        void ForceClose(bool mayContactServer);
        void CloseDesktopWindow();

        List<string> GetOpenOptionalViews();

        object FindResource(string resourceKey);
        object TryFindResource(string resourceKey);

        /** Returns grid where full window view should be added. */
        Grid GetFullWindowGrid();

        /** Returns grid where model builder/material browser/physics browser should be added. */
        Grid GetModelBuilderGrid();

        /** Returns grid where results table should be added. */
        Grid GetResultsTableGrid();

        /** Returns grid where view list should be added. */
        Grid GetSelectListGrid();

        /** Returns grid where settings should be added. */
        Grid GetSettingsGrid();

        /** Returns grid where graphics should be added. */
        Grid GetGraphicsGrid();

        /** Returns grid where message view should be added. */
        Grid GetMessageGrid();

        /** Returns grid where progress view should be added. */
        Grid GetProgressGrid();

        /** Returns grid where log view should be added. */
        Grid GetLogGrid();

        /** Returns grid where external process view should be added. */
        Grid GetExternalProcessGrid();

        Grid GetBuilderAreaGrid();

        /** Get grid for report preview. */
        Grid GetPreviewGrid();

        Grid GetMaterialPickerGrid();

        Grid GetHelpGrid();

        WebBrowser GetHelpBrowser();

        Control GetFocusControl();

        /** Get view    */
        IDesktopView GetView(String viewID);

        System.Collections.Generic.IEnumerable<IDesktopView> GetViewsStartingWith(String viewID);

        /**
         * Brings up the view container if existing, if not add grid in a container
         * and display it.
         */
        void ActivateView(String viewID, Rennetor.Util.ViewUtil.ShowViewOperation operation, FrameworkElement control);

        /**
         * Add view to desktop
         *
         * @param viewID    The view id of the view container
         * @param grid      Grid to add to view container
         */
        void ShowView(String viewID, Grid grid);

        void ShowView(String viewID, Grid grid, Rennetor.Util.ViewUtil.ShowViewOperation operation);

        /**
         * Returns active view id or null if no views are available
         *
         * @return active view id
         */
        String GetActiveView();

        DependencyObject GetActiveDependencyObject();

        /**
         * Close view
         *
         * @param viewID    The id of the view container
         */
        void CloseView(String viewID);

        void RequestClose(String viewID);

        /**
         * Set desktop in full window mode  
         */
        void EnterFullWindowMode();

        /**
         * Set desktop back from full window mode
         *
         * @param newPerspective the new perspective or null
         */
        void LeaveFullWindowMode(PerspectiveUtil.PerspectiveType? newPerspective);

        /**
         * Cycle views
         *
         * @param next  true for next view, false for previous view
         */
        void CycleView(bool next);

        /**
         * Tile view horizontally or vertically. 
         *
         * @param viewID    The id of the view container
         * @param vertical  true for vertical, false for horizontal
         */
        void TileView(String viewID, Boolean vertical);

        void MoveViewToView(String viewID, String targetViewID);

        /**
         * Make all views on top of each other
         *
         * @param viewID    View that should be on top
         */
        void StackViews(String viewID);

        /** 
         * Sets the main windows title
         */
        void SetTitle(String title);

        /** 
         * Sets the image
         */
        void SetIcon(String icon);

        /**
         * Convenience method to create a default view.
         */
        IDesktopView MakeDesktopView(String viewContainerTag, String widgetBlockingMethod, FrameworkElement content);

        /** 
         * Get the status bar
         */
        IStatusBar GetStatusBar();

        /** Reset states of open desktop views to their initial states. */
        void ResetDesktop();

        /** Set perspective type */
        void SetPerspective(PerspectiveUtil.PerspectiveType? perspectiveType);

        /** Return the current perspective */
        PerspectiveUtil.PerspectiveType? GetPerspective();

        /** Return the previous perspective */
        PerspectiveUtil.PerspectiveType? GetLastPerspective();

        IPerspectiveDefinitionContainer GetPerspectiveDefinitionContainer();

        /** Set target axis for header and/or axis widget to use (X/Y/Z) */
        void SetTargetAxis(String targetAxis);

        /** Create the graphics context for the canvas view */
        void CreateGraphicsContext();

        /** Destroy the graphics context */
        void DestroyGraphicsContext();

        Boolean IsCadWindowView();

        /** Initialize - add dummy button */
        void InitExternalBridge();

        void StoreCurrentRibbonTab();
        void RestoreCurrentRibbonTab();
        void SelectRibbonTab(string name);

        void UpdateRibbonIcon(FrameworkElement control, string icon);

        FrameworkElement GetRibbonControl(string name);

        void UpdateRibbonQuickAccessToolbar(Object o);

        void UpdateRibbonQuickAccessPosition(Boolean above);

        void SetQuickAccessMenuItemEnable(System.Windows.FrameworkElement control, bool enabled);

        void UpdateRibbonMinimize(bool minimized);

        void FillRibbon(Object nMainWindow);

        List<FrameworkElement> GetBlockingElements();

        List<FrameworkElement> GetBlockingRibbonElements();

        List<FrameworkElement> GetViewPanels();

        void PostApplicationStartup(bool shareWithPrimary, bool show);

        /**
         * Returns true if current perspective is full window.
         *
         * @return true if current perspective is full window
         */
        bool IsFullWindowPerspective();

        /**
         * Dialogs as non-blocking until we figure out a good way of
         * implementing this using events
         */
        void ShowDialog(Window dialog);

        // Fallback for IE6 helper.
        void SetFallbackFocus();

        void SetIsRecordingCode(bool isRecordingCode);

        void HandleDialogKeypress(object sender, System.Windows.Input.KeyEventArgs e);

        void AllowNextContextualTabSwitch();
    }
}
