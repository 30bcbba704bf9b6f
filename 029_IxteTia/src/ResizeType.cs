namespace IxteTia
{
    /// <summary>
    /// Which edge or corner of a widget or grid is being dragged. The *_RELATIVE values resize the
    /// selected widgets by a given amount at that side (X-file resizing).
    /// </summary>
    public enum ResizeType
    {
        OFF,
        TOP,
        BOTTOM,
        LEFT,
        RIGHT,
        TOP_LEFT,
        TOP_RIGHT,
        BOTTOM_LEFT,
        BOTTOM_RIGHT,
        RESIZE_LEFT_RELATIVE,
        RESIZE_RIGHT_RELATIVE,
        RESIZE_TOP_RELATIVE,
        RESIZE_BOTTOM_RELATIVE
    }
}
