/*
 * Draws and handles the header cell left of one grid row. Left and right presses both update the
 * row selection through the TableLayoutManager. When active, the header is painted as a bordered
 * box whose content depends on RowType: "*" gets a double-headed vertical arrow, "auto" stays
 * blank, and any other string is printed as text. SetActive and SetRowType store the value and
 * invalidate the visual so the next render shows it; RowType must be non-null while active because
 * Equals is called on it.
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
     * Adorner that handles all interactions with a row header. */
    public class GridRowHeaderAdorner : Adorner
    {
        Grid grid;
        TableLayoutManager tableLayoutManager;

        public bool IsActive { get; private set; }

        public int Row { get; private set; }
        public string RowType { get; private set; }

        public GridRowHeaderAdorner(UIElement adornedElement, int row, TableLayoutManager tableLayoutManager, string rowType)
            : base(adornedElement)
        {
            this.grid = (Grid)adornedElement;
            this.Row = row;
            this.tableLayoutManager = tableLayoutManager;
            RowType = rowType;

            MouseLeftButtonDown += new MouseButtonEventHandler(GridHeaderAdorner_MouseButtonDown);
            // Routing right presses here means a context-menu click also selects the row, subject
            // to the single-selection check below.
            MouseRightButtonDown += new MouseButtonEventHandler(GridHeaderAdorner_MouseButtonDown);
        }

        public void SetActive(bool isActive)
        {
            IsActive = isActive;
            InvalidateVisual();
        }

        public void SetRowType(string rowType)
        {
            RowType = rowType;
            InvalidateVisual();
        }

        private void GridHeaderAdorner_MouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            // replace selection based upon state of CTRL and SHIFT keys
            bool ctrlPressed = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            bool shiftPressed = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            // Ctrl takes precedence, so holding Ctrl and Shift toggles rather than span-selects.
            if (ctrlPressed)
            {
                tableLayoutManager.ToggleRowSelected(Row);
            }
            else if (shiftPressed)
            {
                tableLayoutManager.SpanSelectRowsTo(Row);
            }
            else
            {
                // Keep the selection if this row is already the only selected one,
                // so that e.g. a right-click for copy and paste does not reselect it
                if (tableLayoutManager.SelectedRows.Count != 1 || !tableLayoutManager.SelectedRows.Contains(Row))
                {
                    tableLayoutManager.SelectRow(Row);
                }
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (IsActive)
            {
                int arrowLength = TableLayoutConstants.ArrowLength;
                int colheaderwidth = TableLayoutConstants.RowHeaderWidth;
                int horizontalmargin = tableLayoutManager.HorizontalMargin;
                // The box spans from -(header width + margin) to -margin horizontally, over the
                // full row height.
                Rect gridRect = new Rect(-colheaderwidth - horizontalmargin, 0, colheaderwidth, grid.ActualHeight);
                Pen rowHeaderPen = TableLayoutConstants.GetHeaderBorderPen();
                // Unlike the column header, the fill does not change with InheritsColumns.
                SolidColorBrush brush = TableLayoutConstants.GetHeaderBrush();
                
                // draw boundary
                drawingContext.DrawRectangle(brush, rowHeaderPen, gridRect);

                // draw arrows
                if (RowType.Equals("*"))
                {
                    Pen arrowPen = TableLayoutConstants.GetHeaderArrowPen();

                    // The shaft runs down the header's horizontal center, x = -colheaderwidth / 2
                    // - horizontalmargin; integer division truncates toward zero, so a width of 25
                    // gives -12 before the margin is subtracted.
                    drawingContext.DrawLine(arrowPen, new Point(-colheaderwidth / 2 - horizontalmargin, 0), new Point(-colheaderwidth / 2 - horizontalmargin, grid.ActualHeight));
                    // The first pair of strokes forms an upward-pointing head at y = 0 and the
                    // second pair a downward-pointing head at the row's bottom, each leg a
                    // diagonal of arrowLength.
                    drawingContext.DrawLine(arrowPen, new Point(-colheaderwidth / 2 - horizontalmargin, 0), new Point(-colheaderwidth / 2 - arrowLength - horizontalmargin, arrowLength));
                    drawingContext.DrawLine(arrowPen, new Point(-colheaderwidth / 2 - horizontalmargin, 0), new Point(-colheaderwidth / 2 + arrowLength - horizontalmargin, arrowLength));
                    drawingContext.DrawLine(arrowPen, new Point(-colheaderwidth / 2 - horizontalmargin, grid.ActualHeight), new Point(-colheaderwidth / 2 - arrowLength - horizontalmargin, grid.ActualHeight - arrowLength));
                    drawingContext.DrawLine(arrowPen, new Point(-colheaderwidth / 2 - horizontalmargin, grid.ActualHeight), new Point(-colheaderwidth / 2 + arrowLength - horizontalmargin, grid.ActualHeight - arrowLength));
                }
                else if (!RowType.Equals("auto"))
                {
                    // write in header a fixed row height if the row is not a growing one
                    FormattedText formattedText = new FormattedText(
                        RowType,
                        Thread.CurrentThread.CurrentCulture,
                        System.Windows.FlowDirection.LeftToRight,
                        new Typeface(TableLayoutConstants.HeaderTextFont),
                        TableLayoutConstants.HeaderTextFontSize,
                        TableLayoutConstants.HeaderTextBrush);

                    // Text starts 5 pixels inside the header's left edge with its top 5 pixels
                    // above the row's vertical center; these are fixed offsets, not derived from
                    // the text size.
                    drawingContext.DrawText(formattedText, new Point(-colheaderwidth + 5 - horizontalmargin, grid.ActualHeight / 2 - 5));
                }
            }
        }
    }

}
