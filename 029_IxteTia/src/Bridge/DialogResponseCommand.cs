/*
 * Sends a response type and response text from a main window's dialog; the command is marked
 * non-blocking.
 */
namespace IxteTia.Bridge {
	public class DialogResponseCommand : MainWindowCommand {
		public DialogResponseCommand(MainWindow mainWindow, string responseType, string response) : base(mainWindow, CommandType.DIALOGRESPONSE) {
			AddParameter("ResponseType", responseType);
			AddParameter("Response", response);
		}

		public override bool IsBlocking() {
			return false;
		}
	}
}
