/*
 * State shared by all statements of one run: the current dialog, a table tag, the stop flag and
 * the test class.
 */
using IxteTia.XFiles;

namespace IxteTia.XFiles.XML {
	public class XMLPlayerContext {

		private XDialog xdlg;
		public XDialog XDlg {
			get { return xdlg; }
			set { xdlg = value; }
		}

		public string TableTag;
		public bool stop = false;

		private string testClass;
		public string TestClass {
			get { return testClass; }
			set { testClass = value; }
		}

	}
}
