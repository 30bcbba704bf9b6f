/*
 * A small owned progress window with a cancel button that the user cannot close until AllowClose
 * is set. It shows either the single top bar and message, or one or two level bars registered with
 * the main window for levels 0 and 1 in the constructor. On load it removes the system menu from
 * the native window style. Cancel sends a progress command with true as its first flag and level
 * -1.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using IxteTia.Bridge;
using Rennetor.NData;

namespace IxteTia
{
    public partial class ProgressWindow : Window
    {
        private readonly MainWindow mainWindow;
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex,
             int dwNewLong);
        /// <summary>
        /// Win32 index of the window style and the style bit for the title-bar system menu.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            // Clearing WS_SYSMENU removes the title-bar menu and close button; this runs in
            // Loaded, once the native handle exists.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }

        /// <summary>
        /// Defaults to false; OnClosing cancels every close until it is set to true, so code must
        /// set it before calling Close.
        /// </summary>
        public bool AllowClose
        {
            get;
            set;
        }

        public ProgressTarget CurrentTarget
        {
            get;
            set;
        }

        public ProgressWindow(MainWindow mainWindow)
        {
            InitializeComponent();
            Icon = Controls.WidgetUtil.GetImageSource("rennetor_small.png");

            AllowClose = false;
            ShowInTaskbar = false;
            this.mainWindow = mainWindow;
            mainWindow.AddCsProglevelListener(Progress1, 0, Message1);
            mainWindow.AddCsProglevelListener(Progress2, 1, Message2);
            Loaded += Window_Loaded;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Base handlers run first, then Cancel is forced to true, so no handler can let the
            // close through.
            if (!AllowClose)
            {
                base.OnClosing(e);
                e.Cancel = true;
            }
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            var command = new ProgressCommand(mainWindow, true, -1, false);
            mainWindow.CommandManager.Run(command);
        }

        /// <summary>
        /// 0 shows only the top bar and message, 1 adds nothing but the level-0 pair in their
        /// place, and 2 shows both level pairs; any other value, negative included, throws.
        /// </summary>
        public void SetShownRennetorProgressLevels(int levels)
        {
            if (levels == 0)
            {
                Progress2.Visibility = Visibility.Collapsed;
                Message2.Visibility = Visibility.Collapsed;
                Progress1.Visibility = Visibility.Collapsed;
                Message1.Visibility = Visibility.Collapsed;
                Progress.Visibility = Visibility.Visible;
                Message.Visibility = Visibility.Visible;
            }
            else if (levels == 1)
            {
                Progress2.Visibility = Visibility.Collapsed;
                Message2.Visibility = Visibility.Collapsed;
                Progress1.Visibility = Visibility.Visible;
                Message1.Visibility = Visibility.Visible;
                Progress.Visibility = Visibility.Collapsed;
                Message.Visibility = Visibility.Collapsed;
            }
            else if (levels == 2)
            {
                Progress2.Visibility = Visibility.Visible;
                Message2.Visibility = Visibility.Visible;
                Progress1.Visibility = Visibility.Visible;
                Message1.Visibility = Visibility.Visible;
                Progress.Visibility = Visibility.Collapsed;
                Message.Visibility = Visibility.Collapsed;
            }
            else
                throw new ArgumentException("Only two levels implemented");
        }
    }
}
