/*
 * Requests the state of a named action, optionally narrowed to a view, or to a widget within a
 * view. Each overload adds only the parameters it takes, so ViewTag and WidgetTag are sent only
 * when the caller supplies them.
 */
using System.Windows;

namespace IxteTia.Bridge {
	/**
	 * Use this command to transmit a get action state command.
	 */
	public class GetActionStateCommand : MainWindowCommand {
		public GetActionStateCommand(MainWindow mainWindow, string actionName) : base(mainWindow, CommandType.GETACTIONSTATE) {
			AddParameter("ActionName", actionName);
		}

		public GetActionStateCommand(MainWindow mainWindow, string viewTag, string actionName) : base(mainWindow, CommandType.GETACTIONSTATE) {
			AddParameter("ActionName", actionName);
			AddParameter("ViewTag", viewTag);
		}

		public GetActionStateCommand(MainWindow mainWindow, string viewTag, string widgetTag, string actionName) : base(mainWindow, CommandType.GETACTIONSTATE) {
			AddParameter("ActionName", actionName);
			AddParameter("WidgetTag", widgetTag);
			AddParameter("ViewTag", viewTag);
		}
	}
}
