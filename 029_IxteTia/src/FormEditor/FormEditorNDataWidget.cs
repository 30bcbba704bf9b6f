namespace IxteTia.FormEditor {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// A FormEditorWidget build from NData (as opposed to somewhere else)
    /// </summary>
    public class FormEditorNDataWidget : FormEditorWidget {
        /// <summary>
        /// Construct the widget from NData
        /// </summary>
        /// <param name="nData"> Data representing the form editor widget. </param>
        /// <param name="mainWindow"> Main window of the application (used to create the WPF widgets) </param>
        public FormEditorNDataWidget(Rennetor.NData.NFormEditorWidget nData, MainWindow mainWindow, bool gridMode) : base(nData) {
            switch (nData.Type) {
                case "widget":
                    // This is a single widget
                    Widget = CreateWidget(nData, mainWindow, false);
                    FormEditorPanel.SetEditorWidget(Widget, this);
                    break;
                case "containerwidget":
                case "container":
                    if (nData.NWidget == null) {
                        return;
                    }
                    // This is container with (perhaps) many contained widgets
                    IsContainer = true;
                    if (gridMode && !nData.EmptyContainer) {
                        Widget = CreateWidget(nData, mainWindow, true);
                    } else {
                        Grid grid = new Grid();
                        grid.ShowGridLines = IxteTia.Controls.NWidgetToWpf.ShowGridLines;
                        // the first rectangle allows us to select a container by clicking around its interior
                        grid.Children.Add(GetRectangle(true, false));
                        // add in the main part of the container
                        IxteTia.Controls.NWidgetToWpf createContainer = new IxteTia.Controls.NWidgetToWpf(mainWindow, null, null, null, true);
                        createContainer.AddListeners = false;
                        createContainer.AddWidgetToPanel(grid, nData.NWidget);
                        // the second rectangle allows us to select a container by clicking around its border
                        grid.Children.Add(GetRectangle(false, true));
                        // save it as our widget
                        Widget = grid;
                    }
                    FormEditorPanel.SetEditorWidget(Widget, this);
                    break;
                default:
                    break;
            }
            InitWPFWidget(nData);
        }

        // Initialize the WPF widget's position, size and layout.
        private void InitWPFWidget(Rennetor.NData.NFormEditorWidget nData) {
            Widget.Focusable = false;
            if (nData.Xpos >= 0) {
                Canvas.SetLeft(Widget, nData.Xpos + 20);
            }
            if (nData.Ypos >= 0) {
                Canvas.SetTop(Widget, nData.Ypos + 20);
            }
            Rennetor.NData.NFormEditorWidget.Resizable mode = nData.GetResizability();
            IsHorizontallyResizeable = mode == Rennetor.NData.NFormEditorWidget.Resizable.HORIZONTAL ||
                mode == Rennetor.NData.NFormEditorWidget.Resizable.HORIZONTALAUTO ||
                mode == Rennetor.NData.NFormEditorWidget.Resizable.BOTH ||
                mode == Rennetor.NData.NFormEditorWidget.Resizable.BOTHAUTO ||
                mode == Rennetor.NData.NFormEditorWidget.Resizable.BOTH_HORIZONTALAUTO ||
                mode == Rennetor.NData.NFormEditorWidget.Resizable.BOTH_VERTICALAUTO;
            IsVerticallyResizeable = mode == Rennetor.NData.NFormEditorWidget.Resizable.VERTICAL ||
                mode == Rennetor.NData.NFormEditorWidget.Resizable.VERTICALAUTO ||
                mode == Rennetor.NData.NFormEditorWidget.Resizable.BOTH ||
                mode == Rennetor.NData.NFormEditorWidget.Resizable.BOTHAUTO ||
                mode == Rennetor.NData.NFormEditorWidget.Resizable.BOTH_HORIZONTALAUTO ||
                mode == Rennetor.NData.NFormEditorWidget.Resizable.BOTH_VERTICALAUTO;

            if (IsHorizontallyResizeable &&
                 mode != Rennetor.NData.NFormEditorWidget.Resizable.HORIZONTALAUTO &&
                 mode != Rennetor.NData.NFormEditorWidget.Resizable.BOTHAUTO &&
                 mode != Rennetor.NData.NFormEditorWidget.Resizable.BOTH_HORIZONTALAUTO &&
                 nData.Width >= 0) {
                Widget.Width = nData.Width;
            }
            if (IsVerticallyResizeable &&
                 mode != Rennetor.NData.NFormEditorWidget.Resizable.VERTICALAUTO &&
                 mode != Rennetor.NData.NFormEditorWidget.Resizable.BOTHAUTO &&
                 mode != Rennetor.NData.NFormEditorWidget.Resizable.BOTH_VERTICALAUTO &&
                 nData.Height >= 0) {
                Widget.Height = nData.Height;
            }

            LayoutInfo = new LayoutInfo();
            LayoutInfo.Row = nData.LayoutInfo.Row;
            LayoutInfo.Column = nData.LayoutInfo.Column;
            LayoutInfo.RowSpan = nData.LayoutInfo.RowSpan;
            LayoutInfo.ColumnSpan = nData.LayoutInfo.ColumnSpan;
            Rennetor.NData.NLayoutInfo.SizePolicy policy = nData.LayoutInfo.FillPolicy();
            if (policy == Rennetor.NData.NLayoutInfo.SizePolicy.HORIZONTAL ||
                policy == Rennetor.NData.NLayoutInfo.SizePolicy.BOTH) {
                LayoutInfo.HAlign = System.Windows.HorizontalAlignment.Stretch;
            } else {
                switch (nData.LayoutInfo.getHorizontalAlignment()) {
                    case Rennetor.NData.NLayoutInfo.HorizontalAlignment.Left:
                        LayoutInfo.HAlign = System.Windows.HorizontalAlignment.Left;
                        break;
                    case Rennetor.NData.NLayoutInfo.HorizontalAlignment.Center:
                        LayoutInfo.HAlign = System.Windows.HorizontalAlignment.Center;
                        break;
                    case Rennetor.NData.NLayoutInfo.HorizontalAlignment.Right:
                        LayoutInfo.HAlign = System.Windows.HorizontalAlignment.Right;
                        break;
                }
            }
            if (policy == Rennetor.NData.NLayoutInfo.SizePolicy.VERTICAL ||
                policy == Rennetor.NData.NLayoutInfo.SizePolicy.BOTH) {
                LayoutInfo.VAlign = System.Windows.VerticalAlignment.Stretch;
            } else {
                switch (nData.LayoutInfo.getVerticalAlignment()) {
                    case Rennetor.NData.NLayoutInfo.VerticalAlignment.Top:
                        LayoutInfo.VAlign = System.Windows.VerticalAlignment.Top;
                        break;
                    case Rennetor.NData.NLayoutInfo.VerticalAlignment.Center:
                        LayoutInfo.VAlign = System.Windows.VerticalAlignment.Center;
                        break;
                    case Rennetor.NData.NLayoutInfo.VerticalAlignment.Bottom:
                        LayoutInfo.VAlign = System.Windows.VerticalAlignment.Bottom;
                        break;
                }
            }
        }

        // Construct a rectangle for locating containers.
        private Rectangle GetRectangle(bool fill, bool border) {
            Rectangle rectangle = new Rectangle();
            if (fill) {
                Brush bg = Brushes.AliceBlue;
                rectangle.Fill = bg;
                rectangle.Opacity = 0;
            }
            if (border) {
                rectangle.StrokeThickness = 1;
                rectangle.Stroke = Brushes.DodgerBlue;
                rectangle.StrokeDashArray = new DoubleCollection() { 5 };
                rectangle.StrokeDashCap = PenLineCap.Flat;
            }
            rectangle.MinWidth = 15;
            rectangle.MinHeight = 15;
            return rectangle;
        }

        /// <summary>
        /// Given a container nData, create it's corresponding WPF control.
        /// </summary>
        private FrameworkElement CreateWidget(Rennetor.NData.NFormEditorWidget nData,
             MainWindow mainWindow, bool keepOnePanelUnlessScrollViewer) {
            Grid wrapper = new Grid();
            wrapper.ShowGridLines = IxteTia.Controls.NWidgetToWpf.ShowGridLines;
            IxteTia.Controls.NWidgetToWpf createContainer = new IxteTia.Controls.NWidgetToWpf(mainWindow, null, null, null, false);
            createContainer.AddListeners = false;
            createContainer.AddWidgetToPanel(wrapper, nData.NWidget);
            FrameworkElement res = null;
            {
                Panel panel = wrapper;
                while (panel.Children.Count == 1) {
                    // If it's a panel, recurse.
                    if (panel.Children[0] is Panel) {
                        Panel childPanel = (Panel)panel.Children[0];
                        panel.Children.Remove(childPanel);
                        panel = childPanel;
                    } else {
                        Panel lastPanel = panel;
                        FrameworkElement onlyChild = (FrameworkElement)panel.Children[0];
                        // We need to keep run-less ScrollViewers for the case where this is a 
                        // selected widget in graphics mode, so that it can be turned into a graphic.
                        if (keepOnePanelUnlessScrollViewer && !(onlyChild is ScrollViewer)) {
                            res = lastPanel;
                            break;
                        }
                        lastPanel.Children.Remove(onlyChild);
                        res = onlyChild;
                        break;
                    }
                }
                if (res == null) {
                    res = panel;
                }
                // Equation labels will vanish if the width and height is determined to be 0.
                // This can happen in the FormEditor when you have an equation resize to its shortest
                // possible length.  In this case it seems to loose track of its needed height and shrink.
                // But if the width/height is determined to be 0 WPF won't run MeasureOverride.
                // To fix that, when it is zero we add the EquationLabel to a dummy widget.
                if (res is IxteTia.Controls.EquationLabel) {
                    Grid wpfwrapper = new Grid();
                    wpfwrapper.Children.Add(res);
                    Border border = new Border();
                    border.Child = wpfwrapper;
                    res.Loaded += (s, e) => {
                        if (res.ActualWidth <= 5 || res.ActualHeight <= 5) {
                            wpfwrapper.Height = 10;
                            wpfwrapper.Width = 10;
                            wpfwrapper.Background = Brushes.Transparent;
                            border.BorderThickness = new Thickness(1);
                            border.BorderBrush = Brushes.LightGray;
                        }
                    };
                    return border;
                } else {
                    return res;
                }
            }
        }
    }
}
