namespace IxteTia.Bridge {
	/// <summary>
	/// BridgeCommand for handling XPlayer
	/// </summary>
	public class XPlayerCommand : MainWindowCommand {
		public XPlayerCommand(MainWindow mainWindow, bool isInit) : base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.XPLAYER) {
			AddParameter("Init", isInit);
		}
	}
}
