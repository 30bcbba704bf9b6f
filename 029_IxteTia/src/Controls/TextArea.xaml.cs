/*
 * Code behind a user control that wraps a TextBox and an optional bottom thumb that resizes the
 * control's height by dragging. ScrollToLastLine scrolls at once when the box is visible.
 * Otherwise it sets a flag that the box's LayoutUpdated handler checks, so the scroll runs on the
 * first layout pass after the box becomes visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace IxteTia.Controls
{
    /// <summary>
    /// Interaction logic for TextArea.xaml
    /// </summary>
    public partial class TextArea : UserControl
    {
        public int MaxCharacters { get; set; }
        public string PreviousValue { get; set; }

        /// <summary>
        /// Pending-scroll flag set while the box is hidden and cleared once a visible scroll runs.
        /// </summary>
        bool ScrollToLastLineWhenVisible;
        public TextArea()
        {
            InitializeComponent();

            TextAreaBox.LayoutUpdated += delegate (object s, EventArgs e)
            {
                if (TextAreaBox.IsVisible && ScrollToLastLineWhenVisible)
                {
                    ScrollToLastLine();
                }
            };
            MaxCharacters = -1;
        }
        public void ScrollToLastLine()
        {
            if (TextAreaBox.IsVisible)
            {
                if (TextAreaBox.LineCount > 0)
                {
                    int lastTextLine = TextAreaBox.LineCount - 1;
                    if (TextAreaBox.GetLineLength(lastTextLine) == 0)
                        lastTextLine--;
                    // With only one empty line the index would drop to -1, so it is clamped to the
                    // first line.
                    if (lastTextLine < 0)
                        lastTextLine = 0;

                    TextAreaBox.ScrollToLine(lastTextLine);
                }
                // Cleared even when there are no lines, so the layout handler stops retrying once
                // the box is visible.
                ScrollToLastLineWhenVisible = false;
            }
            else
                ScrollToLastLineWhenVisible = true;
        }

        //Resizer_visibility
        public static readonly DependencyProperty IsResizerVisibleProperty = DependencyProperty.Register("IsResizerVisible", typeof(bool), typeof(TextArea), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(ResizerVisibility_Changed)));

        public bool IsResizerVisible
        {
            get { return (bool)GetValue(IsResizerVisibleProperty); }
            set { SetValue(IsResizerVisibleProperty, value); }
        }

        /// <summary>
        /// Maps the bool property to Visible or Collapsed on the thumb.
        /// </summary>
        private static void ResizerVisibility_Changed(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            TextArea ctrl = source as TextArea;
            if ((bool)e.NewValue)
                ctrl.Resizer.Visibility = Visibility.Visible;
            else
                ctrl.Resizer.Visibility = Visibility.Collapsed;
        }

        private void TextBoxThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // An unset or zero MinHeight falls back to 40: with ActualHeight 60 and a drag of -30
            // the result is 30, clamped to 40.
            double MinHeight = (double.IsNaN(this.MinHeight) || this.MinHeight == 0) ? 40 : this.MinHeight;
            this.Height = Math.Max(MinHeight, this.ActualHeight + e.VerticalChange);
        }

        public string GetText()
        {
            return TextAreaBox.Text;
        }
    }
}
