/*
 * Opens the model at the required, non-empty filepath attribute through x.openModel, passing the
 * user-action flag.
 */
using System;
using System.Xml.Linq;

namespace IxteTia.XFiles.XML
{
    class XMLPlayerOpenModel : XMLPlayerStatement
    {
        public override void run(XElement element, XMLPlayerContext context)
        {
            XAttribute fa = element.Attribute(GetXMLXName("filepath"));
            XAttribute ua = element.Attribute(GetXMLXName("useraction"));
            if (fa == null || fa.Value.Length == 0)
            {
                throw new ArgumentException("Invalid 'OpenModel' instruction: " +
                    "Missing required 'filepath' attribute.");
            }
            // Percept user actions:
            bool isUserAction = true;
            // Only "false", in any case, turns the flag off; a missing or other value keeps it
            // true.
            if (ua != null)
            {
                isUserAction = !ua.Value.ToLowerInvariant().Equals("false");
            }
            x.openModel(fa.Value, isUserAction);
        }
    }
}
