using System;
using System.Windows;

namespace IxteTia.Controls.DragDrop
{
    /// <summary>
    /// The kind of drag and drop operation; the server answers with these names.
    /// </summary>
    public enum DragDropDetail
    {
        NONE,
        MOVE,
        TARGET_MOVE,
        COPY,
        LINK
    }

    /// <summary>
    /// The feedback a drop target draws; the server answers with these names.
    /// </summary>
    public enum DragDropFeedBack
    {
        NONE,
        SELECT,
        INSERT_BEFORE,
        INSERT_AFTER
    }

    /// <summary>
    /// Where the mouse is over a drop target.
    /// </summary>
    public enum DragDropMousePosition
    {
        EXTERIOR,
        UPPER_HALF,
        LOWER_HALF
    }

    /// <summary>
    /// A drag source: the drag data is the source itself, stored under DragSourceType.
    /// </summary>
    public interface IDraggable
    {
        Type DragSourceType { get; }

        UIElement VisualSource { get; }

        bool DragStart(Point dragPoint);

        void UpdatePosition(bool visible, Point mousePoint);

        void DragFinished();
    }

    /// <summary>
    /// A drop target that accepts drag sources of AllowedDragSourceType.
    /// </summary>
    public interface IDroppable
    {
        Type AllowedDragSourceType { get; }

        object DropTargetData { get; }

        string DropTargetTag { get; }

        void CreateFeedback();

        void UpdateFeedback(DragDropFeedBack feedback);

        void RemoveFeedback();

        DragDropEffect DragOver(DragDropStatus status);

        DragDropEffect DragOperationChanged(DragDropStatus status);

        void Drop(DragDropStatus status);
    }
}
