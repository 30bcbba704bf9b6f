using System.Windows;
using System.Windows.Controls;

namespace IxteTia.Controls
{
    /// <summary>
    /// Customized tool tips of table cells: an empty tool tip is not shown, and a cell text that fits
    /// its cell shows no tool tip that only repeats it. TableColumnIndex tells the column of the cell.
    /// </summary>
    public static class ToolTipBehavior
    {
        public static readonly DependencyProperty IsCustomizedProperty = DependencyProperty.RegisterAttached(
            "IsCustomized", typeof(bool), typeof(ToolTipBehavior), new FrameworkPropertyMetadata(false, OnIsCustomizedChanged));

        public static readonly DependencyProperty TableColumnIndexProperty = DependencyProperty.RegisterAttached(
            "TableColumnIndex", typeof(int), typeof(ToolTipBehavior), new FrameworkPropertyMetadata(-1));

        private static void OnIsCustomizedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = d as FrameworkElement;
            if (element == null)
            {
                return;
            }
            element.ToolTipOpening -= OnToolTipOpening;
            if ((bool)e.NewValue)
            {
                element.ToolTipOpening += OnToolTipOpening;
            }
        }

        private static void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            object toolTip = element.ToolTip;
            string text = toolTip as string;
            if (toolTip == null || (text != null && text.Length == 0))
            {
                e.Handled = true;
                return;
            }
            TextBlock textBlock = element as TextBlock;
            if (textBlock != null && text != null && text == textBlock.Text)
            {
                textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                if (textBlock.DesiredSize.Width <= textBlock.ActualWidth)
                {
                    e.Handled = true;
                }
            }
        }
    }
}
