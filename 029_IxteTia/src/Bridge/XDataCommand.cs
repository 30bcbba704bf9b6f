/*
 * Builds an XDATA command, optionally naming a Method. The third overload takes any CommandType
 * and adds no parameters.
 */
namespace IxteTia.Bridge {
	public class XDataCommand : MainWindowCommand {
		public XDataCommand(MainWindow mainWindow) : base(mainWindow, CommandType.XDATA) { }
		public XDataCommand(MainWindow mainWindow, string method) : base(mainWindow, CommandType.XDATA) {
			AddParameter("Method", method);
		}
		public XDataCommand(MainWindow mainWindow, CommandType type) : base(mainWindow, type) { }
	}
}
