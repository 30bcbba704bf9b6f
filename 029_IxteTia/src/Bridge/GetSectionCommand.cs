using System.Windows;

namespace IxteTia.Bridge {
	/**
	 * Use this command to transmit a get section command.
	 */
	public class GetSectionCommand : MainWindowCommand {
		public GetSectionCommand(MainWindow mainWindow, string tag, string viewTag) : base(mainWindow, CommandType.GETSECTION) {
			AddParameter("Tag", tag);
			AddParameter("ViewTag", viewTag);
		}
	}
}
