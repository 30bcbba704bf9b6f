/*
 * Turns an element into a drag source by watching its preview mouse events. A left press records
 * the start point, a move far enough starts the drag, and a release drops the pending press. The
 * element itself must implement IDraggable, or every move is ignored.
 */
using System.Windows;
using System.Windows.Input;

namespace IxteTia.Controls.DragDrop
{
    /// <summary>
    /// Makes its element a drag source: a left button drag beyond the system's drag distance asks the
    /// IDraggable to start, carries it as the drag data and tells it when the operation is finished.
    /// </summary>
    internal class DragBehavior : DragDropBehaviorBase
    {
        private Point startPoint;
        private bool isMouseDown;
        private bool isDragging;

        public DragBehavior(FrameworkElement uiElement)
            : base(uiElement)
        {
        }

        private IDraggable DragSource
        {
            get { return AssociatedObject as IDraggable; }
        }

        protected override void RegiserBehavior()
        {
            AssociatedObject.PreviewMouseLeftButtonDown += MouseLeftButtonDown;
            AssociatedObject.PreviewMouseMove += MouseMove;
            AssociatedObject.PreviewMouseLeftButtonUp += MouseLeftButtonUp;
        }

        private void MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isMouseDown = true;
            startPoint = e.GetPosition(AssociatedObject);
        }

        private void MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isMouseDown = false;
        }

        private void MouseMove(object sender, MouseEventArgs e)
        {
            // isDragging blocks a nested start while DoDragDrop runs its own loop until the drop
            // ends.
            if (!isMouseDown || isDragging || DragSource == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Point position = e.GetPosition(AssociatedObject);
            // The drag starts once the move passes the minimum on either axis. With both minimums
            // at 4, a move of (3, 3) is ignored and one of (5, 0) starts the drag.
            if (System.Math.Abs(position.X - startPoint.X) < SystemParameters.MinimumHorizontalDragDistance &&
                System.Math.Abs(position.Y - startPoint.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            // Cleared before asking the source, so a refused start is not asked again on every
            // move until the button is pressed anew.
            isMouseDown = false;
            if (!DragSource.DragStart(startPoint))
            {
                return;
            }
            isDragging = true;
            try
            {
                DataObject data = new DataObject(DragSource.DragSourceType, DragSource);
                System.Windows.DragDrop.DoDragDrop(AssociatedObject, data,
                    DragDropEffects.Move | DragDropEffects.Copy | DragDropEffects.Link);
            }
            finally
            {
                // Inside finally, so the source gets DragFinished and a new drag can start even if
                // DoDragDrop throws.
                isDragging = false;
                DragSource.DragFinished();
            }
            e.Handled = true;
        }
    }
}
