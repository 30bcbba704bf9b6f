/*
 * Saves the model history to a non-empty filepath attribute via x.saveModelHistory, otherwise
 * through x.saveModelJavaHistory with no path.
 */
using System;
using System.Xml.Linq;

namespace IxteTia.XFiles.XML
{
    class XMLPlayerSaveModelHistory : XMLPlayerStatement
    {
        public override void run(XElement element, XMLPlayerContext context)
        {
            XAttribute fa = element.Attribute(GetXMLXName("filepath"));
            if (fa != null && fa.Value.Length > 0)
            {
                x.saveModelHistory(fa.Value);
                return;
            }
            x.saveModelJavaHistory();
        }
    }
}
