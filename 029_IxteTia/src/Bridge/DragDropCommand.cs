using Rennetor.Command;

namespace IxteTia.Bridge {
	/// <summary>
	/// BridgeCommand to notify the Java side of drag-and-drop events in tree view.
	/// </summary>
	public class DragDropCommand : MainWindowCommand {
		public DragDropCommand(MainWindow mainWindow, string method) :
			base(mainWindow, BridgeCommand.CommandType.DRAGDROP) {
			base.AddParameter("Method", method);
		}

		public DragDropCommand(MainWindow mainWindow, string[] modelContext) :
			base(mainWindow, BridgeCommand.CommandType.DRAGDROP) {
			base.AddParameter("Method", "DragStart");
			if (modelContext != null) {
				base.AddParameter("ModelContext", modelContext);
			}
		}
	}
}
