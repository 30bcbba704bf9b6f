/*
 * Plays table-cell instructions, whose element name is 'tablecell' followed by an action, against
 * the table named by the enclosing 'Table' instruction. run requires context.TableTag to be set
 * and derives the action from the element name. It parses the integer 'rowindex' and 'columnindex'
 * attributes, and for SETVALUE writes the 'value' attribute into that cell through
 * context.XDlg.setTableValue.
 */
namespace IxteTia.XFiles.XML {
    using System;
    using System.Xml.Linq;
    using Rennetor.Util;

    //----------------------------
    // Table-handling instructions
    //----------------------------

    // Cell (set 'value' at 'row', 'column' in 'tag')

    class XMLPlayerTableCell : XMLPlayerStatement {
        enum ActionType { SETVALUE };

        public override void run(XElement element, XMLPlayerContext context) {
            String curTableTag = context.TableTag;

            if (curTableTag == null) {
                throw new ArgumentException("Missing 'Table' instruction: No table context for table-cell instruction.");
            }

            // E.g. "tableCellSetValue" becomes "SetValue", which the case-insensitive parse below
            // maps to SETVALUE.
            String cellAction = element.Name.LocalName.Substring(9); // Skip 'tablecell' prefix

            ActionType cellActionType;
            try {
                cellActionType = (ActionType)Enum.Parse(typeof(ActionType), cellAction, true);
            }
            catch (ArgumentException) {
                throw new ArgumentException("Unsupported table-cell instruction: '" + element.Name.LocalName + "'.");
            }

            XAttribute rowIndexAttr = element.Attribute(GetXMLXName("rowindex"));
            XAttribute colIndexAttr = element.Attribute(GetXMLXName("columnindex"));

            if (rowIndexAttr == null) {
                throw new ArgumentException("Invalid table-cell instruction: Missing 'rowindex' attribute.");
            }
            if (colIndexAttr == null) {
                throw new ArgumentException("Invalid table-cell instruction: Missing 'columnindex' attribute.");
            }

            int rowIndex = -1;
            int colIndex = -1;

            // Only the number format is checked here; the indices are passed on without a range
            // test.
            try {
                rowIndex = Convert.ToInt32(rowIndexAttr.Value, 10);
            }
            catch (Exception) {
                throw new ArgumentException("Invalid table-cell instruction: Value of 'rowindex' attribute is not a number: " + rowIndexAttr + ".");
            }

            try {
                colIndex = Convert.ToInt32(colIndexAttr.Value, 10);
            }
            catch (Exception) {
                throw new ArgumentException("Invalid table-cell instruction: Value of 'columnindex' attribute is not a number: " + colIndexAttr + ".");
            }

            XAttribute valueAttr = element.Attribute(GetXMLXName("value"));

            switch (cellActionType) {
                case ActionType.SETVALUE:
                    // 'value' is checked only after both indices have parsed, so a bad index is
                    // reported first. An empty value is allowed.
                    if (valueAttr == null) {
                        throw new ArgumentException("Invalid table-cell instruction: Missing 'value' attribute.");
                    }
                    context.XDlg.setTableValue(context.TableTag, rowIndex, colIndex, valueAttr.Value);
                    break;
                default:
                    throw new ArgumentException("No support for table-cell instruction of type '" + element.Name.LocalName + "'.");
            }
        }
    }
}
