/*
 * Holds the shared sizes, margins, fonts and drawing resources for the table layout editor's
 * headers, rows, cells, widgets and resize handles. Most values are public static fields, so they
 * can be reassigned at run time and every reader sees the change. Only WidgetIndicatorLabelMargin
 * is a compile-time constant.
 */
using System.Windows;
using System.Windows.Media;

namespace IxteTia.FormEditor {
    public class TableLayoutConstants {
        public static int ColumnHeaderHeight = 20;
        public static int RowHeaderWidth = 35;
        public static int LayoutLeftMargin = 45;
        public static int LayoutTopMargin = 30;
        public static int defaultColumnWidth = 50;
        public static int defaultRowHeight = 24;
        /// <summary>
        /// Column width and row height have a lower bound of 12 units each, well below the 50 by 24
        /// defaults.
        /// </summary>
        public static int minimumColumnWidth = 12;
        public static int minimumRowHeight = 12;
        public const int WidgetIndicatorLabelMargin = 10;
        /// <summary>
        /// The order is left, top, right, bottom: 5 units at the sides and 3 above and below.
        /// </summary>
        public static Thickness WidgetMargin = new Thickness(5, 3, 5, 3);
        public static int ArrowLength = 5;
        /// <summary>
        /// Each getter builds a new brush or pen on every call, so a caller can change the result
        /// without affecting other callers; the 0.3 opacity keeps headers translucent over content.
        /// </summary>
        public static SolidColorBrush GetHeaderBrush() {
            var brush = new SolidColorBrush(Colors.LightSkyBlue);
            brush.Opacity = 0.3;
            return brush;
        }
        /// <summary>
        /// Gray counterpart of the header brush, with the same 0.3 opacity.
        /// </summary>
        public static SolidColorBrush GetInheritedHeaderBrush() {
            var brush = new SolidColorBrush(Colors.LightGray);
            brush.Opacity = 0.3;
            return brush;
        }
        public static Pen GetHeaderBorderPen() {
            return new Pen(Brushes.DodgerBlue, 0.2);
        }
        public static Pen GetHeaderArrowPen() {
            return new Pen(Brushes.DodgerBlue, 0.5);
        }

        public static SolidColorBrush GetRowBrush() {
            var brush = new SolidColorBrush(Colors.LightSkyBlue);
            brush.Opacity = 0.3;
            return brush;
        }
        public static Pen GetRowPen() {
            return new Pen(Brushes.DodgerBlue, 1);
        }

        /// <summary>
        /// Unlike the getters, these fields hold shared instances from Brushes, so every reader
        /// gets the same object.
        /// </summary>
        public static SolidColorBrush CellBorderBrush = Brushes.DodgerBlue;
        public static double CellBorderWidth = 0.2;
        public static double SelectedCellBorderWidth = 1;
        public static double SelectedWidgetBorderWidth = 1;
        public static double DragHandleRadius = 2.5;
        public static string HeaderTextFont = "Arial";
        public static int HeaderTextFontSize = 11;
        public static SolidColorBrush HeaderTextBrush = Brushes.LightSkyBlue;
        public static int ResizeHotZoneRadius = 8;
        /// <summary>
        /// A transparent stroke as wide as the 8-unit hot-zone radius, so it draws nothing visible.
        /// </summary>
        public static Pen GetResizeHotZonePen() {
            return new Pen(Brushes.Transparent, ResizeHotZoneRadius);
        }
    }
}
