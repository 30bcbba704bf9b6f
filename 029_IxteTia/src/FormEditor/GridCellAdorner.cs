/*
 * Provides the interactive overlay for one cell of the table layout. Three flags (cell hover,
 * widget active, selected) and the moved flag each repaint the adorner when set. Left-button
 * handlers choose between cell selection, running the entity editor command, starting a widget
 * move through the TableLayoutManager, and resizing the widget by its right or bottom edge. A
 * resize spans mouse down, move and up: the widget is resized live, and on release the view model
 * is updated and a command records the final size. The cell's widget is looked up again on every
 * event through the manager and FormEditorPanel rather than stored here.
 */
namespace IxteTia.FormEditor {
    using Rennetor.NData;
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Provides the overlay for the FormEditor Widgets/Cell layouts.
    /// </summary>
    public class GridCellAdorner : Adorner {
        /// <summary>
        /// The adorned element, cast to Grid in the constructor (a non-Grid element throws there);
        /// OnRender uses its actual size for the cell border.
        /// </summary>
        Grid grid;
        public bool IsSelected { get; private set; }
        public int Row { get; private set; }
        public int Column { get; private set; }
        /// <summary>
        /// Shared owner of the cell controls, selection state, main window and drag scrolling;
        /// every handler goes through it.
        /// </summary>
        TableLayoutManager tableLayoutManager;
        /// <summary>
        /// True from a left press on a resize hot zone until the left button is released; while
        /// true, MouseMove resizes instead of starting a move.
        /// </summary>
        bool isResizing = false;

        /// <summary>
        /// The edge chosen at mouse down; it is still read on button up to decide whether width or
        /// height is recorded.
        /// </summary>
        ResizeType resizeType = ResizeType.OFF;

        /// <summary>
        /// Press position in table layout panel coordinates, so the drag delta stays valid while
        /// the widget itself changes size.
        /// </summary>
        Point startPos;
        /// <summary>
        /// Widget ActualWidth and ActualHeight at the press; the new size is this start size plus
        /// the mouse delta.
        /// </summary>
        double startWidth;
        double startHeight;

        /// <summary>
        /// Gates resizing, drag moves and the drawing of the selection outline and handles.
        /// </summary>
        public bool IsWidgetAdorningActive { get; private set; }

        /// <summary>
        /// The cell border in OnRender is drawn only while this is true.
        /// </summary>
        public bool IsCellAdorningActive { get; private set; }

