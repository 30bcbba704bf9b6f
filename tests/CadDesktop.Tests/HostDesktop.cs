/*
 * HostDesktop is a minimal embedded desktop for the tests. It reports a fixed 800 by 600 size at
 * the origin and ignores title, view, progress and status calls. PostApplicationStartup runs
 * whatever action the session start has set, which is how tests learn that the desktop is up.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.ManagedRenderEvents;

namespace CadDesktop.Tests
{
    /// <summary>
    /// The CAD add-in's part of the embedded desktop, as the add-ins hand it to the launcher:
    /// a window-thread control and the actions the session start sets.
    /// </summary>
    internal class HostDesktop : ICadEmbeddedDesktop
    {
        public IManagedRenderCommands ManagedCommandsHandler { get; set; }
        public bool HandleManagedEvents { get; set; } = true;
        public Action ClosingAction { get; set; }
        public Action<string, bool> CloseDesktopViewAction { get; set; }
        /// <summary>
        /// A fresh WinForms control is created with each instance and serves as the object that
        /// calls are marshalled through.
        /// </summary>
        public ISynchronizeInvoke SynchronizationControl { get; set; } = new Control();
        public Action PostApplicationStartupAction { get; set; }
        public Action ModelInitialized { get; set; }

        public void SetTitle(string viewID, string title) { }
        public void SetIcon(string viewID, string icon) { }
        public Control GetHostForView(string viewID) { return null; }
        public void ShowView(string viewID) { }
        public void SetTitle(string title) { }
        public void SetStatusBar(string statusbarText, string serverMemoryToolTip) { }
        public void SetProgress(int work) { }
        public void HideProgress(bool operationalCancelButton) { }
        public int GetWidth() { return 800; }
        public int GetHeight() { return 600; }
        public int[] GetDesktopLocation() { return new[] { 0, 0 }; }
        /// <summary>
        /// When no action is set, the call does nothing.
        /// </summary>
        public void PostApplicationStartup() { PostApplicationStartupAction?.Invoke(); }
        public void SetBlockingClose(string viewId, bool blockingClose) { }
        public void ModelBuilderEnableChanged(bool oldValue, bool newValue) { }
        public void SetCancel(bool visible, bool enabled, string icon, string cancelTooltip, string progressTooltip) { }
    }
}
