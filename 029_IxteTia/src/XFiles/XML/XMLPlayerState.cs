/*
 * Sets the on/off state of a check box, check-border panel or toggle button in the current dialog
 * from a 'State' instruction. run requires a non-empty 'tag', a 'selected' attribute and a dialog
 * context. It picks the control kind from the optional 'control' attribute, using CHECKBOX when
 * that is absent. It then requires 'selected' to read "true" or "false" in any letter case and
 * makes the one matching call on context.XDlg.
 */
namespace IxteTia.XFiles.XML {
    using System;
    using System.Xml.Linq;

    //-------------
    // State
    //-------------

    public class XMLPlayerState : XMLPlayerStatement {
        private enum Control { CHECKBORDER = 0, CHECKBOX, TOGGLEBUTTON };

        // Default value
        static Control DEFAULT_CONTROL = Control.CHECKBOX;

        public override void run(XElement element, XMLPlayerContext context) {
            XAttribute tag = element.Attribute(GetXMLXName("tag"));
            XAttribute selected = element.Attribute(GetXMLXName("selected"));

            // The checks run in this order, so a missing tag is reported before a missing
            // 'selected' or a missing dialog.
            if ((tag == null) || (tag.Value.Length == 0)) {
                throw new ArgumentException("Invalid 'State' instruction: Missing or empty 'tag' attribute.");
            }

            if (selected == null) {
                throw new ArgumentException("Invalid 'State' instruction: Missing 'selected' attribute.");
            }

            if (context.XDlg == null) {
                throw new ArgumentException("Invalid 'State' instruction: No dialog context.");
            }

            Control ctrl;
            XAttribute control = element.Attribute(GetXMLXName("control"));
            if (control == null) {
                ctrl = DEFAULT_CONTROL;
            }
            else {
                try {
                    // The match ignores case, and a numeric string also parses by position:
                    // control="0" gives CHECKBORDER.
                    ctrl = (Control)Enum.Parse(typeof(Control), control.Value, true);
                }
                catch (ArgumentException) {
                    throw new ArgumentException("Invalid 'State' instruction: Invalid value of optional 'type' attribute " +
                                                "in XML X-file: '" + control + "'; default value: " +
                                                DEFAULT_CONTROL.ToString().ToLowerInvariant() + ").");
                }
            }

            // Only the two words pass: "True" and "FALSE" are accepted, while "1", "yes" or an
            // empty value throw.
            bool state = selected.Value.ToLowerInvariant().Equals("true");
            if (!state && !selected.Value.ToLowerInvariant().Equals("false")) {
                throw new ArgumentException("Invalid 'State' instruction: Invalid value of 'selected' attribute: '" + selected + "'.");
            }

            switch (ctrl) {
                case Control.CHECKBOX:
                    context.XDlg.setCheck(tag.Value, state);
                    break;
                case Control.CHECKBORDER:
                    context.XDlg.setCheckBorderPanel(tag.Value, state);
                    break;
                case Control.TOGGLEBUTTON:
                    context.XDlg.setToggleButton(tag.Value, state);
                    break;
                default:
                    throw new ArgumentException("No support for 'State' instruction of type '" + control + "'.");
            }
        }
    }
}
