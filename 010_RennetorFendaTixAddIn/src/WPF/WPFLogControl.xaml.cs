/*
 * Code-behind for a WPF log view that appends text, either following new output or holding the
 * user's scroll position, and clears on request. HandleLineAppending queues AppendLine on the text
 * box's Dispatcher, so it can be called from any thread, and lines queued at the same priority are
 * appended in call order on the UI thread. Scroll-lock state lives in one ProgressLogData instance
 * that is the lock button's DataContext, and AppendLine reads the flag from that same object.
 * Button tooltips and the log name come from an optional translation dictionary through Localize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
// ReSharper disable once RedundantUsingDirective
using Rennetor.FendaTix.AddIn.DataObjects;

namespace Rennetor.FendaTix.AddIn.WPF
{
    /// <summary>
    /// Interaction logic for WPFLogControl.xaml
    /// </summary>
    public partial class WPFLogControl
    {
        #region Delegates
        /// <summary>
        /// Matches AppendLine's signature so that method can be passed to Dispatcher.BeginInvoke.
        /// </summary>
        public delegate void AppendLineDelegate(string line);  
        #endregion
        #region Fields
        /// <summary>
        /// Stays null with the parameterless constructor; Localize then falls back to returning its
        /// input.
        /// </summary>
        private Dictionary<string, string> _localizationDictionary;
        /// <summary>
        /// Created once per control and shared by the lock button's DataContext and AppendLine.
        /// </summary>
        private ProgressLogData _progressLogDataSource = new ProgressLogData(); 
        #endregion

        #region Constructors
        public WPFLogControl(Dictionary<string, string> translationDictionary)
        {
            InitializeComponent();
            this._localizationDictionary = translationDictionary;
            this.ScrollLockButton.DataContext = this._progressLogDataSource;
        }

        public WPFLogControl()
        {
            InitializeComponent();
            this.ScrollLockButton.DataContext = this._progressLogDataSource;
        } 
        #endregion
      
        #region Properties
        public bool IsScrollLocked { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Regex.Unescape turns escape sequences stored in the dictionary, such as \n, into real
        /// characters. A missing key, a null dictionary or a malformed escape all throw and are
        /// caught, returning the key unchanged; for example, Localize("Clear") yields "Clear" when
        /// no entry exists.
        /// </summary>
        private string Localize(string input)
        {
            try
            {
                return Regex.Unescape(this._localizationDictionary[input]);
            }
            catch (Exception /*ex*/)
            {
                return input;
            }
        }

        public string LocalizedLogName { get { return this.Localize("log"); } }

        public void HandleLineAppending(string line)
        {
            // BeginInvoke returns at once, so the caller does not wait for the text to appear.
            logTextBox.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new AppendLineDelegate(this.AppendLine), line);
        }

        /// <summary>
        /// line is appended exactly as given, with no newline added, so callers must include their
        /// own line breaks.
        /// </summary>
        private void AppendLine(string line)
        {
            // Don't care about the cursor position if not locked
            if (!this._progressLogDataSource.IsScrollLocked)
            {
                this.logTextBox.AppendText(line);
                // When unlocked, the view jumps to the end so the newest text stays visible.
                this.logTextBox.ScrollToEnd();
            }
            else
            {
                int caretIndex = this.logTextBox.CaretIndex;
                string selectedText = this.logTextBox.SelectedText;
                // Both offsets are saved before the append and reapplied after it, keeping the
                // visible part of the log where the user left it.
                double verticalOffset = this.logTextBox.VerticalOffset;
                double horizontalOffset = this.logTextBox.HorizontalOffset;
           
                // Append the text.
                this.logTextBox.AppendText(line);
                this.logTextBox.ScrollToVerticalOffset(verticalOffset);
                this.logTextBox.ScrollToHorizontalOffset(horizontalOffset);
            }
        }

        public void SetupButtons(DirectoryInfo iconsDirectory)
        {
            // A missing icon file only skips the background; the content is still emptied and the
            // tooltip still set.
            FileInfo buttonIconFile = new FileInfo(Path.Combine(iconsDirectory.FullName, "lock_window.png"));
            if (buttonIconFile.Exists)
            {
                // UniformToFill scales the lock icon to cover the button, cropping if the aspect
                // ratios differ, while the clear icon below keeps its native size.
                ScrollLockButton.Background = new ImageBrush(new BitmapImage(new Uri(buttonIconFile.FullName, UriKind.Absolute)))
                {
                    Stretch = Stretch.UniformToFill
                };
            }
            ScrollLockButton.Content = "";
            ScrollLockButton.ToolTip = this.Localize("Scroll_lock");

            buttonIconFile = new FileInfo(Path.Combine(iconsDirectory.FullName, "clear.png"));
            if (buttonIconFile.Exists)
            {
                ClearButton.Background = new ImageBrush(new BitmapImage(new Uri(buttonIconFile.FullName, UriKind.Absolute)))
                {
                    Stretch = Stretch.None
                };
            }
            ClearButton.Content = "";   
            ClearButton.ToolTip = this.Localize("Clear");
        }  
        #endregion

        #region Events

        private void LogButtonClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = e.Source as FrameworkElement;
            // Cases match the x:Name of the source element, so renaming a button in XAML leaves
            // its click unhandled here.
            switch (fe.Name)
            {
                case "ScrollLockButton":
                    // Don't care
                    break;
                case "ClearButton":
                    this.logTextBox.Clear();
                    break;
            }
            // Marks the routed event handled so it stops bubbling to parent elements.
            e.Handled = true;
        }
        #endregion
    }
}
