/*
 * Makes the desktop named by the required tag attribute the active one; an absent or empty tag
 * throws ArgumentException before any call to x.
 */
using System;
using System.Xml.Linq;

namespace IxteTia.XFiles.XML {
	class XMLPlayerDesktop : XMLPlayerStatement {
		public override void run(XElement element, XMLPlayerContext context) {
			XAttribute tagAttr = element.Attribute(XMLPlayerStatement.GetXMLXName("tag"));
			if (tagAttr == null || tagAttr.Value.Length == 0) {
				throw new ArgumentException("Invalid 'Desktop' instruction: Required 'tag' attribute missing.");
			}
			x.setActiveDesktop(tagAttr.Value);
		}
	}
}
