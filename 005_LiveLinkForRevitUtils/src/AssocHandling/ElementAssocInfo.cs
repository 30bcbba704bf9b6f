/*
 * Builds a record of one Revit element's solids and faces. The constructor names and types the
 * element and walks its geometry, recursing into symbol geometry. For each solid with faces it
 * parses a face id from each face's stable reference string, draws a new face label and stores a
 * body entry. Those body entries then drive the key prefix, the text mapping written by
 * AddFaceAssocMapping and the XML written by ToXml. UpdateOldLabels reads XML in the ToXml layout
 * back and copies earlier labels onto faces whose stable representation matches.
 * UnionSymbolGeometry and PrintSymbolGeometry re-read the element's geometry with the shared
 * options that the constructor creates.
 */
namespace LiveLinkForRevitUtils.AssocHandling
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using RENNETOR.LiveLink.Revit.Interfaces;
    using System.Xml.Linq;
    using System;
    using System.Text;
    using System.Text.RegularExpressions;

    public class ElementAssocInfo : IElementAssocInfo
    {
        protected static string[] representationSplitting = new string[] { ":", " " };
        /// <summary>
        /// Matches stable representations that contain an INSTANCE segment; the named group id
        /// captures the segment just before ':SURFACE', so 'a:0:INSTANCE:b:17:SURFACE' yields id
        /// '17'.
        /// </summary>
        protected static string faceInstanceRepresentationRegexMatcher = @".*\:.*\:INSTANCE\:.*\:(?<id>.*)\:SURFACE.*";
        /// <summary>
        /// Fallback pattern for representations without an INSTANCE segment: 'x:5:SURFACE' yields
        /// id '5'.
        /// </summary>
        protected static string faceRepresentationRegexMatcher = @".*\:(?<id>.*)\:SURFACE.*";

        // The unique id (note this is a string and exchangeable between documents)
        public string UniqueId { get; set; }

        // The number of featetures
        public int NumberOfSolids { get; set; }
        /// <summary>
        /// Shared by all instances and incremented once per construction, so InstanceID values run
        /// AAA0, AAA1 and so on in creation order within the process.
        /// </summary>
        protected static int InstanceIdCounter = 0;
        /// <summary>
        /// Created by the first constructor call and reused by every later call and by the instance
        /// methods that re-read geometry. References are computed so that faces carry stable
        /// representations.
        /// </summary>
        protected static Options options;
        /// <summary>
        /// Starts as UniqueId plus a colon and is replaced at the end of construction when a first
        /// face entry exists.
        /// </summary>
        public string KeyPrefix;

        /// <summary>
        /// One entry per solid that has at least one face, in the order solids are met during the
        /// geometry walk.
        /// </summary>
        public List<BodyAssocInfo> BodyAssocInfos = new List<BodyAssocInfo>();

        // The element
        public ElementId ElementId { get; private set; }

        // A string representation of a RENNETOR instance name or ID
        public string InstanceID { get; private set; }

        // The name of the CAD object which will be shown in RENNETOR
        public string Name { get; set; }

        // A list of objects that represent Faces. These could be  
        // derived from Geometry.Face, or families that contain faces. 
        public List<Face> Faces { get; set; }

        // A list of edges. 
        protected List<Edge> Edges { get; set; }

        // The faces attached to the families and other stuff
        public Dictionary<Face, ElementId> FaceMaterials { get; set; }
        public List<ElementId> MateraialIds { get; set; }

        // The Family ElementType Name and Family Element Id
        public Tuple<ElementId, string> ElementType { get; set; }

        /// <summary>
        /// Set when any top-level geometry instance has non-empty symbol geometry.
        /// </summary>
        public bool IsSymbolGeoemtetry { get; set; }

        /// <summary>
        /// Filled only by UnionSymbolGeometry.
        /// </summary>
        public Solid UnionedSymbolGeometry { get; set; }

        public bool IsSimplified { get; set; }
        /// <summary>
        /// Assigns a new InstanceID on every call, even for an element already seen. When name is
        /// null the element's own Name is used.
        /// </summary>
        public ElementAssocInfo(Element element, string name = null)
        {
            UniqueId = element.UniqueId;
            KeyPrefix = UniqueId + ":";
            InstanceID = "AAA" + InstanceIdCounter++;
            this.ElementId = element.Id;
            if (name != null)
            {
                this.Name = name;
            }
            else
            {
                this.Name = element.Name;
            }

            this.Faces = new List<Face>();
            this.Edges = new List<Edge>();
            this.MateraialIds = new List<ElementId>();
            this.FaceMaterials = new Dictionary<Face, ElementId>();

            this.ElementType = null;
            string elementType = string.Empty;
            ElementId elementTypeId = ElementId.InvalidElementId;
            if (element is FamilyInstance)
            {
                // This is an Instance of a family.
                // Get the instance 
                FamilyInstance familyInstance = element as FamilyInstance;

                // We use the name of the Family name here to reference the symbol because the symbol geometry
                // is not always returned for this information
                elementType = string.Format("{0}: {1}", familyInstance.Symbol.FamilyName, element.Name);
                // For family instances the stored id is the instance's own id, not its type id.
                elementTypeId = element.Id;
            }
            else if (element is ImportInstance)
            {
                ImportInstance importInstance = element as ImportInstance;
                // Import instances take their type text from the family-and-type parameter; if it
                // is missing or blank, the type-id branch below applies.
                Parameter parameter = importInstance.get_Parameter(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM);
                if (parameter != null)
                {
                    string parameterName = parameter.AsValueString();
                    elementType = parameterName;
                }
            }

            // Reached when the branches above produced no text, which includes every element that
            // is neither a family instance nor an import instance.
            if (string.IsNullOrWhiteSpace(elementType))
            {
                if (element.GetTypeId() != ElementId.InvalidElementId)
                {
                    // Walls, floors and other objects with types 
                    // should return the typename via the Element type.
                    elementType = element.Document.GetElement(element.GetTypeId()).Name;

                    if (element is Wall)
                    {
                        Wall wallsymbol = element as Wall;
                       // Walls replace the plain type name with the wall type's family name
                       // followed by the wall's own name.
                       elementType = string.Format("{0}: {1}", wallsymbol.WallType.FamilyName, element.Name);
                    }

                    elementTypeId = element.GetTypeId();
                }
                else
                { 
                    // Some objects like freeforms don't return a type
                    elementType = element.Name;
                    elementTypeId = element.Id;
                }
            }

            // Add category to type
            if (element.Category != null)
            {
                // Worked example: an instance of family 'Desk' named 'Desk 60' in category
                // 'Furniture' gives 'Furniture: Desk: Desk 60', which is stored below as
                // 'Furniture:Desk:Desk60' once spaces are removed.
                elementType = string.Format("{0}: {1}", element.Category.Name, elementType);
            }

            this.ElementType = new Tuple<ElementId, string>(elementTypeId, elementType.Replace(" ", ""));

            if (options == null)
            {
                options = new Options()
                {
                    ComputeReferences = true,
                    DetailLevel = ViewDetailLevel.Medium
                };
            }

            // Uses the shared options, so faces come back with references that can be turned into
            // stable representations.
            GeometryElement instanceGeometryElement = element.get_Geometry(options);
            this.MateraialIds.AddRange(element.GetMaterialIds(false));
            this.NumberOfSolids = 0;

            // Loop through the solids in the element 
            // exploding out their faces and edges and 
            // optionally listing the distinct materials
            foreach (GeometryObject obj in instanceGeometryElement)
            {
                if (obj is Solid)
                {
                    Solid solid = obj as Solid;

                    if (solid != null)
                    {
                        // A solid is counted before MapSolid runs, so a solid with no faces raises
                        // the count but adds no body.
                        this.NumberOfSolids ++;
                        MapSolid(element, solid);
                    }
                }

                if (obj is GeometryInstance)
                {
                    // Explods an instance symbol
                    GeometryInstance geometryInstance = obj as GeometryInstance;

                    if (geometryInstance != null && geometryInstance.SymbolGeometry != null &&
                        geometryInstance.SymbolGeometry.Count() > 0)
                    {
                        this.IsSymbolGeoemtetry = true;
                        // Only instances whose symbol geometry has at least one object are walked;
                        // nested instances inside it are handled by recursion.
                        MapSymbolGeometry(element, geometryInstance);
                    }
                }
            }

            if (this.BodyAssocInfos.Count > 0 && this.BodyAssocInfos[0].FaceAssocInfos.Count > 0)
            {
                // Strips the first face's FaceId followed by ':SURFACE' out of its stable
                // representation, so 'a:0:INSTANCE:b:17:SURFACE' with FaceId 17 gives
                // 'a:0:INSTANCE:b:'. Without any face entry the UniqueId-based prefix set earlier
                // stays.
                this.KeyPrefix = this.BodyAssocInfos[0].FaceAssocInfos[0].StableRepresentation.Replace(BodyAssocInfos[0].FaceAssocInfos[0].FaceId + ":SURFACE", "");
            }
        }

        /// <summary>
        /// Handles mapping of the symbol geometry
        /// </summary>
        /// <param name="element">The element being mapped</param>
        /// <param name="geometryInstance">The symbol geometry</param>
        private void MapSymbolGeometry(Element element, GeometryInstance geometryInstance)
        {
            // Depth-first: a nested geometry instance is fully walked before the objects after it,
            // so solid order, and with it body order, follows this walk.
            foreach (GeometryObject obj in geometryInstance.SymbolGeometry)
            {
                GeometryInstance anotherGeometryInstance = obj as GeometryInstance;
                if (anotherGeometryInstance != null)
                {
                    MapSymbolGeometry(element, anotherGeometryInstance);
                }

                Solid solid = obj as Solid;
                if (solid != null)
                {
                    this.NumberOfSolids ++;
                    MapSolid(element, solid);
                }
            }
        }

        /// <summary>
        /// Maps the face representations and other related information
        /// </summary>
        /// <param name="element">The element being mapped</param>
        /// <param name="solid">The solid being mapped</param>
        private void MapSolid(Element element, Solid solid)
        {
            // Ignore zero faced objects which may not be solids 
            // but have no faces
            if (solid.Faces.Size == 0)
            {
                // NumberOfSolids was already raised by the caller, but no body or face is recorded
                // for this solid.
                return;
            }

            Dictionary<int, int> faceMappingDictionary = new Dictionary<int, int>();
            List<int> faceLabels = new List<int>();
            List<FaceAssocInfo> faceAssocInfos = new List<FaceAssocInfo>();

            // Gets the representation for the faces
            foreach (Face face in solid.Faces)
            {
                // Every face of the solid is recorded here, including faces without a reference.
                this.Faces.Add(face);

                ElementId materialEleId = face.MaterialElementId;
                if (materialEleId != ElementId.InvalidElementId)
                {
                    // Faces whose material id is invalid get no entry.
                    this.FaceMaterials.Add(face, materialEleId);
                }

                int mappedLabel = -1;
                int instanceFaceId = -1;
                int faceId = -1;

                string stableReference = string.Empty;
                if (face.Reference != null)
                {
                    Document document = element.Document;
                    // Stable representation from the element's own document; the patterns below
                    // parse the face id out of it.
                    stableReference = face.Reference.ConvertToStableRepresentation(document);

                    // Value Matching has cost. Do not try it if simple id match finds.
                    Match match = Regex.Match(stableReference, AssocHandling.ElementAssocInfo.faceInstanceRepresentationRegexMatcher);
                    if (!match.Success)
                    {
                        // If we have no instance match (for instance due to a solid or mass surface)
                        // Then use a more general fall back match.
                        match = Regex.Match(stableReference, AssocHandling.ElementAssocInfo.faceRepresentationRegexMatcher);
                    }

                    // If neither pattern matches, or the captured text is not an integer, faceId
                    // stays -1.
                    if (match.Groups["id"].Success)
                    {
                        int id = -1;
                        bool faceIdMatch = int.TryParse(match.Groups["id"].Value, out id);
                        if (faceIdMatch)
                        {
                            faceId = id;
                        }
                    }

                    mappedLabel = faceId;
                    // Each referenced face gets a fresh label from AssocHandler, independent of
                    // the parsed faceId.
                    mappedLabel = AssocHandler.GetNewFaceLabelValue();
                    faceLabels.Add(mappedLabel);
                    faceMappingDictionary.Add(mappedLabel, faceId);
                }

                // Faces without a reference are still added, with label -1, face id -1 and an
                // empty stable representation, keeping one entry per face.
                faceAssocInfos.Add(new FaceAssocInfo(mappedLabel, instanceFaceId, stableReference, faceId));
            }

            {
                // Now add the body
                string bodyAccessName = string.Empty;
                
                if (faceLabels.Count > 0)
                {
                    // Named after the smallest non-negative label among referenced faces, so
                    // labels 12, 13 and 14 give 'BodyMinFace$12'. If no face had a reference, the
                    // name stays empty.
                    bodyAccessName = "BodyMinFace$" + faceLabels.Where(l => l >= 0).Min();
                }

                // A body is added for every solid that has faces, even when its name is empty.
                this.BodyAssocInfos.Add(new BodyAssocInfo(bodyAccessName, faceAssocInfos));
            }
        }

        public bool HasFaces()
        {
            // True if any body has a face entry, counting entries for faces without references.
            return this.BodyAssocInfos.SelectMany(bai => bai.FaceAssocInfos).Any();
        }

        /// <summary>
        /// Recomputes each reference against the given document instead of reusing the strings
        /// stored in the face entries. Faces without a reference are left out.
        /// </summary>
        public Dictionary<Face, string> GetFaceRepresentations(Document document)
        {
            Dictionary<Face, string> repMapping = new Dictionary<Face, string>();
            foreach (Face face in this.Faces)
            {
                if (face.Reference != null)
                {
                    repMapping.Add(face, face.Reference.ConvertToStableRepresentation(document));
                }
            }

            return repMapping;
        }

        /// <summary>
        /// Same as GetFaceRepresentations, but over the Edges list; edges without a reference are
        /// left out.
        /// </summary>
        public Dictionary<Edge, string> GetEdgeRepresentations(Document document)
        {
            Dictionary<Edge, string> repMapping = new Dictionary<Edge, string>();
            foreach (Edge edge in this.Edges)
            {
                if (edge.Reference != null)
                {
                    repMapping.Add(edge, edge.Reference.ConvertToStableRepresentation(document));
                }
            }

            return repMapping;
        }

        /// <summary>
        /// Writes a header and the symbol names into a builder, then passes each solid of the
        /// symbol geometry to DebugUtils.PrintSolid together with that builder and the logger.
        /// </summary>
        public void PrintSymbolGeometry(Document document, ILogger logger)
        {
            Element element = document.GetElement(ElementId);
            GeometryElement instanceGeometryElement = element.get_Geometry(options);

            GeometryElement symbolGeometryElement = null;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("Solids in element {0} with UniqueId ={1}", element.Name, element.UniqueId));

            foreach (GeometryObject obj in instanceGeometryElement)
            {
                if (obj is GeometryInstance)
                {
                    // Explods an instance symbol
                    GeometryInstance geometryInstance = obj as GeometryInstance;

                    if (geometryInstance.Symbol != null)
                    {
                        sb.AppendLine(string.Format("geometryInstance.Symbol {0} with UniqueId ={1}", geometryInstance.Symbol.Name, geometryInstance.Symbol.UniqueId));
                    }

                    if (geometryInstance != null && geometryInstance.SymbolGeometry != null)
                    {
                        // When several geometry instances exist, the last one with symbol geometry
                        // wins.
                        symbolGeometryElement = geometryInstance.SymbolGeometry;
                    }
                }
            }

            if (symbolGeometryElement == null)
            {
                // Returns without calling PrintSolid if the element has no symbol geometry.
                return;
            }

            foreach (Solid solid in symbolGeometryElement.OfType<Solid>())
            {
                DebugUtils.PrintSolid(document, solid, sb, logger);
            }
        }

        /// <summary>
        /// Merges the solids of the element's symbol geometry into one solid stored in
        /// UnionedSymbolGeometry. With a fraction, solids whose volume is at most that fraction of
        /// the largest volume are left out. Example: volumes 10, 2 and 0.5 with fraction 0.1 give a
        /// threshold of 1, so 10 and 2 are unioned and 0.5 is skipped.
        /// </summary>
        public void UnionSymbolGeometry(Document document, double? solidVolumeFractionForInclude = null)
        {
            Element element = document.GetElement(ElementId);
            GeometryElement instanceGeometryElement = element.get_Geometry(options);

            GeometryElement symbolGeometryElement = null;
            foreach (GeometryObject obj in instanceGeometryElement)
            {
                if (obj is GeometryInstance)
                {
                    // Explods an instance symbol
                    GeometryInstance geometryInstance = obj as GeometryInstance;

                    if (geometryInstance != null && geometryInstance.SymbolGeometry != null)
                    {
                        // When several geometry instances exist, the last one with symbol geometry
                        // is used.
                        symbolGeometryElement = geometryInstance.SymbolGeometry;
                    }
                }
            }

            if (symbolGeometryElement == null)
            {
                // With no symbol geometry, UnionedSymbolGeometry keeps its earlier value.
                return;
            }

            Solid unionedsymbolGeometry = null;
            double? scaledSolidVolumeForInclude = null;
            int numSolids = 0;

            if (solidVolumeFractionForInclude.HasValue)
            {
                // We could optionally use a fraction of the biggest volume value to determine the factor.
                // Similar factors are often used for a singlve volume formally
                List<double> volumeValues = new List<double>();

                foreach (GeometryObject obj in symbolGeometryElement)
                {
                    Solid solid = obj as Solid;
                    if (solid == null)
                    {
                        continue;
                    }

                    volumeValues.Add(solid.Volume);
                    numSolids++;
                }

                // With no solids the maximum is 0, so the threshold is 0.
                double maxVolume = volumeValues.DefaultIfEmpty(0).Max();
                scaledSolidVolumeForInclude = maxVolume * solidVolumeFractionForInclude.Value;
            }
            else
            {
                // Step one, only count the number of solids. This can be done globally for better performance.
                foreach (GeometryObject obj in symbolGeometryElement)
                {
                    Solid solid = obj as Solid;
                    if (solid == null)
                    {
                        continue;
                    }

                    numSolids++;
                }
            }

            List<Solid> solids_With_Failed_UnionOperations = new List<Solid>();

            // Step two attampt to join up all solids if there are more than one.
            foreach (GeometryObject obj in symbolGeometryElement)
            {
                Solid solid = obj as Solid;
                if (solid == null)
                {
                    continue;
                }

                // A single solid is stored as it is, before the volume filter is applied.
                if (numSolids == 1)
                {
                    // If there is only one standalone solid we can immediately return this as the result
                    this.UnionedSymbolGeometry = solid;

                    return;
                }

                if (scaledSolidVolumeForInclude.HasValue && solid.Volume <= scaledSolidVolumeForInclude.Value)
                {
                    // If the current solid has a bad volume smaller than the upper bound of x percent, skip it because the resulting solid will bew too small. 
                    continue;
                }

                if (unionedsymbolGeometry == null)
                {
                    // Unions the first kept solid with itself to obtain a new solid, so the
                    // in-place unions below change this new solid and not the element's symbol
                    // geometry.
                    unionedsymbolGeometry = BooleanOperationsUtils.ExecuteBooleanOperation(solid, solid, BooleanOperationsType.Union);
                    continue;
                }

                try
                {
                    // Modifies the unionedsymbolGeometry in place. Only works sometimes
                    BooleanOperationsUtils.ExecuteBooleanOperationModifyingOriginalSolid(unionedsymbolGeometry, solid, BooleanOperationsType.Union);
                }
                catch (Exception)
                {
                    // Solids whose in-place union throws are retried after the loop with a union
                    // that returns a new solid.
                    solids_With_Failed_UnionOperations.Add(solid);
                }
            }

            foreach (Solid solidToAdd in solids_With_Failed_UnionOperations)
            {
                try
                {
                    // Try to union with the existing solid
                    Solid result = BooleanOperationsUtils.ExecuteBooleanOperation(unionedsymbolGeometry, solidToAdd, BooleanOperationsType.Union);

                    // A null or zero-volume result is discarded and the previous union is kept.
                    if (result != null && result.Volume != 0)
                    {
                        unionedsymbolGeometry = result;
                    }
                }
                catch (Exception)
                {
                    // The solid cannot be united and is left out
                }
            }

            // If every solid was filtered out, the earlier UnionedSymbolGeometry is kept.
            if (unionedsymbolGeometry != null)
            {
                this.UnionedSymbolGeometry = unionedsymbolGeometry;
            }
        }

        /// <summary>
        /// Appends only the face mapping; the header lines from AddAssocMappingHeader are not
        /// written here.
        /// </summary>
        public void AddAssocMapping(AssocOutputInfo assocOutputInfo)
        {
            AddFaceAssocMapping(assocOutputInfo.AssociativityMapping);
        }

        /// <summary>
        /// Writes a fixed transform line, then this element's InstanceID and Name.
        /// </summary>
        protected void AddAssocMappingHeader(StringBuilder sb)
        {
            sb.AppendLine("Transform: None");
            sb.AppendLine("InstanceID: " + this.InstanceID);
            sb.AppendLine("InstanceName: " + this.Name);
        }

        /// <summary>
        /// Writes the key prefix, then one line per face across all bodies in body order, giving
        /// new label, old label and parsed face id, for example 'FaceId: 12, 5, 17'.
        /// </summary>
        protected void AddFaceAssocMapping(StringBuilder sb)
        {
            sb.AppendLine("KeyPrefix: " + KeyPrefix);
            foreach (BodyAssocInfo bai in this.BodyAssocInfos)
            {
                foreach (FaceAssocInfo fai in bai.FaceAssocInfos)
                {
                    sb.AppendLine(string.Format("FaceId: {0}, {1}, {2}", fai.RennetorLabel, fai.OldRennetorLabe, fai.FaceId));
                }
            }
        }

        /// <summary>
        /// Reads XML in the ToXml layout under an Elements node and picks every ElementAssocInfo
        /// whose UniqueId equals this one. For each stored Face it finds the first current face
        /// with the same stable representation and copies the stored label into OldRennetorLabe.
        /// Current faces with no match keep their old label value. A stored face with an empty
        /// representation can match the first current face that also has an empty one.
        /// </summary>
        public void UpdateOldLabels(XDocument xmlAssocInformation)
        {
            if (xmlAssocInformation == null || this.BodyAssocInfos == null || this.BodyAssocInfos.Count() == 0)
            {
                return;
            }

            IEnumerable<XElement> elements = xmlAssocInformation.Descendants("Elements").FirstOrDefault().Descendants("ElementAssocInfo");
            if (elements.Count() > 0)
            {
                IEnumerable<XElement> filteredSamePhysicsElementElements = elements.Where(e => e.Descendants("UniqueId").FirstOrDefault().Value == this.UniqueId);
                if (filteredSamePhysicsElementElements.Count() > 0)
                {
                    List<XElement> oldFaces = filteredSamePhysicsElementElements.Descendants("Face").ToList();
                    IEnumerable<FaceAssocInfo> newFacesOfSamePhysicsElement = this.BodyAssocInfos.Select(bai => bai.FaceAssocInfos).MergeEnumerables();
                    foreach (XElement oldFace in oldFaces)
                    {
                        FaceAssocInfo foundFai = newFacesOfSamePhysicsElement.Where(fai => fai.StableRepresentation == oldFace.Element("StableRepresentation").Value).FirstOrDefault();
                        if (foundFai != null)
                        {
                            // int.Parse throws if the stored label text is not an integer.
                            foundFai.OldRennetorLabe = int.Parse(oldFace.Element("RennetorLabel").Value);
                        }
                    }
                }
            }
        }

        public override string ToString()
        {
            // The face count comes from the body entries, while the hash lines below come from the
            // Faces list.
            string result = string.Format("ElementAssocInfo: Name:{0}, ElementId:{1}, NumberOfFaces:{2}", this.Name, this.ElementId, this.BodyAssocInfos.SelectMany(bai => bai.FaceAssocInfos).Count());
            if (this.HasFaces())
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < this.Faces.Count; i++)
                {
                    sb.AppendLine(string.Format("Face {0} has hash code {1}", i + 1, this.Faces[i].GetHashCode()));
                }

                result = result + sb;
            }

            return result;
        }

        /// <summary>
        /// Produces an ElementAssocInfo element with a Name attribute, UniqueId, KeyPrefix and one
        /// Body per body entry. Each Body holds BodyId and one Face per face entry with the new
        /// label, the old label and the stable representation; the parsed face id is not written.
        /// UpdateOldLabels reads this layout back.
        /// </summary>
        public XElement ToXml()
        {
            XElement xmlAssocInfo = new XElement("ElementAssocInfo", new XAttribute("Name", this.Name), new XElement("UniqueId", UniqueId), new XElement("KeyPrefix", KeyPrefix));

            foreach (BodyAssocInfo bai in this.BodyAssocInfos)
            {
                string bodyName = bai.BodyName;
                XElement bodyElement = new XElement("Body",
                                                         new XElement("BodyId", bodyName),
                                                         new XElement("Faces"));
                XElement facesXmlRoot = bodyElement.Descendants("Faces").FirstOrDefault();
                foreach (FaceAssocInfo fai in bai.FaceAssocInfos)
                {
                    facesXmlRoot.Add(new XElement("Face",
                        new XElement("RennetorLabel", fai.RennetorLabel),
                        new XElement("OldRennetorLabel", fai.OldRennetorLabe),
                        new XElement("StableRepresentation", fai.StableRepresentation)));
                }
                xmlAssocInfo.Add(bodyElement);
            }

            return xmlAssocInfo;
        }
    }
}
