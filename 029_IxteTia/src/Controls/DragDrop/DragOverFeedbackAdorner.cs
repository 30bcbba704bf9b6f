/*
 * Draws drag-over feedback in red over an adorned element. The feedback is a full outline for
 * SELECT, or a bottom or top line with inward-pointing triangles for INSERT_AFTER and
 * INSERT_BEFORE. UpdateFeedback stores the state and calls the inherited Update, and OnRender
 * reads the stored state. The pen and triangle geometry are built once, frozen and shared by all
 * instances.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace IxteTia.Controls.DragDrop
{
    public class DragOverFeedbackAdorner : DragDropAdorner
    {
        private DragDropFeedBack feedback;
        /// <summary>
        /// Taken from DesiredSize once in the constructor, so later size changes of the adorned
        /// element are not reflected.
        /// </summary>
        private Rect adornedElementRect;

        #region drawing fields 

        private static readonly Pen c_Pen;
        private static readonly PathGeometry c_Triangle;

        static DragOverFeedbackAdorner()
        {
            c_Pen = new Pen(Brushes.Red, 2);
            c_Pen.Freeze();
            // The segments are not stroked, and DrawTriangles fills the figure with a brush and no
            // pen. The result is a solid triangle with its apex at (3,0) and its base from (0,-3)
            // to (0,3), pointing right.
            LineSegment topEdge = new LineSegment(new Point(0, -3), false);
            topEdge.Freeze();
            LineSegment bottomEdge = new LineSegment(new Point(0, 3), false);
            bottomEdge.Freeze();
            PathFigure figure = new PathFigure() { StartPoint = new Point(3, 0) };
            figure.Segments.Add(topEdge);
            figure.Segments.Add(bottomEdge);
            figure.Freeze();
            c_Triangle = new PathGeometry();
            c_Triangle.Figures.Add(figure);
            c_Triangle.Freeze();
        }

        #endregion

        public DragOverFeedbackAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // Origin is (0,0), so every drawing is in the adorned element's own coordinates.
            adornedElementRect = new Rect(AdornedElement.DesiredSize);
        }

        public void UpdateFeedback(DragDropFeedBack feedback)
        {
            this.feedback = feedback;
            Update();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // NONE draws nothing, and it must be checked before the switch, whose default case
            // throws.
            if (feedback == DragDropFeedBack.NONE)
                return;


            switch (feedback)
            {
                case DragDropFeedBack.SELECT:  // Draw the whole adorned element
                    drawingContext.DrawLine(c_Pen, adornedElementRect.BottomLeft, adornedElementRect.BottomRight);
                    drawingContext.DrawLine(c_Pen, adornedElementRect.BottomRight, adornedElementRect.TopRight);
                    drawingContext.DrawLine(c_Pen, adornedElementRect.TopRight, adornedElementRect.TopLeft);
                    drawingContext.DrawLine(c_Pen, adornedElementRect.TopLeft, adornedElementRect.BottomLeft);
                    break;
                case DragDropFeedBack.INSERT_AFTER:  // Draw insert after
                    drawingContext.DrawLine(c_Pen, adornedElementRect.BottomLeft, adornedElementRect.BottomRight);
                    // At rotation 0 the triangle on the left end points right. Rotated 180
                    // degrees, the one on the right end points left, so both point inward along
                    // the line.
                    DrawTriangles(drawingContext, adornedElementRect.BottomLeft, 0);
                    DrawTriangles(drawingContext, adornedElementRect.BottomRight, 180);
                    break;
                case DragDropFeedBack.INSERT_BEFORE:  // Draw insert before
                    drawingContext.DrawLine(c_Pen, adornedElementRect.TopRight, adornedElementRect.TopLeft);
                    DrawTriangles(drawingContext, adornedElementRect.TopLeft, 0);
                    DrawTriangles(drawingContext, adornedElementRect.TopRight, 180);
                    break;
                default:
                    // Any feedback value not handled above throws during rendering.
                    throw new ArgumentException("Unknown drag drop feedback draw state:" + feedback);
            }
        }

        /// <summary>
        /// Since we need to draw Triangles at different angles, we will do 
        /// all using the same geometry.
        /// </summary>
        /// <param name="drawingContext">Drawing Context</param>
        /// <param name="origin">Point of origin</param>
        /// <param name="ratation">Angle</param>
        private void DrawTriangles(DrawingContext drawingContext, Point origin, double ratation)
        {
            // Transforms apply in push order, rotating the shared geometry about its own origin
            // before moving it to the point. Both Pops are needed to restore the context for later
            // drawing.
            drawingContext.PushTransform(new TranslateTransform(origin.X, origin.Y));
            drawingContext.PushTransform(new RotateTransform(ratation));
            drawingContext.DrawGeometry(c_Pen.Brush, null, c_Triangle);
            drawingContext.Pop();
            drawingContext.Pop();
        }
    }
}
