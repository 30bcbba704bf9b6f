using System.Windows;

namespace IxteTia.Bridge {
	/**
	 * Use this command to transmit an initialize graphics command.
	 */
	class InitializeGraphicsCommand : Rennetor.Command.BridgeCommand {
		/// <summary>The steps of the graphics start-up, in the order they are sent.</summary>
		public enum GraphicsInitPhase {
			CONNECTED_AND_ACTIVE,
			SENT_SYSTEM_FONTS,
			READY_TO_SELECT_OBJECTS_AFTER_GRAPHICS_INIT
		}

		public InitializeGraphicsCommand(GraphicsInitPhase step, string[] systemFonts, string objectToSelect, string desktopTag, bool makeNewModel) : base(CommandType.INITIALIZE_GRAPHICS) {
			AddParameter("Step", (int)step);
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
