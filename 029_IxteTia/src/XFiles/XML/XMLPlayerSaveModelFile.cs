/*
 * Saves the current model through x.saveModelFile, to the filepath attribute when it is non-empty
 * and through the parameterless overload otherwise.
 */
using System;
using System.Xml.Linq;

namespace IxteTia.XFiles.XML
{
    class XMLPlayerSaveModelFile : XMLPlayerStatement
    {
        public override void run(XElement element, XMLPlayerContext context)
        {
            XAttribute af = element.Attribute(GetXMLXName("filepath"));
            if (af == null || af.Value.Length == 0)
            {
                x.saveModelFile();
                return;
            }
            x.saveModelFile(af.Value);
        }
    }
}
