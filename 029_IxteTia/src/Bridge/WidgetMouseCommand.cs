/*
 * Sends a mouse event on a widget identified by tag and view tag.
 */
using System.Windows;

namespace IxteTia.Bridge {
	/**
	 * Use this command to transmit a widget mouse command.
	 */
	public class WidgetMouseCommand : MainWindowCommand {
		public WidgetMouseCommand(MainWindow mainWindow, string tag, string viewTag, string mouseEvent, int button, int modifiers) : base(mainWindow, CommandType.WIDGETMOUSE) {
			AddParameter("Tag", tag);
			AddParameter("View", viewTag);
			AddParameter("Event", mouseEvent);
			// For WHEELMOVED, the button argument carries the wheel delta and is sent as Delta
			// instead of Button.
			if (mouseEvent == "WHEELMOVED")
				AddParameter("Delta",  button);
			else
				AddParameter("Button",  button);
			AddParameter("Modifiers", modifiers);
		}
	}
}
