namespace IxteTia.Bridge {
	/// <summary>
	/// BridgeCommand to send activate/deactivate to the Java server.
	/// </summary>
	public class ViewActivatedCommand : MainWindowCommand {
		public ViewActivatedCommand(MainWindow mainWindow, string viewContainer, bool active) :
			base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.ACTIVATEVIEW) {
			base.AddParameter("ViewContainer", viewContainer);
			base.AddParameter("Active", active);
		}
	}
}
