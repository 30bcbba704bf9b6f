using System.Collections.Generic;

namespace IxteTia.Bridge {
	/// <summary>
	/// BridgeCommand for the first command that makes the Java side focus on a new Desktop
	/// (when the command is first received) and react accordingly.
	/// </summary>
	public class NewSecondaryWindowCommand : MainWindowCommand {
		/// <summary>
		/// Identifies this command as one that opens a new desktop to Java.
		/// </summary>
		public override bool WillOpenNewDesktop {
			get {
				return true;
			}
		}

		/// <summary>
		/// The parameters to the constructor are added as parameters in the
		/// sent BridgeCommand.
		/// </summary>
		/// <param name="mainWindow">the MainWindow from which the command was sent</param>
		/// <param name="windowType">the string identifier of the window type</param>
		/// <param name="openViews">optional list of views to open in the new desktop window</param>
		public NewSecondaryWindowCommand(MainWindow mainWindow, string windowType, List<string> openViews) :
			base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.NEWSECONDARYWINDOW) {
			AddParameter("WindowType", windowType);
			if (openViews != null) {
				AddParameter("OpenViews", openViews.ToArray());
			}
		}
	}
}
