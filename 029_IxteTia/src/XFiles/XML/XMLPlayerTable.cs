/*
 * A 'Table' element opens a table context. run stores its non-empty 'tag' in context.TableTag for
 * the table-cell instructions nested inside, and onClose clears it, so cell instructions after the
 * table are rejected.
 */
namespace IxteTia.XFiles.XML {
    using System;
    using System.Xml.Linq;

    //------------------
    // Table (codeblock)
    //------------------

    class XMLPlayerTable : XMLPlayerStatement {
        public override void run(XElement element, XMLPlayerContext context) {
            XAttribute tag = element.Attribute(GetXMLXName("tag"));

            if (tag == null || tag.Value.Length == 0) {
                throw new ArgumentException("Invalid 'Table' instruction: Non-empty 'tag' attribute missing.");
            }

            context.TableTag = tag.Value;
        }

        public override void onClose(XElement element, XMLPlayerContext context) {
            context.TableTag = null;

            base.onClose(element, context);
        }
    }
}
