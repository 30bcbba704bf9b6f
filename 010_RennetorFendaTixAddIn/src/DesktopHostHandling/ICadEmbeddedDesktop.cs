/*
 * Declares what a desktop embedded in a CAD window must supply: a Windows Forms control to host
 * each view by ID, titles, icons, status bar text, progress and cancel state, and its size and
 * screen location. Callbacks are assigned as Action properties rather than events, so each slot
 * holds one handler that a later assignment replaces. SynchronizationControl exposes an
 * ISynchronizeInvoke for marshalling calls onto the thread that owns the controls.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.ManagedRenderEvents;

namespace Rennetor.FendaTix.AddIn.DesktopHostHandling
{
    public interface ICadEmbeddedDesktop
    {
        IManagedRenderCommands ManagedCommandsHandler { get; set; }

        bool HandleManagedEvents { get; set; }

        Action ClosingAction { get; set; }

        /// <summary>
        /// Takes a view ID and a bool, the same argument shapes as CloseDesktopView(string, bool
        /// silent) in IMainWindowInitializer.
        /// </summary>
        Action<string, bool> CloseDesktopViewAction { get; set; }

        void SetTitle(string viewID, string title);

        void SetIcon(string viewID, string icon);

        Control GetHostForView(string viewID);

        void ShowView(string viewID);

        ISynchronizeInvoke SynchronizationControl { get; set; }

        Action PostApplicationStartupAction { get; set; }

        Action ModelInitialized { get; set; }

        void SetTitle(string title);

        void SetStatusBar(string statusbarText, string serverMemoryToolTip);

        void SetProgress(int work);

        void HideProgress(bool operationalCancelButton);

        int GetWidth();

        int GetHeight();

        int[] GetDesktopLocation();

        void PostApplicationStartup();

        void SetBlockingClose(string viewId, bool blockingClose);

        void ModelBuilderEnableChanged(bool oldValue, bool newValue);

        void SetCancel(bool visible, bool enabled, string icon, string cancelTooltip, string progressTooltip);
    }
}
