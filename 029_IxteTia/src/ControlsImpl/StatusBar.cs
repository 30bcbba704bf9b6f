/*
 * Drives a WPF window's status bar: a progress bar with cancel and progress-view buttons, mirrored
 * to the taskbar progress, plus connection and memory labels. Update stores the show-progress
 * flags that ShowProgress and HideProgress read later, so progress display follows the most recent
 * Update. When an overrider is set, it supplies the progress value and receives cancel clicks;
 * otherwise cancel runs a ProgressCommand through the window's command manager. ShowProgress
 * clears the operational-cancel flag, HideProgress sets it, and Cancel passes it on.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Shell;
using Rennetor.Command;
using Rennetor.Communication;
using Rennetor.Util;
using MineLia.Controls;
using MineLia.Data;
using IxteTia.Bridge;
using IxteTia.Controls;

namespace IxteTia.ControlsImpl
{
    public class StatusBar : IStatusBar, IStatusBarBase
    {
        private readonly MainWindowView mainView;
        private readonly MainWindow mainWindow;
        private string CancelIcon;
        private bool OperationalCancelButton;
        private IStatusBarOverrider overrider;
        private bool ProgressEnabled;
        private bool ProgressViewButtonEnabled;

        public StatusBar(MainWindowView view, MainWindow mainWindow)
        {
            mainView = view;
            this.mainWindow = mainWindow;
            mainView.ProgressViewButton.Content = WidgetUtil.GetImage("window_progress.png");
            mainView.CancelButton.Click += (s, e) => Cancel();
            mainView.ProgressViewButton.Click += (s, e) => GoToView();
        }


        public void SetCancel(bool visible, bool enabled, string icon, string cancelTooltip, string progressTooltip)
        {
            mainView.CancelButton.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
            mainView.CancelButton.IsEnabled = enabled;
            mainView.CancelButton.ToolTip = cancelTooltip;
            mainView.ProgressViewButton.ToolTip = progressTooltip;
            // The cancel image is only reloaded when the icon name differs from the one last
            // applied.
            if (icon == CancelIcon)
                return;
            mainView.CancelButton.Content = WidgetUtil.GetImage(icon);
            CancelIcon = icon;
        }


        public void ShowProgress(int work)
        {
            // An overrider's value replaces the caller's work entirely.
            if (overrider != null)
                work = overrider.GetProgress();
            mainView.CancelButton.Visibility = Visibility.Visible;
            mainView.ProgressViewButton.Visibility =
                ProgressViewButtonEnabled ? Visibility.Visible : Visibility.Collapsed;
            mainView.Progress.Visibility = Visibility.Visible;
            mainView.Progress.Value = work;
            MainRibbonWindow window = mainView.ContainingWindow;
            if (ProgressEnabled)
            {
                // The taskbar takes a fraction, so work is read as a percentage: 45 becomes 0.45.
                window.TaskBarProgress.ProgressValue = 0.01*work;
                // The state is only written when it is not already Normal.
                if (window.TaskBarProgress.ProgressState != TaskbarItemProgressState.Normal)
                    window.TaskBarProgress.ProgressState = TaskbarItemProgressState.Normal;
            }
            else
            {
                window.TaskBarProgress.ProgressState = TaskbarItemProgressState.None;
            }

            OperationalCancelButton = false;
        }

        public void ProgressMessage(string message)
        {
            // An empty message clears the tooltip rather than showing a blank one.
            mainView.Progress.ToolTip = "".Equals(message) ? null : message;
        }


        public void HideProgress(bool operationalCancelButton)
        {
            OperationalCancelButton = operationalCancelButton;
            mainView.CancelButton.Visibility = !operationalCancelButton ? Visibility.Hidden : Visibility.Visible;
            // When the view button is enabled it is Hidden so its space stays reserved; otherwise
            // it is Collapsed.
            mainView.ProgressViewButton.Visibility =
                ProgressViewButtonEnabled ? Visibility.Hidden : Visibility.Collapsed;
            mainView.Progress.Visibility = Visibility.Hidden;
            mainView.ContainingWindow.TaskBarProgress.ProgressState = TaskbarItemProgressState.None;
        }


        public void Update(StatusBarData data)
        {
            // Without server memory data the whole update is skipped, including the progress flags
            // used by ShowProgress and HideProgress.
            if (data.ServerMemory == null)
                return;
            IBridgeCommandManager cm = mainWindow.CommandManager;
            bool hasHostAndPort = cm != null && cm.Host != null && cm.Port != null;
            bool showConnection = data.ShowConnection;
            bool showMemory = data.ShowMemory;
            bool showProgress = data.ShowProgress;
            ProgressEnabled = showProgress;
            // The view button needs both progress and its own flag.
            ProgressViewButtonEnabled = data.ShowProgress && data.ShowProgressViewButton;
            bool visible = showConnection || showMemory || showProgress;
            mainView.StatusBarGrid.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            // Client memory and the host label need a command manager with both host and port set.
            mainView.ClientMemory.Visibility = hasHostAndPort && showMemory ? Visibility.Visible : Visibility.Collapsed;
            mainView.ServerPort.Visibility = hasHostAndPort && showConnection ? Visibility.Visible : Visibility.Collapsed;
            mainView.ServerMemory.Visibility = showMemory ? Visibility.Visible : Visibility.Collapsed;
            // ServerMemory must hold at least two entries; for "a" and "b" this gives "a | b".
            string serverText = data.ServerMemory[0] + " | " + data.ServerMemory[1];
            if (hasHostAndPort)
            {
                mainView.ServerPort.Content = cm.Host + " : " + cm.Port;
                if (data.UpdateClientMemory)
                {
                    using (Process currentProcess = Process.GetCurrentProcess())
                    {
                        // Integer division to whole megabytes: 157286400 bytes gives 150 MB.
                        long privateBytes = currentProcess.PrivateMemorySize64 / 1048576L;
                        mainView.ClientMemory.Content = data.ClientString + ": " + privateBytes + " MB";
                    }
                }
                // The server label prefix is only added while a host and port are known.
                serverText = data.ServerString + ": " + serverText;
            }
            mainView.ServerMemory.Content = serverText;
            mainView.ServerMemory.ToolTip = data.ServerMemoryTooltip;
        }

        public void SetOverrider(IStatusBarOverrider overrider)
        {
            this.overrider = overrider;
        }

        public void Cancel()
        {
            if (overrider != null)
            {
                overrider.CancelButtonClicked();
                return;
            }
            // Passes the operational-cancel flag from the last ShowProgress or HideProgress call.
            mainWindow.CommandManager.Run(new ProgressCommand(mainWindow, true, -1, OperationalCancelButton));
        }

        public void GoToView()
        {
            // Looks up the stored "progress" view and activates it docked.
            mainView.ActivateView(mainView.GetStoredView("progress").ViewID,
                ViewUtil.ShowViewOperation.ActivateViewAndDock, null);
        }
    }
}
