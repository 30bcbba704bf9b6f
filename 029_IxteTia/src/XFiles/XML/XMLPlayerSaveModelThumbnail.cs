/*
 * Handles SaveModelThumbnail by calling x.saveModelImage; the element and context are unused.
 */
using System.Xml.Linq;

namespace IxteTia.XFiles.XML
{
    class XMLPlayerSaveModelThumbnail : XMLPlayerStatement
    {
        public override void run(XElement element, XMLPlayerContext context)
        {
            x.saveModelImage();
        }
    }
}
