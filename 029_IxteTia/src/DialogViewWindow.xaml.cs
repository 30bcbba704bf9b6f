/*
 * Provides a dialog window for one view of a MainWindow, owned by that view's owner window. It
 * keeps its maximum size within the working area of the screen it covers most. On Loaded it picks
 * that screen, caps the size, focuses a default widget and moves its top edge into the working
 * area. Only after that does it start tracking location and state changes. Block disables the view
 * panel at once and arms a 1.5 second timer that applies a further blocking step if the window is
 * still blocked. The canvas cache is created on first request and its canvases are disposed on
 * close.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using IxteTia.Controls;
using System.Windows.Interop;
using IxteTia.ControlsImpl;
using MineLia;
using System.Windows.Media;
using System.Windows.Forms;
using MineLia.Util;

namespace IxteTia {
    public partial class DialogViewWindow : Window, ICanvasCacheContainer {
        /// <summary>
        /// Starts true; CloseDialogViewWindow clears it just before calling Close.
        /// </summary>
        public bool IsCancelClosing { get; set; }
        public string ViewTag { get; private set; }
        public string ViewContainer { get; private set; }
        public string DefaultFocusedWidget { get; set; }

        private readonly MainWindow mainWindow;
        private DispatcherTimer disableTimer;
        /// <summary>
        /// Written by Block and read by the timer tick.
        /// </summary>
        private volatile bool blocked = false;

        private MineLia.Util.CanvasCache canvasCache = null;

        /// <summary>
        /// Replaced on Loaded by the best-overlapping screen, which can be null when no screen
        /// overlaps the window.
        /// </summary>
        private Screen currScreen = Screen.PrimaryScreen;

        public bool IsClosed { get; private set; }

        private bool documentation;
        
        public DialogViewWindow(MainWindow mainWindow, String viewTag, String viewContainer, bool showInTaskbar, bool documentation) {
            InitializeComponent();

            this.mainWindow = mainWindow;
            Owner = mainWindow.MainView.GetOwner();

            this.ViewTag = viewTag;
            this.ViewContainer = viewContainer;
            this.documentation = documentation;
            ShowInTaskbar = showInTaskbar;
            IsCancelClosing = true;

            // The timer is one-shot per arming because every tick stops it. If Block(true) is
            // still in effect 1500 ms later, SetBlocking is applied again with a different set of
            // flags.
            disableTimer = new DispatcherTimer(DispatcherPriority.Normal);
            disableTimer.Tick += (s, e) => {
                if (blocked)
                    WidgetUtil.SetBlocking(ViewPanel, false, true, false, true);
                disableTimer.Stop();
            };
            disableTimer.Interval = TimeSpan.FromMilliseconds(1500);

            // Every key press in the dialog is passed to the main view before the dialog's
            // controls see it.
            PreviewKeyDown += (s, e) => {
                mainWindow.MainView.HandleDialogKeypress(s, e);
            };

            Loaded += DialogViewWindow_Loaded;
        }

        /// <summary>
        /// Max size is recomputed only when the best-overlapping screen changes and is not null.
        /// </summary>
        private void DialogViewWindow_LocationChanged(object sender, EventArgs e) {
            Screen screen = getScreen(new Rect(this.Left, Top, ActualWidth, ActualHeight));
            if (screen != null && screen != currScreen) {
                currScreen = screen;
                updateMaxSize();
            }
        }

        /// <summary>
        /// When maximized, the local max limits are cleared so the window can take its normal
        /// maximized size; in any other state the working-area limits are applied again.
        /// </summary>
        private void DialogViewWindow_StateChanged(object sender, EventArgs e) {
            if (WindowState == WindowState.Maximized) {
                // Clear local value to fallback maximized window size and position when not using working area of screen
                ClearValue(MaxHeightProperty);
                ClearValue(MaxWidthProperty);
            }
            else {
                updateMaxSize();
            }
        }

        /// <summary>
        /// Does nothing while currScreen is null.
        /// </summary>
        private void updateMaxSize() {
            if (currScreen != null) {
                Size maxSize = getMaximizedSize(currScreen);
                this.MaxHeight = maxSize.Height;
                this.MaxWidth = maxSize.Width;
            }
        }

        private void DialogViewWindow_Loaded(object s, RoutedEventArgs e) {
            // The handler removes itself so it runs only once. Location and state tracking start
            // only after this first measurement.
            currScreen = getScreen(new Rect(Left, Top, ActualWidth, ActualHeight));
            updateMaxSize();
            Loaded -= DialogViewWindow_Loaded;

            LocationChanged += DialogViewWindow_LocationChanged;
            StateChanged += DialogViewWindow_StateChanged;

            string defFocWidUID = DefaultFocusedWidget;
            if (defFocWidUID != null) {
                // The default widget is looked up by its id within this dialog's view container; a
                // TextBox also gets its text selected.
                FrameworkElement defFocWidget = mainWindow.ViewManager.GetLogicalControl(defFocWidUID, ViewContainer);

                if (defFocWidget != null) {
                    defFocWidget.Focus();
                    if (defFocWidget is System.Windows.Controls.TextBox) {
                        ((System.Windows.Controls.TextBox)defFocWidget).SelectAll();
                    }
                }
            }

            if (currScreen != null) {
                // WorkingArea is in device pixels, so it is converted to WPF units before it is
                // compared with Top. At 150% scaling, a device top of 30 becomes 20. Only the top
                // edge is clamped.
                Matrix m = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
                Point topLeftScreen;
                System.Drawing.Rectangle wa = currScreen.WorkingArea;
                topLeftScreen = m.Transform(new Point(wa.Left, wa.Top));

                if (Top < topLeftScreen.Y) {
                    Top = topLeftScreen.Y;
                }
            }
        }

        public void Block(Boolean block) {
            this.blocked = block;
            // Block(true) arms the timer only if it is not already running. Block(false) stops the
            // timer and applies SetBlocking with all flags true.
            WidgetUtil.SetBlocking(ViewPanel, !block, false, true, true);
            if (block) {
                if (!disableTimer.IsEnabled) {
                    disableTimer.Start();
                }
            } else {
                if (disableTimer.IsEnabled) {
                    disableTimer.Stop();
                }
                WidgetUtil.SetBlocking(ViewPanel, true, true, true, true);
            }
        }

        internal Size getMaximizedSize(Screen screen) {
            // Converts the working area to WPF units; at 150% scaling, 1920x1040 device pixels
            // give 1280x693.33.
            Matrix m = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
            return (Size) m.Transform(new Vector(screen.WorkingArea.Width, screen.WorkingArea.Height));
        }

        /// <summary>
        /// Chooses the screen with the largest overlap relative to the window's area, and on a tie
        /// the first such screen is kept. For an 800-wide window at x=1700, it overlaps 220 pixels
        /// of a 1920-wide primary screen and 580 pixels of the screen to its right, so the
        /// right-hand screen wins. A zero width or height matches no screen, and null is returned.
        /// </summary>
        internal Screen getScreen(Rect bounds){
            double a = bounds.Width * bounds.Height;
            Screen screen = null;
            double biggestArea = 0;

            foreach (Screen iscreen in Screen.AllScreens){
                double w = Math.Min(iscreen.Bounds.X + iscreen.Bounds.Width, bounds.Left + bounds.Width) - Math.Max(iscreen.Bounds.X, bounds.Left);
                double h = Math.Min(iscreen.Bounds.Y + iscreen.Bounds.Height, bounds.Top + bounds.Height) - Math.Max(iscreen.Bounds.Y, bounds.Top);

                if (w > 0 && h > 0){
                    double intersectingArea = w * h;
                    double currArea = intersectingArea / a;
                    if (currArea > biggestArea) {
                        screen = iscreen;
                        biggestArea = currArea;
                    }
                }
            }
            return screen;
        }

        /// <summary>
        /// Clearing IsCancelClosing first marks this close as a real close rather than a cancelable
        /// one.
        /// </summary>
        public void CloseDialogViewWindow() {
            IsCancelClosing = false;
            Close();
        }

        public void ShowDialogViewWindow() {
            // IsClosed is set in OnClosed, so a closed window is never shown again.
            if (!IsClosed) {
                mainWindow.MainView.ShowDialog(this);
            }
        }

        public void ShowDialogAsWindow() {
            // Documentation dialogs become resizable and get a size capped at 1200x1000 or the
            // primary screen minus 50. A 1280x720 screen, for example, gives 1200x670. Show is
            // modeless.
            if (documentation) {
                ResizeMode = ResizeMode.CanResizeWithGrip;
                SizeToContent = SizeToContent.Manual;
                Width = Math.Min(1200, SystemParameters.PrimaryScreenWidth - 50);
                Height = Math.Min(1000, SystemParameters.PrimaryScreenHeight - 50);
            } else {
                ResizeMode = ResizeMode.NoResize;
            }
            Show();
        }

        /// <summary>
        /// Created lazily, so a dialog that never asks for the cache never allocates one.
        /// </summary>
        public CanvasCache GetCanvasCache() {
            if (canvasCache == null) {
                canvasCache = new CanvasCache();
            }
            return canvasCache;
        }

        /// <summary>
        /// IsClosed is set after the base handler runs, and then any canvases the cache holds are
        /// disposed.
        /// </summary>
        protected override void OnClosed(EventArgs e) {
            base.OnClosed(e);
            this.IsClosed = true;
            if (canvasCache != null) {
                canvasCache.DisposeCanvases(null);
            }
        }

        /// <summary>
        /// Raises focus-lost on the dialog's focusControl.
        /// </summary>
        internal void TriggerFocusLost() {
            WidgetUtil.TriggerFocusLost(this.focusControl, true);
        }
    }
}
