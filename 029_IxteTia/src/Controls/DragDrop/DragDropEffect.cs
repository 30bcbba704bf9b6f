/*
 * Pairs a drag-drop detail with the feedback value for it.
 */
namespace IxteTia.Controls.DragDrop
{
    public struct DragDropEffect
    {
        public DragDropDetail Detail { get; set; }
        public DragDropFeedBack FeedBack { get; set; }
    }
}
