/*
 * Handles communication failures for one main window. License expiry shows a dialog with the given
 * url and then closes all windows. Exceptions are logged by message and rethrown inside a delegate
 * run on that window's dispatcher.
 */
using System;
using IxteTia.Util;
using Rennetor.Communication;
using Rennetor.Logging;

namespace IxteTia.Bridge {
	public class DesktopCommunicationErrorHandler : ICommunicationErrorHandler {
		public MainWindow mainWindow { get; protected set; }

		public DesktopCommunicationErrorHandler(MainWindow mainWindow) {
			this.mainWindow = mainWindow;
		}

		public void HandleLicenseExpired(string url) {
			DialogUtil.ShowLicenseExpiredDialog(url);
			App.DesktopApplication.CloseAllWindows();
		}


		public void HandleException(Exception ex) {
			Logger.Log(ex.Message);

			mainWindow.Dispatcher.Invoke(
				new Action(
					() => {
						throw ex;
					}
				)
			);
		}
	}
}
