/*
 * Forwards the main window's drag-and-drop events to DragDropCommunicator as DragDropCommand
 * messages and turns the replies into local results. Queries (start, over, operation change) use
 * Get and read the reply. Notifications (drop, finished) use Set and read nothing back.
 */
using System;

using System.Windows;

using Rennetor.Util;

using IxteTia.Bridge;

namespace IxteTia.Controls.DragDrop
{
  public class DragDropHandler
  {
    MainWindow mainWindow;

    public DragDropHandler(MainWindow mainWindow)
    {
      this.mainWindow = mainWindow;
    }

    public bool DragStart(string[] modelContext)
    {
      // The model context strings become the command content, and the reply's BooleanValue decides
      // whether the drag may begin.
      return DragDropCommunicator.Get(new DragDropCommand(mainWindow, modelContext)).BooleanValue;
    }

    public void DragFinished()
    {
      DragDropCommunicator.Set(new DragDropCommand(mainWindow, "DragFinished"));
    }

    public DragDropEffect DragOver(IDroppable dropTarget, DragDropStatus status)
    {
      // Target tag, operation detail and mouse position travel as strings, so the receiving side
      // has to parse the ToString forms of these values.
      Rennetor.NData.NModelData result = DragDropCommunicator.Get(new DragDropCommand(mainWindow, "DragOver")
        .AddParameter("DropTargetTag", dropTarget.DropTargetTag)
        .AddParameter("OperationDetail", status.Detail.ToString())
        .AddParameter("MousePosition", status.MousePosition.ToString()));

      // The reply needs at least two strings that name a DragDropDetail member and a
      // DragDropFeedBack member. A missing entry makes the indexing throw, and an unknown name
      // makes Enum.Parse throw.
      return new DragDropEffect()
      {
        Detail = (DragDropDetail)Enum.Parse(typeof(DragDropDetail), result.StringArray[0]),
        FeedBack = (DragDropFeedBack)Enum.Parse(typeof(DragDropFeedBack), result.StringArray[1])
      };
    }

    public DragDropEffect DragOperationChanged(IDroppable dropTarget, DragDropStatus status)
    {
      Rennetor.NData.NModelData result = DragDropCommunicator.Get(new DragDropCommand(mainWindow, "DragOperationChanged")
        .AddParameter("DropTargetTag", dropTarget.DropTargetTag)
        .AddParameter("OperationDetail", status.Detail.ToString())
        .AddParameter("MousePosition", status.MousePosition.ToString()));

      return new DragDropEffect()
      {
        Detail = (DragDropDetail)Enum.Parse(typeof(DragDropDetail), result.StringArray[0]),
        FeedBack = (DragDropFeedBack)Enum.Parse(typeof(DragDropFeedBack), result.StringArray[1])
      };
    }

    public void Drop(IDroppable dropTarget, DragDropStatus status)
    {
      DragDropCommunicator.Set(new DragDropCommand(mainWindow, "Drop")
        .AddParameter("DropTargetTag", dropTarget.DropTargetTag)
        .AddParameter("OperationDetail", status.Detail.ToString())
        .AddParameter("MousePosition", status.MousePosition.ToString()));
    }
  }
}
