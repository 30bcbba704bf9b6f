/*
 * Opens or closes views, or hides editors, for a main window. Only the single-view close overload
 * can make the command non-blocking; the other overloads keep the default of blocking.
 */
using System.Windows;

using Rennetor.Util;

namespace IxteTia.Bridge {
	public class OpenCloseViewCommand : MainWindowCommand {
		private bool blocking = true;

		public OpenCloseViewCommand(MainWindow mainWindow, string[] openViews, string[] closeViews) : base(mainWindow, CommandType.OPENCLOSEVIEW) {
			AddParameter("OpenViews", openViews);
			AddParameter("CloseViews", closeViews);
		}

		/// <summary>
		/// Sends one string under CloseViews, where the first overload sends an array.
		/// </summary>
		public OpenCloseViewCommand(MainWindow mainWindow, string closeView, bool blocking) : base(mainWindow, CommandType.OPENCLOSEVIEW) {
			AddParameter("CloseViews", closeView);
			this.blocking = blocking;
		}

		// close editors
		public OpenCloseViewCommand(MainWindow mainWindow, string[] editors) : base(mainWindow, CommandType.OPENCLOSEVIEW) {
			AddParameter("HideEditors", editors);
		}

		public override bool IsBlocking() {
			return blocking;
		}
	}
}
