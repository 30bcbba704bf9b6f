/*
 * Opens the dialog named by the tag attribute and stores it in the shared context, where Button,
 * Option and other statements processed after it find it.
 */
using System;
using System.Xml.Linq;

namespace IxteTia.XFiles.XML {
	public class XMLPlayerDialog : XMLPlayerStatement {
		public override void run(XElement element, XMLPlayerContext context) {
			XAttribute tagAttr = element.Attribute(XMLPlayerStatement.GetXMLXName("tag"));
			if (tagAttr == null) {
				throw new ArgumentException("Invalid 'Dialog' instruction: Missing 'tag' attribute.");
			}

			context.XDlg = x.dialog(tagAttr.Value);
		}

		public void onClose(XElement element, XMLPlayerContext context) {
			context.XDlg = null;
			base.onClose(element, context);
		}
	}
}
