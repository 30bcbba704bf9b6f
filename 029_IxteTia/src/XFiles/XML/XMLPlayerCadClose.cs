/*
 * Handles a CadClose statement by calling x.cadClose; the element and context are unused.
 */
using System.Xml.Linq;

namespace IxteTia.XFiles.XML
{
    class XMLPlayerCadClose : XMLPlayerStatement
    {
        public override void run(XElement element, XMLPlayerContext context)
        {
            x.cadClose();
        }
    }
}
