/*
 * Overlays one column of the form editor's grid, turning left clicks into column selection changes
 * and, while active, painting a highlight band above the column and an outline around it.
 * Activation also reports the column's width as a FormEditorGridWidthHeightCommand on the main
 * window's command manager, at once if the adorner is loaded, otherwise from a one-shot Loaded
 * handler. The context menu starts empty and is handed to the TableLayoutManager whenever it is
 * about to open.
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
     * Adorner that handles most interactions with an entire column. */
    public class GridColumnAdorner : Adorner
    {
        private Grid grid;
        private TableLayoutManager tableLayoutManager;
        private int column;

        public bool IsActive { get; private set; }

        public GridColumnAdorner(UIElement adornedElement, TableLayoutManager tableLayoutManager, int column)
            : base(adornedElement)
        {
            this.column = column;
            grid = (Grid)adornedElement;
            this.tableLayoutManager = tableLayoutManager;

            ContextMenu = new ContextMenu();
            this.MouseLeftButtonDown += new MouseButtonEventHandler(GridColumnAdorner_MouseButtonDown);
        }

        public void SetActive(bool isActive)
        {
            IsActive = isActive;

            if (isActive)
            {
                // load sizes into view model
                if (IsLoaded)
                {
                    sendWidthToServer();
                }
                else
                {
                    // Deferring to Loaded means ActualWidth is only read once the adorner has
                    // loaded.
                    Loaded += new RoutedEventHandler(GridColumnAdorner_Loaded);
                }
            }

            InvalidateVisual();
        }

        private void GridColumnAdorner_MouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            // replace selection based upon state of CTRL and SHIFT keys
            bool ctrlPressed = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            bool shiftPressed = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            // Ctrl wins over Shift, so holding both toggles this column; with neither key the
            // selection is replaced by this column alone.
            if (ctrlPressed)
            {
                tableLayoutManager.ToggleColumnSelected(column);
            }
            else if (shiftPressed)
            {
                tableLayoutManager.SpanSelectColumnsTo(column);
            }
            else
            {
                tableLayoutManager.SelectColumn(column);
            }
        }


        private void GridColumnAdorner_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first keeps the deferred report one-shot; a new delegate for the same
            // method and instance compares equal, so it removes the existing subscription.
            Loaded -= new RoutedEventHandler(GridColumnAdorner_Loaded);
            sendWidthToServer();
        }

        private void sendWidthToServer()
        {
            // The true flag marks the value as a width; ActualWidth is truncated, so 120.7 is sent
            // as 120.
            tableLayoutManager.MainWindow.CommandManager.Run(new FormEditorGridWidthHeightCommand(tableLayoutManager.MainWindow, tableLayoutManager.getViewID(), true, (int)ActualWidth));
        }


        protected override void OnRender(DrawingContext drawingContext)
        {
            if (IsActive)
            {
                int verticalMargin = tableLayoutManager.VerticalMargin;
                // Coordinates are relative to the grid, so with a header height of 20 and a margin
                // of 5 the band spans y = -25 to y = -5 across the full grid width.
                Rect headerRect = new Rect(0, -TableLayoutConstants.ColumnHeaderHeight - verticalMargin, grid.ActualWidth, TableLayoutConstants.ColumnHeaderHeight);
                SolidColorBrush activeColumnBrush = TableLayoutConstants.GetRowBrush();
                drawingContext.DrawRectangle(activeColumnBrush, null, headerRect);

                // The outline shares the band's top edge and reaches the grid's bottom, so its
                // height is header height plus margin plus grid height.
                Rect colRect = new Rect(0, -TableLayoutConstants.ColumnHeaderHeight - verticalMargin, grid.ActualWidth, grid.ActualHeight + TableLayoutConstants.ColumnHeaderHeight + verticalMargin);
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
