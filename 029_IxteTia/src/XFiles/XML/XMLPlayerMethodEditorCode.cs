using System.Xml.Linq;

namespace IxteTia.XFiles.XML {

  /// <summary>
  /// An XML X-file statement inserting code into the method editor's code area.
  /// </summary>
  internal class XMLPlayerMethodEditorCode : XMLPlayerStatement {

    public override void run(XElement element, XMLPlayerContext context) {
      context.XDlg.insertTextInCodeArea("code", element.Value, 0);
    }
  }
}
