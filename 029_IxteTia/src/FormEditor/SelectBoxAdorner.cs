/*
 * Draws a dotted, translucent selection rectangle over the adorned element between a start point
 * and a current point while active. The owner sets both points and the flag; the setters only
 * store values and take no mouse input of their own.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace IxteTia.FormEditor
{
    public class SelectBoxAdorner : Adorner
    {
        private Point startPoint;
        private Point currPoint;

        public bool IsActive { get; private set; }

        public SelectBoxAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // Not hit-testable, so presses and moves reach the elements beneath.
            this.IsHitTestVisible = false;
        }

        public void SetActive(bool isActive)
        {
            this.IsActive = isActive;
        }

        public void SetStartPoint(Point startPoint)
        {
            this.startPoint = startPoint;
        }

        public void SetCurrPoint(Point currPoint)
        {
            this.currPoint = currPoint;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (this.IsActive)
            {
                // A Rect built from two points covers both whatever their order, so dragging up or
                // left still gives a positive size.
                Rect rect = new Rect(this.startPoint, this.currPoint);

                Pen pen = new Pen(Brushes.DodgerBlue, 1);
                var brush = new SolidColorBrush(Colors.LightSkyBlue);

                brush.Opacity = 0.15;

                pen.DashStyle = DashStyles.Dot;

                drawingContext.DrawRectangle(brush, pen, rect);
            }
        }
    }
}