        /// <summary>
        /// Setting this repaints so the indicator icons and annotation are hidden during a move and
        /// return afterwards.
        /// </summary>
        bool beingMoved = false;
        public bool IsBeingMoved {
            get => beingMoved;
            set {
                beingMoved = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// The context menu starts empty and is filled each time in OnContextMenuOpening. The right
        /// button uses the Preview event so the cell is selected before the menu opens.
        /// </summary>
        public GridCellAdorner(UIElement adornedElement, int row, int column, TableLayoutManager tableLayoutManager) : base(adornedElement) {
            this.grid = (Grid)adornedElement;
            this.Row = row;
            this.Column = column;
            this.tableLayoutManager = tableLayoutManager;
            this.ContextMenu = new ContextMenu();
            this.MouseLeftButtonDown += GridCellAdorner_MouseLeftButtonDown;
            this.PreviewMouseRightButtonDown += GridCellAdorner_PreviewMouseRightButtonDown;
            this.MouseMove += GridCellAdorner_MouseMove;
            this.MouseLeftButtonUp += GridCellAdorner_MouseLeftButtonUp;
        }

        // Return the parent of all the grid cells.
        private Grid GetTableLayoutPanel() {
            return tableLayoutManager.TableLayoutPanel;
        }

        // Determine the resize type based on the location of the mouse.
        private ResizeType GetCurrResizeType(MouseEventArgs me) {
            // The hot zones are bands 2 × ResizeHotZoneRadius wide centred on the right and bottom
            // edges. The right edge is tested first, so a corner resolves to RIGHT when
            // horizontally resizable. With a radius of 4 and a 100×40 widget, point (102, 41) lies
            // in both bands and gives RIGHT, or BOTTOM if only vertically resizable.
            ResizeType resizeType = ResizeType.OFF;
            var formEditorWidget = getFormEditorWidget();
            if (formEditorWidget != null && formEditorWidget.Widget != null) {
                FrameworkElement currentWidget = formEditorWidget.Widget;
                Point currentPoint = me.GetPosition(currentWidget);
                double rad = TableLayoutConstants.ResizeHotZoneRadius;
                // The point is in the widget's own coordinates, so the right band is X in (width −
                // rad, width + rad) and Y in (−rad, height + rad).
                if (currentPoint.X > (currentWidget.ActualWidth - rad) && currentPoint.X < (currentWidget.ActualWidth + rad) && currentPoint.Y < (currentWidget.ActualHeight + rad) && currentPoint.Y > -rad &&
                    formEditorWidget.IsHorizontallyResizeable == true) {
                    resizeType = ResizeType.RIGHT;
                } else if (currentPoint.Y > (currentWidget.ActualHeight - rad) && currentPoint.Y < (currentWidget.ActualHeight + rad) && currentPoint.X > -rad && currentPoint.X < (currentWidget.ActualWidth + rad) &&
                    formEditorWidget.IsVerticallyResizeable) {
                    resizeType = ResizeType.BOTTOM;
                }
            }
            // OFF when the cell has no widget or the pointer is outside both bands.
            return resizeType;
        }

        /// <summary>
        /// Set to true when the cell's widget is active.
        /// </summary>
        public void SetWidgetAdorningActive(bool isActive) {
            this.IsWidgetAdorningActive = isActive;
            InvalidateVisual();
        }

        /// <summary>
        /// Set to true when the cell is active (mouse a hover)
        /// </summary>
        public void SetCellAdorningActive(bool isActive) {
            this.IsCellAdorningActive = isActive;
            InvalidateVisual();
        }

        ///<summary>
        ///Set the cell as selected
        ///</summary>
        public void SetSelected(bool isSelected) {
            this.IsSelected = isSelected;
            this.InvalidateVisual();
        }

        // Grab the wrapped widget.
        private FormEditorWidget getFormEditorWidget() {
            // Returns null when the cell holds no control or the control has no editor widget
            // attached; every caller checks for that.
            FormEditorWidget result = null;
            var control = this.tableLayoutManager.GetControl(this.Row, this.Column);
            if (control != null) {
                result = FormEditorPanel.GetEditorWidget(control);
            }
            return result;
        }


        /// <summary>
        /// Mouse Left Click handler.  Ctrl+Click and  Shift+Click selected widgets. 
        /// Alt click or a double click will invoke an entity editor (stack workflow).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridCellAdorner_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Recorded on every left press, whether it leads to a resize, a move or only a
            // selection.
            this.startPos = e.GetPosition(this.GetTableLayoutPanel());
            if (this.IsWidgetAdorningActive) {
                ResizeType resizeType = this.GetCurrResizeType(e);
                var formEditorWidget = getFormEditorWidget();
                if (formEditorWidget != null && formEditorWidget.Widget != null) {
                    FrameworkElement currentWidge = formEditorWidget.Widget;
                    if (resizeType == ResizeType.RIGHT) {
                        this.isResizing = true;
                        this.resizeType = ResizeType.RIGHT;
                        this.startWidth = currentWidge.ActualWidth;
                        // With Stretch alignment a set Width is centred in the cell; switching to
                        // Left keeps the left edge fixed while the right edge follows the mouse.
                        if (currentWidge.HorizontalAlignment == HorizontalAlignment.Stretch) {
                            // Stretch will take up the entire space. I think we are safe to make
                            // other widgets left.
                            currentWidge.HorizontalAlignment = HorizontalAlignment.Left;
                        }
                    } else if (resizeType == ResizeType.BOTTOM) {
                        this.isResizing = true;
                        this.resizeType = ResizeType.BOTTOM;
                        this.startHeight = currentWidge.ActualHeight;
                        if (currentWidge.VerticalAlignment == VerticalAlignment.Stretch) {
                            // Stretch will take up the entire space. I think we are safe to make
                            // other widgets top.
                            currentWidge.VerticalAlignment = VerticalAlignment.Top;
                        }
                    }
                    // During a resize, keyboard shortcuts are blocked, the mouse is captured so
                    // moves outside the adorner still arrive, and drag scrolling starts; button up
                    // undoes all three.
                    if (this.isResizing) {
                        this.tableLayoutManager.MainWindow.BlockKeyboardShortcuts = true;
                        this.CaptureMouse();
                        this.tableLayoutManager.DragScroll.Start(100);
                    }
                }
            }

            // Modifiers are read after the resize setup, so a press on a hot zone can also change
            // the selection below.
            bool isAltDown = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);
            bool isCtrlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            bool isShiftDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            // Ctrl alone toggles this cell in the multi-selection.
            if (isCtrlDown && !isShiftDown && !isAltDown) {
                // Toggle the cell selection.
                if (tableLayoutManager.IsCellSelected(Row, Column)) {
                    tableLayoutManager.RemoveSelectCell(Row, Column);
                } else {
                    tableLayoutManager.AddSelectCell(Row, Column);
                }
            } else if (!isCtrlDown && isShiftDown && !isAltDown) {
                // Select a rectangle of cells.
                tableLayoutManager.RectangleSelectCell(Row, Column);
            } else if ((e.ClickCount == 2) || isAltDown || ((isAltDown) && (isCtrlDown))) {
                // A double click or any press with Alt selects the cell's widget and runs the
                // double-click command with the Alt and Ctrl flags, so the command can tell the
                // modifier combinations apart.
                tableLayoutManager.SelectWidgetInCell(Row, Column);
                var control = this.tableLayoutManager.GetControl(this.Row, this.Column);
                if (control != null) {
                    var formEditorWidget = FormEditorPanel.GetEditorWidget(control);
                    if (formEditorWidget != null) {
                        this.tableLayoutManager.MainWindow.CommandManager.Run(new IxteTia.Bridge.FormEditorDoubleClickCommand(tableLayoutManager.MainWindow, formEditorWidget.EntityPath, isAltDown, isCtrlDown));
                    }
                }
            } else if (!this.IsWidgetAdorningActive) {
                // Select the widget in this cell.
                tableLayoutManager.SelectWidgetInCell(Row, Column);
                // A plain click on a cell whose widget is not active selects that widget.
                this.startPos = e.GetPosition(this.GetTableLayoutPanel());
            }
        }

