using System.Windows;

namespace IxteTia.Bridge {
	/**
	 * Use this command to transmit a go to pane command.
	 */
	class GoToPaneCommand : MainWindowCommand {
		public GoToPaneCommand(MainWindow mainWindow, string viewTag, int pane) : base(mainWindow, CommandType.GOTOPANE) {
			AddParameter("ViewTag", viewTag);
			AddParameter("Pane", pane);
		}
	}
}
