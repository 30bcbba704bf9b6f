/*
 * Clicks a column header or deletes a column in the table named by tabletag. It first checks, in
 * turn, for a non-empty tabletag, a valid action and a column index of at least 1, and each failed
 * check throws ArgumentException.
 */
using System;
using System.Xml.Linq;

namespace IxteTia.XFiles.XML {
	class XMLPlayerTableColumn : XMLPlayerStatement {
		enum ActionType {
			CLICKHEADER = 0,
			DELETE = 1
		}

		public override void run(XElement element, XMLPlayerContext context) {
			XAttribute tabletagAttr = element.Attribute(GetXMLXName("tabletag"));
			if (tabletagAttr == null || tabletagAttr.Value.Length == 0) {
				throw new ArgumentException("Invalid 'TableColumn' instruction: Non-empty 'tabletag' attribute missing.");
			}
			string tabletag = tabletagAttr.Value;
			
			XAttribute actionAttr = element.Attribute(GetXMLXName("action"));
			if (actionAttr == null) {
				throw new ArgumentException("Invalid 'TableColumn' instruction: Missing 'action' attribute.");
			}

			ActionType action;
			try {
				// Enum.Parse ignores case and also accepts numbers: "0" means CLICKHEADER and "1"
				// means DELETE, while an undefined number such as "5" parses but reaches the
				// default case.
				action = (ActionType) Enum.Parse(typeof(ActionType), actionAttr.Value, true);
			}
			catch (Exception) {
				throw new ArgumentException("Invalid 'TableColumn' instruction: Invalid value of 'action' attribute in XML X-file: '" + actionAttr.Value + "'.");
			}
			
			XAttribute columnindexAttr = element.Attribute(GetXMLXName("columnindex"));
			if (columnindexAttr == null) {
				throw new ArgumentException("Invalid 'TableColumn' instruction: Missing 'columnindex' attribute.");
			}

			int columnindex = -1;
			try {
				// Parsed as base 10: "3" gives 3, while "abc" or a value outside the int range is
				// rejected.
				columnindex = Convert.ToInt32(columnindexAttr.Value, 10);
			} catch (Exception) {
				throw new ArgumentException("Invalid 'TableColumn' instruction: Value of 'columnindex' attribute is not a number: " + columnindexAttr + ".");
			}
			// The smallest accepted index is 1, so "0" and "-2" are refused here.
			if (columnindex < 1) {
				throw new ArgumentException("Invalid 'TableColumn' instruction: Value of 'columnindex' attribute must be larger than 0.");
			}

			switch (action) {
				// Only the header click needs an open dialog; delete goes straight to x.
				case ActionType.DELETE:
					x.deleteTableColumn(tabletag, columnindex);
					break;
				case ActionType.CLICKHEADER:
					if (context.XDlg == null) {
						throw new ArgumentException("Invalid 'Table click header' instruction: No dialog context.");
					}
					context.XDlg.clickTableColumnHeader(tabletag, columnindex);
					break;
				default:
					throw new ArgumentException("No support for 'TableColumn' action '" + actionAttr.Value + "'.");
			}
		}
	}
}
