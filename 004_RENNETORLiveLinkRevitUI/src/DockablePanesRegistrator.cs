using Autodesk.Revit.UI;
using LiveLinkForRevitUtils.OneWindowInterfaces;
using System;
using System.Windows;

namespace RENNETOR.LiveLink.Revit.UI
{
    /// <summary>
    /// Registering manager for user controls
    /// </summary>
    class DockablePanesRegistrator : IEmbeddedRevitControls
    {
        /// <summary>
        /// Common Revit API for working with Ribbon in Revit.
        /// </summary>
        private UIControlledApplication uiControlledApplication;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DockablePanesRegistrator(UIControlledApplication uiControlledApplication)
        {
            this.uiControlledApplication = uiControlledApplication;
        }

        /// <summary>
        /// External use of registering of embedded controls, can be called by inheritors.
        /// </summary>
        /// <param name="id">Guid compiled as string.</param>
        /// <param name="title">User control name.</param>
        /// <param name="frameworkElement">Framework object.</param>
        public void RegisterDockablePane(string id, string title, object frameworkElement)
        {
            try
            {
                var currentId = new DockablePaneId(new Guid(id));
                var container = new PaneWindowContainer(uiControlledApplication, frameworkElement as FrameworkElement, currentId);
                uiControlledApplication.RegisterDockablePane(currentId, title, container);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }
}
