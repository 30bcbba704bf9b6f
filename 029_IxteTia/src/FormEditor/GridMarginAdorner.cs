/*
 * Draws translucent light gray strips over a grid's left and top margins, outside the grid's own
 * bounds, using margin sizes read from the table layout manager on each render; SetActive switches
 * drawing on or off and requests a redraw.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace IxteTia.FormEditor
{
    /// <summary>
    /// Shades the margins of a table layout grid: the strip left of the grid (horizontal margin) and
    /// the strip above it (vertical margin), while the grid decorations are on.
    /// </summary>
    public class GridMarginAdorner : Adorner
    {
        private readonly Grid grid;
        private readonly TableLayoutManager tableLayoutManager;
        private bool isActive;

        public GridMarginAdorner(UIElement adornedElement, TableLayoutManager tableLayoutManager) : base(adornedElement)
        {
            // The adorned element must be a Grid, or this cast throws.
            this.grid = (Grid)adornedElement;
            this.tableLayoutManager = tableLayoutManager;
            // Lets mouse input pass through the shading to the elements beneath.
            this.IsHitTestVisible = false;
        }

        public void SetActive(bool isActive)
        {
            this.isActive = isActive;
            this.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (!isActive)
            {
                return;
            }
            int hMargin = tableLayoutManager.HorizontalMargin;
            int vMargin = tableLayoutManager.VerticalMargin;
            SolidColorBrush brush = new SolidColorBrush(Colors.LightGray) { Opacity = 0.3 };
            if (hMargin > 0)
            {
                // Runs from the top margin down the grid's full height, so it covers the top-left
                // corner; margins 10 and 5 on a 200x100 grid give (-10, -5, 10, 105).
                drawingContext.DrawRectangle(brush, null, new Rect(-hMargin, -vMargin, hMargin, grid.ActualHeight + vMargin));
            }
            if (vMargin > 0)
            {
                // Starts at x 0 so the corner is not shaded twice; the same example gives (0, -5,
                // 200, 5).
                drawingContext.DrawRectangle(brush, null, new Rect(0, -vMargin, grid.ActualWidth, vMargin));
            }
        }
    }
}
