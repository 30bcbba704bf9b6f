/*
 * Turns a thin, invisible strip along the bottom of a row's header into a drag handle for the row
 * height. A left press records the start point and height, captures the mouse and starts drag
 * scrolling; moves past the tolerance set a fixed height on the grid and the row type through
 * TableLayoutManager. Release grows the grid if needed, writes the grid back to the view model and
 * runs a select command recording the new height. Unlike the column handle, no inherited-layout
 * check applies, so rows can always be resized.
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
     * Adorner that handles all interactions with a row resize tab */
    public class GridResizeRowAdorner : Adorner
    {
        // radius in pixels for tolerance for snapping to adorner boundary during mouse movement
        private static int RESIZETOLERANCE = 3;

        private Grid grid;
        private TableLayoutManager tableLayoutManager;

        private bool isResizing;
        private bool hasResized;
        private Point startPos; // in Grid's coordinate space
        /// <summary>
        /// Height of the row's grid at press time; each new height is this plus the total vertical
        /// offset since the press.
        /// </summary>
        private double startHeight;

        public bool IsActive { get; private set; }
        public int Row { get; private set; }
        public string RowType { get; private set; }

        public GridResizeRowAdorner(UIElement adornedElement, int row, TableLayoutManager tableLayoutManager, string rowType)
            : base(adornedElement)
        {
            this.grid = (Grid)adornedElement;
            this.Row = row;
            this.tableLayoutManager = tableLayoutManager;
            RowType = rowType;

            this.MouseLeftButtonDown += new MouseButtonEventHandler(GridResizeRowAdorner_MouseLeftButtonDown);
            this.MouseMove += new MouseEventHandler(GridResizeRowAdorner_MouseMove);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(GridResizeRowAdorner_MouseLeftButtonUp);

            Cursor = System.Windows.Input.Cursors.SizeNS;
        }

        private Grid GetTableLayoutPanel()
        {
            return tableLayoutManager.TableLayoutPanel;
        }

        public void SetActive(bool isActive)
        {
            IsActive = isActive;
            InvalidateVisual();
        }

        private void GridResizeRowAdorner_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPos = e.GetPosition(GetTableLayoutPanel());
            startHeight = grid.ActualHeight;
            isResizing = true;
            hasResized = false;
            // Capture keeps moves and the release arriving here once the pointer leaves the
            // five-pixel strip.
            CaptureMouse();
            tableLayoutManager.DragScroll.Start(100);            
        }

        private void GridResizeRowAdorner_MouseMove(object sender, MouseEventArgs e)
        {
            if (isResizing)
            {
                Point newPos = e.GetPosition(GetTableLayoutPanel());

                // The tolerance is measured from the press point, so small wobbles during a click
                // do not turn the row into a fixed-height row.
                if (Math.Abs(newPos.Y - startPos.Y) >= RESIZETOLERANCE)
                {
                    // Compute new row height
                    int newHeight = Math.Max(0, (int)(startHeight + newPos.Y - startPos.Y));

                    // Update TableLayoutPanel without syncing to view model
                    // (We do this repeatedly during the drag without syncing)
                    tableLayoutManager.SetRowHeight(Row, newHeight);
                    // Stored as the height's decimal string, the form a row header prints as text.
                    tableLayoutManager.SetRowType(Row, Convert.ToString(newHeight));;
                    hasResized = true;

                    tableLayoutManager.ScrollOnMouseDrag(e);
                }
            }
        }

        private void GridResizeRowAdorner_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isResizing)
            {
                ReleaseMouseCapture();

                tableLayoutManager.DragScroll.Stop();
                isResizing = false;

                // A press and release with no qualifying move skips the view-model update and the
                // select command.
                if (hasResized)
                {
                    // We need to potentially expand table (for new Grid.RowDefinitions and Grid.Children)
                    tableLayoutManager.EnsureGridIsLargeEnough();

                    // Update view model
                    tableLayoutManager.UpdateViewModelFromGrid();

                    // Select row which was just resized
                    tableLayoutManager.MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(
                        tableLayoutManager.MainWindow,
                        tableLayoutManager.getViewID(),
                         FormEditorGridSelectCommand.Select.RECORD_ROW_HEIGHT,
                        Row));
                }
            }
            // Cleared outside the branch so the next press starts clean even if this release ended
            // no drag.
            hasResized = false;            
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (IsActive)
            {
                int rowheaderwidth = TableLayoutConstants.RowHeaderWidth;
                // The strip sits in the row header area left of the grid, from four pixels above
                // the row's bottom edge to one pixel below it.
                Rect gridRect = new Rect(-rowheaderwidth - tableLayoutManager.HorizontalMargin, grid.ActualHeight - 4, rowheaderwidth, 5);
                SolidColorBrush handleBrush = new SolidColorBrush(Colors.LightSkyBlue);
                // A transparent but non-null fill keeps the strip invisible while still giving it
                // drawn area for hit testing.
                handleBrush.Opacity = 0.0d;
                drawingContext.DrawRectangle(handleBrush, null, gridRect);
            }
        }
    }

}
