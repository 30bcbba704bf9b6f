/*
 * Clicks a push button, named by the required non-empty tag attribute, in the dialog held by the
 * shared context; a missing tag or no dialog throws ArgumentException.
 */
using System;
using System.Xml.Linq;

namespace IxteTia.XFiles.XML {
	class XMLPlayerButton : XMLPlayerStatement {
		public override void run(XElement element,XMLPlayerContext context) {
			XAttribute tagAttr = element.Attribute(XMLPlayerStatement.GetXMLXName("tag"));
			if (tagAttr == null || tagAttr.Value.Length == 0) {
				throw new ArgumentException("Invalid 'Button' instruction: Required 'tag' attribute missing.");
			}

			if (context.XDlg == null) {
				throw new ArgumentException("Invalid 'Button' instruction: No dialog context.");
			}
			context.XDlg.clickPushButton(tagAttr.Value);
		}
	}
}
