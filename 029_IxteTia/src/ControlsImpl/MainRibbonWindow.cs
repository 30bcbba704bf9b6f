namespace IxteTia.ControlsImpl {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Ribbon;
    using System.Windows.Input;
    using System.Windows.Shell;

    /// <summary>
    /// The top level window of a desktop. It holds its MainWindowViews in the WindowStack grid (one, or
    /// several stacked when desktops share the primary window) and hands the window's closing,
    /// deactivation and key events to the view shown. The first window made is the primary one.
    /// </summary>
    public class MainRibbonWindow : RibbonWindow {
        private static MainRibbonWindow primary;

        public MainRibbonWindow() {
            if (primary == null) {
                primary = this;
            }
            WindowStack = new Grid();
            Content = WindowStack;
            TaskBarProgress = new TaskbarItemInfo();
            TaskbarItemInfo = TaskBarProgress;

            PreviewKeyDown += (s, e) => ForActiveWindow(view => view.Window_PreviewKeyDown(s, e));
            PreviewKeyUp += (s, e) => ForActiveWindow(view => view.Window_PreviewKeyUp(s, e));
            KeyDown += (s, e) => ForActiveWindow(view => view.Window_KeyDown(s, e));
            KeyUp += (s, e) => ForActiveWindow(view => view.Window_KeyUp(s, e));
        }

        /// <summary>
        /// The grid the desktop views of this window are stacked in.
        /// </summary>
        public Grid WindowStack { get; private set; }

        public TaskbarItemInfo TaskBarProgress { get; private set; }

        public bool IsPrimary {
            get { return primary == this; }
        }

        /// <summary>
        /// The primary window, which stacks the desktops that share it.
        /// </summary>
        public MainRibbonWindow RibbonWindow {
            get { return primary ?? this; }
        }

        /// <summary>
        /// The desktop view shown in this window: the visible one of the stack, else the first.
        /// </summary>
        public MainWindowView ActiveWindow {
            get {
                MainWindowView[] views = WindowStack.Children.OfType<MainWindowView>().ToArray();
                return views.FirstOrDefault(v => v.Visibility == Visibility.Visible) ?? views.FirstOrDefault();
            }
        }

        private void ForActiveWindow(Action<MainWindowView> action) {
            MainWindowView view = ActiveWindow;
            if (view != null) {
                action(view);
            }
        }

        protected override void OnClosing(CancelEventArgs e) {
            base.OnClosing(e);
            ForActiveWindow(view => view.OnClosing(e));
        }

        protected override void OnClosed(EventArgs e) {
            base.OnClosed(e);
            foreach (MainWindowView view in WindowStack.Children.OfType<MainWindowView>().ToArray()) {
                view.OnClosed(e);
            }
            if (primary == this) {
                primary = null;
            }
        }

        protected override void OnDeactivated(EventArgs e) {
            base.OnDeactivated(e);
            ForActiveWindow(view => view.OnDeactivated(e));
        }
    }
}
