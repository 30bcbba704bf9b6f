/*
 * Draws and handles mouse input for the selection decoration around a table-layout Grid. It draws
 * a filled L-shaped corner in the header area above and left of the grid, and, when selected, an
 * outline, a resize hot zone and edge handles. Clicks in the negative-coordinate header corner
 * select the table through TableLayoutManager. Presses on or past the right or bottom edge start a
 * drag that resizes the grid live; the release finalizes the size and sends it as a
 * FormEditorGridSelectCommand. SetActive and SetSelected switch what is drawn and force a redraw.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;

namespace IxteTia.FormEditor
{
    public class GridTableAdorner : Adorner
    {
        private Grid grid;
        private bool isActive, isSelected;

        private TableLayoutManager tableLayoutManager;

        /// <summary>
        /// Drag state set on left-button press: which edge is dragged, the pointer start in
        /// TableLayoutPanel coordinates, and the grid size at that moment.
        /// </summary>
        private bool isResizing;
        private ResizeType resizeType;
        private Point startPos;
        private double startWidth, startHeight;

        public GridTableAdorner(UIElement adornedElement, TableLayoutManager tableLayoutManager) : base(adornedElement)
        {
            // The constructor casts the adorned element, so any element other than a Grid throws
            // InvalidCastException.
            this.grid = (Grid)adornedElement;
            this.tableLayoutManager = tableLayoutManager;

            this.MouseLeftButtonDown += GridTableAdorner_MouseLeftButtonDown;
            this.MouseMove += GridTableAdorner_MouseMove;
            this.MouseLeftButtonUp += GridTableAdorner_MouseLeftButtonUp;
            this.PreviewMouseRightButtonDown += GridTableAdorner_PreviewMouseRightButtonDown;
        }

        private Grid GetTableLayoutPanel()
        {
            return tableLayoutManager.TableLayoutPanel;
        }

        public void SetActive(bool isActive)
        {
            this.isActive = isActive;
            this.InvalidateVisual();
        }

        public void SetSelected(bool isSelected)
        {
            this.isSelected = isSelected;
            this.InvalidateVisual();
        }

        /// <summary>
        /// Classifies the pointer for the cursor only; the right edge wins over the bottom at the
        /// corner, and any point inside the grid or in the header corner is OFF.
        /// </summary>
        private ResizeType GetCurrResizeType(MouseEventArgs me)
        {
            ResizeType type = ResizeType.OFF;
            Point pos = me.GetPosition(grid);

            if (pos.X < 0 || pos.Y < 0)
                type = ResizeType.OFF;
            else if (pos.X >= grid.ActualWidth)
                type = ResizeType.RIGHT;
            else if (pos.Y >= grid.ActualHeight)
                type = ResizeType.BOTTOM;

            return type;
        }

        private void GridTableAdorner_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The start point is taken relative to TableLayoutPanel rather than the grid being
            // resized, and MouseMove measures against the same element.
            startPos = e.GetPosition(GetTableLayoutPanel());

            Point pos = e.GetPosition(grid);
            // Same zone tests as GetCurrResizeType: negative coordinates mean the header corner
            // drawn in OnRender, which selects the table without starting a drag.
            if (pos.X < 0 || pos.Y < 0)
            {
                tableLayoutManager.SelectTable();
            }
            else if (pos.X >= grid.ActualWidth)
            {
                isResizing = true;
                resizeType = ResizeType.RIGHT;
                startWidth = grid.ActualWidth;
            }
            else if (pos.Y >= grid.ActualHeight)
            {
                isResizing = true;
                resizeType = ResizeType.BOTTOM;
                startHeight = grid.ActualHeight;
            }

            // While resizing, keyboard shortcuts are blocked and the mouse is captured, so moves
            // and the release still arrive here after the pointer leaves the adorner.
            if (isResizing)
            {
                tableLayoutManager.MainWindow.BlockKeyboardShortcuts = true;
                this.CaptureMouse();

                tableLayoutManager.DragScroll.Start(25);
            }
        }

        private void GridTableAdorner_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPos = e.GetPosition(GetTableLayoutPanel());

            Point pos = e.GetPosition(grid);
            if (pos.X < 0 || pos.Y < 0)
            {
                tableLayoutManager.SelectTable();
            }
        }

        private void GridTableAdorner_MouseMove(object sender, MouseEventArgs e)
        {
            if (isResizing)
            {
                Point currPos = e.GetPosition(GetTableLayoutPanel());

                if (resizeType == ResizeType.RIGHT)
                {
                    // The new size is the start size plus pointer travel. Example: startWidth 400,
                    // startPos.X 420 and pointer at 470 give 400 - 420 + 470 = 450.
                    tableLayoutManager.SetGridWidth(startWidth - startPos.X + currPos.X);
                }
                else if (resizeType == ResizeType.BOTTOM)
                {
                    tableLayoutManager.SetGridHeight(startHeight - startPos.Y + currPos.Y);
                }

                tableLayoutManager.ScrollOnMouseDrag(e);
            }
            else
            {
                // When not dragging only the cursor changes, with Arrow passed as the fallback.
                Cursor = ResizeCursorHandler.ForResizeType(GetCurrResizeType(e), Cursors.Arrow);
            }
        }

        private void GridTableAdorner_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Shortcuts are unblocked on every left release, whether or not a resize was running.
            tableLayoutManager.MainWindow.BlockKeyboardShortcuts = false;
            if (isResizing)
            {
                ReleaseMouseCapture();
                tableLayoutManager.DragScroll.Stop();

                isResizing = false;

                // The size is adjusted and pushed to the view model before the command is built,
                // so the width or height it records, truncated to int, is the value those calls
                // leave.
                tableLayoutManager.EnsureGridIsLargeEnough();
                tableLayoutManager.UpdateViewModelFromGrid();

                tableLayoutManager.MainWindow.CommandManager.Run(new Bridge.FormEditorGridSelectCommand(
                    tableLayoutManager.MainWindow,
                    tableLayoutManager.getViewID(),
                    resizeType == ResizeType.RIGHT ? Bridge.FormEditorGridSelectCommand.Select.RECORD_TABLE_WIDTH : Bridge.FormEditorGridSelectCommand.Select.RECORD_TABLE_HEIGHT,
                    (int)(resizeType == ResizeType.RIGHT ? tableLayoutManager.LayoutGrid.Width : tableLayoutManager.LayoutGrid.Height)));
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Nothing is drawn while inactive, and with no rendered area the adorner receives no
            // clicks there either.
            if (isActive)
            {
                int hMargin = tableLayoutManager.HorizontalMargin;
                int vMargin = tableLayoutManager.VerticalMargin;

                Pen selectionPen = new Pen(Brushes.DodgerBlue, 0.2);
                SolidColorBrush brush = new SolidColorBrush(Colors.LightSkyBlue);
                brush.Opacity = .2;

                // Starting at the left edge level with the grid top, the path runs up, right to x
                // 0, down to -vMargin, in to -hMargin and down to y 0. Filled, it forms the
                // clickable header corner that selects the table.
                PathSegment[] boxBorder = new PathSegment[]
                {
                    new LineSegment(new Point(-TableLayoutConstants.RowHeaderWidth - hMargin, -TableLayoutConstants.ColumnHeaderHeight - vMargin), true),
                    new LineSegment(new Point(0, -TableLayoutConstants.ColumnHeaderHeight - vMargin), true),
                    new LineSegment(new Point(0, -vMargin), true),
                    new LineSegment(new Point(-hMargin, -vMargin), true),
                    new LineSegment(new Point(-hMargin, 0), true),
                };

                drawingContext.DrawGeometry(brush, selectionPen, 
                        new PathGeometry(new PathFigure[]
                        { new PathFigure(new Point(-TableLayoutConstants.RowHeaderWidth - hMargin, 0), boxBorder, true), 
                        }));

                if (isSelected)
                {
                    Rect columnHandle = new Rect((grid.ActualWidth - hMargin),
                        (grid.ActualHeight / 2) - 10,
                        10,
                        20);
                    Rect rowHandle = new Rect((grid.ActualWidth / 2) - 12 - vMargin,
                        (grid.ActualHeight),
                        20,
                        10);

                    // Opacity 0 keeps these handle rectangles invisible but still filled, so WPF
                    // hit-tests them and presses there reach the resize zones.
                    brush = new SolidColorBrush(Colors.LightSkyBlue);
                    brush.Opacity = 0.0;
                    drawingContext.DrawRectangle(brush, null, columnHandle);
                    drawingContext.DrawRectangle(brush, null, rowHandle);

                    // The outline spans the headers, the margins and the grid together.
                    Rect tableSelectOutline = new Rect(-TableLayoutConstants.RowHeaderWidth - hMargin, -TableLayoutConstants.ColumnHeaderHeight - vMargin,
                        grid.ActualWidth + TableLayoutConstants.RowHeaderWidth + hMargin, grid.ActualHeight + TableLayoutConstants.ColumnHeaderHeight + vMargin);

                    selectionPen = new Pen(Brushes.DodgerBlue, 1);
                    drawingContext.DrawRectangle(null, selectionPen, tableSelectOutline);

                    Brush handleBrush = Brushes.DodgerBlue;

                    // Hot Zone
                    if (tableLayoutManager.IsHorizontallyResizable || tableLayoutManager.IsVerticallyResizable)
                    {
                        Rect hotzone = new Rect(0, 0,
                            grid.ActualWidth, grid.ActualHeight);

                        drawingContext.DrawRectangle(null, TableLayoutConstants.GetResizeHotZonePen(), hotzone);
                    }

                    // Handles
                    if (tableLayoutManager.IsHorizontallyResizable)
                    {
                        // Handles sit at the middle of the right and bottom edges, pushed out by
                        // half of SelectedWidgetBorderWidth.
                        drawingContext.DrawEllipse(handleBrush, selectionPen,
                            new Point(grid.ActualWidth + TableLayoutConstants.SelectedWidgetBorderWidth / 2,
                                        grid.ActualHeight / 2),
                            TableLayoutConstants.DragHandleRadius, TableLayoutConstants.DragHandleRadius);
                    }
                    if (tableLayoutManager.IsVerticallyResizable)
                    {
                        drawingContext.DrawEllipse(handleBrush, selectionPen,
                            new Point(grid.ActualWidth / 2, grid.ActualHeight + TableLayoutConstants.SelectedWidgetBorderWidth / 2),
                            TableLayoutConstants.DragHandleRadius, TableLayoutConstants.DragHandleRadius);
                    }
                }
            }
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            // Suppress showing the WPF default context menu.
            e.Handled = true;
        }
    }
}
