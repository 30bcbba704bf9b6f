/*
 * Copies the optional 'name' attribute into context.TestClass; without that attribute the current
 * value stays unchanged.
 */
namespace IxteTia.XFiles.XML {
    using System;
    using System.Xml.Linq;

    public class XMLPlayerXFile : XMLPlayerStatement {
        public override void run(XElement element, XMLPlayerContext context) {
            XAttribute attribute = element.Attribute(GetXMLXName("name"));
            if (attribute != null) {
                context.TestClass = attribute.Value;
            }
        }
    }
}
