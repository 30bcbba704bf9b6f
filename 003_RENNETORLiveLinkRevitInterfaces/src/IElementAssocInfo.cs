/*
 * Association record for an element, with unique and instance ids, a name, a solid count and two
 * flags. It converts to XML and can update labels from an XML document.
 */
using System.Xml.Linq;

namespace RENNETOR.LiveLink.Revit.Interfaces
{
    public interface IElementAssocInfo
    {
        string UniqueId { get; set; }

        int NumberOfSolids { get; set; }

        string InstanceID { get; }

        string Name { get; set; }

        bool IsSymbolGeoemtetry { get; set; }
        bool IsSimplified { get; set; }

        void UpdateOldLabels(XDocument xmlAssocInformation);

        string ToString();

        XElement ToXml();
    }
}
