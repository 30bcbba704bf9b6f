namespace IxteTia.Bridge {
	/// <summary>
	/// BridgeCommand handling XDocGen
	/// </summary>
	public class XDocGenCommand : MainWindowCommand {
		/// <summary>
		/// Command handling XDocGen
		/// </summary>
		/// <param name="mainWindow"></param>
		public XDocGenCommand(MainWindow mainWindow) : base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.XDOCGEN) {
		}
		/// <summary>
		/// Command handling XDocGen
		/// </summary>
		/// <param name="mainWindow"></param>
		/// <param name="method"></param>
		public XDocGenCommand(MainWindow mainWindow, string method) : base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.XDOCGEN) {
			AddParameter("Method", method);
		}
		/// <summary>
		/// Command handling XDocGen
		/// </summary>
		/// <param name="mainWindow"></param>
		/// <param name="method"></param>
		/// <param name="inDialog"></param>
		public XDocGenCommand(MainWindow mainWindow, string method, bool inDialog) : base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.XDOCGEN) {
			AddParameter("Method", method);
			if (inDialog) AddParameter("InDialog", true); // Only used in tests
		}
		/// <summary>
		/// Adds the arguments of the X-file method, each with its type name
		/// </summary>
		/// <param name="args"></param>
		public void AddObjectArguments(params object[] args) {
			global::Communication.Util.CommunicationUtil.AddObjectArguments(this, args);
		}
	}
}
