using System;
using System.Windows.Controls;

namespace IxteTia.Controls
{
    /// <summary>
    /// Lets a grid in a scroll viewer shrink with the viewer down to the least width its columns need
    /// (fixed and auto columns at their width, star columns at their minimum); only below that the
    /// horizontal scroll bar is shown.
    /// </summary>
    public static class ShrinkingScrollViewerHelper
    {
        public static void MakeScrollViewerShrinking(ScrollViewer scrollViewer, Grid grid)
        {
            scrollViewer.SizeChanged += (s, e) =>
            {
                double leastWidth = grid.Margin.Left + grid.Margin.Right;
                foreach (ColumnDefinition column in grid.ColumnDefinitions)
                {
                    leastWidth += column.Width.IsStar ? column.MinWidth : column.ActualWidth;
                }
                grid.Width = Math.Max(leastWidth, scrollViewer.ViewportWidth) - grid.Margin.Left - grid.Margin.Right;
            };
        }
    }
}
