using System.Windows;
using System.Windows.Input;

namespace IxteTia.FormEditor
{
    /// <summary>
    /// Whether a widget is being moved or resized while it snaps.
    /// </summary>
    public enum SnapType
    {
        MOVE,
        RESIZE
    }

    /// <summary>
    /// Which line of a widget a snap position is: its left/top edge, its center or its right/bottom edge.
    /// </summary>
    public enum SnapPositionLocation
    {
        LEFT_TOP,
        CENTER,
        OPPOSITE
    }

    /// <summary>
    /// A coordinate other widgets can snap to, and the widget it belongs to.
    /// </summary>
    public class SnapPosition
    {
        public SnapPositionLocation PositionLocation { get; set; }
        public double Coord { get; set; }
        public FrameworkElement Control { get; set; }
    }

    /// <summary>
    /// The outcome of snapping one coordinate: whether it snapped, where the widget goes and where
    /// the snap line is drawn.
    /// </summary>
    public class SnapInfo
    {
        public bool IsSnap { get; set; }
        public double Coord { get; set; }
        public double SnapLineCoord { get; set; }
    }

    /// <summary>
    /// How a click changes the highlight of a form editor widget.
    /// </summary>
    public enum HightLightControlAction
    {
        SELECT,
        DESELECT,
        TOGGLE
    }

    /// <summary>
    /// An editor area with a horizontal and a vertical margin the user can drag.
    /// </summary>
    public interface IMarginPanel
    {
        int HorizontalMargin { get; }

        int VerticalMargin { get; }

        void ChangeHorizontalMargin(int length);

        void ChangeVerticalMargin(int length);

        Point GetMousePosition(MouseEventArgs e);
    }
}
