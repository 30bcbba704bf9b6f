/*
 * Requests an update of the desktop menu with the given tag, sent as Tag.
 */
using System.Windows;

namespace IxteTia.Bridge {
	public class UpdateDesktopMenuCommand : MainWindowCommand {
		public UpdateDesktopMenuCommand(MainWindow mainWindow, string menuTag) : base(mainWindow, CommandType.UPDATEDESKTOPMENU) {
			AddParameter("Tag", menuTag);
		}
	}
}
