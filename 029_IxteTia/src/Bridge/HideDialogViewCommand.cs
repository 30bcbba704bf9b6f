namespace IxteTia.Bridge {
	/// <summary>
	/// BridgeCommand used to tell Java that a dialog view should be hidden.
	/// </summary>
	public class HideDialogViewCommand : MainWindowCommand {
		/// <summary>
		/// Create a HideDialogViewCommand instance.
		/// </summary>
		/// <param name="mainWindow">MainWindow in which the command was invoked</param>
		/// <param name="hideView">the tag of the view currently being shown by the containing dialog
		/// from which the command is sent</param>
		public HideDialogViewCommand(MainWindow mainWindow, string hideView) :
			base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.HIDEDIALOGVIEW) {
			AddParameter("HideView", hideView);
		}
	}
}
