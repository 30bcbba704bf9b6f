/*
 * Kinds of mouse and keyboard-focus events, numbered 0 to 10, with MouseMoveEvent as 0, the
 * default value.
 */
namespace cscontext3d
{
    public enum ManagedMouseEventType : int
    {
        LostKeyboardFocusEvent = 10,
        GotKeyboardFocusEvent = 9,
        MouseWheelKeyboardEvent = 8,
        MouseWheelEvent = 7,
        MouseLeaveEvent = 6,
        MouseEnterEvent = 5,
        MouseDoubleClickEvent = 4,
        MouseClickEvent = 3,
        MouseUpEvent = 2,
        MouseDownEvent = 1,
        MouseMoveEvent = 0
    }
}
