/*
 * Selects the radio option named by the required, non-empty value attribute in the context's
 * current dialog; a missing value or no open dialog throws ArgumentException.
 */
using System;
using System.Xml.Linq;

namespace IxteTia.XFiles.XML {
	class XMLPlayerOption : XMLPlayerStatement {
		public override void run(XElement element, XMLPlayerContext context) {
			XAttribute valueAttr = element.Attribute(XMLPlayerStatement.GetXMLXName("value"));
			if (valueAttr == null || valueAttr.Value.Length == 0) {
				throw new ArgumentException("Invalid 'Option' instruction: Required 'value' attribute missing.");
			}

			if (context.XDlg == null) {
				throw new ArgumentException("Invalid 'Option' instruction: No dialog context.");
			}
			context.XDlg.setRadio(valueAttr.Value);
		}
	}
}
