/*
 * Collapses or expands the form section named by the formtag and sectiontag attributes, taking the
 * action from the element name itself.
 */
using System;
using System.Xml.Linq;

namespace IxteTia.XFiles.XML
{
    class XMLPlayerFormSection : XMLPlayerStatement
    {
        public override void run(XElement element, XMLPlayerContext context)
        {
            String localname = element.Name.LocalName;
            // Skips the 11 characters of "FormSection", so "FormSectionExpand" yields "Expand". A
            // name shorter than 11 characters throws ArgumentOutOfRangeException here, outside the
            // try.
            string strType = localname.Substring(11);
            // collapse/expand
            ActionType type;
            try
            {
                // Case-insensitive, so "Expand" and "EXPAND" both parse.
                type = (ActionType)(Enum.Parse(typeof(ActionType), strType, true));
            }
            catch (ArgumentException)
            {
                throw new ArgumentException("Unsupported 'FormSection' instruction of " +
                    "name '" + localname + "'.");
            }

            XAttribute fa = element.Attribute(GetXMLXName("formtag"));
            XAttribute sa = element.Attribute(GetXMLXName("sectiontag"));
            // Parse required section_tag attribute:
            if (fa == null || fa.Value.Length == 0)
            {
                throw new ArgumentException("Invalid 'FormSection' instruction: " +
                    "Missing 'formtag' attribute.");
            }
            if (sa == null || sa.Value.Length == 0)
            {
                throw new ArgumentException("Invalid 'FormSection' instruction: " +
                    "Missing 'sectiontag' attribute.");
            }

            // COLLAPSE passes false and EXPAND passes true.
            context.XDlg.setFormSectionExpanded(fa.Value, sa.Value, type == ActionType.EXPAND);
        }

        private enum ActionType { COLLAPSE, EXPAND }
    }
}
