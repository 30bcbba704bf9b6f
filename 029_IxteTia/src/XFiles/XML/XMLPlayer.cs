/*
 * Plays back an XML X-file. RunX parses the file, then ProcessElement walks the tree depth-first,
 * finds each element's handler in a static table by its local name, and calls the handler's run,
 * then the element's children, then its onClose. A fresh XMLPlayerContext is passed down the whole
 * walk, so handlers share state such as the open dialog and the stop flag. SKIP and STOP elements
 * are handled by the walk itself, and COMMENT and EDITOR run without children or onClose. SetX
 * must supply the X instance before RunX; afterwards GetErrorMessage describes the last element
 * entered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Windows;
using Rennetor.Util;

namespace IxteTia.XFiles.XML {
	public class XMLPlayer : XRunnable {
		/// <summary>
		/// Maps each element kind to its handler and is filled by the static constructor and
		/// AddStatement; being static, the map and its handler instances are shared by every
		/// XMLPlayer.
		/// </summary>
		private static Dictionary<XMLX.Element,XMLPlayerStatement> statements = new Dictionary<XMLX.Element, XMLPlayerStatement>();

		/// <summary>
		/// Each call creates its own handler, but several element kinds share one handler class,
		/// which then tells them apart by the element name, as XMLPlayerModelTree does with its
		/// suffix. A kind with no entry here that is not added through AddStatement makes the
		/// lookup in ProcessElement throw KeyNotFoundException.
		/// </summary>
		static XMLPlayer() {
			AddStatement(XMLX.Element.ACTION,							new XMLPlayerAction());
			AddStatement(XMLX.Element.AUTOANSWER,						new XMLPlayerSetAutoAnswer());
			AddStatement(XMLX.Element.BUTTON,							new XMLPlayerButton());
			AddStatement(XMLX.Element.CADCLOSE,							new XMLPlayerCadClose());
			AddStatement(XMLX.Element.CHOICE,							new XMLPlayerChoice());
			AddStatement(XMLX.Element.COMMENT, 							new XMLPlayerComment());
			AddStatement(XMLX.Element.DESKTOP,							new XMLPlayerDesktop());
			AddStatement(XMLX.Element.DIALOG,							new XMLPlayerDialog());
			AddStatement(XMLX.Element.DISPLAYTABLECOLUMN,				new XMLPlayerDisplayTableColumn());
			AddStatement(XMLX.Element.FILECHOOSER,						new XMLPlayerFileChooser());
			AddStatement(XMLX.Element.FORMEDITORALTCLICK,				new XMLPlayerFormEditorAltClick());
			AddStatement(XMLX.Element.FORMEDITORSELECTGRIDROW,			new XMLPlayerFormEditorGridSelect());
			AddStatement(XMLX.Element.FORMEDITORSELECTGRIDROWADD,		new XMLPlayerFormEditorGridSelect());
			AddStatement(XMLX.Element.FORMEDITORSELECTGRIDROWREMOVE,	new XMLPlayerFormEditorGridSelect());
			AddStatement(XMLX.Element.FORMEDITORSELECTGRIDCOLUMN,		new XMLPlayerFormEditorGridSelect());
			AddStatement(XMLX.Element.FORMEDITORSELECTGRIDCOLUMNADD,	new XMLPlayerFormEditorGridSelect());
			AddStatement(XMLX.Element.FORMEDITORSELECTGRIDCOLUMNREMOVE, new XMLPlayerFormEditorGridSelect());
			AddStatement(XMLX.Element.FORMEDITORSELECTGRIDCELLS,		new XMLPlayerFormEditorGridSelect());
			AddStatement(XMLX.Element.FORMEDITORSELECTGRIDTABLE,		new XMLPlayerFormEditorGridSelect());
			AddStatement(XMLX.Element.FORMEDITORCLEARGRIDSELECTION,		new XMLPlayerFormEditorGridSelect());
			AddStatement(XMLX.Element.FORMEDITORCLEARKEEPCOLSELECTION,	new XMLPlayerFormEditorGridSelect());
			AddStatement(XMLX.Element.FORMEDITORCLEARKEEPROWSELECTION,	new XMLPlayerFormEditorGridSelect());
			AddStatement(XMLX.Element.FORMEDITORFIXEDROWHEIGHT,			new XMLPlayerFormEditorFixedSize());
			AddStatement(XMLX.Element.FORMEDITORFIXEDCOLUMNWIDTH,		new XMLPlayerFormEditorFixedSize());
			AddStatement(XMLX.Element.FORMEDITORWIDGETHEIGHT,			new XMLPlayerFormEditorWidgetSize());
			AddStatement(XMLX.Element.FORMEDITORWIDGETWIDTH,			new XMLPlayerFormEditorWidgetSize());
			AddStatement(XMLX.Element.FORMEDITORMOVETOCELL,				new XMLPlayerFormEditorMoveWidget());
			AddStatement(XMLX.Element.FORMEDITORMOVEWIDGET,				new XMLPlayerFormEditorMoveWidget());
			AddStatement(XMLX.Element.FORMEDITORRESIZEHEIGHT,			new XMLPlayerFormEditorResize());
			AddStatement(XMLX.Element.FORMEDITORRESIZEWIDTH,			new XMLPlayerFormEditorResize());
			AddStatement(XMLX.Element.FORMEDITORGRIDTABLEHEIGHT,		new XMLPlayerFormEditorResize());
			AddStatement(XMLX.Element.FORMEDITORGRIDTABLEWIDTH,			new XMLPlayerFormEditorResize());
			AddStatement(XMLX.Element.FORMEDITORSELECTWIDGET,			new XMLPlayerFormEditorSelect());
			AddStatement(XMLX.Element.FORMEDITORSELECTWIDGETS,			new XMLPlayerFormEditorSelect());
			AddStatement(XMLX.Element.FORMEDITORHORIZONTALMARGIN,		new XMLPlayerFormEditorMargin());
			AddStatement(XMLX.Element.FORMEDITORVERTICALMARGIN,			new XMLPlayerFormEditorMargin());
			AddStatement(XMLX.Element.FORMSECTIONCOLLAPSE,				new XMLPlayerFormSection());
			AddStatement(XMLX.Element.FORMSECTIONEXPAND,				new XMLPlayerFormSection());
			AddStatement(XMLX.Element.HIDE,								new XMLPlayerSelect());
			AddStatement(XMLX.Element.METHODEDITORCODE,					new XMLPlayerMethodEditorCode());
			AddStatement(XMLX.Element.MODELTREE,						new XMLPlayerModelTree());
			AddStatement(XMLX.Element.MODELTREECLEAR,					new XMLPlayerModelTree());
			AddStatement(XMLX.Element.MODELTREECOLLAPSE,				new XMLPlayerModelTree());
			AddStatement(XMLX.Element.MODELTREEEXPAND,					new XMLPlayerModelTree());
			AddStatement(XMLX.Element.MODELTREESELECT,					new XMLPlayerModelTree());
			AddStatement(XMLX.Element.OPENMODEL,							new XMLPlayerOpenModel());
			AddStatement(XMLX.Element.OPTION,							new XMLPlayerOption());
			AddStatement(XMLX.Element.SAVEIMAGE,						new XMLPlayerSaveImage());
			AddStatement(XMLX.Element.RUNTESTMETHOD,					new XMLPlayerRunTestMethod());
			AddStatement(XMLX.Element.SAVEMODELFILE,					new XMLPlayerSaveModelFile());
			AddStatement(XMLX.Element.SAVEMODELHISTORY,					new XMLPlayerSaveModelHistory());
			AddStatement(XMLX.Element.SAVEMODELTHUMBNAIL,				new XMLPlayerSaveModelThumbnail());
			AddStatement(XMLX.Element.SELECT,							new XMLPlayerSelect());
			AddStatement(XMLX.Element.SELECTION,						new XMLPlayerSelect());
			AddStatement(XMLX.Element.SHOW,								new XMLPlayerSelect());
			AddStatement(XMLX.Element.STATE,							new XMLPlayerState());
			AddStatement(XMLX.Element.TAB,								new XMLPlayerTab());
			AddStatement(XMLX.Element.TABLE,							new XMLPlayerTable());
			AddStatement(XMLX.Element.TABLECELLSETVALUE,				new XMLPlayerTableCell());
			AddStatement(XMLX.Element.TABLECOLUMN,						new XMLPlayerTableColumn());
			AddStatement(XMLX.Element.TABLEROW,							new XMLPlayerTableRow());
			AddStatement(XMLX.Element.TEXT,								new XMLPlayerText());
			AddStatement(XMLX.Element.TOOLBARCONTEXT,					new XMLPlayerToolbarContext());
			AddStatement(XMLX.Element.TREE,								new XMLPlayerTree());
			AddStatement(XMLX.Element.TREECLEAR,						new XMLPlayerTree());
			AddStatement(XMLX.Element.TREECOLLAPSE,						new XMLPlayerTree());
			AddStatement(XMLX.Element.TREEDELETE,						new XMLPlayerTree());
			AddStatement(XMLX.Element.TREEEXPAND,						new XMLPlayerTree());
			AddStatement(XMLX.Element.TREESELECT,						new XMLPlayerTree());
			AddStatement(XMLX.Element.XFILE,							new XMLPlayerXFile());
			AddStatement(XMLX.Element.XINFO,							new XMLPlayerXInfo());
		}

		/// <summary>
		/// Adds a XMLPlayerStatement to the list of supported statements.
		/// </summary>
		/// <param name="elem">Type of statement.</param>
		/// <param name="statement">Statement.</param>
		public static void AddStatement(XMLX.Element elem, XMLPlayerStatement statement) {
			// The indexer replaces any handler already registered for the kind instead of
			// throwing, so a later call overrides the static constructor's choice.
			statements[elem] = statement;
		}

		/// <summary>
		/// Opened by RunX; an absent file makes the StreamReader constructor throw, and RunX logs
		/// and rethrows that exception.
		/// </summary>
		private string filename;
		
		public XMLPlayer(string filename) {
			this.filename = filename;
		}

		/// <summary>
		/// Loads X-file specified by this player and runs it.
		/// </summary>
		public void RunX() {
			// A new context per run, so the stop flag, dialog and table tag never carry over from
			// an earlier run.
			XMLPlayerContext context = new XMLPlayerContext();
			System.IO.StreamReader reader = null;
			try {
				reader = new System.IO.StreamReader(filename);
				XDocument doc = XDocument.Load(reader);
				XElement root = doc.Root;
				// The root goes through the same dispatch as any other element, so it must itself
				// map to a known XML-X element.
				ProcessElement(root, context);

			} catch (Exception ex) {
				// Log to console, except when invoked by TestDriver.
				if (SystemUtil.GetProperty("cs.testrun") == null) {
					// Logged only when the cs.testrun property is unset; the inner exception's
					// message, if there is one, follows on its own line.
					Rennetor.Logging.Logger.Log("ERROR: " + ex.Message);
					if (ex.InnerException != null) {
						Rennetor.Logging.Logger.Log("ERROR: " + ex.InnerException.Message);
					}
				}
				// The bare throw rethrows the same exception with its stack trace, so a failing
				// run always reaches the caller after logging.
				throw;
			} finally {
				// reader stays null when the StreamReader constructor itself failed, so the close
				// is guarded.
				if (reader != null) {
					reader.Close();
				}
			}
		}

		/// <summary>
		/// Last element entered by ProcessElement and read by GetErrorMessage; it is not reset, so
		/// after a run it still names the last element reached.
		/// </summary>
		private XElement currentElement = null;
		
		private void ProcessElement(XElement element, XMLPlayerContext context) {
			// Once STOP has set the flag, every later call returns at once, but the enclosing
			// calls still finish their loops and run their onClose, so open scopes are closed.
			if (context.stop) { return; }
			currentElement = element;
			XMLX.Element xelement;
			try {
				// The lookup uses only the local name; any failure, whatever its type, becomes one
				// ArgumentException that names the full element name.
				xelement = XMLX.GetElement(element.Name.LocalName);
			} catch (Exception) {
				throw new ArgumentException("Found no XML player statement corresponding to " + element.Name + ".");
			}

			// STOP runs no handler and no children; its flag halts the rest of the walk.
			if (xelement == XMLX.Element.STOP) {
				context.stop = true;
				return;
			}
			// SKIP runs neither itself nor anything inside it, and only direct children are
			// counted: a skip with three child elements and comment "wip" logs "<!-- Skipping 3
			// XML-X elements: wip -->". The message appears when a comment attribute exists, even
			// an empty one, or when cs.tdebugdocxml is anything but "false" in any letter case.
			if (xelement == XMLX.Element.SKIP) {
				int skipCount = element.Elements().Count();
				XAttribute commentAttr		= element.Attribute(XMLPlayerStatement.GetXMLXName("comment"));
				string comment				= (commentAttr != null) ? commentAttr.Value : null;
				string tdbgProp = SystemUtil.GetProperty("cs.tdebugdocxml", "false").ToLowerInvariant();
				if (comment != null || !tdbgProp.Equals("false")) {
					string msg = null;
					if (comment == null || comment.Length == 0) {
						msg = "<!-- Skipping " + skipCount + " XML-X elements. -->";
					} else {
						msg = "<!-- Skipping " + skipCount + " XML-X elements: " + comment + " -->";
					}
					x.logToConsole(msg);
				}
				return;
			}

			XMLPlayerStatement statement = statements[xelement];
			// Handlers are shared static instances, so each one is given this player's X just
			// before it runs.
			statement.setX(x);
			// COMMENT and EDITOR are leaves for the walk: their child elements are never
			// dispatched and onClose is not called.
			if (xelement == XMLX.Element.COMMENT || xelement == XMLX.Element.EDITOR) {
				statement.run(element, context);
				return;
			}

			// run comes before the children, so state it puts in the context, such as the dialog
			// set by XMLPlayerDialog, is there for them; children are handled in document order,
			// each one fully before the next.
			statement.run(element, context);

			// Process children.
			foreach (XElement child in element.Elements()) {
				ProcessElement(child, context);
			}

			// Run after statement, closing the scope.
			statement.onClose(element, context);
		}

		/// <summary>
		/// Must be set through SetX before RunX, because SKIP logging and every handler use it.
		/// </summary>
		private X x;
		public void SetX(X x) {
			this.x = x;
		}
		public X GetX() { return x; }

		/// <summary>
		/// Reports only the current element's start tag with all its attributes; names print in
		/// XName form, with any namespace in braces, and the tag ends in "&gt;" when the element
		/// has children, else "/&gt;". Before any element is entered, only the first line is
		/// returned.
		/// </summary>
		public string GetErrorMessage() {
			StringBuilder msg = new StringBuilder();
			if (currentElement == null) {
				msg.AppendLine("Error occurred while processing XML X-file statement.");
			} else {
				msg.AppendLine("Error occurred while processing XML X-file statement:");
				msg.Append("  <").Append(currentElement.Name);
				foreach (XAttribute attr in currentElement.Attributes()) {
					msg.Append(" ").Append(attr.Name)
						.Append("=\"").Append(attr.Value).Append("\"");
				}
				msg.Append(currentElement.HasElements ? ">" : "/>");
			}
			return msg.ToString();
		}
	}
}