        // Move the widget being dragged, or resize a widget.
        private void GridCellAdorner_MouseMove(object sender, MouseEventArgs e) {
            // All move, resize and cursor logic applies only while the widget is active; otherwise
            // the cursor is reset to the arrow.
            if (this.IsWidgetAdorningActive) {
                // A move can start only when not already moving or resizing and the left button is
                // held.
                if (!IsBeingMoved &&
                     !isResizing &&
                     e.LeftButton == MouseButtonState.Pressed) {
                    var formEditorWidget = getFormEditorWidget();
                    if (formEditorWidget != null && formEditorWidget.Widget != null) {
                        FrameworkElement widget = formEditorWidget.Widget;
                        Point currentMousePos = e.GetPosition(this.GetTableLayoutPanel());

                        // See if the mouse is in the adorned widget.
                        if (Math.Abs(currentMousePos.X - startPos.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                            Math.Abs(currentMousePos.Y - startPos.Y) >= SystemParameters.MinimumVerticalDragDistance) {
                            // The press point is translated into widget coordinates; the move
                            // starts only if the press fell inside the widget grown by the
                            // hot-zone radius on every side, so a drag begun in empty cell space
                            // does not move the widget.
                            Point startRelTo = this.GetTableLayoutPanel().TranslatePoint(this.startPos, widget);
                            if (0 < startRelTo.X + TableLayoutConstants.ResizeHotZoneRadius &&
                                0 < startRelTo.Y + TableLayoutConstants.ResizeHotZoneRadius &&
                                startRelTo.X < widget.ActualWidth + TableLayoutConstants.ResizeHotZoneRadius &&
                                startRelTo.Y < widget.ActualHeight + TableLayoutConstants.ResizeHotZoneRadius) {
                                this.tableLayoutManager.StartMovingWidget(widget, e);
                            }
                        }
                    }
                }

                GetCurrResizeType(e);
                if (isResizing) {
                    var formEditorWidget = getFormEditorWidget();
                    if (formEditorWidget != null && formEditorWidget.Widget != null) {
                        FrameworkElement currentWidget = formEditorWidget.Widget;
                        Point currentMousePos = e.GetPosition(this.GetTableLayoutPanel());

                        // New width = startWidth + (current X − start X); e.g. start width 120,
                        // press at X 300, mouse now at 280 gives 100. Sizes of 5 or less are
                        // ignored, so the widget cannot be dragged to nothing.
                        if (this.resizeType == ResizeType.RIGHT) {
                            if (startWidth - startPos.X + currentMousePos.X > 5) {
                                double width = startWidth - startPos.X + currentMousePos.X;
                                currentWidget.Width = width;
                                // When the widget is a wrapper Grid whose first child is a
                                // BorderPanel, that panel gets the same size so the inner border
                                // follows the wrapper.
                                if (currentWidget is Grid &&
                                     ((Grid)currentWidget).Children.Count > 0 &&
                                     ((Grid)currentWidget).Children[0] is IxteTia.Controls.BorderPanel) {
                                    ((IxteTia.Controls.BorderPanel)((Grid)currentWidget).Children[0]).Width = width;
                                }

                            }

                        } else if (this.resizeType == ResizeType.BOTTOM) {
                            if (startHeight - startPos.Y + currentMousePos.Y > 5) {
                                var height = startHeight - startPos.Y + currentMousePos.Y;
                                currentWidget.Height = height;
                                if (currentWidget is Grid &&
                                     ((Grid)currentWidget).Children.Count > 0 &&
                                     ((Grid)currentWidget).Children[0] is IxteTia.Controls.BorderPanel) {
                                    ((IxteTia.Controls.BorderPanel)((Grid)currentWidget).Children[0]).Height = height;
                                }
                            }
                        }
                        // Lets the manager scroll the view when the resize drag nears its edge.
                        this.tableLayoutManager.ScrollOnMouseDrag(e);
                    }
                    this.InvalidateVisual();

                } else if (e.LeftButton != MouseButtonState.Pressed) {
                    // With no button held, the cursor shows the resize shape for the hot zone
                    // under the pointer, or the arrow elsewhere.
                    this.Cursor = ResizeCursorHandler.ForResizeType(this.GetCurrResizeType(e), Cursors.Arrow);
                }
            } else {
                this.Cursor = Cursors.Arrow;
            }
        }

        // If resizing ends notify the table layout manager to create a command.
        private void GridCellAdorner_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // Shortcuts are unblocked on every left release, whether or not a resize took place.
            this.tableLayoutManager.MainWindow.BlockKeyboardShortcuts = false;
            if (this.isResizing) {
                var formEditorWidget = getFormEditorWidget();
                if (formEditorWidget != null && formEditorWidget.Widget != null) {
                    FrameworkElement currentWidget = formEditorWidget.Widget;
                    // Capture and drag scrolling end before the grid is enlarged to fit and the
                    // view model is updated with the entity path for the resized dimension only.
                    this.ReleaseMouseCapture();
                    this.tableLayoutManager.DragScroll.Stop();
                    this.isResizing = false;
                    this.tableLayoutManager.EnsureGridIsLargeEnough();
                    this.tableLayoutManager.UpdateViewModelFromGrid(false, true,
                        this.resizeType == ResizeType.RIGHT ? formEditorWidget.EntityPath : null,
                        this.resizeType == ResizeType.BOTTOM ? formEditorWidget.EntityPath : null);
                    // Records the final size: an unset (NaN) Width or Height falls back to the
                    // actual size, and the cast to int truncates, e.g. 99.7 becomes 99.
                    this.tableLayoutManager.MainWindow.CommandManager.Run(new IxteTia.Bridge.FormEditorGridSelectCommand(tableLayoutManager.MainWindow, tableLayoutManager.getViewID(),
                        formEditorWidget.EntityPath, (int)(this.resizeType == ResizeType.RIGHT ? (double.IsNaN(currentWidget.Width) ? currentWidget.ActualWidth : currentWidget.Width) : (double.IsNaN(currentWidget.Height) ? currentWidget.ActualHeight : currentWidget.Height)),
                        this.resizeType == ResizeType.RIGHT ? IxteTia.Bridge.FormEditorGridSelectCommand.Select.RECORD_WIDGET_WIDTH : IxteTia.Bridge.FormEditorGridSelectCommand.Select.RECORD_WIDGET_HEIGHT));
                }
            }
            // Repaints so the handles match the widget's final size.
            this.InvalidateVisual();
        }

