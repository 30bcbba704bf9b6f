/*
 * Abstract adorner that lets the user drag a form margin through a small triangular marker, for
 * either the horizontal or the vertical margin. A press inside the strip before the margin origin
 * starts a drag with mouse capture; each move adds a whole-unit delta to the panel's margin
 * without letting it go below zero, and the release calls OnMarginChanged once. Subclasses supply
 * the marker geometry, an optional lock and the follow-up: the sketch variant updates the panel's
 * view model and records an undo command, and the table variant does the same through the table
 * layout manager.
 */
using Rennetor.Command;
using IxteTia.Bridge;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace IxteTia.FormEditor
{

    public abstract class MarginAdorner : System.Windows.Documents.Adorner
    {
        /// <summary>
        /// Origin of the margin measurement; the marker is drawn at this value plus the current
        /// margin.
        /// </summary>
        protected abstract double LeftMargin { get; }
        protected abstract double TopMargin { get; }
        /// <summary>
        /// Size reserved for a row or column header; the drag strip and the marker stop this far
        /// before the margin origin.
        /// </summary>
        protected abstract double LeftOffset { get; }
        protected abstract double TopOffset { get; }
        /// <summary>
        /// When true, a thin gray guide line runs from the marker tip across the adorned element.
        /// </summary>
        protected abstract bool AddLine { get; }

        private FrameworkElement adornedElement;
        private IMarginPanel marginPanel;
        /// <summary>
        /// True edits the horizontal margin, dragged along X with the marker above the content;
        /// false edits the vertical margin along Y with the marker on the left.
        /// </summary>
        private bool horizontal;
        /// <summary>
        /// Last pointer position applied to the margin; moved forward after each applied step, so
        /// deltas are incremental.
        /// </summary>
        private Point dragPos;

        private bool isDragging;

        public MarginAdorner(FrameworkElement adornedElement, IMarginPanel editorPanel, bool horizontal)
            : base(adornedElement)
        {
            this.adornedElement = adornedElement;
            this.marginPanel = editorPanel;
            this.horizontal = horizontal;

            MouseLeftButtonDown += MarginAdorner_MouseLeftButtonDown;
            MouseMove += MarginAdorner_MouseMove;
            MouseLeftButtonUp += MarginAdorner_MouseLeftButtonUp;
        }

        /// <summary>
        /// Example for the sketch variant, which has TopMargin 20 and no offset: a horizontal press
        /// with Y of at most 20 starts a drag whatever its X.
        /// </summary>
        private void MarginAdorner_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsMarginLocked(horizontal))
            {
                this.dragPos = this.marginPanel.GetMousePosition(e);

                // The drag hotzone is between the margin and a column/row header if there is one.
                if (this.horizontal ? this.dragPos.Y <= this.TopMargin - this.TopOffset : this.dragPos.X <= this.LeftMargin - this.LeftOffset)
                {
                    this.isDragging = true;
                    CaptureMouse();
                }
            }
        }

        /// <summary>
        /// The int cast drops fractions, so moves under one unit are ignored and add up until they
        /// reach a whole unit; on an applied step dragPos jumps to the pointer, so that step's
        /// fraction is not carried over. Example: with a margin of 5, a dx of -8 is cut to -5, so
        /// HorizontalMargin plus dx is 0.
        /// </summary>
        private void MarginAdorner_MouseMove(object sender, MouseEventArgs e)
        {
            if (!this.isDragging)
            {
                return;
            }

            Point pos = this.marginPanel.GetMousePosition(e);
            if (this.horizontal)
            {
                int dx = (int)(pos.X - this.dragPos.X);
                if (Math.Abs(dx) > 0)
                {
                    if (this.marginPanel.HorizontalMargin + dx < 0)
                    {
                        dx = -this.marginPanel.HorizontalMargin;
                    }

                    this.marginPanel.ChangeHorizontalMargin(dx);

                    this.dragPos = pos;
                }
            }
            else
            {
                int dy = (int)(pos.Y - this.dragPos.Y);
                if (Math.Abs(dy) > 0)
                {
                    if (this.marginPanel.VerticalMargin + dy < 0)
                    {
                        dy = -this.marginPanel.VerticalMargin;
                    }

                    this.marginPanel.ChangeVerticalMargin(dy);

                    this.dragPos = pos;
                }
            }
        }

        /// <summary>
        /// Capture is released on every button release; OnMarginChanged runs only if a drag had
        /// started, even when the margin did not change.
        /// </summary>
        private void MarginAdorner_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ReleaseMouseCapture();

            if (!this.isDragging)
            {
                return;
            }

            this.isDragging = false;

            OnMarginChanged(this.horizontal);
        }

        /// <summary>
        /// Called once per completed drag, with the axis that was dragged.
        /// </summary>
        protected abstract void OnMarginChanged(bool horizontal);
        /// <summary>
        /// A locked axis cannot start a drag; no axis is locked by default.
        /// </summary>
        protected virtual bool IsMarginLocked(bool horizontal) { return false; }


        /// <summary>
        /// Draws, at the margin origin plus the current margin, a fully transparent 12-unit square
        /// and an 8-unit triangle whose tip marks the margin, plus the optional guide line. Example
        /// for the sketch variant with a horizontal margin of 10: the tip is at (30, 20) and the
        /// triangle's base spans X 26 to 34 at Y 12.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            Brush brush = Brushes.Gray;
            Brush nubBrush = Brushes.Black;
            double width = 12;
            if (this.horizontal)
            {
                // The square is filled with a zero-opacity brush, so it is invisible; it sits just
                // beyond the tip, centred on the margin line.
                drawingContext.DrawRectangle(new SolidColorBrush(Colors.Black) { Opacity = 0 }, null, new Rect(new Point(this.marginPanel.HorizontalMargin + this.LeftMargin - width / 2, this.TopMargin - this.TopOffset - width), new Size(width, width)));
                var segments = new PathSegment[] { new LineSegment(new Point(this.marginPanel.HorizontalMargin + this.LeftMargin + 4, this.TopMargin - this.TopOffset - 8), true),
                                                   new LineSegment(new Point(this.marginPanel.HorizontalMargin + this.LeftMargin, this.TopMargin - this.TopOffset), true)};
                drawingContext.DrawGeometry(
                    nubBrush,
                    null,
                    new PathGeometry(new[] { new PathFigure(new Point(this.marginPanel.HorizontalMargin + this.LeftMargin - 4, this.TopMargin - this.TopOffset - 8), segments, true) }));

                if (AddLine)
                {
                    drawingContext.DrawLine(new Pen(brush, 0.4), new Point(this.marginPanel.HorizontalMargin + this.LeftMargin, this.TopMargin - this.TopOffset), new Point(this.marginPanel.HorizontalMargin + this.LeftMargin, this.adornedElement.ActualHeight));
                }
            }
            else
            {
                // Vertical variant: the triangle points right, with its tip at the left offset and
                // at the vertical margin plus TopMargin.
                drawingContext.DrawRectangle(new SolidColorBrush(Colors.Black) { Opacity = 0 }, null, new Rect(new Point(this.LeftMargin - this.LeftOffset - width, this.marginPanel.VerticalMargin + this.TopMargin - width / 2), new Size(width, width)));
                var segments = new PathSegment[] { new LineSegment(new Point(this.LeftMargin - this.LeftOffset - 8, this.marginPanel.VerticalMargin + this.TopMargin + 4), true),
                                                   new LineSegment(new Point(this.LeftMargin - this.LeftOffset, this.marginPanel.VerticalMargin + this.TopMargin), true)};
                drawingContext.DrawGeometry(
                    nubBrush,
                    null,
                    new PathGeometry(new[] { new PathFigure(new Point(this.LeftMargin - this.LeftOffset - 8, this.marginPanel.VerticalMargin + this.TopMargin - 4), segments, true) }));

                if (AddLine)
                {
                    drawingContext.DrawLine(new Pen(brush, 0.4), new Point(this.LeftMargin - this.LeftOffset, this.marginPanel.VerticalMargin + this.TopMargin), new Point(this.adornedElement.ActualWidth, this.marginPanel.VerticalMargin + this.TopMargin));
                }
            }
        }
    }

    /// <summary>
    /// Sketch variant: a fixed 20-unit origin on both axes with no header, so the whole 20-unit
    /// strip before the origin is the drag zone, plus a guide line.
    /// </summary>
    class SketchMarginAdorner : MarginAdorner
    {
        private FormEditorPanel editorPanel;

        protected override double LeftMargin { get { return 20; } }
        protected override double TopMargin { get { return 20; } }
        protected override double LeftOffset { get { return 0; } }
        protected override double TopOffset { get { return 0; } }
        protected override bool AddLine { get { return true; } }

        public SketchMarginAdorner(FrameworkElement adornedElement, FormEditorPanel editorPanel, bool horizontal)
            : base(adornedElement, editorPanel, horizontal)
        {
            this.editorPanel = editorPanel;
        }

        /// <summary>
        /// Pushes the new margin into the view model, then records an undo command holding the
        /// margin value now in effect for the dragged axis.
        /// </summary>
        protected override void OnMarginChanged(bool horizontal)
        {
            this.editorPanel.UpdateViewModel(false, false, true, true);

            this.editorPanel.MainWindow.CommandManager.Run(new FormEditorSketchRecordCommand(this.editorPanel.MainWindow, horizontal ? this.editorPanel.HorizontalMargin : this.editorPanel.VerticalMargin, horizontal, FormEditorSketchRecordCommand.Type.MARGIN));
        }
    }

    /// <summary>
    /// Table variant: origins and header sizes come from TableLayoutConstants, with no guide line,
    /// and the horizontal margin can be locked.
    /// </summary>
    class TableMarginAdorner : MarginAdorner
    {
        private TableLayoutManager tableLayoutManager;

        protected override double LeftMargin { get { return TableLayoutConstants.LayoutLeftMargin; } }
        protected override double TopMargin { get { return TableLayoutConstants.LayoutTopMargin; } }
        protected override double LeftOffset { get { return TableLayoutConstants.RowHeaderWidth; } }
        protected override double TopOffset { get { return TableLayoutConstants.ColumnHeaderHeight; } }
        protected override bool AddLine { get { return false; } }

        public TableMarginAdorner(FrameworkElement adornedElement, TableLayoutManager tableLayoutManager, bool horizontal)
            : base(adornedElement, tableLayoutManager, horizontal)
        {
            this.tableLayoutManager = tableLayoutManager;
        }

        /// <summary>
        /// Only the horizontal margin is ever locked, and only while the layout inherits its
        /// columns.
        /// </summary>
        protected override bool IsMarginLocked(bool horizontal)
        {
            return horizontal && this.tableLayoutManager.InheritsColumns;
        }

        protected override void OnMarginChanged(bool horizontal)
        {
            // The lock is checked again, so a locked axis records nothing.
            if (!IsMarginLocked(horizontal))
            {
                this.tableLayoutManager.UpdateViewModelFromGrid();

                this.tableLayoutManager.MainWindow.CommandManager.Run(new FormEditorSketchRecordCommand(this.tableLayoutManager.MainWindow, horizontal ? this.tableLayoutManager.HorizontalMargin : this.tableLayoutManager.VerticalMargin, horizontal, FormEditorSketchRecordCommand.Type.MARGIN));
            }
        }
    }
}
