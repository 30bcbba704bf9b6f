/*
 * Plays tree instructions on a tree control in the current dialog. The action comes from the
 * element name after 'tree', and plain 'tree' means select. run checks the 'tag' and the dialog
 * context, then splits 'nodepath' or 'nodes' into space-separated tokens. It can turn each token
 * into a file path under a base directory chosen by 'nodebase', then makes one call on
 * context.XDlg. Collapse and expand require 'nodepath'; delete and select require 'nodes'.
 */
namespace IxteTia.XFiles.XML {
    using System;
    using System.IO;
    using System.Xml.Linq;
    using Rennetor.Util;

    //-------------------
    // Tree select
    // Tree clear
    // Tree delete
    // Tree expand
    //-------------------

    class XMLPlayerTree : XMLPlayerStatement {
        enum ActionType { CLEAR, COLLAPSE, DELETE, EXPAND, SELECT }; // OK! NB: Alphabetical order

        enum NodeBase { APPLICATIONS, DOC, PARTS, ROOT };

        private static ActionType DEFAULT_ACTION = ActionType.SELECT;

        public override void run(XElement element, XMLPlayerContext context) {
            // E.g. "treeExpand" gives "Expand" and so EXPAND, while "tree" gives an empty string
            // and falls back to DEFAULT_ACTION.
            String action = element.Name.LocalName.Substring(4); // skip the 'tree' part

            ActionType actionType;
            if (action.Length == 0) {
                actionType = DEFAULT_ACTION;
            }
            else {
                try {
                    actionType = (ActionType)Enum.Parse(typeof(ActionType), action, true);
                }
                catch (ArgumentException) {
                    throw new ArgumentException("Invalid tree instruction: Invalid element name in XML X-file: '" + action + "'.");
                }
            }

            XAttribute tag = element.Attribute(GetXMLXName("tag"));
            if (tag == null || tag.Value.Length == 0) {
                throw new ArgumentException("Invalid 'Tree' instruction: Required 'tag' attribute missing.");
            }

            if (context.XDlg == null) {
                throw new ArgumentException("Invalid 'Tree' instruction: No dialog context.");
            }

            XAttribute nodepath = element.Attribute(GetXMLXName("nodepath"));
            XAttribute nodes = element.Attribute(GetXMLXName("nodes"));
            XAttribute nodebase = element.Attribute(GetXMLXName("nodebase"));

            String[] split = null;
            // When both attributes are present, the tokens come from 'nodepath', whichever action
            // follows.
            if (nodepath != null) {
                split = nodepath.Value.Split(' ');
            }
            else if (nodes != null) {
                split = nodes.Value.Split(' ');
            }

            if (nodebase != null) {
                NodeBase nb;

                try {
                    nb = (NodeBase)Enum.Parse(typeof(NodeBase), nodebase.Value, true);

                    String rootPath = "";

                    switch (nb) {
                        case NodeBase.APPLICATIONS:
                        case NodeBase.DOC:
                        case NodeBase.PARTS:
                            // The base name is lowercased before the lookup; e.g. nodebase="Parts"
                            // asks for the "parts" library root.
                            rootPath = SystemUtil.GetLibraryRoot(nb.ToString().ToLowerInvariant());
                            break;
                        case NodeBase.ROOT:
                            rootPath = SystemUtil.GetCsRoot();
                            break;
                    }

                    // Each token except "_root" is made platform-native and joined to the root.
                    // With root R and token "a/b", the result on Windows is R\a\b.
                    for (int i = 0; split != null && i < split.Length; i++) {
                        if (split[i] != "_root") {
                            split[i] = Path.Combine(rootPath, split[i].Replace('/', Path.DirectorySeparatorChar));
                        }
                    }
                }
                catch (ArgumentException) {
                    // Any ArgumentException raised in the block above is reported here as an
                    // illegal 'nodebase' value, not only an unknown base name.
                    throw new ArgumentException("Invalid tree instruction: Illegal value of optional 'nodebase' attribute: " + nodebase.Value);
                }
            }

            switch (actionType) {
                case ActionType.CLEAR:
                    // Clearing passes an empty node list and ignores any nodes given.
                    context.XDlg.treeSelect(tag.Value, new String[] { });
                    break;
                case ActionType.COLLAPSE:
                    if (nodepath == null) {
                        throw new ArgumentException("Invalid 'TreeCollapse' instruction: Required attribute 'nodepath' not specified.");
                    }
                    context.XDlg.treeCollapsePath(tag.Value, split);
                    break;
                case ActionType.DELETE:
                    if (nodes == null) {
                        throw new ArgumentException("Invalid 'TreeDelete' instruction: Required attribute 'nodes' not specified.");
                    }
                    context.XDlg.treeDeleteNode(tag.Value, split);
                    break;
                case ActionType.EXPAND:
                    if (nodepath == null) {
                        throw new ArgumentException("Invalid 'TreeExpand' instruction: Required attribute 'nodepath' not specified.");
                    }
                    context.XDlg.treeExpandPath(tag.Value, split);
                    break;
                case ActionType.SELECT:
                    if (nodes == null) {
                        throw new ArgumentException("Invalid 'TreeSelect': Required attribute 'nodes' not specified.");
                    }
                    context.XDlg.treeSelect(tag.Value, split);
                    break;
            }
        }

    }
}
