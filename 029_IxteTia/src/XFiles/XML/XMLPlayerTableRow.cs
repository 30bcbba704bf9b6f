/*
 * Selects a table row through context.XDlg.selectTableRow. It checks the tabletag, action and
 * 1-based rowindex attributes in that order, and throws ArgumentException at the first problem.
 */
using System;
using System.Xml.Linq;

namespace IxteTia.XFiles.XML
{
    class XMLPlayerTableRow : XMLPlayerStatement
    {
        /// <summary>
        /// SELECT is the only action; any new action also needs its own case in the switch below.
        /// </summary>
        enum ActionType { SELECT }

        public override void run(XElement element, XMLPlayerContext context)
        {
            // Get target table tag:
            XAttribute ta = element.Attribute(GetXMLXName("tabletag"));
            if (ta == null || ta.Value.Length == 0)
            {
                throw new ArgumentException("Invalid 'TableRow' instruction: " +
                    "Non-empty 'tabletag' attribute missing.");
            }
            string tableTag = ta.Value;

            XAttribute at = element.Attribute(GetXMLXName("action"));
            if (at == null)
            {
                throw new ArgumentException("Invalid 'TableRow' instruction: " +
                    "Missing 'action' attribute.");
            }
            ActionType type;
            try
            {
                // Case-insensitive. A numeric string also parses, so "0" means SELECT and an
                // undefined number such as "3" reaches the default case.
                type = (ActionType)(Enum.Parse(typeof(ActionType), at.Value, true));
            }
            catch (Exception)
            {
                throw new ArgumentException("Invalid 'TableRow' instruction: " +
                    "Invalid value of 'action' attribute in XML X-file: '" + at.Value + "'.");
            }

            // Get required (1-based) 'rowindex' attribute:
            XAttribute ra = element.Attribute(GetXMLXName("rowindex"));
            if (ra == null)
            {
                throw new ArgumentException("Invalid 'TableRow' instruction: " +
                    "Missing 'rowindex' attribute.");
            }
            int rowIndx = -1;
            try
            {
                // Parses in base 10; non-digit text or a value beyond Int32 range throws and is
                // reported as not a number.
                rowIndx = Convert.ToInt32(ra.Value, 10);
            }
            catch (Exception)
            {
                throw new ArgumentException("Invalid 'TableRow' instruction: " +
                    "Value of 'rowindex' attribute is not a number: " + ra + ".");
            }
            // Zero and negative values parse but are rejected here. The index is passed on
            // unchanged and still 1-based.
            if (rowIndx < 1)
            {
                throw new ArgumentException("Invalid 'TableRow' instruction: " +
                    "Value of 'rowindex' attribute must be larger than 0.");
            }

            switch (type)
            {
                    case ActionType.SELECT:
                    context.XDlg.selectTableRow(tableTag, rowIndx);
                    break;

                default:
                    throw new ArgumentException("No support for 'TableRow' action '" + 
                        at.Value + "'.");
            }
        }
    }
}
