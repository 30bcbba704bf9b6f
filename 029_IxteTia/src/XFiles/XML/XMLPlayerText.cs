/*
 * Fills a text box or a text area in the current dialog from a 'Text' instruction. run requires a
 * non-empty 'tag' and a 'text' attribute, and chooses the control from the optional 'type'
 * attribute, using BOX when it is absent. It then calls setText or setTextArea on context.XDlg.
 */
namespace IxteTia.XFiles.XML {
    using System;
    using System.Xml.Linq;

    //----------------------
    // Text box or text area
    //----------------------

    public class XMLPlayerText : XMLPlayerStatement {
        private enum Control { AREA = 0, BOX };

        private static Control DEFAULT_CONTROL = Control.BOX;

        public override void run(XElement element, XMLPlayerContext context) {
            XAttribute tag = element.Attribute(GetXMLXName("tag"));
            XAttribute text = element.Attribute(GetXMLXName("text"));

            if ((tag == null) || (tag.Value.Length == 0)) {
                throw new ArgumentException("Invalid 'Text' instruction: Missing required 'tag' attribute.");
            }

            // Only absence is rejected; text="" is passed on as the new text.
            if (text == null) {
                throw new ArgumentException("Invalid 'Text' instruction: Missing required 'text' attribute.");
            }

            Control ctrl;
            XAttribute control = element.Attribute(GetXMLXName("type"));
            if (control == null) {
                ctrl = DEFAULT_CONTROL;
            }
            else {
                try {
                    // The match ignores case, and a numeric string also parses, so type="0"
                    // selects AREA.
                    ctrl = (Control)Enum.Parse(typeof(Control), control.Value, true);
                }
                catch (Exception) {
                    throw new ArgumentException("Invalid 'Text' instruction: Invalid value of optional " +
                        "'type' attribute in XML X-file: '" + control + "'; default value: " +
                        DEFAULT_CONTROL.ToString().ToLowerInvariant() + ").");
                }
            }

            switch (ctrl) {
                case Control.AREA:
                    context.XDlg.setTextArea(tag.Value, text.Value);
                    break;
                case Control.BOX:
                    context.XDlg.setText(tag.Value, text.Value);
                    break;
                default:
                    throw new ArgumentException("Unsupported 'Text' instruction type: '" + ctrl + "'.");
            }
        }

    }
}
