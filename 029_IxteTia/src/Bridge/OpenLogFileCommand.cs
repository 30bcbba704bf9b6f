using System.Windows;

using Rennetor.Util;

namespace IxteTia.Bridge {
	/**
	 * Use this command to transmit an open log file command.
	 */
	public class OpenLogFileCommand : Rennetor.Command.BridgeCommand {
		public OpenLogFileCommand() : base(CommandType.OPENLOGFILE) {
			AddParameter("ClientPath", SystemUtil.GetTempFilePath("html"));
		}
	}
}
