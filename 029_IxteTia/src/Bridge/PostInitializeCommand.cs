using Rennetor.Command;

namespace IxteTia.Bridge {
	/// <summary>
	/// BridgeCommand sent from C# after the socket is created and initial communication setup has been done.
	/// </summary>
	public class PostInitializeCommand : BasicPostInitializeCommand {
		public PostInitializeCommand(MainWindow mainWindow, bool allowInitialModelWizard) :
			base(Rennetor.Command.BridgeCommand.CommandType.POSTINITIALIZE) {
			base.AddParameter("DesktopTag", mainWindow.Tag);
			base.AddParameter("AllowInitialModelWizard", allowInitialModelWizard);
		}
	}
}
