namespace IxteTia.Bridge {
	/**
	 * Use this command to transmit a leave full window mode command.
	 */
	public class LeaveFullWindowModeCommand : MainWindowCommand {
		public LeaveFullWindowModeCommand(MainWindow mainWindow) : base(mainWindow, CommandType.LEAVE_FULL_WINDOW_MODE) {
		}
	}
}
