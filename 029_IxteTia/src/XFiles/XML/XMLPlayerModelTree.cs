/*
 * Drives the model tree from elements named modelTree plus an optional action suffix. The suffix
 * picks clear, collapse, expand or select, with select as the default, and the nodes attribute
 * names the target nodes.
 */
using System;
using System.Xml.Linq;

namespace IxteTia.XFiles.XML {
	public class XMLPlayerModelTree : XMLPlayerStatement {
		private enum ActionType {
			CLEAR,
			COLLAPSE,
			EXPAND,
			SELECT,
			UNASSIGNED
		}

		private static ActionType DEFAULT_ACTION = ActionType.SELECT;

		public override void run(XElement element, XMLPlayerContext context) {
			string type = element.Name.LocalName;
			// Strip all but the last part from the type: modelTreeSelect -> select
			string suffix = type.Substring(10-1);
			// The first nine characters are dropped: "modelTreeExpand" gives "Expand", which
			// parses case-insensitively to EXPAND, and plain "modelTree" gives "", hence the
			// default.
			ActionType action;
			if (suffix.Length == 0) { // nl:ModelTree without specific instruction: Use default action.
				action = DEFAULT_ACTION;
			}
			else {
				try {
					action = (ActionType) Enum.Parse(typeof(ActionType), suffix, true);
				}
				catch (Exception) {
					throw new ArgumentException("Unsupported model-tree instruction: '" + type + "'.");
				}
			}

			XAttribute nodesAttr = element.Attribute(XMLPlayerStatement.GetXMLXName("nodes"));
			if (nodesAttr == null && action != ActionType.CLEAR) {
				throw new ArgumentException("Invalid 'ModelTree' instruction of type '" + suffix + "': Missing 'nodes' attribute.");
			}
			// Nodes are separated by spaces; CLEAR may omit the attribute and then gets an empty
			// array.
			string[] nodes = nodesAttr != null ? nodesAttr.Value.Split(' ') : new string[0];

			// Only SELECT takes several nodes; the others accept one, so nodes="a b" with collapse
			// throws.
			if (action != ActionType.SELECT && nodes.Length > 1) {
				throw new ArgumentException("Invalid 'ModelTree' instruction of type '" + suffix + "': Multiselect not supported.");
			}

			switch (action) {
				// CLEAR ignores any nodes and selects the single path "/".
				case ActionType.CLEAR:
					x.modelTree(new String[] { "/" });
					break;
				case ActionType.COLLAPSE:
					x.collapseTree(nodesAttr.Value);
					break;
				case ActionType.EXPAND:
					x.expandTree(nodesAttr.Value);
					break;
				case ActionType.SELECT:
					x.modelTree(nodes);
					break;
				default:
					throw new ArgumentException("No support for model-tree instruction of type '" + type + "'.");
			}
		}
	}
}
