/*
 * Overlays one row of the form editor's grid, turning left clicks into row selection changes and,
 * while active, painting a highlight band in the row header area and an outline around the whole
 * row. Activation reports the row's height as a FormEditorGridWidthHeightCommand on the main
 * window's command manager, at once if loaded, otherwise from a one-shot Loaded handler. The
 * initially empty context menu is handed to the TableLayoutManager whenever it is about to open.
 */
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
     * An adorner that handles all interactions with entire row. */
    public class GridRowAdorner : Adorner
    {
        private Grid grid;
        private TableLayoutManager tableLayoutManager;
        private int row;

        public bool IsActive { get; private set; }

        public GridRowAdorner(UIElement adornedElement, TableLayoutManager tableLayoutManager, int row)
            : base(adornedElement)
        {
            this.row = row;
            this.grid = (Grid)adornedElement;
            this.tableLayoutManager = tableLayoutManager;

            ContextMenu = new ContextMenu();
            this.MouseLeftButtonDown += new MouseButtonEventHandler(GridRowAdorner_MouseButtonDown);
        }

        public void SetActive(bool isActive)
        {
            IsActive = isActive;

            if (isActive)
            {
                // load sizes into view model
                if (IsLoaded)
                {
                    sendHeightToServer();
                }
                else
                {
                    // Waiting for Loaded means ActualHeight is only read once the adorner has
                    // loaded.
                    Loaded += new RoutedEventHandler(GridRowAdorner_Loaded);
                }
            }

            InvalidateVisual();
        }

        private void GridRowAdorner_Loaded(object sender, RoutedEventArgs e)
        {
            // A new delegate for the same method and instance compares equal, so this removes the
            // subscription and the deferred report runs once.
            Loaded -= new RoutedEventHandler(GridRowAdorner_Loaded);
            sendHeightToServer();
        }

        private void GridRowAdorner_MouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            // replace selection based upon state of CTRL and SHIFT keys
            bool ctrlPressed = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            bool shiftPressed = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            // Ctrl is checked before Shift, so holding both toggles this row.
            if (ctrlPressed)
            {
                tableLayoutManager.ToggleRowSelected(row);
            }
            else if (shiftPressed)
            {
                tableLayoutManager.SpanSelectRowsTo(row);
            }
            else
            {
                tableLayoutManager.SelectRow(row);
            }
        }

        private void sendHeightToServer()
        {
            // The false flag marks the value as a height; ActualHeight is truncated, so 32.9 is
            // sent as 32.
            tableLayoutManager.MainWindow.CommandManager.Run(new FormEditorGridWidthHeightCommand(tableLayoutManager.MainWindow, tableLayoutManager.getViewID(), false, (int)ActualHeight));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (IsActive)
            {
                int horizontalmargin = tableLayoutManager.HorizontalMargin;
                // The band lies left of the grid: with a header width of 30 and a margin of 4 it
                // spans x = -34 to x = -4 over the grid's full height.
                Rect rowRect = new Rect(-TableLayoutConstants.RowHeaderWidth - horizontalmargin, 0, TableLayoutConstants.RowHeaderWidth, grid.ActualHeight);
                SolidColorBrush activeColumnBrush = TableLayoutConstants.GetRowBrush();
                drawingContext.DrawRectangle(activeColumnBrush, null, rowRect);

                // The outline starts at the band's left edge and reaches the grid's right edge, so
                // its width is header width plus margin plus grid width.
                Rect colRect = new Rect(-TableLayoutConstants.RowHeaderWidth- horizontalmargin, 0, grid.ActualWidth + TableLayoutConstants.RowHeaderWidth + horizontalmargin, grid.ActualHeight);
                Pen activeColumnPen = TableLayoutConstants.GetRowPen();
                drawingContext.DrawRectangle(null, activeColumnPen, colRect);
            }
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            tableLayoutManager.ContextMenuOpening(ContextMenu, e);
        }
    }

}
