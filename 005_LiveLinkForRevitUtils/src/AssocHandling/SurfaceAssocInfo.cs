/*
 * Extends the element record for a free-form element that stands for an energy surface. It adds
 * the surface's type text, its ids and a description of the element the surface came from. The
 * constructor builds that description and a space-free selection name. ToXml nests the base XML
 * inside a SurfaceAssocInfo element. UpdateOldLabels reads that layout back, matching by MappingId
 * and pairing faces by position instead of by stable representation.
 */
namespace LiveLinkForRevitUtils.AssocHandling
{
    using Autodesk.Revit.DB;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    public class SurfaceAssocInfo : ElementAssocInfo
    {

        public string SurfaceTypeText { get; set; }

        public string EnergySurfaceId { get; set; }

        public string MappingId { get; set; }

        public string OriginatingElementDescription { get; set; }

        public string CADObjectUniqueId { get; set; }

        public string SelectionName { get; set; }
        /// <summary>
        /// The free-form element's id text becomes the base Name, and MappingId is set equal to the
        /// energy surface id. Worked example: a wall whose type has family 'Basic Wall' and name
        /// 'Generic 200mm', with id 123 and type text 'Exterior Wall', gives the description 'Basic
        /// Wall: Generic 200mm [123]' and the SelectionName
        /// 'Surface:ExteriorWall:BasicWall:Generic200mm'.
        /// </summary>
        public SurfaceAssocInfo(FreeFormElement form, bool isAir, string surfaceTypeText, string energySurfaceId, Element originatingElement) : base(form, form.Id.ToString())
        {
            EnergySurfaceId = energySurfaceId;
            MappingId = energySurfaceId;
            string originatingElementDescription = string.Empty;
            Wall originatingElementAsWall = originatingElement as Wall;
            string originatingElementFamilyName = "";
            string originatingElementName = "";
            if (originatingElement is FamilyInstance)
            {
                // This is an Instance of a family.
                // Get the instance 
                FamilyInstance familyInstance = originatingElement as FamilyInstance;

                originatingElementFamilyName = familyInstance.Symbol.FamilyName;
                originatingElementName = familyInstance.Name;
                // For family instances the family name becomes the description and the instance
                // name becomes the name.
                originatingElementDescription = originatingElementFamilyName;
            }
            else if (originatingElementAsWall != null)
            {
                originatingElementDescription = originatingElementAsWall.WallType.FamilyName;
                originatingElementName = originatingElementAsWall.WallType.Name;
            }
            else if (originatingElement is RoofBase)
            {
                RoofBase ro = originatingElement as RoofBase;
                originatingElementDescription = ro.RoofType.FamilyName;
                originatingElementName = ro.RoofType.Name;
            }
            else if (originatingElement is Floor)
            {
                Floor ro = originatingElement as Floor;
                originatingElementDescription = ro.FloorType.FamilyName;
                originatingElementName = ro.FloorType.Name;
            }
            else
            {
                // And for other Revit Objects Like FreeForm Elements we would need to do the record query.
                originatingElementDescription = string.Format("{0} {1}", originatingElementFamilyName, originatingElement.GetType().Name);
            }

            OriginatingElementDescription = string.Format("{0}: {1} [{2}]", originatingElementDescription, originatingElementName, originatingElement.Id);
            CADObjectUniqueId = originatingElement.UniqueId;

            // CAUTION: SAT Import has problems with getting element Information.
            if (typeof(FreeFormElement).Equals(originatingElement.GetType()))
            {
                // Only an element whose exact type is FreeFormElement clears the description;
                // SelectionName then falls back to the short form.
                OriginatingElementDescription = string.Empty;
            }

            if (isAir)
            {
                // isAir overrides whatever type text was passed in.
                surfaceTypeText = "Opening";
            }
            SurfaceTypeText = surfaceTypeText;

            if (OriginatingElementDescription != null && OriginatingElementDescription.Length > 0)
            {
                // Cuts the description at its last '[' to drop the id, then removes all spaces
                // from the whole name.
                SelectionName = string.Format("Surface:{0}:{1}", surfaceTypeText, OriginatingElementDescription.Remove(OriginatingElementDescription.LastIndexOf("["))).Replace(" ", "");
            }
            else
            {
                SelectionName = string.Format("Surface:{0}", surfaceTypeText).Replace(" ", "");
            }
        }

        public void AddAssocMapping(AssocOutputInfo assocOutputInfo)
        {
            AddFaceAssocMapping(assocOutputInfo.AssociativityMapping);
        }

        /// <summary>
        /// Unlike the base version, this matches stored entries by MappingId and pairs stored faces
        /// with the first body's faces by index. For example, 3 current faces and 5 stored faces
        /// update only the first 3. Faces of other bodies are not touched.
        /// </summary>
        public void UpdateOldLabels(XDocument xmlAssocInformation)
        {
            if (xmlAssocInformation == null || BodyAssocInfos == null || BodyAssocInfos.Count() == 0)
            {
                return;
            }

            IEnumerable<XElement> elements = xmlAssocInformation.Descendants("SurfaceAssocInfo");
            if (elements.Count() > 0)
            {
                IEnumerable<XElement> filteredSamePhysicsElementElements = elements.Where(e => e.Descendants("MappingId").FirstOrDefault().Value == this.MappingId);
                if (filteredSamePhysicsElementElements.Count() > 0)
                {
                    List<XElement> oldFaces = filteredSamePhysicsElementElements.Descendants("Face").ToList();
                    List<FaceAssocInfo> newFacesOfSamePhysicsElement = BodyAssocInfos[0].FaceAssocInfos;
                    for (int i = 0; i < newFacesOfSamePhysicsElement.Count && i < oldFaces.Count; i++)
                    {
                        // int.Parse throws if the stored label text is not an integer.
                        newFacesOfSamePhysicsElement[i].OldRennetorLabe = int.Parse(oldFaces[i].Element("RennetorLabel").Value);
                    }
                }
            }
        }

        public XElement ToXml()
        {
            XElement xmlAssocInfo = new XElement("SurfaceAssocInfo",
                new XElement("EnergySurfaceId", EnergySurfaceId),
                new XElement("MappingId", MappingId),
                new XElement("SurfaceType", SurfaceTypeText),
                new XElement("OriginatingElementDescription", OriginatingElementDescription)
            );

            // The base XML is nested as a child, and UpdateOldLabels reaches its Face entries
            // through Descendants.
            XElement elementAssocInfoXElement = base.ToXml();
            xmlAssocInfo.Add(elementAssocInfoXElement);
            return xmlAssocInfo;
        }
    }
}
