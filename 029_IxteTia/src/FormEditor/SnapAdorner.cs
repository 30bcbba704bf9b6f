/*
 * Overlays dotted light blue guide lines on a framework element to show where a snap lines up: a
 * vertical line at snapX and a horizontal one at snapY, each spanning the element's actual size.
 * SetSnap stores the coordinates that OnRender reads. A negative value hides that line, and both
 * start at -1.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace IxteTia.FormEditor
{
    class SnapAdorner : Adorner
    {
        FrameworkElement adornedElement;
        double snapX = -1;
        double snapY = -1;
        public SnapAdorner(UIElement adornedElement) : base(adornedElement) {
            // The cast throws InvalidCastException unless the element is a FrameworkElement, whose
            // ActualWidth and ActualHeight set the line lengths.
            this.adornedElement = (FrameworkElement)adornedElement;
            // The guides are excluded from hit testing, so mouse input reaches the element
            // beneath.
            this.IsHitTestVisible = false;
        }

        public void SetSnap(double snapX, double snapY) {
            this.snapX = snapX;
            this.snapY = snapY;
        }

        protected override void OnRender(DrawingContext drawingContext) {
            if (this.snapX >= 0) {
                Pen snapPen = new Pen(Brushes.LightSkyBlue, 1.5);
                new DashStyle();
                snapPen.DashStyle = DashStyles.Dot;
                drawingContext.DrawLine(snapPen, new Point(snapX, 0), new Point(snapX, this.adornedElement.ActualHeight));
            }
            if(this.snapY >= 0) {
                Pen snapPen = new Pen(Brushes.LightSkyBlue, 1.5);
                new DashStyle();
                snapPen.DashStyle = DashStyles.Dot;
                drawingContext.DrawLine(snapPen, new Point(0, snapY), new Point(this.adornedElement.ActualWidth, snapY));
            }
        }
    }
}
