using System;
using System.Xml.Linq;

namespace IxteTia.XFiles.XML {

  /// <summary>
  /// An XML X-file 'Tab' statement.
  /// </summary>
  internal class XMLPlayerTab : XMLPlayerStatement {

    /// <summary>
    /// An action to take in a given tab widget.
    /// </summary>
    private enum Action { ADD, REMOVE, SHOW };

    /// <summary>
    /// Default tab widget action.
    /// </summary>
    private static Action DEFAULT_ACTION = Action.SHOW;

    /// <summary>
    /// Runs statements for a 'Tab' element.
    /// 
    /// The X dialog must be active.
    /// </summary>
    /// <exception cref="ArgumentException"> If no dialog is active.</exception>
    /// <exception cref="ArgumentException"> If 'widgettag' attribute is missing.</exception>
    /// <exception cref="ArgumentException"> If 'tabtag' attribute is missing.</exception>
    /// <exception cref="ArgumentException"> If 'action' attribute is present but invalid.</exception>
    /// <exception cref="NotImplementedException"> If action is not one of: 'show'.</exception>
    public override void run(XElement element, XMLPlayerContext context) {

      XAttribute widget_tag_attribute = element.Attribute(XMLPlayerStatement.GetXMLXName("widgettag"));
      if (widget_tag_attribute == null || widget_tag_attribute.Value.Length == 0) {
        throw new ArgumentException("Invalid 'Tab' instruction: Required 'widgettag' attribute missing.");
      }
      XAttribute tab_tag_attribute = element.Attribute(XMLPlayerStatement.GetXMLXName("tabtag"));
      if (tab_tag_attribute == null || tab_tag_attribute.Value.Length == 0) {
        throw new ArgumentException("Invalid 'Tab' instruction: Required 'tabtag' attribute missing.");
      }

      // Require dialog, since this Tab has no effect on model tree.
      if (context.XDlg == null) {
        throw new ArgumentException("Invalid 'Tab' instruction: No dialog context.");
      }

      // Optional attribute present?
      Action action = DEFAULT_ACTION;
      XAttribute action_attribute = element.Attribute(XMLPlayerStatement.GetXMLXName("action"));
      if (action_attribute != null) {
        try {
          action = (Action)Enum.Parse(typeof(Action), action_attribute.Value, true);  // true = case insens.
        }
        catch (ArgumentException) {
          throw new ArgumentException("Invalid 'Tab' instruction: Invalid value of optional 'action'"
            + " attribute in XML X-file: '" + action_attribute
            + "'; default value: " + (DEFAULT_ACTION).ToString().ToLowerInvariant() + ").");
        }
      }

      switch (action) {
        case Action.ADD: {
          throw new NotImplementedException(
            "Support for 'Tab' instruction with action 'add' not yet implemented."
          );
        }
        case Action.REMOVE: {
          throw new NotImplementedException(
            "Support for 'Tab' instruction with action 'remove' not yet implemented."
          );
        }
        case Action.SHOW: {
          context.XDlg.showTab(widget_tag_attribute.Value, tab_tag_attribute.Value);
          break;
        }
      }
    }
  }
}
