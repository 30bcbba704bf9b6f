using Rennetor.Command;
using Rennetor.NData;

namespace IxteTia.Controls.DragDrop
{
    /// <summary>
    /// Toolkit for extracting drag and drop data from diferent component for instance data from widget to widget, 
    /// between different display view, etc.
    /// </summary>
    class DragDropCommunicator
    {
        public static void Set(BridgeCommand command)
        {
            // notify listener that a drag and drop operation is done, and it should handle further editing.
            App.DesktopApplication.CommandManager.RunAndWait(command);
        }

        public static NModelData Get(BridgeCommand command)
        {
            // fetch data from caller's backend treenode
            CommandAnswer ans = App.DesktopApplication.CommandManager.RunAndWait(command);
            return ans.DragDropData.Data;
        }
    }
}
