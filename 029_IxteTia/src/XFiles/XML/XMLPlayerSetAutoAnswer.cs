/*
 * Passes the required value attribute unchanged to x.setAutoAnswer; a missing or empty value
 * throws ArgumentException before that call.
 */
using System;
using System.Xml.Linq;

namespace IxteTia.XFiles.XML
{
    class XMLPlayerSetAutoAnswer : XMLPlayerStatement
    {
        public override void run(XElement element, XMLPlayerContext context)
        {
            XAttribute va = element.Attribute(GetXMLXName("value"));
            if (va == null || va.Value.Length == 0)
            {
                throw new ArgumentException("Invalid 'AutoAnswer' instruction: " +
                    "Missing required 'value' attribute.");
            }
            x.setAutoAnswer(va.Value);
        }
    }
}
