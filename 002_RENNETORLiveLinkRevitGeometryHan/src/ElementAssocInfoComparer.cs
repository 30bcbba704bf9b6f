/*
 * Treats two ElementAssocInfo objects as equal when UniqueId, ElementId, Name and runtime type all
 * match, so hash-based collections can deduplicate them.
 */
using System.Collections.Generic;
using LiveLinkForRevitUtils.AssocHandling;

namespace RENNETOR.LiveLink.Revit.GeometryHandling
{
    public class ElementAssocInfoComparer : IEqualityComparer<ElementAssocInfo>
    {
        public bool Equals(ElementAssocInfo x, ElementAssocInfo y)
        {
            if (x.UniqueId == y.UniqueId &&
                x.ElementId == y.ElementId &&
                x.Name == y.Name &&
                x.GetType() == y.GetType())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the hash of UniqueId when it is non-empty, otherwise Name's, otherwise the object's
        /// own GetHashCode.
        /// </summary>
        public int GetHashCode(ElementAssocInfo obj)
        {
            if (!string.IsNullOrEmpty(obj.UniqueId))
                return obj.UniqueId.GetHashCode();

            if (!string.IsNullOrEmpty(obj.Name))
                return obj.Name.GetHashCode();

            return obj.GetHashCode();
        }
    }
}
