/*
 * Applies a 'Choice' instruction from an XML X-file to a control in the current dialog. run first
 * checks for a non-empty 'tag' and a dialog context, then picks a control kind from the optional
 * 'control' attribute. It validates the attributes that kind needs and makes one call on
 * context.XDlg. A combo box takes 'value'; a color takes 'red', 'green', 'blue' and optional
 * 'alpha'; a list takes 'value' or space-separated 'values'; text takes 'value'. Every validation
 * failure surfaces as an ArgumentException whose message names the instruction.
 */
namespace IxteTia.XFiles.XML {
    using System;
    using System.Xml.Linq;

    //-------------------------------------
    // Select box, color, list, and text
    //-------------------------------------

    public class XMLPlayerChoice : XMLPlayerStatement {
        /// <summary>
        /// The names are matched against the 'control' attribute regardless of case, so "box",
        /// "Color" and "LIST" are all accepted.
        /// </summary>
        private enum Control { BOX = 0, COLOR, LIST, TEXT };

        /// <summary>
        /// It has no initializer, so it holds BOX, the enum's zero value, which is used whenever
        /// 'control' is absent.
        /// </summary>
        private static Control DEFAULT_CONTROL;

        public override void run(XElement element, XMLPlayerContext context) {
            XAttribute tag = element.Attribute(GetXMLXName("tag"));

            if ((tag == null) || (tag.Value.Length == 0)) {
                throw new ArgumentException("Invalid 'Choice' instruction: Required 'tag' attribute missing.");
            }

            if (context.XDlg == null) {
                throw new ArgumentException("Invalid 'Choice' instruction: No dialog context.");
            }

            Control ctrl = DEFAULT_CONTROL;

            XAttribute control = element.Attribute(GetXMLXName("control"));
            if (control != null) {
                try {
                    // Enum.Parse also accepts a numeric string, so control="1" selects COLOR. An
                    // undefined number such as "9" parses without error and reaches the default
                    // case below.
                    ctrl = (Control)Enum.Parse(typeof(Control), control.Value, true);
                }
                catch (ArgumentException) {
                    // The message embeds the XAttribute itself, which prints as name="value", e.g.
                    // control="slider".
                    throw new ArgumentException("Invalid 'Choice' instruction: Invalid value of optional " +
                        "'control' attribute in XML X-file: '" + control +
                        "'; default value: " + DEFAULT_CONTROL.ToString().ToLowerInvariant() + ").");
                }
            }

            // Both are read up front; which one is required depends on the control kind chosen
            // below.
            XAttribute value = element.Attribute(GetXMLXName("value"));
            XAttribute values = element.Attribute(GetXMLXName("values"));

            switch (ctrl) {
                case Control.BOX:
                    if (value == null) {
                        throw new ArgumentException("Invalid 'Choice' instruction of type 'box': Required 'value' attribute missing.");
                    }
                    context.XDlg.setCombo(tag.Value, value.Value);
                    break;
                case Control.COLOR:
                    String[] RGBnames = { "red", "green", "blue" };
                    int[] RGBvalues = new int[3];
                    for (int i = 0; i < 3; i++) {
                        XAttribute a = element.Attribute(GetXMLXName(RGBnames[i]));
                        if (a == null) {
                            throw new ArgumentException("Invalid 'Choice' instruction of type 'color': 'red', 'green', and 'blue' attributes are required.");
                        }
                        try {
                            // Convert.ToInt32 with base 10 throws on text such as "12.5" or "" and
                            // on numbers beyond Int32. Every such failure is recast as an
                            // ArgumentException.
                            RGBvalues[i] = Convert.ToInt32(a.Value, 10);
                        }
                        catch (Exception) {
                            throw new ArgumentException("Invalid 'Choice' instruction of type 'color': 'red', 'green', and 'blue'" +
                                                        " attribute values must be integers.");
                        }
                        // Each channel is checked as soon as it is parsed. With red="10"
                        // green="300", the error is raised on the green pass, before 'blue' is
                        // read.
                        if (RGBvalues[i] < 0 || RGBvalues[i] > 255) {
                            throw new ArgumentException("Invalid 'Choice' instruction of type 'color': 'red', 'green', and 'blue' attribute values" +
                                                        " must be integers in the range [0, 255].");
                        }
                    }

                    // Alpha defaults to 255, fully opaque, when the attribute is absent.
                    int alpha = 255;
                    XAttribute alphaAttr = element.Attribute(GetXMLXName("alpha"));
                    if (alphaAttr != null) {
                        try {
                            alpha = Convert.ToInt32(alphaAttr.Value, 10);
                        }
                        catch (Exception) {
                            throw new ArgumentException("Invalid 'Choice' instruction of type 'color': 'alpha' attribute value" +
                                                        " must be an integer.");
                        }
                        if (alpha < 0 || alpha > 255) {
                            throw new ArgumentException("Invalid 'Choice' instruction of type 'color': 'alpha' attribute value" +
                                                        " must be an integer in the range [0, 255].");
                        }
                    }

                    context.XDlg.selectColor(tag.Value, RGBvalues[0], RGBvalues[1], RGBvalues[2], alpha);
                    break;
                case Control.LIST:
                    if (value == null && values == null) {
                        throw new ArgumentException("Invalid 'Choice' instruction of type 'list': " +
                                                    "Missing 'value' or 'values' attribute.");
                    }
                    // When both attributes are present, the single 'value' wins and 'values' is
                    // ignored.
                    if (value != null) {
                        context.XDlg.setSelected(tag.Value, value.Value);
                    }
                    else {
                        // The split is on single spaces: values="a b" gives {"a","b"}, while two
                        // adjacent spaces yield an empty entry that is passed on as it is.
                        context.XDlg.setSelected(tag.Value, values.Value.Split(' '));
                    }
                    break;
                case Control.TEXT:
                    if (value == null) {
                        throw new ArgumentException("Invalid 'Choice' instruction of type 'text': Required 'value' attribute missing.");
                    }
                    context.XDlg.setComboText(tag.Value, value.Value);
                    break;
                default:
                    throw new ArgumentException("XML X-file processing of 'Choice' instruction of type '" + control + "'.");
            }
        }
    }
}
