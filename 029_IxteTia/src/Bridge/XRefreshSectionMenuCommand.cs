using System.Windows;

namespace IxteTia.Bridge {
	/**
	 * Use this command to transmit an X refresh section menu command.
	 */
	public class XRefreshSectionMenuCommand : MainWindowCommand {
		public XRefreshSectionMenuCommand(MainWindow mainWindow, string viewTag, string sectionTag, string menuTag) : base(mainWindow, CommandType.XREFRESHSECTIONMENU) {
			AddParameter("ViewTag", viewTag);
			AddParameter("SectionTag", sectionTag);
			AddParameter("MenuTag", menuTag);
		}
	}
}
