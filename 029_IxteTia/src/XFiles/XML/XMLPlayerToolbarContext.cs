/*
 * Passes the required tag attribute to x.setToolbarContext; a missing or empty tag throws
 * ArgumentException.
 */
using System;
using System.Xml.Linq;

namespace IxteTia.XFiles.XML
{
    class XMLPlayerToolbarContext : XMLPlayerStatement
    {
        public override void run(XElement element, XMLPlayerContext context)
        {
            XAttribute ta = element.Attribute(GetXMLXName("tag"));
            if (ta == null || ta.Value.Length == 0)
            {
                throw new ArgumentException("Invalid 'ToolbarContext' instruction: " +
                    "Missing required 'tag' attribute.");
            }
            x.setToolbarContext(ta.Value);
        }
    }
}
