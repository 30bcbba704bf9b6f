using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IxteTia.FormEditor
{
    /// <summary>
    /// The sketch grid of the form editor: a grid of lines behind the widgets, starting at the rulers or,
    /// when aligned to the margin, at the form's margins; the rulers show ticks while it is on. Widgets
    /// snap to its lines when within the snappiness (a fraction of half a grid cell) of one.
    /// </summary>
    public class SketchGridManager
    {
        private readonly FormEditorPanel editorPanel;
        private readonly Rectangle gridRectangle = new Rectangle { IsHitTestVisible = false };

        public SketchGridManager(FormEditorPanel editorPanel)
        {
            this.editorPanel = editorPanel;
            SketchGridColumnWidth = 20;
            SketchGridRowHeight = 20;
            Panel.SetZIndex(gridRectangle, SketchModeConstants.GRID_Z_INDEX);
        }

        public SketchRulerAdorner SketchRulerAdorner { get; private set; }

        public bool IsSketchGridOn { get; private set; }

        public int SketchGridColumnWidth { get; set; }

        public int SketchGridRowHeight { get; set; }

        public bool IsAlignSketchGridToMargin { get; set; }

        public bool IsOnlySnappingToGrid { get; set; }

        public double SketchGridSnappiness { get; set; }

        private double OriginX
        {
            get { return SketchModeConstants.RULER_WIDTH + (IsAlignSketchGridToMargin ? editorPanel.HorizontalMargin : 0); }
        }

        private double OriginY
        {
            get { return SketchModeConstants.RULER_HEIGHT + (IsAlignSketchGridToMargin ? editorPanel.VerticalMargin : 0); }
        }

        /// <summary>
        /// Makes the ruler once the editor's layout panel exists.
        /// </summary>
        public void Initialize()
        {
            if (SketchRulerAdorner == null)
            {
                SketchRulerAdorner = new SketchRulerAdorner(editorPanel.LayoutPanel);
                SketchRulerAdorner.SetTicksShown(IsSketchGridOn);
            }
        }

        public void ShowLayoutGrid(bool show)
        {
            IsSketchGridOn = show;
            if (SketchRulerAdorner != null)
            {
                SketchRulerAdorner.SetTicksShown(show);
            }
            gridRectangle.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            UpdateGridSizeAndPosition();
        }

        public void UpdateLayoutGrid()
        {
            UpdateGridResolution();
            ShowLayoutGrid(IsSketchGridOn);
        }

        /// <summary>
        /// Draws the grid lines at the current column width and row height.
        /// </summary>
        public void UpdateGridResolution()
        {
            double width = Math.Max(1, SketchGridColumnWidth);
            double height = Math.Max(1, SketchGridRowHeight);
            GeometryGroup lines = new GeometryGroup();
            lines.Children.Add(new LineGeometry(new Point(0, 0), new Point(width, 0)));
            lines.Children.Add(new LineGeometry(new Point(0, 0), new Point(0, height)));
            DrawingBrush brush = new DrawingBrush(new GeometryDrawing(null, new Pen(Brushes.LightGray, 0.5), lines))
            {
                TileMode = TileMode.Tile,
                Viewport = new Rect(0, 0, width, height),
                ViewportUnits = BrushMappingMode.Absolute,
                Viewbox = new Rect(0, 0, width, height),
                ViewboxUnits = BrushMappingMode.Absolute
            };
            gridRectangle.Fill = brush;
        }

        /// <summary>
        /// Places the grid at its origin and lets it fill the layout panel.
        /// </summary>
        public void UpdateGridSizeAndPosition()
        {
            Canvas layoutPanel = editorPanel.LayoutPanel;
            if (!layoutPanel.Children.Contains(gridRectangle))
            {
                layoutPanel.Children.Add(gridRectangle);
            }
            Canvas.SetLeft(gridRectangle, OriginX);
            Canvas.SetTop(gridRectangle, OriginY);
            gridRectangle.Width = Math.Max(0, layoutPanel.ActualWidth - OriginX);
            gridRectangle.Height = Math.Max(0, layoutPanel.ActualHeight - OriginY);
            if (SketchRulerAdorner != null)
            {
                SketchRulerAdorner.InvalidateVisual();
            }
        }

        public SnapInfo GetXSnap(double x)
        {
            return GetSnap(x, OriginX, SketchGridColumnWidth);
        }

        public SnapInfo GetYSnap(double y)
        {
            return GetSnap(y, OriginY, SketchGridRowHeight);
        }

        private SnapInfo GetSnap(double value, double origin, int cellSize)
        {
            SnapInfo snapInfo = new SnapInfo { IsSnap = false, Coord = value, SnapLineCoord = value };
            if (cellSize <= 0)
            {
                return snapInfo;
            }
            double line = origin + Math.Round((value - origin) / cellSize) * cellSize;
            if (Math.Abs(line - value) <= SketchGridSnappiness * cellSize / 2.0)
            {
                snapInfo.IsSnap = true;
                snapInfo.Coord = line;
                snapInfo.SnapLineCoord = line;
            }
            return snapInfo;
        }
    }
}
