/*
 * Hands the element's full text, including any nested text, to x.comment.
 */
using System.Xml.Linq;

namespace IxteTia.XFiles.XML {
	class XMLPlayerComment : XMLPlayerStatement {
		public override void run(XElement element, XMLPlayerContext context) {
			x.comment(element.Value);
		}
	}
}
