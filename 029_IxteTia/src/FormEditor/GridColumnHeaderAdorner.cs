/*
 * Draws and handles the header cell above one grid column. Left and right presses both update the
 * column selection through the TableLayoutManager. When active, the header is painted as a
 * bordered box whose content depends on ColumnType: "*" gets a double-headed horizontal arrow,
 * "auto" stays blank, and any other string is printed as text. SetActive and SetColumnType store
 * their value and invalidate the visual, so the next render shows it; ColumnType must be non-null
 * while active because Equals is called on it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;

namespace IxteTia.FormEditor
{
    /* 
     * Adorner that handles all interactions with a column header. */
    public class GridColumnHeaderAdorner : Adorner
    {
        Grid grid;
        TableLayoutManager tableLayoutManager;

        public bool IsActive { get; private set; }

        public int Column { get; private set; }
        public string ColumnType { get; private set; }

        public GridColumnHeaderAdorner(UIElement adornedElement, int column, TableLayoutManager tableLayoutManager, string columnType)
            : base(adornedElement)
        {
            this.grid = (Grid)adornedElement;
            this.Column = column;
            this.tableLayoutManager = tableLayoutManager;
            ColumnType = columnType;

            MouseLeftButtonDown += new MouseButtonEventHandler(GridHeaderAdorner_MouseButtonDown);
            // Routing right presses here means a context-menu click also selects, subject to the
            // single-selection check further down.
            MouseRightButtonDown += new MouseButtonEventHandler(GridHeaderAdorner_MouseButtonDown);
        }

        public void SetActive(bool isActive)
        {
            IsActive = isActive;
            InvalidateVisual();
        }

        public void SetColumnType(string columnType)
        {
            ColumnType = columnType;
            InvalidateVisual();
        }

        private void GridHeaderAdorner_MouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            // replace selection based upon state of CTRL and SHIFT keys
            bool ctrlPressed = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            bool shiftPressed = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            // Ctrl takes precedence over Shift, so pressing with both keys held toggles this
            // column.
            if (ctrlPressed)
            {
                tableLayoutManager.ToggleColumnSelected(Column);
            }
            else if (shiftPressed)
            {
                tableLayoutManager.SpanSelectColumnsTo(Column);
            }
            else
            {
                // Keep the selection if this column is already the only selected one,
                // so that e.g. a right-click for copy and paste does not reselect it
                if (tableLayoutManager.SelectedColumns.Count != 1 || !tableLayoutManager.SelectedColumns.Contains(Column))
                {
                    tableLayoutManager.SelectColumn(Column);
                }
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (IsActive)
            {
                int arrowLength = TableLayoutConstants.ArrowLength;
                int headerheight = TableLayoutConstants.ColumnHeaderHeight;
                int verticalmargin = tableLayoutManager.VerticalMargin;
                Rect gridRect = new Rect(0, -headerheight - verticalmargin, grid.ActualWidth, headerheight);
                Pen columnHeaderPen = TableLayoutConstants.GetHeaderBorderPen();
                // When columns are inherited the header uses a separate brush, so inherited
                // headers look different from editable ones.
                SolidColorBrush brush = tableLayoutManager.InheritsColumns ? TableLayoutConstants.GetInheritedHeaderBrush() : TableLayoutConstants.GetHeaderBrush();

                // draw boundary
                drawingContext.DrawRectangle(brush, columnHeaderPen, gridRect);

                // draw arrows
                if (ColumnType.Equals("*"))
                {
                    Pen arrowPen = TableLayoutConstants.GetHeaderArrowPen();

                    // The shaft runs along the vertical center of the header box, y =
                    // -headerheight / 2 - verticalmargin; integer division truncates toward zero,
                    // so a height of 25 gives -12 before the margin is subtracted.
                    drawingContext.DrawLine(arrowPen, new Point(0, -headerheight / 2 - verticalmargin), new Point(grid.ActualWidth, -headerheight / 2 - verticalmargin));
                    // Each arrowhead is two diagonal strokes of length arrowLength meeting at one
                    // end of the shaft: this pair points left at x = 0, and the last pair points
                    // right at the grid's right edge.
                    drawingContext.DrawLine(arrowPen, new Point(0, -headerheight / 2 - verticalmargin), new Point(arrowLength, -headerheight / 2 + arrowLength - verticalmargin));
                    drawingContext.DrawLine(arrowPen, new Point(0, -headerheight / 2 - verticalmargin), new Point(arrowLength, -headerheight / 2 - arrowLength - verticalmargin));
                    drawingContext.DrawLine(arrowPen, new Point(grid.ActualWidth - arrowLength, -headerheight / 2 - arrowLength - verticalmargin), new Point(grid.ActualWidth, -headerheight / 2 - verticalmargin));
                    drawingContext.DrawLine(arrowPen, new Point(grid.ActualWidth - arrowLength, -headerheight / 2 + arrowLength - verticalmargin), new Point(grid.ActualWidth, -headerheight / 2 - verticalmargin));
                }
                else if (!ColumnType.Equals("auto"))
                {
                    // write in header a fixed column width if the column is not a growing one
                    FormattedText formattedText = new FormattedText(
                        ColumnType,
                        Thread.CurrentThread.CurrentCulture,
                        System.Windows.FlowDirection.LeftToRight,
                        new Typeface(TableLayoutConstants.HeaderTextFont),
                        TableLayoutConstants.HeaderTextFontSize,
                        TableLayoutConstants.HeaderTextBrush);

                    // The text sits at fixed offsets, 8 pixels left of the column's center and 16
                    // above the margin; it is not positioned from the text's measured size.
                    drawingContext.DrawText(formattedText, new Point(grid.ActualWidth / 2 - 8.0, -16 - verticalmargin));
                }
            }
        }
    }
}
