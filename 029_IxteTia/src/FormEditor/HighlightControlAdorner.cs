/*
 * Draws a selection highlight with resize handles over one control on the form editor canvas, and
 * turns mouse drags that start near its edges into resizes. A press first classifies the point as
 * an edge, a corner or neither; a press away from the edges goes to the panel's normal control
 * handler. While resizing, every move measures the dragged edges from the geometry captured at the
 * press, snaps them through the panel and asks the panel to change the selection's width and
 * height. Releasing refreshes the panel, clears snap lines and records undo commands; rendering
 * also draws indicator icons and an optional label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rennetor;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using IxteTia.Bridge;
using System.Threading;
using IxteTia.Controls;
using MineLia.Util;

namespace IxteTia.FormEditor
{
    public class HighlightControlAdorner : Adorner
    {
        /// <summary>
        /// Panel that owns the canvas; it supplies mouse positions, snapping, margins and the width
        /// and height changes that a resize applies.
        /// </summary>
        private FormEditorPanel formEditorPanel;

        /// <summary>
        /// The control being highlighted; the constructor's explicit cast throws if the adorned
        /// element is not a FrameworkElement. Its Canvas.Left and Canvas.Top are read as its
        /// position.
        /// </summary>
        private FrameworkElement adornedElement;

        /// <summary>
        /// True from a press in a resize hot zone until the button is released; while set, moves
        /// resize the control instead of updating the cursor.
        /// </summary>
        private bool isResizing = false;

        /// <summary>
        /// Edge or corner chosen at the press; it is not reset on release, and the release handler
        /// reads it to decide which view model axes to update.
        /// </summary>
        private ResizeType resizeType = ResizeType.OFF;

        /// <summary>
        /// Mouse position at the press, in the panel's coordinates; resize deltas are always
        /// measured from here, not from the previous move.
        /// </summary>
        private Point startPos;

        /// <summary>
        /// Position and size of the control at the press; created only when a resize starts, and
        /// used as the fixed baseline for snapped edge positions and for the undo deltas.
        /// </summary>
        private SelectedControl selectedControl;

        /// <summary>
        /// Widget data fetched once at construction; its resizeable flags decide which hot zones
        /// exist.
        /// </summary>
        private FormEditorWidget editorWidget;

        /// <summary>
        /// Set from outside; when true the border and handles are drawn, and when false the
        /// indicator label may be drawn instead.
        /// </summary>
        public bool IsActive
        {
            get;
            set;
        }

        public HighlightControlAdorner(FormEditorPanel formEditorPanel, UIElement adornedElement)
            : base(adornedElement)
        {
            this.formEditorPanel = formEditorPanel;
            this.adornedElement = (FrameworkElement)adornedElement;

            this.editorWidget = FormEditorPanel.GetEditorWidget(this.adornedElement);

            MouseLeftButtonDown += HighlightControlAdorner_MouseLeftButtonDown;
            MouseMove += HighlightControlAdorner_MouseMove;
            MouseLeftButtonUp += HighlightControlAdorner_MouseLeftButtonUp;
        }

        /// <summary>
        /// Compares the mouse position with bands of ResizeHotZoneRadius inside each edge, only on
        /// axes the widget allows resizing; points beyond an edge also count, since each test
        /// bounds one side only. One match gives that edge, and a top or bottom match plus a left
        /// or right match gives the corner. Any other mix yields OFF: no match, three or four
        /// matches, or left with right (or top with bottom) on a control narrower than twice the
        /// radius. Example: Canvas.Left 100, width 60, radius 5: X 157 is over 155 and gives RIGHT,
        /// while X 130 matches nothing.
        /// </summary>
        private ResizeType GetResTypeForMouseEvent(MouseEventArgs e)
        {
            FormEditorPanel editorPanel = this.formEditorPanel;

            Point pos = editorPanel.GetMousePosition(e);
            ResizeType type = ResizeType.OFF;

            var mouseEvents = new List<ResizeType>();

            if (pos.X > Canvas.GetLeft(this.adornedElement) + this.adornedElement.ActualWidth - TableLayoutConstants.ResizeHotZoneRadius && this.editorWidget.IsHorizontallyResizeable)
            {
                mouseEvents.Add(ResizeType.RIGHT);
            }
            if (pos.X < Canvas.GetLeft(this.adornedElement) + TableLayoutConstants.ResizeHotZoneRadius && this.editorWidget.IsHorizontallyResizeable)
            {
                mouseEvents.Add(ResizeType.LEFT);
            }
            if (pos.Y < Canvas.GetTop(this.adornedElement) + TableLayoutConstants.ResizeHotZoneRadius && this.editorWidget.IsVerticallyResizeable)
            {
                mouseEvents.Add(ResizeType.TOP);
            }
            if (pos.Y > Canvas.GetTop(this.adornedElement) + this.adornedElement.ActualHeight - TableLayoutConstants.ResizeHotZoneRadius && this.editorWidget.IsVerticallyResizeable)
            {
                mouseEvents.Add(ResizeType.BOTTOM);
            }
            if (mouseEvents.Count == 1)
            {
                type = mouseEvents[0];
            }
            else if (mouseEvents.Count == 2)
            {
                if (mouseEvents.Contains(ResizeType.TOP))
                {
                    if (mouseEvents.Contains(ResizeType.LEFT))
                    {
                        type = ResizeType.TOP_LEFT;
                    }
                    else if (mouseEvents.Contains(ResizeType.RIGHT))
                    {
                        type = ResizeType.TOP_RIGHT;
                    }
                }
                else if (mouseEvents.Contains(ResizeType.BOTTOM))
                {
                    if (mouseEvents.Contains(ResizeType.LEFT))
                    {
                        type = ResizeType.BOTTOM_LEFT;
                    }
                    else if (mouseEvents.Contains(ResizeType.RIGHT))
                    {
                        type = ResizeType.BOTTOM_RIGHT;
                    }
                }
            }

            return type;
        }

        /// <summary>
        /// A press in a hot zone starts a resize with capture, a geometry snapshot, drag scrolling
        /// and blocked shortcuts.
        /// </summary>
        private void HighlightControlAdorner_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Stored before classification so that the first move's delta is measured from the
            // exact press point.
            this.startPos = this.formEditorPanel.GetMousePosition(e);

            ResizeType type = GetResTypeForMouseEvent(e);
            if (type != ResizeType.OFF)
            {
                this.isResizing = true;
                this.resizeType = type;
            }
            else
            {
                // A press away from the edges behaves like a press on the control itself and is
                // handled by the panel.
                this.formEditorPanel.Control_PreviewMouseLeftButtonDown(this.adornedElement, e);
            }

            if (this.isResizing)
            {
                // Capture keeps move and release events coming to this adorner when the pointer
                // leaves it during the drag.
                CaptureMouse();

                // Snapshot of the geometry before any change; each move recomputes the edges from
                // these values, so repeated moves do not compound.
                this.selectedControl = new SelectedControl()
                {
                    StartX = Canvas.GetLeft(this.adornedElement),
                    StartY = Canvas.GetTop(this.adornedElement),
                    StartWidth = this.adornedElement.ActualWidth,
                    StartHeight = this.adornedElement.ActualHeight
                };

                this.formEditorPanel.DragScroll.Start(100);

                // Shortcuts stay blocked until the button is released; the release handler clears
                // this flag even when no resize took place.
                this.formEditorPanel.MainWindow.BlockKeyboardShortcuts = true;
            }
        }

        /// <summary>
        /// Routes the chosen edge or corner to the snapping helpers; a single edge updates snap
        /// lines on its own axis and passes an empty SnapInfo for the other.
        /// </summary>
        private void ResizeControl(ResizeType resizeType, Point pos)
        {
            switch (resizeType)
            {
                case ResizeType.TOP_LEFT:
                    ResizeTwoWays(pos, ResizeType.LEFT, ResizeType.TOP);
                    break;
                case ResizeType.TOP_RIGHT:
                    ResizeTwoWays(pos, ResizeType.RIGHT, ResizeType.TOP);
                    break;
                case ResizeType.BOTTOM_LEFT:
                    ResizeTwoWays(pos, ResizeType.LEFT, ResizeType.BOTTOM);
                    break;
                case ResizeType.BOTTOM_RIGHT:
                    ResizeTwoWays(pos, ResizeType.RIGHT, ResizeType.BOTTOM);
                    break;
                case ResizeType.LEFT:
                case ResizeType.RIGHT:
                    {
                        double dx;
                        SnapInfo snapInfo = this.getResizeXSnapInfoAndDeltaX(resizeType, pos, out dx);
                        this.formEditorPanel.UpdateSnapLines(snapInfo, new SnapInfo());
                        this.formEditorPanel.ChangeWidthOfSelected(dx, resizeType);
                        break;
                    }
                case ResizeType.TOP:
                case ResizeType.BOTTOM:
                    {

                        double dy;
                        SnapInfo snapInfo = this.getResizeYSnapInfoAndDeltaY(resizeType, pos, out dy);
                        this.formEditorPanel.UpdateSnapLines(new SnapInfo(), snapInfo);
                        this.formEditorPanel.ChangeHeightOfSelected(dy, resizeType);
                        break;
                    }
            }
        }

        /// <summary>
        /// Both snaps are computed before one UpdateSnapLines call, so guides for both axes are
        /// shown together; the width changes before the height.
        /// </summary>
        private void ResizeTwoWays(Point pos, ResizeType horizontal, ResizeType vertical)
        {
            double dx, dy;

            var snapInfoX = this.getResizeXSnapInfoAndDeltaX(horizontal, pos, out dx);
            var snapInfoY = this.getResizeYSnapInfoAndDeltaY(vertical, pos, out dy);
            this.formEditorPanel.UpdateSnapLines(snapInfoX, snapInfoY);

            this.formEditorPanel.ChangeWidthOfSelected(dx, horizontal);
            this.formEditorPanel.ChangeHeightOfSelected(dy, vertical);
        }

        /// <summary>
        /// Returns the snapped position of the dragged vertical edge and, through dx, its offset
        /// from where that edge was at the press. The left edge starts at StartX; for RIGHT the
        /// start width is added. The result is held at or right of HorizontalMargin + 20. Example:
        /// StartX 100, width 60, RIGHT, mouse moved from 150 to 170: the edge goes from 160 to 180
        /// and, with no snap, dx is 20. Dragging LEFT to 25 with a margin of 10 gives 30 if the
        /// snap leaves it there, so dx is -70.
        /// </summary>
        private SnapInfo getResizeXSnapInfoAndDeltaX(ResizeType resizeType, Point pos, out double dx)
        {
            double mouseDeltaDistanceX = pos.X - this.startPos.X;

            double startPointX = this.selectedControl.StartX;

            if (resizeType == ResizeType.RIGHT)
            {
                startPointX += this.selectedControl.StartWidth;
            }

            double tempPointX = startPointX + mouseDeltaDistanceX;

            var snapInfo = this.formEditorPanel.GetCorrXSnap(tempPointX, this.adornedElement, SnapType.RESIZE);
            if (snapInfo.Coord < this.formEditorPanel.HorizontalMargin + 20)
            {
                snapInfo.Coord = this.formEditorPanel.HorizontalMargin + 20;
            }

            dx = snapInfo.Coord - startPointX;
            return snapInfo;
        }

        /// <summary>
        /// Vertical counterpart of the X helper: the top edge starts at StartY, BOTTOM adds the
        /// start height, and the snapped edge is kept at or below VerticalMargin + 20. Example:
        /// StartY 40, height 30, BOTTOM, mouse moved down 12: the edge goes from 70 to 82 and dy is
        /// 12 when no snap applies.
        /// </summary>
        private SnapInfo getResizeYSnapInfoAndDeltaY(ResizeType resizeType, Point pos, out double dy)
        {
            double mouseDeltaDistanceY = pos.Y - this.startPos.Y;

            double startPointY = this.selectedControl.StartY;

            if (resizeType == ResizeType.BOTTOM)
            {
                startPointY += this.selectedControl.StartHeight;
            }

            double tempPointY = startPointY + mouseDeltaDistanceY;

            var snapInfo = this.formEditorPanel.GetCorrYSnap(tempPointY, this.adornedElement, SnapType.RESIZE);
            if (snapInfo.Coord < this.formEditorPanel.VerticalMargin + 20)
            {
                snapInfo.Coord = this.formEditorPanel.VerticalMargin + 20;
            }

            dy = snapInfo.Coord - startPointY;
            return snapInfo;
        }

        /// <summary>
        /// While resizing, each move reapplies the resize from the press baseline and passes the
        /// event to the panel's drag scroller.
        /// </summary>
        private void HighlightControlAdorner_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.isResizing)
            {
                // Keeps the panel's drag flag cleared for the whole resize.
                this.formEditorPanel.IsDragging = false;

                Point pos = this.formEditorPanel.GetMousePosition(e);

                ResizeControl(this.resizeType, pos);

                this.formEditorPanel.DragScroll.ScrollOnMouseDrag(e);
            }
            else
            {
                // Outside a resize the cursor is refreshed on every move, so it follows the hot
                // zone under the pointer.
                ResizeType type = GetResTypeForMouseEvent(e);

                var cursor = ResizeCursorHandler.ForResizeType(type, Cursors.Arrow);

                this.Cursor = cursor;
            }
        }

        /// <summary>
        /// Ends a resize: releases capture, stops scrolling, refreshes selection, snap grid, snap
        /// lines and z-order, pushes the new geometry to the view model and records undo commands.
        /// </summary>
        private void HighlightControlAdorner_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.formEditorPanel.MainWindow.BlockKeyboardShortcuts = false;

            if (this.isResizing)
            {
                ReleaseMouseCapture();

                this.formEditorPanel.DragScroll.Stop();

                this.isResizing = false;

                var editor = this.formEditorPanel;

                editor.ReselectControls();

                editor.UpdateSnapGrid();
                editor.UpdateSnapLines(new SnapInfo(), new SnapInfo());

                editor.UpdateZOrdering();

                // The first flag is false only for a pure TOP or BOTTOM resize and the second only
                // for a pure LEFT or RIGHT one; corners set both.
                editor.UpdateViewModel(this.resizeType != ResizeType.TOP && this.resizeType != ResizeType.BOTTOM, this.resizeType != ResizeType.LEFT && this.resizeType != ResizeType.RIGHT, true, true);

                editor.IsDragging = false;

                // Changes against the press snapshot, truncated toward zero by the int casts; a
                // left edge moved from 100 to 79.6 gives dX -20.
                int dX = (int)(Canvas.GetLeft(this.adornedElement) - this.selectedControl.StartX);
                int dY = (int)(Canvas.GetTop(this.adornedElement) - this.selectedControl.StartY);
                int dWidth = (int)(adornedElement.ActualWidth - selectedControl.StartWidth);
                int dHeight = (int)(adornedElement.ActualHeight - selectedControl.StartHeight);

                //Command to record undo/redo behaviour
                if (dX < 0)
                {
                    // A left edge moved left records its negative dX; otherwise only a width
                    // increase is recorded.
                    this.formEditorPanel.MainWindow.CommandManager.Run(new FormEditorSketchRecordCommand(this.formEditorPanel.MainWindow, dX, FormEditorSketchRecordCommand.Type.RESIZEWIDTH));
                }
                else
                    if (dWidth > 0)
                    {
                        this.formEditorPanel.MainWindow.CommandManager.Run(new FormEditorSketchRecordCommand(this.formEditorPanel.MainWindow, dWidth, FormEditorSketchRecordCommand.Type.RESIZEWIDTH));
                    }

                // Same choice for the vertical axis: a negative dY, or else a positive dHeight.
                if (dY < 0)
                {
                    this.formEditorPanel.MainWindow.CommandManager.Run(new FormEditorSketchRecordCommand(this.formEditorPanel.MainWindow, dY, FormEditorSketchRecordCommand.Type.RESIZEHEIGHT));
                }
                else
                    if (dHeight > 0)
                    {
                        this.formEditorPanel.MainWindow.CommandManager.Run(new FormEditorSketchRecordCommand(this.formEditorPanel.MainWindow, dHeight, FormEditorSketchRecordCommand.Type.RESIZEHEIGHT));
                    }
            }
        }

        //Draw highlight rectangle
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Drawn in the control's own coordinates: when active, a border, a hot-zone outline
            // and round handles; always, indicator icons; and when inactive, a label over the top
            // edge.
            FormEditorWidget editorWidget = FormEditorPanel.GetEditorWidget(this.adornedElement);

            if (IsActive)
            {
                Pen pen = new Pen(Brushes.LightSkyBlue, TableLayoutConstants.SelectedWidgetBorderWidth);
                SolidColorBrush brush = Brushes.DodgerBlue;

                // The border is skipped for text boxes, tables, list boxes and text areas; it
                // starts one unit outside the control and grows by the border width.
                if (!(this.adornedElement is TextBox) && !(this.adornedElement is IxteTia.Controls.Table) && !(this.adornedElement is ListBox) && !(this.adornedElement is TextArea))
                {
                    Rect rect = new Rect(-1, -1, this.adornedElement.ActualWidth + TableLayoutConstants.SelectedWidgetBorderWidth, this.adornedElement.ActualHeight + TableLayoutConstants.SelectedWidgetBorderWidth);
                    drawingContext.DrawRectangle(null, pen, rect);
                }

                // The hot-zone outline is drawn when either axis can be resized.
                if (editorWidget.IsHorizontallyResizeable || editorWidget.IsVerticallyResizeable)
                {
                    Rect resizeRect = new Rect(0, 0, this.adornedElement.ActualWidth, this.adornedElement.ActualHeight);
                    drawingContext.DrawRectangle(null, TableLayoutConstants.GetResizeHotZonePen(), resizeRect);
                }

                // Handle centres sit half the border width outside the edge, at mid-height of the
                // left and right sides.
                if (editorWidget.IsHorizontallyResizeable)
                {
                    drawingContext.DrawEllipse(brush, pen,
                        new Point(-TableLayoutConstants.SelectedWidgetBorderWidth / 2, this.adornedElement.ActualHeight / 2),
                        TableLayoutConstants.DragHandleRadius, TableLayoutConstants.DragHandleRadius);
                    drawingContext.DrawEllipse(brush, pen,
                        new Point(this.adornedElement.ActualWidth + TableLayoutConstants.SelectedWidgetBorderWidth / 2, this.adornedElement.ActualHeight / 2),
                        TableLayoutConstants.DragHandleRadius, TableLayoutConstants.DragHandleRadius);
                }

                if (editorWidget.IsVerticallyResizeable)
                {
                    drawingContext.DrawEllipse(brush, pen,
                        new Point(this.adornedElement.ActualWidth / 2, -TableLayoutConstants.SelectedWidgetBorderWidth / 2),
                        TableLayoutConstants.DragHandleRadius, TableLayoutConstants.DragHandleRadius);
                    drawingContext.DrawEllipse(brush, pen,
                        new Point(this.adornedElement.ActualWidth / 2, this.adornedElement.ActualHeight + TableLayoutConstants.SelectedWidgetBorderWidth / 2),
                        TableLayoutConstants.DragHandleRadius, TableLayoutConstants.DragHandleRadius);
                }

                // Corner handles appear only when both axes can be resized, giving eight handles
                // in all.
                if (editorWidget.IsHorizontallyResizeable && editorWidget.IsVerticallyResizeable)
                {
                    drawingContext.DrawEllipse(brush, pen,
                        new Point(-TableLayoutConstants.SelectedWidgetBorderWidth / 2, -TableLayoutConstants.SelectedWidgetBorderWidth / 2),
                        TableLayoutConstants.DragHandleRadius, TableLayoutConstants.DragHandleRadius);
                    drawingContext.DrawEllipse(brush, pen,
                        new Point(-TableLayoutConstants.SelectedWidgetBorderWidth / 2, this.adornedElement.ActualHeight + TableLayoutConstants.SelectedWidgetBorderWidth / 2),
                        TableLayoutConstants.DragHandleRadius, TableLayoutConstants.DragHandleRadius);
                    drawingContext.DrawEllipse(brush, pen,
                        new Point(this.adornedElement.ActualWidth + TableLayoutConstants.SelectedWidgetBorderWidth / 2, -TableLayoutConstants.SelectedWidgetBorderWidth / 2),
                        TableLayoutConstants.DragHandleRadius, TableLayoutConstants.DragHandleRadius);
                    drawingContext.DrawEllipse(brush, pen,
                        new Point(this.adornedElement.ActualWidth + TableLayoutConstants.SelectedWidgetBorderWidth / 2, this.adornedElement.ActualHeight + TableLayoutConstants.SelectedWidgetBorderWidth / 2),
                        TableLayoutConstants.DragHandleRadius, TableLayoutConstants.DragHandleRadius);
                }

            }

            if (editorWidget.ActiveIndicators.Count > 0)
            {
                // Icons are 16 units square and start centred on the bottom-right corner, each
                // next one 20 units further left. Example: width 100, border width 2: icons start
                // at X 94, 74, 54.
                double cur = this.adornedElement.ActualWidth + TableLayoutConstants.SelectedWidgetBorderWidth - 8;
                foreach (string indicator in editorWidget.ActiveIndicators)
                {
                    Rect rect = new Rect(cur, this.adornedElement.ActualHeight + TableLayoutConstants.SelectedWidgetBorderWidth - 8, 16, 16);
                    drawingContext.DrawImage(ControlsUtil.GetImageSource(indicator, 16), rect);
                    cur -= 20;
                }
            }

            // The label is drawn vertically centred on the top edge, 10 units in from the left.
            if (!IsActive && editorWidget.IndicatorLabel != null)
            {
                SolidColorBrush brush = Brushes.DodgerBlue;

                FormattedText formattedText = new FormattedText(
                    editorWidget.IndicatorLabel,
                    Thread.CurrentThread.CurrentCulture,
                    System.Windows.FlowDirection.LeftToRight,
                    new Typeface("Segoe"),
                    12,
                    brush);

                // The clip runs from half a text height above the top to half a text height below
                // the bottom and spans only the control's width, so long labels are cut at the
                // right edge.
                Rect clipRect = new Rect(0, -(formattedText.Height / 2), this.adornedElement.ActualWidth, this.adornedElement.ActualHeight + formattedText.Height);
                drawingContext.PushClip(new RectangleGeometry(clipRect));

                // A 2-unit strip in the form background, or white when there is none, is painted
                // under the text from X 5 to 10 units past its width, covering the top edge behind
                // the label.
                Rect eraseRect = new Rect(5, -1, formattedText.Width + 10, 2);
                drawingContext.DrawRectangle(this.formEditorPanel.MainFormBg != null ? this.formEditorPanel.MainFormBg : Brushes.White, null, eraseRect);
                drawingContext.DrawText(formattedText, new Point(10, -(formattedText.Height / 2)));
            }
        }
    }
}
