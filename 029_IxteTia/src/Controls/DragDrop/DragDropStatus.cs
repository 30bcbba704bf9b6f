/*
 * Pairs a drag-drop detail with a mouse position value.
 */
using System.Windows;

namespace IxteTia.Controls.DragDrop
{
    public struct DragDropStatus
    {
        public DragDropDetail Detail { get; set; }
        public DragDropMousePosition MousePosition { get; set; }
    }
}
