namespace IxteTia.FormEditor {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    /// <summary>
    /// A widget is created from NData by adding WPF code.
    /// </summary>
    public class FormEditorWidget {
        // Reference to the WPF widget or widget wrapper
        public FrameworkElement Widget { get; set; }

        // Reference to the highlight adorner.
        public HighlightControlAdorner HighlightAdorner { get; set; }

        /// <summary>
        /// Adds given snap positions.  Subclasses that aren't containers can ignore.
        /// </summary>
        /// <param name="xSnapGrid"> List of snap positions in the x grid.  Must be sorted by coordinate. </param>
        /// <param name="ySnapGrid"> List of snap positions in the y grid.  Must be sorted by coordinate. </param>
        public virtual void AddSnapPositions(List<SnapPosition> xSnapGrid, List<SnapPosition> ySnapGrid) {
            double x = Canvas.GetLeft(Widget);
            double y = Canvas.GetTop(Widget);
            xSnapGrid.Add(new SnapPosition() { PositionLocation = SnapPositionLocation.LEFT_TOP, Coord = x, Control = Widget });
            xSnapGrid.Add(new SnapPosition() { PositionLocation = SnapPositionLocation.CENTER, Coord = x + Widget.ActualWidth / 2, Control = Widget });
            xSnapGrid.Add(new SnapPosition() { PositionLocation = SnapPositionLocation.OPPOSITE, Coord = x + Widget.ActualWidth, Control = Widget });
            ySnapGrid.Add(new SnapPosition() { PositionLocation = SnapPositionLocation.LEFT_TOP, Coord = y, Control = Widget });
            ySnapGrid.Add(new SnapPosition() { PositionLocation = SnapPositionLocation.CENTER, Coord = y + Widget.ActualHeight / 2, Control = Widget });
            ySnapGrid.Add(new SnapPosition() { PositionLocation = SnapPositionLocation.OPPOSITE, Coord = y + Widget.ActualHeight, Control = Widget });
        }

        // This widget's layout/alignment information.
        public LayoutInfo LayoutInfo { get; set; }

        // True if the widget is horizontally resizable.
        public bool IsHorizontallyResizeable { get; set; }

        // True if the widget is vertically resizable.
        public bool IsVerticallyResizeable { get; set; }

        // True if the widget is a container
        public bool IsContainer { get; protected set; }

        // Horizontal location on the canvas
        public int XPos {
            get {
                return Math.Max(0, (int)Math.Floor(Canvas.GetLeft(Widget)) - 20);
            }
        }

        // Vertical location on the canvas
        public int YPos {
            get {
                return Math.Max(0, (int)Math.Floor(Canvas.GetTop(Widget)) - 20);
            }
        }

        // Z order of the widget
        public int ZPos {
            get {
                return Panel.GetZIndex(Widget);
            }
        }

        // Actual width of the wiget
        public int Width {
            get {
                return Math.Max(0, (int)Math.Floor(Widget.IsLoaded ? Widget.ActualWidth : Widget.Width));
            }
        }

        // Actual height of the widget
        public int Height {
            get {
                return Math.Max(0, (int)Math.Floor(Widget.IsLoaded ? Widget.ActualHeight : Widget.Height));
            }
        }

        // Entity path used for commands
        public string EntityPath { get; private set; }

        // Data used to correctly handle the active and tooltip label indicators
        public HashSet<string> ActiveIndicators { get; private set; }
        public string IndicatorLabel { get; private set; }

        /// <summary>
        /// Construct the widget from NData
        /// </summary>
        /// <param name="nData"> Data representing the form editor widget. </param>
        public FormEditorWidget(Rennetor.NData.NFormEditorWidget nData) {
            EntityPath = nData.EntityPath;
            IsHorizontallyResizeable = true;
            IsVerticallyResizeable = true;
            ActiveIndicators = new HashSet<string>(nData.ActiveIndicatorIcons);
            IndicatorLabel = nData.IndicatorLabel;
        }
    }
}
