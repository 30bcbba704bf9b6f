namespace IxteTia.Bridge {
	/// <summary>
	/// BridgeCommand for telling the server the specified view has been loaded and shown.
	/// </summary>
	class ViewShownCommand : MainWindowCommand {
		public ViewShownCommand(MainWindow mainWindow, string viewTag) :
			base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.VIEWSHOWN) {
			base.AddParameter("ViewTag", viewTag);
		}
	}
}
