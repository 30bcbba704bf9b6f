using System.Windows;

namespace IxteTia.Bridge {
	/**
	 * Use this command to transmit an initialize graphics command.
	 */
	class InitializeGraphicsCommand : Rennetor.Command.BridgeCommand {
		public InitializeGraphicsCommand(int step, string[] systemFonts, string objectToSelect, string desktopTag, bool makeNewModel) : base(CommandType.INITIALIZE_GRAPHICS) {
			AddParameter("Step", step);
			if ( systemFonts != null )
				AddParameter("SystemFonts", systemFonts);
			if ( objectToSelect != null )
				AddParameter("ObjectToSelect", objectToSelect);
			if ( desktopTag != null )
				AddParameter("DesktopTag", desktopTag);
			if ( makeNewModel )
				AddParameter("NewModel", true);
		}
	}
}
