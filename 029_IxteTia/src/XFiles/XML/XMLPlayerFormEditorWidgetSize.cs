/*
 * Reads a FormEditorWidgetHeight or FormEditorWidgetWidth element, checks its 'entitypath'
 * attribute and its 'height' or 'width' attribute, parses the latter as an integer and passes both
 * to the dialog's matching resize call. A missing or unparsable attribute raises ArgumentException
 * before the dialog is touched.
 */
using System;
using System.Xml.Linq;

namespace IxteTia.XFiles.XML {

  /// <summary>
  /// An XML X-file statement setting the height or width of a form editor widget.
  /// </summary>
  internal class XMLPlayerFormEditorWidgetSize : XMLPlayerStatement {

    public override void run(XElement element, XMLPlayerContext context) {
      string elemName = element.Name.LocalName;
      string attrName = null;
      // The element name picks the attribute to read: 'height' for the height element, 'width' for
      // the width element.
      switch (elemName) {
        case "FormEditorWidgetHeight": attrName = "height"; break;
        case "FormEditorWidgetWidth": attrName = "width"; break;
      }

      XAttribute attrPath = element.Attribute(XMLPlayerStatement.GetXMLXName("entitypath"));
      if (attrPath == null) {
        throw new System.ArgumentException("Invalid '" + elemName + "' instruction: Missing 'entitypath' attribute.");
      }
      XAttribute attrLenght = element.Attribute(XMLPlayerStatement.GetXMLXName(attrName));
      if (attrLenght == null) {
        throw new System.ArgumentException("Invalid '" + elemName + "' instruction: Missing '" + attrName + "' attribute.");
      }
      int length;
      // int.TryParse accepts a value such as '240' or '-5' and rejects '12.5' or '240px', which
      // raise the exception below.
      if (!int.TryParse(attrLenght.Value, out length)) {
        throw new System.ArgumentException("Malformed '" + elemName + "' instruction: Invalid '" + attrName + "' attribute '"
          + attrLenght.Value + "'.");
      }
      switch (elemName) {
        // context.XDlg is used with no null check here, so a dialog must already be active.
        case "FormEditorWidgetHeight": context.XDlg.formEditorWidgetHeight(attrPath.Value, length); break;
        case "FormEditorWidgetWidth": context.XDlg.formEditorWidgetWidth(attrPath.Value, length); break;
      }
    }
  }
}
