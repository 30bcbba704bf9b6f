namespace IxteTia.Bridge {
	/// <summary>
	/// BridgeCommand for resizing the window
	/// </summary>
	public class WindowSizeCommand : MainWindowCommand {
		public WindowSizeCommand(MainWindow mainWindow, int width, int height) :
			base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.WINDOWSIZE) {
			AddParameter("Width", width);
			AddParameter("Height", height);
		}
	}
}
