/*
 * Requests the given model IDs, tagged with the view last shown in the window's ViewManager; the
 * command is marked blocking.
 */
using System.Windows;

namespace IxteTia.Bridge {
	public class DownloadModelsCommand : MainWindowCommand {
		public DownloadModelsCommand(MainWindow mainWindow, string[] ids) : base(mainWindow, CommandType.DOWNLOADMODELS) {
			AddParameter("ViewTag", mainWindow.ViewManager.LatestShownViewTag);
			AddParameter("ModelIDs", ids);
		}

		public override bool IsBlocking() {
			return true;
		}
	}
}
