/*
 * Draws separator lines for forms: a horizontal line that can carry a caption on its left, and a
 * vertical one-pixel line. The caption lives in a TextBlock that only takes up space while it has
 * text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IxteTia.Controls
{
    /// <summary>
    /// A horizontal separator line with an optional text before it.
    /// </summary>
    public class Divider : UserControl
    {
        private readonly TextBlock label = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 4, 0) };

        public Divider()
        {
            // With LastChildFill, the separator, added after the label, stretches over the width
            // the label leaves.
            DockPanel panel = new DockPanel { LastChildFill = true };
            DockPanel.SetDock(label, Dock.Left);
            label.Visibility = Visibility.Collapsed;
            panel.Children.Add(label);
            panel.Children.Add(new Separator { VerticalAlignment = VerticalAlignment.Center });
            Content = panel;
        }

        public string Text
        {
            get { return label.Text; }
            set
            {
                label.Text = value;
                // Collapsing an empty caption also drops its 4-pixel right margin, so the line
                // then starts at the left edge.
                label.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }

    /// <summary>
    /// A vertical separator line.
    /// </summary>
    public class VerticalDivider : UserControl
    {
        public VerticalDivider()
        {
            // The 2-pixel margins on both sides make the whole control 5 pixels wide around its
            // 1-pixel line.
            Content = new Rectangle
            {
                Width = 1,
                Fill = SystemColors.ControlDarkBrush,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Stretch,
                Margin = new Thickness(2, 0, 2, 0)
            };
        }
    }
}
