using System;
using System.Xml.Linq;

namespace IxteTia.XFiles.XML {
	/// <summary>
	/// Handles XML X-file action instructions for running various commands in back-end. 
	/// 
	/// context="GLOBAL":
	///    Corresponds to invoking a rennetor.internal.cmp.action.x.Action class instance.
	///    The tag values are defined in the Interaction file (*.i file in the elementary
	///    directory).
	/// context="LOCAL":
	/// context="MATERIAL":
	///    Corresponds to invoking a local Action instance in the Model Builder or
	///    Materials root node. A certain feature or material must be selected in the
	///    script before the Action is invoked.
	/// context="SECTION":
	///    Corresponds to invoking an Action instance in a model's physics user interface.
	///    A certain feature must be selected in the script before the Action is invoked.
	/// context="WIDGET":
	///    Corresponds to invoking an Action instance in a model's physics user interface.
	/// context="WINDOW":
	///    Corresponds to invoking an Action instance in the Physics Builder user interface.
	///    A certain interface in the Physics Builder root node must be selected in the
	///    script before the Action is invoked.
	/// </summary>
	public class XMLPlayerAction : XMLPlayerStatement {
		private enum ActionContext {
			GLOBAL,
			LOCAL,
			MATERIAL,
			SECTION,
			WIDGET,
			WINDOW,
			UNASSIGNED
		}

		private static ActionContext DEFAULT_CONTEXT = ActionContext.GLOBAL;

		public override void run(XElement element, XMLPlayerContext context) {
			XAttribute tagAttr = element.Attribute(XMLPlayerStatement.GetXMLXName("tag"));
			if (tagAttr == null) {
				throw new ArgumentException("Invalid 'Action' instruction: Missing 'tag' attribute.");
			}

			ActionContext actionctx = ActionContext.UNASSIGNED;
			XAttribute ctxAttr       = element.Attribute(XMLPlayerStatement.GetXMLXName("context"));
			XAttribute sectiontagAttr = element.Attribute(XMLPlayerStatement.GetXMLXName("sectiontag"));
			XAttribute widgettagAttr  = element.Attribute(XMLPlayerStatement.GetXMLXName("widgettag"));
			XAttribute windowtagAttr  = element.Attribute(XMLPlayerStatement.GetXMLXName("windowtag"));
			XAttribute menutagAttr    = element.Attribute(XMLPlayerStatement.GetXMLXName("menutag"));
			if (ctxAttr != null) {
				try {
					actionctx = (ActionContext) Enum.Parse(typeof(ActionContext), ctxAttr.Value, true);
				} 
				catch (Exception) {
					throw new ArgumentException("Invalid 'Action' instruction: Invalid value of optional 'context' attribute in XML X-file: '" + ctxAttr.Value + "'.");
				}
			}
			else if (sectiontagAttr == null && widgettagAttr == null && windowtagAttr == null) 
			{
				actionctx = DEFAULT_CONTEXT;
			} 
			else { // One or more of section, widget or window tags were set.
				if (sectiontagAttr != null) {
					actionctx = ActionContext.SECTION;
				} else if (widgettagAttr != null) {
					actionctx = ActionContext.WIDGET;
				} else if (windowtagAttr != null) { 
					actionctx = ActionContext.WINDOW;
				}
			}
			
			if (actionctx == ActionContext.SECTION || actionctx == ActionContext.WIDGET) {
				if (context.XDlg == null) {
					throw new ArgumentException("Invalid 'Action' instruction of type '" + actionctx.ToString().ToLowerInvariant() + "': No dialog context.");
				}
			}

			if (menutagAttr != null && menutagAttr.Value.Length == 0) {
				throw new ArgumentException("Invalid 'Action' instruction of type '" + actionctx.ToString().ToLowerInvariant() + "': Empty 'menutag' attribute.");
			}

			switch (actionctx) {
				case ActionContext.GLOBAL: {
					if (menutagAttr != null) {
						x.refreshMenuInToolbar(menutagAttr.Value);
					}
					x.action(tagAttr.Value);
					break;
				}
				case ActionContext.LOCAL: case ActionContext.MATERIAL: {
					if (menutagAttr != null) {
						x.refreshMenuInToolbar(menutagAttr.Value);
					}
					x.action(tagAttr.Value, actionctx.ToString().ToLowerInvariant());
					break;
				}
				case ActionContext.SECTION: {
					if (sectiontagAttr == null) {
						throw new ArgumentException("Invalid 'Action' instruction of type '" + actionctx.ToString().ToLowerInvariant() + "': Required attribute 'sectiontag' missing.");
					}
					string sectiontag = sectiontagAttr.Value;
					if (menutagAttr != null) {
						context.XDlg.sectionMenuRefresh(sectiontag, menutagAttr.Value);
					}
					context.XDlg.sectionAction(sectiontag, tagAttr.Value);
					break;
				}
				case ActionContext.WIDGET: {
					if (widgettagAttr == null) {
						throw new ArgumentException("Invalid 'Action' instruction of type '" + actionctx.ToString().ToLowerInvariant() + "': Required attribute 'widgettag' missing.");
					}
					string widgettag = widgettagAttr.Value;
					if (menutagAttr != null) {
						context.XDlg.widgetMenuRefresh(widgettag, menutagAttr.Value);
					}
					context.XDlg.widgetAction(widgettag, tagAttr.Value);
					break;
				}
				case ActionContext.WINDOW: {
					if (windowtagAttr == null || windowtagAttr.Value.Length == 0) {
						throw new ArgumentException("Invalid 'Action' instruction of type '" + actionctx.ToString().ToLowerInvariant() + "': Required attribute 'windowtag' missing.");
					}
					if (menutagAttr != null) {
						// The Menu Bar must be selected when a menu button is in the Toolbar.
						x.refreshMenuInLocalToolbar(windowtagAttr.Value, menutagAttr.Value);
					}
					x.windowAction(windowtagAttr.Value, tagAttr.Value);
					break;
				}
				default: {
					throw new NotImplementedException("No support implemented for 'Action' instruction of type '" + ctxAttr.Value + "'.");
				}
			}
		}
	}
}
