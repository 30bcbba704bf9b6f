using System.Windows;

using Rennetor.Util;

namespace IxteTia.Bridge {
	/**
	 * Use this command to send system property information to X files.
	 */
	public class InitXCommand : MainWindowCommand {
		public InitXCommand(MainWindow mainWindow) : base(mainWindow, CommandType.INITX) {
			AddParameter("SystemProperties", new string[] { "cs.path", SystemUtil.GetProperty("cs.path") });
		}

	}
}
