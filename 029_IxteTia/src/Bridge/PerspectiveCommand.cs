/*
 * Builds a PERSPECTIVE bridge command for a main window, carrying the perspective and last
 * perspective strings as two named parameters.
 */
using Rennetor.Command;

namespace IxteTia.Bridge {
	internal class PerspectiveCommand : MainWindowCommand {
		public PerspectiveCommand(MainWindow mainWindow, string perspective,
				string lastPerspective) :
			base(mainWindow, BridgeCommand.CommandType.PERSPECTIVE) {
			base.AddParameter("Perspective", perspective);
			base.AddParameter("LastPerspective", lastPerspective);
		}
	}
}
