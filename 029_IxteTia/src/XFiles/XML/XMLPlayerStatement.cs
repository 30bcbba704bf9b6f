/*
 * Abstract base for XML player instructions: run executes one element against a context, onClose
 * is an optional no-op hook, and GetXMLXName qualifies names with the XMLX namespace.
 */
using System.Xml.Linq;

using Rennetor.Util;

namespace IxteTia.XFiles.XML
{
    public abstract class XMLPlayerStatement
    {
        protected X x;
        public abstract void run(XElement element, XMLPlayerContext context);

        public void setX(X x) {
            this.x = x;
        }

        public virtual void onClose(XElement element, XMLPlayerContext context) { }

        public static XName GetXMLXName(string localName) {
            return XName.Get(localName, XMLX.XMLXNameSpace);
        }
    }
}
