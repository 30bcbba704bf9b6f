/*
 * Shows error and information messages as modal ErrorDialog windows, owned by the Revit main
 * window when its handle could be read. Every public Show method follows the same path. It
 * localizes the texts when Localization is set, builds the dialog and passes it to
 * ShowAndActivate, which shows it modally and brings it to the front. It then disposes the dialog
 * once ShowDialog returns. Error texts go through LocalizeError, while titles, info messages and
 * additional texts go through Localize.
 */
using System;
using System.Windows.Forms;
using RENNETOR.LiveLink.Revit.UI.Windows;
using RENNETOR.LiveLink.Revit.Interfaces;

namespace RENNETOR.LiveLink.Revit.UI
{
    /// <summary>
    /// Defines the many dialogs for errors, notifications and other useful info dialogs.
    /// </summary>
    public class DialogUtils : IDialogUtils
    {
        #region OwnerWindow

        /// <summary>
        /// http://www.revitapidocs.com/2014/45582653-8516-4ad5-8652-98df53cdc4fb.htm
        /// How to create an IWin32 window to set other windows as owners (non blocking windows for Revit API)
        /// </summary>
        public class OwnerWindow : IWin32Window
        {
            /// <summary>
            /// Native window handle returned by Handle, letting WinForms use the Revit window as a
            /// dialog owner without wrapping it in a form.
            /// </summary>
            readonly IntPtr handle;

            public OwnerWindow(IntPtr handle)
            {
                this.handle = handle;
            }

            public IntPtr Handle
            {
                get { return handle; }
            }
        }

        #endregion

        #region Fields and Properties
        public IWin32Window RevitWindow { get; private set; }
        #endregion

        #region Constructor
        public DialogUtils()
        {
            // Any failure while reading the Revit window handle is swallowed; RevitWindow then
            // stays null and dialogs open without an owner until SetRevitWindowForOwner is called.
            try
            {
                SetRevitWindowForOwner(LiveLinkForRevitUtils.ViewUtils.GetRevitWindowHandle());
            }
            catch (Exception){}        
        }
        #endregion

        #region IDialogUtils implementation
        /// <summary>
        /// Replaces the owner for all later dialogs; the handle is stored as given, without any
        /// check.
        /// </summary>
        public void SetRevitWindowForOwner(IntPtr handle)
        {
            RevitWindow = new OwnerWindow(handle);
        }

        /// <summary>
        /// Shared display step for every Show method. ShowDialog is modal and blocks until the
        /// dialog closes, so callers can dispose the dialog right after this returns.
        /// </summary>
        public void ShowAndActivate(ErrorDialog errorDialog, bool showErrorNotification,
            string notificationText = null)
        {
            //set notification under icon values
            errorDialog.DisplayNotifyIcon = showErrorNotification;
            if (notificationText != null)
            {
                errorDialog.ExplicitNotificationText = notificationText;
            }
            // Shown fires when the window first appears; the handler calls Activate so the dialog
            // takes focus in front of Revit.
            errorDialog.Shown += errorDialog_Shown;

            //Display
            if (RevitWindow != null)
            {
                // Passing the owner keeps the dialog in front of the Revit window.
                errorDialog.ShowDialog(RevitWindow);
            }
            else
            {
                errorDialog.ShowDialog();
            }
        }

        private void errorDialog_Shown(object sender, EventArgs e)
        {
            var dlg = sender as ErrorDialog;
            // Senders that are not an ErrorDialog are ignored.
            if (dlg != null)
                dlg.Activate();
        }

        /// <summary>
        /// Shows error dialog with one message parameter.
        /// </summary>
        /// <param name="errorMessage">Message about the error.</param>
        /// <param name="displayNotifyIcon">should the system tray icon be displayed.</param>
        public void ShowErrorDialog(string errorMessage, bool displayNotifyIcon)
        {
            // The explicit null third argument selects the overload with a notification text, so
            // this two-argument call does not resolve to itself.
            ShowErrorDialog(errorMessage, displayNotifyIcon, null);
        }

        /// <summary>
        /// Both title and message go through Localize, not LocalizeError; the title becomes the
        /// window caption.
        /// </summary>
        public void ShowInfoDialog(string title, string message, bool displayNotifyIcon = false, string notificationText = null)
        {

            if (Localization != null)
            {
                title = Localization.Localize(title);
                message = Localization.Localize(message);
            }
            var ed = new ErrorDialog(message, Localization)
            {
                Text = title
            };
            ShowAndActivate(ed, displayNotifyIcon, notificationText);
            // A form shown with ShowDialog is not disposed when it closes, so it is released here.
            ed.Dispose();
            ed = null;
        }

        /// <summary>
        /// Show error dialog with main error message, error description and option to display notification icon in system tray.
        /// </summary>
        public void ShowErrorDialog(string errorMessage, bool displayNotifyIcon = false, string notificationText = null)
        {
            if (Localization != null)
            {
                errorMessage = Localization.LocalizeError(errorMessage);
            }
            var ed = new ErrorDialog(errorMessage, Localization);
            ShowAndActivate(ed, displayNotifyIcon, notificationText);
            ed.Dispose();
            ed = null;
        }

        /// <summary>
        /// Optional; when null every text is shown exactly as passed in.
        /// </summary>
        public ILocalization Localization { get; set; }

        /// <summary>
        /// Show error dialog with main error message, error description and option to display notification icon in system tray.
        /// </summary>
        public void ShowErrorDialog(string errorMessage, string additionalMessage, bool displayNotifyIcon = false,
            string notificationText = null)
        {
            if (Localization != null)
            {
                errorMessage = Localization.LocalizeError(errorMessage);
                additionalMessage = Localization.Localize(additionalMessage);
            }
            // Main and additional text are joined on two lines, e.g. "Sync failed" and "Try again"
            // become "Sync failed", a line break, then "Try again".
            var ed = new ErrorDialog(string.Format("{0}{1}{2}", errorMessage, Environment.NewLine, additionalMessage),
                Localization);
            ShowAndActivate(ed, displayNotifyIcon, notificationText);
            ed.Dispose();
            ed = null;
        }

        public void ShowInfoDialog(string title, string message, string additionalMessage,
            bool displayNotifyIcon = false, string notificationText = null)
        {

            if (Localization != null)
            {
                title = Localization.Localize(title);
                message = Localization.Localize(message);
                additionalMessage = Localization.Localize(additionalMessage);
            }
            // Same two-line layout as the error variant, but with a caption, and all three texts
            // go through Localize.
            var ed = new ErrorDialog(string.Format("{0}{1}{2}", message, Environment.NewLine, additionalMessage), Localization)
            {
                Text = title
            };
            ShowAndActivate(ed, displayNotifyIcon, notificationText);
            ed.Dispose();
            ed = null;
        }
        #endregion
    }
}
