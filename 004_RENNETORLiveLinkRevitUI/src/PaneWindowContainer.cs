/*
 * Supplies the content and initial placement of one Revit dockable pane, docking the WPF element
 * given to the constructor as a tab behind the Project Browser. After Revit has called
 * SetupDockablePane, each view activation in Revit shows the pane again, found by the stored pane
 * id. Errors in both steps appear in a message box instead of being thrown to Revit.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System;
using System.Windows;

namespace RENNETOR.LiveLink.Revit.UI
{
    class PaneWindowContainer : IDockablePaneProvider
    {
        private readonly FrameworkElement frameworkElement;
        private readonly UIControlledApplication uiControlledApplication;
        DockablePaneId dockablePaneId;

        public PaneWindowContainer(UIControlledApplication uiControlledApplication, FrameworkElement containerFrameworkElement, DockablePaneId dockablePaneId)
        {
            this.uiControlledApplication = uiControlledApplication;
            this.dockablePaneId = dockablePaneId;
            frameworkElement = containerFrameworkElement;
        }

        public void SetupDockablePane(DockablePaneProviderData data)
        {
            try
            {
                data.FrameworkElement = frameworkElement;
                data.InitialState = new DockablePaneState
                {
                    DockPosition = DockPosition.Tabbed,
                    TabBehind = Autodesk.Revit.UI.DockablePanes.BuiltInDockablePanes.ProjectBrowser
                };
                // The handler is attached in SetupDockablePane, so the reopening behavior starts
                // only once Revit has set the pane up.
                uiControlledApplication.ViewActivated += uiControlledApplication_ViewActivated;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        void uiControlledApplication_ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            try
            {
                // Shows the pane again even if the user closed it, each time any view becomes
                // active.
                uiControlledApplication.GetDockablePane(dockablePaneId).Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
