/*
 * Turns a thin, invisible strip at the right edge of a column header into a drag handle for the
 * column width. A left press records the start point and width and captures the mouse; each move
 * past the tolerance sets a fixed width on the grid and the column type through
 * TableLayoutManager. Release grows the grid if needed, writes the grid back to the view model and
 * runs a select command recording the new width. While the manager reports inherited columns there
 * is no resize cursor, no activation and no drag.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using IxteTia.Bridge;
using Rennetor.Command;

namespace IxteTia.FormEditor
{
    /* 
     * Adorner that handles all interactions with a column resize tab */
    public class GridResizeColumnAdorner : Adorner
    {
        // radius in pixels for tolerance for snapping to adorner boundary during mouse movement
        private static int RESIZETOLERANCE = 3;

        private Grid grid;
        private TableLayoutManager tableLayoutManager;

        private bool isResizing;
        private bool hasResized;
        private Point startPos; // in Grid's coordinate space
        /// <summary>
        /// Width of the column's grid at press time; each new width is this plus the total mouse
        /// offset since the press, not the offset since the previous move.
        /// </summary>
        private double startWidth;

        public bool IsActive { get; private set; }
        public int Column { get; private set; }
        public string ColumnType { get; private set; }

        public GridResizeColumnAdorner(UIElement adornedElement, int column, TableLayoutManager tableLayoutManager, string columnType)
            : base(adornedElement)
        {
            this.grid = (Grid)adornedElement;
            this.Column = column;
            this.tableLayoutManager = tableLayoutManager;
            ColumnType = columnType;

            this.MouseLeftButtonDown += new MouseButtonEventHandler(GridResizeColumnAdorner_MouseLeftButtonDown);
            this.MouseMove += new MouseEventHandler(GridResizeColumnAdorner_MouseMove);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(GridResizeColumnAdorner_MouseLeftButtonUp);

            if (!tableLayoutManager.InheritsColumns)
            {
                Cursor = System.Windows.Input.Cursors.SizeWE;
            }
        }

        private Grid GetTableLayoutPanel()
        {
            return tableLayoutManager.TableLayoutPanel;
        }

        public void SetActive(bool isActive)
        {
            IsActive = isActive && !tableLayoutManager.InheritsColumns;
            InvalidateVisual();
        }

        private void GridResizeColumnAdorner_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!tableLayoutManager.InheritsColumns)
            {
                startPos = e.GetPosition(GetTableLayoutPanel());
                startWidth = grid.ActualWidth;
                isResizing = true;
                hasResized = false;
                // Capture keeps move and release events arriving here after the pointer leaves the
                // five-pixel strip.
                CaptureMouse();

                tableLayoutManager.DragScroll.Start(100);
            }
        }

        private void GridResizeColumnAdorner_MouseMove(object sender, MouseEventArgs e)
        {
            if (isResizing)
            {
                Point newPos = e.GetPosition(GetTableLayoutPanel());

                // The tolerance is measured from the press point, so a plain click with a slight
                // wobble leaves the width and hasResized untouched.
                if (Math.Abs(newPos.X - startPos.X) >= RESIZETOLERANCE)
                {
                    // Compute new column width
                    int newWidth = Math.Max(0, (int)(startWidth + newPos.X - startPos.X));

                    // Update TableLayoutPanel without syncing to view model
                    // (We do this repeatedly during the drag without syncing)
                    tableLayoutManager.SetColumnWidth(Column, newWidth);
                    // The width is also stored as its decimal string, the same form a column
                    // header prints as text for any type other than "*" or "auto".
                    tableLayoutManager.SetColumnType(Column, Convert.ToString(newWidth));
                    hasResized = true;

                    // Scroll contents if new mouse position is outside table layout
                    tableLayoutManager.ScrollOnMouseDrag(e);
                }
            }
        }

        private void GridResizeColumnAdorner_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isResizing)
            {
                ReleaseMouseCapture();

                tableLayoutManager.DragScroll.Stop();
                isResizing = false;

                // Only a drag that changed the width updates the view model and runs the select
                // command.
                if (hasResized)
                {
                    // We need to potentially expand table (for new Grid.ColumnDefinitions and Grid.Children)
                    tableLayoutManager.EnsureGridIsLargeEnough();

                    // Update view model
                    tableLayoutManager.UpdateViewModelFromGrid();

                    // Select column which was just resized
                    tableLayoutManager.MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(
                        tableLayoutManager.MainWindow,
                        tableLayoutManager.getViewID(),
                        FormEditorGridSelectCommand.Select.RECORD_COL_WIDTH,
                        Column));
                }
            }
            // Cleared outside the branch so the next press starts clean even when this release
            // ended no drag.
            hasResized = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (IsActive)
            {
                int columnheaderheight = TableLayoutConstants.ColumnHeaderHeight;
                // The five-pixel strip starts four pixels inside the column's right edge and ends
                // one pixel beyond it, inside the header band above the grid.
                Rect gridRect = new Rect(grid.ActualWidth - 4, -columnheaderheight - tableLayoutManager.VerticalMargin, 5, columnheaderheight);
                SolidColorBrush handleBrush = new SolidColorBrush(Colors.LightSkyBlue);
                // A fully transparent but non-null fill keeps the strip invisible while still
                // giving it drawn area for hit testing.
                handleBrush.Opacity = 0.0d;
                drawingContext.DrawRectangle(handleBrush, null, gridRect);
            }
        }
    }

}
