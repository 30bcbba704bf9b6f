using Rennetor.Command;

namespace IxteTia.Bridge {
	/// <summary>
	/// BridgeCommand to notify Java side of focus gained/lost events for widgets. This command is sent
	/// regardless of whether events are being filtered.
	/// </summary>
	public class WidgetFocusCommand : MainWindowCommand {
		public WidgetFocusCommand(MainWindow mainWindow, string tag, string viewTag, bool focusGained) :
				base(mainWindow, BridgeCommand.CommandType.WIDGETFOCUS) {
			base.AddParameter("Tag", tag);
			base.AddParameter("View", viewTag);
			base.AddParameter("FocusGained", focusGained);
		}
	}
}
