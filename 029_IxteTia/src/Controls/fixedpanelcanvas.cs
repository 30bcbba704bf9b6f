/*
 * Measuring finds the farthest right and bottom child edge from Canvas.Left and Canvas.Top, then
 * adds the four margins. Arranging shifts each child by MarginLeft and MarginTop and clips its
 * rectangle to the final size.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxteTia.Controls
{
    /// <summary>
    /// Canvas like panel that automatically adds margin consideration to
    /// calculation of its ActualWidth and ActualHeight. Useful for scroll
    /// view that does not cascade margin to content.
    /// </summary>
    class FixedPanelCanvas : Canvas
    {
        public int MarginLeft { get; set; }
        public int MarginTop { get; set; }
        public int MarginRight { get; set; }

        public int MarginBottom { get; set; }

        #region Layout and Drawing
        private Point GetSafePos(UIElement child)
        {

            // An unset Canvas.Left or Canvas.Top reads as NaN and is treated as 0.
            double x = Double.IsNaN(Canvas.GetLeft(child)) ? 0 : Canvas.GetLeft(child);
            double y = Double.IsNaN(Canvas.GetTop(child)) ? 0 : Canvas.GetTop(child);

            return new Point(x, y);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size desiredSize = new Size();

            double x = 0;
            double y = 0;

            foreach (UIElement child in InternalChildren)
            {
                Size childSpot = availableSize;
                child.Measure(childSpot);

                Point p = GetSafePos(child);

                // For example, a child at Left 10 with width 50 reaches 60. With MarginLeft 5 and
                // MarginRight 5, the desired width is 70.
                x = Math.Max(x, child.DesiredSize.Width + p.X);
                y = Math.Max(y, child.DesiredSize.Height + p.Y);
            }

            desiredSize.Width = x + MarginLeft + MarginRight;
            desiredSize.Height = y + MarginTop + MarginBottom;

            return desiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                Point p = GetSafePos(child);
                Rect r = new Rect();

                // The position is clamped to the final size and the size shrinks to fit. For
                // example, width 100, Left 90 and MarginLeft 5 give X 95 and a width of at most 5.
                r.X = Math.Min(finalSize.Width, p.X + MarginLeft);
                r.Y = Math.Min(finalSize.Height, p.Y + MarginTop);

                r.Width = Math.Min(child.DesiredSize.Width, finalSize.Width - r.X);
                r.Height = Math.Min(child.DesiredSize.Height, finalSize.Height - r.Y);
                child.Arrange(r);
            }

            return finalSize;
        }
        #endregion
    }
}
