using System.Windows;

namespace IxteTia.Bridge {
	/**
	 * Use this command to transmit a refresh help command.
	 */
	public class RefreshHelpCommand : MainWindowCommand {
		public RefreshHelpCommand(MainWindow mainWindow) : base(mainWindow, CommandType.REFRESHHELP) {
		}
	}
}
