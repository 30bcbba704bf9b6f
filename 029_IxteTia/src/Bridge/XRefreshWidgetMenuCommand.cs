using System.Windows;

namespace IxteTia.Bridge {
	/**
	 * Use this command to transmit an X refresh widget menu command.
	 */
	public class XRefreshWidgetMenuCommand : MainWindowCommand {
		public XRefreshWidgetMenuCommand(MainWindow mainWindow, string viewTag, string widgetTag, string menuTag) : base(mainWindow, CommandType.XREFRESHWIDGETMENU) {
			AddParameter("ViewTag", viewTag);
			AddParameter("WidgetTag", widgetTag);
			AddParameter("MenuTag", menuTag);
		}
	}
}
