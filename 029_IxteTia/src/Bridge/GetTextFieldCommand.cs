namespace IxteTia.Bridge {
	/// <summary>
	/// BridgeCommand requesting the text from a text field in the model tree.
	/// </summary>
	public class GetTextFieldCommand : MainWindowCommand {
		/// <param name="mainWindow">the MainWindow from which the command is sent</param>
		/// <param name="tag">the tag identifying the required information</param>
		/// <param name="viewTag">the tag of the View containing the tree view, null if this is the original tree view</param>
		public GetTextFieldCommand(MainWindow mainWindow, string tag, string viewTag) :
				base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.GETTEXTFIELD) {
			base.AddParameter("Tag", tag);
			base.AddParameter("View", viewTag);
		}
	}
}
