/*
 * Implements ICadEmbeddedDesktop for Inventor. View, title, icon and cancel calls go to the
 * assigned EmbeddedControlsHandler, progress reports drive a status-bar progress bar, and size and
 * position come from the Inventor application window. Behaviour is plugged in through action
 * properties for startup, model initialization and closing, and each runs only when it is
 * non-null. EmbeddedControlsHandler must be assigned before the view, progress-hide and cancel
 * methods run, as they dereference it without a check. After startup, DialogPopupHandling attaches
 * to Inventor's main frame window and passes each message to default handling.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;

using Rennetor.FendaTix.AddIn;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.ManagedRenderEvents;
using Rennetor.InventorOneWindowAddIn.Common;

using Inventor;

namespace Rennetor.InventorOneWindowAddIn
{
    internal class IxteTiaHandler : ICadEmbeddedDesktop
    {
        // Inventor Application
        private readonly Inventor.Application m_invApp;

        /// <summary>
        /// Created in the constructor and used for every SetProgress and HideProgress call.
        /// </summary>
        private InventorProgressBarHandler m_inventorProgressBarHandler;

        /// <summary>
        /// Created only on the first PostApplicationStartup call; later calls reuse it.
        /// </summary>
        private DialogPopupHandling dialogPopupHandling;

        public IManagedRenderCommands ManagedCommandsHandler { get; set; }

        public IxteTiaHandler(Inventor.Application application)
        {
            m_invApp = application;
            // Managed event handling starts enabled.
            HandleManagedEvents = true;
            m_inventorProgressBarHandler = new InventorProgressBarHandler(m_invApp);
        }

        public EmbeddedControlsHandler EmbeddedControlsHandler { get; set; }

        public Action PostApplicationStartupAction { get; set; }

        public bool HandleManagedEvents { get; set; }

        public Action ClosingAction { get; set; }

        public Action ModelInitialized { get; set; }
        
        public Action<string, bool> CloseDesktopViewAction { get; set; }

        public void SetTitle(string viewID, string title)
        {
            EmbeddedControlsHandler.SetTitle(viewID, title);
        }

        public void SetIcon(string viewID, string icon)
        {
            EmbeddedControlsHandler.SetIcon(viewID, icon);
        }

        public System.Windows.Forms.Control GetHostForView(string viewID)
        {
            return EmbeddedControlsHandler.GetHostForView(viewID);
        }

        public void ShowView(string viewID)
        {
            EmbeddedControlsHandler.ShowView(viewID);
        }

        public ISynchronizeInvoke SynchronizationControl { get; set; }

        public static Action RennetorIsStartedAction { get; set; }
        
        public static bool IsRennetorStarted {get;set;}

        internal bool ModelBuilderEnabled { get; set; }

        public void SetTitle(string title)
        {
           
        }

        public void SetStatusBar(string statusbarText, string serverMemoryToolTip)
        {
        }

        /// <summary>
        /// Work is read on a 0 to 100 scale: 0 starts the bar if it is not running, 100 ends it,
        /// and any other value starts the bar if needed and then updates it. Example: calls of 0,
        /// 40 and 100 start the bar, move it to 40, then end it; a first call of 40 still starts
        /// the bar before updating.
        /// </summary>
        public void SetProgress(int work)
        {
            if (work == 0)
            {
                // start progress, index 100 as max value and show it on status bar of inventor
                if (!m_inventorProgressBarHandler.IsProgressBarStarted())
                m_inventorProgressBarHandler.StartProgressBar(0, 100, "");
            
            }
            else
            {
                if (work == 100)
                {
                    // work completed
                    m_inventorProgressBarHandler.EndProgressBar();
                }
                else
                {
                    if (!m_inventorProgressBarHandler.IsProgressBarStarted())
                    {
                        m_inventorProgressBarHandler.StartProgressBar(0, 100, "");
                    }
                    m_inventorProgressBarHandler.UpdateProgressValue(work);
                }
            }
        }

        /// <summary>
        /// The bar is ended first; cancel button visibility is set only when a progress container
        /// exists.
        /// </summary>
        public void HideProgress(bool operationalCancelButton)
        {
            // end progress if any
            m_inventorProgressBarHandler.EndProgressBar();
            if (EmbeddedControlsHandler.ProgressContainer != null)
                EmbeddedControlsHandler.ProgressContainer.OperationalCancelButton.Visible =
                    operationalCancelButton;
        }

        public int GetWidth()
        {
            return m_invApp.Width;
        }

        public int GetHeight()
        {
            return m_invApp.Height - 35;
        }

        public int[] GetDesktopLocation()
        {
            // Returns left then top, in that order.
            return new[] {m_invApp.Left, m_invApp.Top};
        }

        /// <summary>
        /// Clicks the centre of the active view, then runs the startup action, then attaches to the
        /// main frame window once. Example: a view at left 100, top 50, width 800, height 600 is
        /// clicked at (500, 350); an active view is required.
        /// </summary>
        public void PostApplicationStartup()
        {
            // Click in the center of the view window to activate it for commands
            int activateCommandX = m_invApp.ActiveView.Left + m_invApp.ActiveView.Width / 2;
            int activateCommandY = m_invApp.ActiveView.Top + m_invApp.ActiveView.Height / 2;

            // ClickInView brings the view's window to the foreground, focuses it, sends a left
            // button down and up at those coordinates and then restores the previous cursor
            // position.
            m_invApp.ActiveView.ClickInView(activateCommandX, activateCommandY);
            
            if (PostApplicationStartupAction != null)
            {
                PostApplicationStartupAction();
            }
            
            if (dialogPopupHandling == null)
            {
                dialogPopupHandling = new DialogPopupHandling(new System.IntPtr(m_invApp.MainFrameHWND));
            }
        }

        public void SetBlockingClose(string viewId, bool blockingClose)
        {
        }

        /// <summary>
        /// ModelInitialized fires only on a change from false to true; all other combinations just
        /// record the new value.
        /// </summary>
        public void ModelBuilderEnableChanged(bool oldValue, bool newValue)
        {
            ModelBuilderEnabled = newValue;

            if (!oldValue)
            {
                // Host has enabled the model builder for the first time
                if (newValue)
                {
                    if (ModelInitialized != null)
                    {
                        ModelInitialized();
                    }
                }
            }
        }

        public void SetCancel(bool visible, bool enabled, string icon, string cancelTooltip, string progressTooltip)
        {
            if (EmbeddedControlsHandler.ProgressContainer != null)
            EmbeddedControlsHandler.ProgressContainer.SetCancel(visible, enabled, icon, cancelTooltip, progressTooltip);
        }

        /// <summary>
        /// Runs ClosingAction only if one has been set.
        /// </summary>
        public void CloseIxteTia()
        {
            if (ClosingAction != null)
            {
                ClosingAction();
            }
        }
    }

    // Use the Windows Message Pump to listen for windows system messages
    // Responds to specific window messages
    internal class DialogPopupHandling : NativeWindow
    {
        IntPtr mainWindowHandle = IntPtr.Zero;

        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        protected override void OnHandleChange()
        {
            // Keeps the stored handle in step with the handle this window is now attached to.
            mainWindowHandle = Handle;
        }
        // Listen to the system messages in a window
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // listen to all windows messages
            base.WndProc(ref m);
        }

        public DialogPopupHandling(IntPtr mainWindowHandle)
        {
            this.mainWindowHandle = mainWindowHandle;
            // AssignHandle attaches to the given window, so its messages pass through WndProc.
            AssignHandle(this.mainWindowHandle);
        }
    }
}
