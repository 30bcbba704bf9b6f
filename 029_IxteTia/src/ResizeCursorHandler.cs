/*
 * Maps a resize edge or corner to its two-headed WPF cursor, so opposite edges and opposite
 * corners share one cursor; any other value returns the caller's cursor.
 */
using System.Windows.Input;
namespace IxteTia
{
    public class ResizeCursorHandler
    {
        public static Cursor ForResizeType( ResizeType rt, Cursor offCursor )
        {
            switch (rt) {
                case ResizeType.TOP:
                case ResizeType.BOTTOM:
                    return Cursors.SizeNS;
                case ResizeType.LEFT:
                case ResizeType.RIGHT:
                    return Cursors.SizeWE;
                case ResizeType.TOP_RIGHT:
                case ResizeType.BOTTOM_LEFT:
                    return Cursors.SizeNESW;
                case ResizeType.TOP_LEFT:
                case ResizeType.BOTTOM_RIGHT:
                    return Cursors.SizeNWSE;
                // Every value not listed above, including a non-resize state, gets offCursor back
                // unchanged.
                default:
                    return offCursor;
            }
        }
    }
}
