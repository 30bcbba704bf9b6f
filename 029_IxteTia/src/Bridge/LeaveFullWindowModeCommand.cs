namespace IxteTia.Bridge {
	/**
	 * Use this command to transmit a leave full window mode command.
	 */
	public class LeaveFullWindowModeCommand : MainWindowCommand {
		public LeaveFullWindowModeCommand(MainWindow mainWindow) : base(mainWindow, CommandType.LEAVEFULLWINDOWMODE) {
		}
	}
}