        // Select the cell before the context menu is shown.
        private void GridCellAdorner_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            // An already selected cell keeps the current multi-selection, so the context menu
            // applies to all selected cells.
            if (!this.tableLayoutManager.IsCellSelected(this.Row, this.Column)) {
                this.tableLayoutManager.SelectCell(this.Row, this.Column);
            }
        }

        // Show the queues that there are active resize or defaults applied to the widget.
        protected override void OnRender(DrawingContext drawingContext) {
            // The fill brush has zero opacity, so only the border shows; selected cells use the
            // wider SelectedCellBorderWidth pen.
            if (IsCellAdorningActive) {
                Rect rect = new Rect(0, 0, this.grid.ActualWidth, this.grid.ActualHeight);
                SolidColorBrush bgBrush = new SolidColorBrush(Colors.LightSkyBlue);
                bgBrush.Opacity = 0;
                Pen overlayPen;
                if (IsSelected == true) {
                    overlayPen = new Pen(TableLayoutConstants.CellBorderBrush, TableLayoutConstants.SelectedCellBorderWidth);
                } else {
                    overlayPen = new Pen(TableLayoutConstants.CellBorderBrush, TableLayoutConstants.CellBorderWidth);
                }
                drawingContext.DrawRectangle(bgBrush, overlayPen, rect);
            }
            var formEditorWidget = getFormEditorWidget();
            if (formEditorWidget != null && formEditorWidget.Widget != null) {

                FrameworkElement nWidget = formEditorWidget.Widget;
                // The widget's origin is translated into the adorned grid's coordinates so the
                // outline lines up with where the widget sits inside its cell.
                Point widgetTopLeft = nWidget.TranslatePoint(new Point(0, 0), this.AdornedElement);
                if (IsWidgetAdorningActive) {
                    Pen overlayPen = new Pen(Brushes.LightSkyBlue, TableLayoutConstants.SelectedWidgetBorderWidth);
                    SolidColorBrush bgBrush = new SolidColorBrush(Colors.LightSkyBlue);
                    bgBrush.Opacity = 0.02;
                    // Text boxes, tables, list boxes and text areas get a zero-thickness pen,
                    // leaving their own borders uncovered; their handles are then drawn without an
                    // outline.
                    if (nWidget is TextBox ||
                        nWidget is IxteTia.Controls.Table ||
                        nWidget is ListBox ||
                        nWidget is IxteTia.Controls.TextArea) {
                        overlayPen.Thickness = 0;
                    }
                    // The outline starts one unit up and left of the widget and is enlarged by the
                    // border width on both axes.
                    Rect widgetRegion = new Rect(widgetTopLeft.X - 1, widgetTopLeft.Y - 1, nWidget.ActualWidth + TableLayoutConstants.SelectedWidgetBorderWidth, nWidget.ActualHeight + TableLayoutConstants.SelectedWidgetBorderWidth);
                    drawingContext.DrawRectangle(bgBrush, overlayPen, widgetRegion);
                    Brush handlesColor = Brushes.DodgerBlue;
                    if (formEditorWidget.IsHorizontallyResizeable) {
                        // The handles sit at the midpoints of the right and bottom edges, inside
                        // the hot zones tested by GetCurrResizeType.
                        drawingContext.DrawEllipse(handlesColor, overlayPen, new Point(widgetTopLeft.X + nWidget.ActualWidth + TableLayoutConstants.SelectedWidgetBorderWidth / 2,
                            widgetTopLeft.Y + nWidget.ActualHeight / 2), TableLayoutConstants.DragHandleRadius, TableLayoutConstants.DragHandleRadius);
                    }
                    if (formEditorWidget.IsVerticallyResizeable) {
                        drawingContext.DrawEllipse(handlesColor, overlayPen, new Point(widgetTopLeft.X + nWidget.ActualWidth / 2,
                            widgetTopLeft.Y + nWidget.ActualHeight + TableLayoutConstants.SelectedWidgetBorderWidth / 2), TableLayoutConstants.DragHandleRadius,
                            TableLayoutConstants.DragHandleRadius);
                    }
                }

                // Indicator icons and the annotation are skipped while the widget is being moved.
                if (!IsBeingMoved) {
                    // Show the active indicator icons around this widget's lower right corner
                    if (formEditorWidget.ActiveIndicators.Count > 0) {
                        // Icons are 16×16 and straddle the lower-right corner by 8 units; each
                        // following icon is placed 20 units further left, e.g. corner X 200 gives
                        // icons at 192 and 172.
                        double indicatorOffsetX = widgetTopLeft.X + nWidget.ActualWidth + TableLayoutConstants.SelectedWidgetBorderWidth - 8;
                        foreach (string icon in formEditorWidget.ActiveIndicators) {
                            Rect indicatorRegion = new Rect(indicatorOffsetX, widgetTopLeft.Y + nWidget.ActualHeight + TableLayoutConstants.SelectedWidgetBorderWidth - 8, 16, 16);
                            var iconImage = icon;
                            drawingContext.DrawImage(MineLia.Util.ControlsUtil.GetImageSource(iconImage, 16), indicatorRegion);
                            indicatorOffsetX -= 20;
                        }
                    }

                    // Show an annotation string as seen in the Material settings.
                    if (!IsWidgetAdorningActive && formEditorWidget.IndicatorLabel != null) {
                        Brush handlesColor = Brushes.DodgerBlue;
                        var annotationText = new FormattedText(formEditorWidget.IndicatorLabel, Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe"), 12, handlesColor);
                        // Clip the annotation to the edges of the widget
                        Rect widgetRegion = new Rect(widgetTopLeft.X, widgetTopLeft.Y, nWidget.ActualWidth, nWidget.ActualHeight);
                        drawingContext.PushClip(new RectangleGeometry(widgetRegion));
                        drawingContext.DrawText(annotationText, new Point(widgetTopLeft.X, widgetTopLeft.Y));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the menu on each opening from a menu fetched from the command manager; if none is
        /// returned, the event is left unhandled for default processing.
        /// </summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e) {
            MainWindow mainWindow = tableLayoutManager.MainWindow;
            // RunAndWait blocks until the command answers, so the menu content is known before it
            // is shown.
            CommandAnswer res = mainWindow.CommandManager.RunAndWait(new IxteTia.Bridge.GetContextMenuCommand(mainWindow));
            if (res.Menu != null) {
                bool success = IxteTia.Controls.WidgetUtil.GetContextMenu(mainWindow, this.ContextMenu, res.Menu, null);
                this.ContextMenu.Visibility = Visibility.Visible;
                // The menu opens only if GetContextMenu reports success; marking the event handled
                // stops WPF from opening it by itself.
                this.ContextMenu.IsOpen = success;
                e.Handled = true;
            }
        }
    }
}
