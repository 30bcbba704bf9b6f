/*
 * Updates the XInfo object returned by x.getXInfo() with the attributes of an 'XInfo' instruction.
 * run rejects a 'name' attribute, then maps each attribute, by its lowercased local name, to one
 * XInfo property. It throws on any attribute name it does not know.
 */
namespace IxteTia.XFiles.XML {
    using System;
    using System.Xml.Linq;

    class XMLPlayerXInfo : XMLPlayerStatement {
        public override void run(XElement element, XMLPlayerContext context) {
            XInfo xinfo = x.getXInfo();

            XAttribute attrName = element.Attribute(GetXMLXName("name"));
            if (attrName != null) {
                throw new ArgumentException("Invalid 'XInfo' instruction: 'name' attribute cannot be reset.");
            }

            String value;
            bool flag = false;

            // Set attributes specified in XFile
            foreach (XAttribute attribute in element.Attributes()) {
                value = attribute.Value;

                // Attributes are handled in document order, so those before an unknown one are
                // already applied when the exception is thrown.
                switch (attribute.Name.LocalName.ToLowerInvariant()) {
                    case "categorydirectory":
                        xinfo.CategoryDirectory = value;
                        break;
                    case "isthumbnailsaved":
                        // Only "true" in any letter case sets the flag; every other value,
                        // including "yes" or "1", clears it.
                        flag = value.ToLowerInvariant() == "true";
                        xinfo.IsModelThumbnailSaved = flag;
                        break;
                    case "outputsubdirectory":
                        xinfo.OutputSubdirectory = value;
                        break;
                    case "productdirectory":
                        xinfo.ProductDirectory = value;
                        break;
                    case "producttag":
                        xinfo.ProductTag = value;
                        break;
                    case "saveoutput":
                        flag = value.ToLowerInvariant() == "true";
                        xinfo.SaveOutput = flag;
                        break;
                    case "solutioninfo":
                        xinfo.SolutionInfo = value;
                        break;
                    case "testtype":
                        // "gui" and "model" each set one flag and clear the other; any other value
                        // clears both.
                        xinfo.IsGuiTest = value.ToLowerInvariant() == "gui";
                        xinfo.IsModelTest = value.ToLowerInvariant() == "model";
                        break;
                    default:
                        throw new ArgumentException("No support for processing 'XInfo' attribute '" + attribute.Name.LocalName + "'.");
                }
            }
        }
    }
}
