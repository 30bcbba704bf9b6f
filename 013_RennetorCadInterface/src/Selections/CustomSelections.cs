/*
 * Builds a text record for each named selection in a document, keeping only the parts that touch
 * one given body. GetCustomSelection refreshes the shared DocumentDictionary and writes a header
 * for each selection name. It then reads the Inventor type of the first entity late-bound and
 * passes both builders to one helper per kind: feature, face, edge, vertex, body or component.
 * Each helper appends the matching transient keys or a SelectionLevel/BodySel block. When nothing
 * matched, the helper clears the record so the caller drops it. GetBodyMin supplies the body tag,
 * taken from the smallest vertex, edge or face id in the entity string.
 */
using System;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Rennetor.CadInterface.Selections
{
    /// <summary>
    /// Every member is static, and all state passes through the builders and the DocumentDictionary
    /// given as arguments.
    /// </summary>
    internal class CustomSelections
    {
        /// <summary>
        /// Returns one block per selection name under documentName whose entities touch the body,
        /// joined in the inner dictionary's key order. A non-null surfaceBodyProxy means the body
        /// is reached through an assembly. The face, edge and vertex helpers then compare against
        /// the proxy; otherwise they compare against surfaceBody. An empty dictionary, or one
        /// without documentName, returns an empty builder.
        /// </summary>
        public static StringBuilder GetCustomSelection(Inventor.Document document, Inventor.SurfaceBody surfaceBody,
            Inventor.SurfaceBodyProxy surfaceBodyProxy, string instanceName, int bodyNumber, string entityString,
            Associativity.GeomEntityDictionary bodyObj, DocumentDictionary documentDictionary, string documentName)
        {
            // bodyMin depends only on entityString, so it has the same value for every selection
            // in the loop.
            var bodyMin = "";
            var finalSelection = new StringBuilder();
            // selectionStrBuildr collects one record. featureStrBuildr collects the keys or body
            // block a helper finds before that is appended to the record.
            var selectionStrBuildr = new StringBuilder();
            var featureStrBuildr = new StringBuilder();

            // Update the body dictionary to contain the correct keys and entities
            Utils.UpdateDocumentDictionary(document, documentDictionary, documentName);

            // With no documents at all, or none under documentName, the loop is skipped and the
            // result stays empty.
            if (documentDictionary.Count != 0)
            {
                if (documentDictionary.ContainsKey(documentName))
                {
                    // For each selection that has been made in the current document, BodyId or FaceSel or EdgeSel or
                    // VertexSel and all the PartFeatures for one document.
                    foreach (var selectionName in documentDictionary[documentName].Keys)
                    {
                        // Fresh builders for each selection, so text from the previous selection,
                        // whether partial or cleared, cannot carry into the next record.
                        selectionStrBuildr = new StringBuilder();
                        featureStrBuildr = new StringBuilder();

                        // Start building the new selection data string
                        selectionStrBuildr.Append("SelectionId: ");
                        // SelectionId joins the selection name and the document's display name
                        // with a dot: selection Sel1 in document D gives SelectionId: Sel1.D.
                        selectionStrBuildr.Append(selectionName);
                        selectionStrBuildr.Append('.');
                        selectionStrBuildr.Append(document.DisplayName);
                        selectionStrBuildr.Append(Environment.NewLine);
                        selectionStrBuildr.Append("SelectionName: ");
                        selectionStrBuildr.Append(selectionName);
                        selectionStrBuildr.Append(Environment.NewLine);
                        selectionStrBuildr.Append("InstanceIDSel: ");
                        // AAA is a prefix for the entity name which prevents RENNETOR from renaming it on update
                        selectionStrBuildr.Append("AAA");
                        // With bodyNumber 3 this line reads InstanceIDSel: AAA3.
                        selectionStrBuildr.Append(bodyNumber);
                        selectionStrBuildr.Append(Environment.NewLine);

                        // Only the first entity decides which helper runs, and each selection must
                        // hold at least one entity. The feature, face, edge and vertex helpers
                        // cast every entity in the list to the first entity's kind, so all entries
                        // of one selection must be of that kind.
                        var comObj = documentDictionary[documentName][selectionName][0].entity;
                        // The Type property is read through reflection on the COM object, so any
                        // Inventor object can be classified without first casting it to its
                        // interface.
                        var objectType = (Inventor.ObjectTypeEnum)comObj.GetType().InvokeMember("Type",
                            BindingFlags.GetProperty, null, comObj, null);
                        // GetBodyMin yields a tag such as BodyMinFace$7. It serves as the BodyId
                        // or BodySel value in every helper.
                        bodyMin = GetBodyMin(entityString).ToString();

                        // Feature Operation Dialoge
                        if (comObj is Inventor.PartFeature)
                        {
                            // featureStrBuildr is returned by ref so that we can check if the surface body has been found in the feature
                            // and do not append anything in this case
                            featureStrBuildr = FeatureObject(surfaceBody, surfaceBodyProxy, documentDictionary, documentName, bodyMin,
                                selectionStrBuildr,
                                featureStrBuildr, selectionName);
                        }

                        else
                        {
                            // selection of single objects
                            switch (objectType)
                            {
                                // The plain and proxy variants of each kind share one helper,
                                // which decides how to compare by whether surfaceBodyProxy is
                                // null.
                                case Inventor.ObjectTypeEnum.kFaceObject:
                                case Inventor.ObjectTypeEnum.kFaceProxyObject:
                                    FaceObject(surfaceBody, surfaceBodyProxy, documentDictionary, documentName, bodyMin, selectionStrBuildr,
                                        featureStrBuildr, selectionName, document);
                                    break;
                                case Inventor.ObjectTypeEnum.kEdgeObject:
                                case Inventor.ObjectTypeEnum.kEdgeProxyObject:
                                    EdgeObject(surfaceBody, surfaceBodyProxy, documentDictionary, documentName, bodyMin, selectionStrBuildr,
                                        featureStrBuildr, selectionName, document);
                                    break;
                                case Inventor.ObjectTypeEnum.kVertexObject:
                                case Inventor.ObjectTypeEnum.kVertexProxyObject:
                                    VertexObject(surfaceBody, surfaceBodyProxy, documentDictionary, documentName, bodyMin, selectionStrBuildr,
                                        featureStrBuildr, selectionName, document);
                                    break;
                                // A component definition selection is not matched against the
                                // body. It always yields a record with BodySel and no
                                // SelectionLevel line, e.g. BodySel: BodyMinFace$7.
                                case Inventor.ObjectTypeEnum.kPartComponentDefinitionObject:
                                case Inventor.ObjectTypeEnum.kAssemblyComponentDefinitionObject:
                                    selectionStrBuildr.Append("BodySel: ");
                                    selectionStrBuildr.Append(bodyMin);
                                    break;
                                case Inventor.ObjectTypeEnum.kSurfaceBodyObject:
                                case Inventor.ObjectTypeEnum.kSurfaceBodyProxyObject:
                                    BodyObject(surfaceBody, surfaceBodyProxy, documentDictionary, documentName, bodyMin, selectionStrBuildr,
                                        featureStrBuildr, selectionName);
                                    break;
                                // Occurrences and occurrence patterns are compared only with
                                // surfaceBodyProxy, so they can match only when a proxy was passed
                                // in.
                                case Inventor.ObjectTypeEnum.kComponentOccurrenceObject:
                                case Inventor.ObjectTypeEnum.kComponentOccurrenceProxyObject:
                                case Inventor.ObjectTypeEnum.kOccurrencePatternElementObject:
                                case Inventor.ObjectTypeEnum.kOccurrencePatternElementProxyObject:
                                case Inventor.ObjectTypeEnum.kRectangularOccurrencePatternObject:
                                case Inventor.ObjectTypeEnum.kRectangularOccurrencePatternProxyObject:
                                    ProcessComponentSelection(surfaceBodyProxy, documentDictionary, documentName, bodyMin, selectionStrBuildr,
                                        featureStrBuildr, selectionName);
                                    break;
                            }
                        }

                        // A helper clears the builder to drop a selection that misses this body. A
                        // type listed in no case keeps its header lines and is still emitted.
                        if (selectionStrBuildr.Length != 0)
                        {
                            // The added newline ends the last line of the block, so the next
                            // selection's SelectionId starts on its own line.
                            selectionStrBuildr.Append(Environment.NewLine);
                            finalSelection.Append(selectionStrBuildr);
                        }
                    }
                }
            }

            return finalSelection;
        }

        /// <summary>
        /// Unlike the other helpers, this one types and dispatches every entity of the selection on
        /// its own, so one selection may mix occurrences, pattern elements and rectangular
        /// patterns. Each matching entity appends its own SelectionLevel/BodySel block to
        /// selectionStrBuildr. The record survives if any one of the three flags is set.
        /// </summary>
        private static void ProcessComponentSelection(Inventor.SurfaceBodyProxy surfaceBodyProxy, DocumentDictionary documentDictionary,
            string documentName, string bodyMin, StringBuilder selectionStrBuildr, StringBuilder featureStrBuildr,
            string selectionName)
        {
            // bool indicating if exactly one ComponentObjectProxy was added to the selection data
            bool tmpComObj = false;
            // bool indicating if exactly one RectangularOccurrencePattern was added to the selection data
            bool tmpRectangularPattern = false;
            // bool indicating if exactly one OccurrencePatternElement was added to the selection data
            bool tmpOccurrencePattern = false;

            foreach (var selectionEntityObject in documentDictionary[documentName][selectionName])
            {
                // Cleared for each entity because each helper appends the whole of
                // featureStrBuildr to selectionStrBuildr; without this, an earlier entity's block
                // would be appended a second time.
                featureStrBuildr.Clear();
                var objectType =
                    (Inventor.ObjectTypeEnum)selectionEntityObject.entity.GetType().InvokeMember("Type",
                        BindingFlags.GetProperty, null, selectionEntityObject.entity, null);
                // Entities outside these three groups are skipped and leave the flags unchanged.
                switch (objectType)
                {
                    case Inventor.ObjectTypeEnum.kComponentOccurrenceObject:
                    case Inventor.ObjectTypeEnum.kComponentOccurrenceProxyObject:
                        if (ComponentObject(surfaceBodyProxy, bodyMin, selectionStrBuildr, featureStrBuildr,
                            selectionEntityObject))
                            tmpComObj = true;
                        break;
                    case Inventor.ObjectTypeEnum.kRectangularOccurrencePatternObject:
                    case Inventor.ObjectTypeEnum.kRectangularOccurrencePatternProxyObject:
                        if (RectangularOccurrencePatternObject(surfaceBodyProxy, bodyMin, selectionStrBuildr, featureStrBuildr,
                            selectionEntityObject))
                            tmpRectangularPattern = true;
                        break;
                    case Inventor.ObjectTypeEnum.kOccurrencePatternElementObject:
                    case Inventor.ObjectTypeEnum.kOccurrencePatternElementProxyObject:
                        if (OccurrencePatternElementObject(surfaceBodyProxy, bodyMin, selectionStrBuildr, featureStrBuildr,
                            selectionEntityObject))
                            tmpOccurrencePattern = true;
                        break;
                }
            }

            // If no ComponentObject, RectangularOccurrencePattern or OccurrencePatternElement has been added to the
            // selectionStrBuildr string, we empty it because no valid selection has been made
            if (!tmpComObj && !tmpRectangularPattern && !tmpOccurrencePattern)
                selectionStrBuildr.Clear();
        }

        /// <summary>
        /// Handles a feature selection in two ways. If a feature has exactly one body and that body
        /// is surfaceBody or surfaceBodyProxy, the transient keys of all the feature's faces go
        /// after FaceSel. If a feature has several bodies, a SelectionLevel/BodySel block is
        /// written instead when one of them is surfaceBody. If nothing matched, the record is
        /// cleared so the caller drops it.
        /// </summary>
        private static StringBuilder FeatureObject(Inventor.SurfaceBody surfaceBody, Inventor.SurfaceBodyProxy surfaceBodyProxy,
            DocumentDictionary documentDictionary, string documentName, string bodyMin, StringBuilder selectionStrBuildr,
            StringBuilder featureStrBuildr, string selectionName)
        {
            // The FaceSel label is written before any match is known; the clear at the end removes
            // it together with the header when nothing matches.
            selectionStrBuildr.Append("BodyId: ");
            selectionStrBuildr.Append(bodyMin);
            selectionStrBuildr.Append(Environment.NewLine);
            selectionStrBuildr.Append("FaceSel: ");
            foreach (var selectionEntityObject in documentDictionary[documentName][selectionName])
            {
                // The Count check leaves exactly one body in the collection; Inventor collections
                // start at index 1, so SurfaceBodies[1] is that body.
                if ((((Inventor.PartFeature)selectionEntityObject.entity).SurfaceBodies.Count) == 1)
                {
                    // The feature at index: 0 is the parent of the surface bodies within the feature
                    if (((Inventor.PartFeature)selectionEntityObject.entity).SurfaceBodies[1] == surfaceBody ||
                        (surfaceBodyProxy != null &&
                         (((Inventor.PartFeature)selectionEntityObject.entity).SurfaceBodies[1] as Inventor.SurfaceBodyProxy) ==
                         surfaceBodyProxy))
                        foreach (Inventor.Face face in ((Inventor.PartFeature)selectionEntityObject.entity).Faces)
                            featureStrBuildr.Append(face.TransientKey + " ");
                }
                else
                {
                    // Features with several bodies are compared only against surfaceBody, not
                    // against the proxy, and they record the body itself rather than its faces.
                    foreach (Inventor.SurfaceBody srfBdy in ((Inventor.PartFeature)selectionEntityObject.entity).SurfaceBodies)
                        if (srfBdy == surfaceBody)
                        {
                            // Each match replaces what the builder held, including face keys from
                            // earlier features in the same selection. At most one block remains,
                            // from the last matching body.
                            featureStrBuildr.Clear();
                            // A solid body is level 3, any other body level 2.
                            if (surfaceBody.IsSolid)
                            {
                                featureStrBuildr.Append("SelectionLevel: 3");
                            }
                            else
                            {
                                featureStrBuildr.Append("SelectionLevel: 2");
                            }
                            featureStrBuildr.Append(Environment.NewLine);
                            featureStrBuildr.Append("BodySel: ");
                            featureStrBuildr.Append(bodyMin);
                        }
                }
            }

            // An empty builder means no feature in this selection involved the body.
            if (featureStrBuildr.Length != 0)
                selectionStrBuildr.Append(featureStrBuildr);
            else
                selectionStrBuildr.Clear();

            // The caller receives the same instance it passed in, now holding this selection's
            // keys or block.
            return featureStrBuildr;
        }

        /// <summary>
        /// Writes the transient key of each selected face that lies on the body, separated by
        /// spaces after FaceSel. Faces with keys 12 and 15 give FaceSel: 12 15 with a trailing
        /// space. When a proxy is given, only faces on that proxy count; otherwise only faces on
        /// surfaceBody count.
        /// </summary>
        private static void FaceObject(Inventor.SurfaceBody surfaceBody, Inventor.SurfaceBodyProxy surfaceBodyProxy, DocumentDictionary documentDictionary,
            string documentName, string bodyMin, StringBuilder selectionStrBuildr, StringBuilder featureStrBuildr,
            string selectionName, Inventor.Document document)
        {
            selectionStrBuildr.Append("BodyId: ");
            selectionStrBuildr.Append(bodyMin);
            selectionStrBuildr.Append(Environment.NewLine);
            selectionStrBuildr.Append("FaceSel: ");
            foreach (var selectionEntityObject in documentDictionary[documentName][selectionName])
            {
                // The two branches exclude each other by the null test, so a face is matched
                // against the proxy or against the part-level body, never both.
                if ((surfaceBodyProxy != null) &&
                    (surfaceBodyProxy == ((Inventor.Face)selectionEntityObject.entity).SurfaceBody))
                {
                    featureStrBuildr.Append(((Inventor.Face)selectionEntityObject.entity).TransientKey + " ");
                }
                else if ((surfaceBodyProxy == null) &&
                    (surfaceBody == ((Inventor.Face)selectionEntityObject.entity).SurfaceBody))
                {
                    featureStrBuildr.Append(((Inventor.Face)selectionEntityObject.entity).TransientKey + " ");
                }
            }

            // Clearing here is how the caller learns that the selection missed the body; the
            // header lines are removed with it.
            if (featureStrBuildr.Length == 0)
            {
                selectionStrBuildr.Clear();
            }
            else
            {
                selectionStrBuildr.Append(featureStrBuildr);
            }
        }

        /// <summary>
        /// Same pattern as FaceObject, for edges listed after EdgeSel. An edge is assigned to the
        /// body of its first adjacent face, and that body is compared against the proxy or
        /// surfaceBody.
        /// </summary>
        private static void EdgeObject(Inventor.SurfaceBody surfaceBody, Inventor.SurfaceBodyProxy surfaceBodyProxy, DocumentDictionary documentDictionary,
            string documentName, string bodyMin, StringBuilder selectionStrBuildr, StringBuilder featureStrBuildr,
            string selectionName, Inventor.Document document)
        {
            selectionStrBuildr.Append("BodyId: ");
            selectionStrBuildr.Append(bodyMin);
            selectionStrBuildr.Append(Environment.NewLine);
            selectionStrBuildr.Append("EdgeSel: ");
            foreach (var selectionEntityObject in documentDictionary[documentName][selectionName])
            {
                // Faces[1] is the first adjacent face in Inventor's 1-based collection.
                var inventorFace = ((Inventor.Edge)selectionEntityObject.entity).Faces[1];

                if ((surfaceBodyProxy != null) &&
                    (surfaceBodyProxy == inventorFace.SurfaceBody))
                {
                    featureStrBuildr.Append(((Inventor.Edge)selectionEntityObject.entity).TransientKey + " ");
                }
                else if ((surfaceBodyProxy == null) &&
                    (surfaceBody == inventorFace.SurfaceBody))
                {
                    featureStrBuildr.Append(((Inventor.Edge)selectionEntityObject.entity).TransientKey + " ");
                }
            }

            if (featureStrBuildr.Length == 0)
            {
                selectionStrBuildr.Clear();
            }
            else
            {
                selectionStrBuildr.Append(featureStrBuildr);
            }
        }

        /// <summary>
        /// Same pattern as EdgeObject, for vertices listed after VertexSel, again using the body of
        /// the first adjacent face.
        /// </summary>
        private static void VertexObject(Inventor.SurfaceBody surfaceBody, Inventor.SurfaceBodyProxy surfaceBodyProxy, DocumentDictionary documentDictionary,
            string documentName, string bodyMin, StringBuilder selectionStrBuildr, StringBuilder featureStrBuildr,
            string selectionName, Inventor.Document document)
        {
            selectionStrBuildr.Append("BodyId: ");
            selectionStrBuildr.Append(bodyMin);
            selectionStrBuildr.Append(Environment.NewLine);
            selectionStrBuildr.Append("VertexSel: ");
            foreach (var selectionEntityObject in documentDictionary[documentName][selectionName])
            {
                Inventor.Face inventorFace = ((Inventor.Vertex)selectionEntityObject.entity).Faces[1];

                if ((surfaceBodyProxy != null) &&
                    (surfaceBodyProxy == inventorFace.SurfaceBody))
                {
                    featureStrBuildr.Append(((Inventor.Vertex)selectionEntityObject.entity).TransientKey + " ");
                }
                else if ((surfaceBodyProxy == null) &&
                    (surfaceBody == inventorFace.SurfaceBody))
                {
                    featureStrBuildr.Append(((Inventor.Vertex)selectionEntityObject.entity).TransientKey + " ");
                }
            }

            if (featureStrBuildr.Length == 0)
            {
                selectionStrBuildr.Clear();
            }
            else
            {
                selectionStrBuildr.Append(featureStrBuildr);
            }
        }

        /// <summary>
        /// Returns true when surfaceBodyProxy lies in the selected occurrence. An occurrence that
        /// has sub-occurrences is searched only through them, recursively. An occurrence without
        /// sub-occurrences compares its own SurfaceBodies. Proxy and plain occurrences follow the
        /// same logic with different casts. Each match appends a SelectionLevel/BodySel block to
        /// featureStrBuildr, which is then appended to selectionStrBuildr when not empty.
        /// </summary>
        private static bool ComponentObject(Inventor.SurfaceBodyProxy surfaceBodyProxy, string bodyMin, StringBuilder selectionStrBuildr,
            StringBuilder featureStrBuildr, SelectionEntityObject selectionEntityObject)
        {
            Inventor.SurfaceBodies srfBdies;
            // Set by a direct match here or by any recursive call that found one.
            bool hasSelectedMagicSrfBdy = false;

            // Check if selectionEntityObject.entity is a ComponentOccurrenceProxy and if it has any
            // subComponentOccurrence, if yes go recursive, else simply check if are either the surface body proxy or the
            // surface body passed to this method
            if (selectionEntityObject.entity is Inventor.ComponentOccurrenceProxy)
            {
                // An occurrence with children never checks its own SurfaceBodies; only the
                // occurrences at the bottom of the tree are compared.
                if (((Inventor.ComponentOccurrenceProxy)selectionEntityObject.entity).SubOccurrences.Count != 0)
                {
                    foreach (Inventor.ComponentOccurrenceProxy subOccurrence in
                        ((Inventor.ComponentOccurrenceProxy)selectionEntityObject.entity).SubOccurrences)
                    {
                        // The sub-occurrence's match is added to featureStrBuildr, which this call appends once
                        if (ComponentObject(surfaceBodyProxy, bodyMin, new StringBuilder(), featureStrBuildr,
                            new SelectionEntityObject() { entity = subOccurrence }))
                            hasSelectedMagicSrfBdy = true;
                    }

                }
                else
                {
                    // The foreach casts each body to SurfaceBodyProxy, and a match needs the very
                    // object passed in as surfaceBodyProxy, compared by reference.
                    srfBdies = ((Inventor.ComponentOccurrence)selectionEntityObject.entity).SurfaceBodies;
                    foreach (Inventor.SurfaceBodyProxy srfBdyProxy in srfBdies)
                        if (srfBdyProxy == surfaceBodyProxy)
                        {
                            ComponentObjectSelectionString(bodyMin, featureStrBuildr, srfBdyProxy);
                            hasSelectedMagicSrfBdy = true;
                        }
                }
            }

            else if (((Inventor.ComponentOccurrence)selectionEntityObject.entity).SubOccurrences.Count != 0)
            {
                // A plain occurrence with children uses the same recursion as the proxy branch,
                // with the children typed as ComponentOccurrence.
                foreach (Inventor.ComponentOccurrence subOccurrence in
                    ((Inventor.ComponentOccurrence)selectionEntityObject.entity).SubOccurrences)
                {
                    if (ComponentObject(surfaceBodyProxy, bodyMin, new StringBuilder(), featureStrBuildr,
                        new SelectionEntityObject() { entity = subOccurrence }))
                        hasSelectedMagicSrfBdy = true;
                }
            }
            else
            {
                srfBdies = ((Inventor.ComponentOccurrence)selectionEntityObject.entity).SurfaceBodies;
                foreach (Inventor.SurfaceBodyProxy srfBdyProxy in srfBdies)
                    if (srfBdyProxy == surfaceBodyProxy)
                    {
                        ComponentObjectSelectionString(bodyMin, featureStrBuildr, srfBdyProxy);
                        hasSelectedMagicSrfBdy = true;
                    }
            }

            // At the top level this writes the gathered blocks into the record.
            if (featureStrBuildr.Length != 0)
                selectionStrBuildr.Append(featureStrBuildr);

            return hasSelectedMagicSrfBdy;
        }

        /// <summary>
        /// Matches when surfaceBodyProxy belongs to an occurrence in any element of a rectangular
        /// pattern, appending one block per match. Each occurrence's SurfaceBodies are compared
        /// directly, without the sub-occurrence recursion ComponentObject uses. A pattern with no
        /// elements, or an entity of another type, returns false.
        /// </summary>
        private static bool RectangularOccurrencePatternObject(Inventor.SurfaceBodyProxy surfaceBodyProxy, string bodyMin,
            StringBuilder selectionStrBuildr, StringBuilder featureStrBuildr, SelectionEntityObject selectionEntityObject)
        {
            Inventor.SurfaceBodies srfBdies;
            bool hasSelectedMagicSrfBdyObjects = false;
            // The type test comes first, so the cast to RectangularOccurrencePattern only runs on
            // a pattern.
            if ((selectionEntityObject.entity is Inventor.RectangularOccurrencePattern) &&
                (((Inventor.RectangularOccurrencePattern)selectionEntityObject.entity).OccurrencePatternElements.Count != 0))
            {
                foreach (Inventor.OccurrencePatternElement occurrencePatternElement in
                    ((Inventor.RectangularOccurrencePattern)selectionEntityObject.entity).OccurrencePatternElements)
                {
                    foreach (Inventor.ComponentOccurrence occurrence in occurrencePatternElement.Occurrences)
                    {
                        srfBdies = occurrence.SurfaceBodies;
                        foreach (Inventor.SurfaceBodyProxy srfBdyProxy in srfBdies)
                            if (srfBdyProxy == surfaceBodyProxy)
                            {
                                ComponentObjectSelectionString(bodyMin, featureStrBuildr, srfBdyProxy);
                                hasSelectedMagicSrfBdyObjects = true;
                            }
                    }
                }
            }

            if (featureStrBuildr.Length != 0)
                selectionStrBuildr.Append(featureStrBuildr);

            return hasSelectedMagicSrfBdyObjects;
        }

        /// <summary>
        /// The same check as RectangularOccurrencePatternObject for a single pattern element: each
        /// occurrence in the element has its bodies compared with surfaceBodyProxy.
        /// </summary>
        private static bool OccurrencePatternElementObject(Inventor.SurfaceBodyProxy surfaceBodyProxy, string bodyMin, StringBuilder selectionStrBuildr,
            StringBuilder featureStrBuildr, SelectionEntityObject selectionEntityObject)
        {
            Inventor.SurfaceBodies srfBdies;
            bool hasSelectedMagicSrfBdyObjects = false;
            if (selectionEntityObject.entity is Inventor.OccurrencePatternElement)
            {
                foreach (Inventor.ComponentOccurrence occurrence in
                    ((Inventor.OccurrencePatternElement)selectionEntityObject.entity).Occurrences)
                {
                    srfBdies = occurrence.SurfaceBodies;
                    foreach (Inventor.SurfaceBodyProxy srfBdyProxy in srfBdies)
                        if (srfBdyProxy == surfaceBodyProxy)
                        {
                            ComponentObjectSelectionString(bodyMin, featureStrBuildr, srfBdyProxy);
                            hasSelectedMagicSrfBdyObjects = true;
                        }
                }
            }

            if (featureStrBuildr.Length != 0)
                selectionStrBuildr.Append(featureStrBuildr);

            return hasSelectedMagicSrfBdyObjects;
        }

        /// <summary>
        /// Writes the two-line body block shared by the component helpers. A solid proxy with
        /// bodyMin BodyMinFace$7 gives SelectionLevel: 3, a newline, then BodySel: BodyMinFace$7,
        /// with no trailing newline.
        /// </summary>
        private static void ComponentObjectSelectionString(string bodyMin, StringBuilder featureStrBuildr, Inventor.SurfaceBodyProxy srfBdy)
        {
            if (srfBdy.IsSolid)
            {
                featureStrBuildr.Append("SelectionLevel: 3");
            }
            else
            {
                featureStrBuildr.Append("SelectionLevel: 2");
            }
            featureStrBuildr.Append(Environment.NewLine);
            featureStrBuildr.Append("BodySel: ");
            featureStrBuildr.Append(bodyMin);
        }

        /// <summary>
        /// Handles a body selection. A proxy entity can match only surfaceBodyProxy; any other
        /// entity is cast to SurfaceBody and can match only surfaceBody. Each match appends its own
        /// SelectionLevel/BodySel block, and with no match the record is cleared.
        /// </summary>
        private static void BodyObject(Inventor.SurfaceBody surfaceBody, Inventor.SurfaceBodyProxy surfaceBodyProxy, DocumentDictionary documentDictionary,
            string documentName, string bodyMin, StringBuilder selectionStrBuildr, StringBuilder featureStrBuildr,
            string selectionName)
        {
            foreach (var selectionEntityObject in documentDictionary[documentName][selectionName])
            {
                // selectionEntityObject.entity instanceof SurfaceBodyProxy at documentDictionary.Add(documentName, selectionName,
                // surfaceBodyProxy) so we have to check if the magic surface body equals surface body proxy
                if (selectionEntityObject.entity is Inventor.SurfaceBodyProxy)
                {
                    if ((Inventor.SurfaceBodyProxy)selectionEntityObject.entity == surfaceBodyProxy)
                    {
                        if (((Inventor.SurfaceBodyProxy)selectionEntityObject.entity).IsSolid)
                        {
                            featureStrBuildr.Append("SelectionLevel: 3");
                        }
                        else
                        {
                            featureStrBuildr.Append("SelectionLevel: 2");
                        }
                        featureStrBuildr.Append(Environment.NewLine);
                        featureStrBuildr.Append("BodySel: ");
                        featureStrBuildr.Append(bodyMin);
                    }
                }
                else if ((Inventor.SurfaceBody)selectionEntityObject.entity == surfaceBody)
                {
                    if (((Inventor.SurfaceBody)selectionEntityObject.entity).IsSolid)
                    {
                        featureStrBuildr.Append("SelectionLevel: 3");
                    }
                    else
                    {
                        featureStrBuildr.Append("SelectionLevel: 2");
                    }
                    featureStrBuildr.Append(Environment.NewLine);
                    featureStrBuildr.Append("BodySel: ");
                    featureStrBuildr.Append(bodyMin);
                }
            }

            // An empty builder means none of the listed bodies is the one being exported.
            if (featureStrBuildr.Length != 0)
            {
                selectionStrBuildr.Append(featureStrBuildr);
            }
            else
            {
                selectionStrBuildr.Clear();
            }
        }

        /// <summary>
        /// Returns a tag naming the smallest id of one entity kind in entityString. It tries
        /// vertices, then edges, then faces, and stops at the first kind present. Text with FaceId:
        /// 12 and FaceId: 7 but no VertexId or EdgeId gives BodyMinFace$7. If none of the three
        /// occurs, the builder is empty. A digit run beyond the Int32 range makes Int32.Parse throw
        /// OverflowException.
        /// </summary>
        public static StringBuilder GetBodyMin(string entityString)
        {
            var finalSelection = new StringBuilder();
            if (Regex.IsMatch(entityString, @"VertexId: (\d+)"))
            {
                MatchCollection matchCollection = Regex.Matches(entityString, @"VertexId: (\d+)");
                // The minimum starts at the first match and is replaced only by a strictly smaller
                // id, so repeats of the minimum change nothing.
                int minInt = Int32.Parse(matchCollection[0].Groups[1].Value);
                for (int i = 1; i < matchCollection.Count; i++)
                {
                    if (Int32.Parse(matchCollection[i].Groups[1].Value) < minInt)
                    {
                        minInt = Int32.Parse(matchCollection[i].Groups[1].Value);
                    }
                }

                finalSelection.Append("BodyMinVertex");
                finalSelection.Append("$");
                finalSelection.Append(minInt);
            }
            else if (Regex.IsMatch(entityString, @"EdgeId: (\d+)"))
            {
                MatchCollection matchCollection = Regex.Matches(entityString, @"EdgeId: (\d+)");
                int minInt = Int32.Parse(matchCollection[0].Groups[1].Value);
                for (int i = 1; i < matchCollection.Count; i++)
                {
                    if (Int32.Parse(matchCollection[i].Groups[1].Value) < minInt)
                    {
                        minInt = Int32.Parse(matchCollection[i].Groups[1].Value);
                    }
                }

                finalSelection.Append("BodyMinEdge");
                finalSelection.Append("$");
                finalSelection.Append(minInt);
            }
            else if (Regex.IsMatch(entityString, @"FaceId: (\d+)"))
            {
                MatchCollection matchCollection = Regex.Matches(entityString, @"FaceId: (\d+)");
                int minInt = Int32.Parse(matchCollection[0].Groups[1].Value);
                for (int i = 1; i < matchCollection.Count; i++)
                {
                    if (Int32.Parse(matchCollection[i].Groups[1].Value) < minInt)
                    {
                        minInt = Int32.Parse(matchCollection[i].Groups[1].Value);
                    }
                }

                finalSelection.Append("BodyMinFace");
                finalSelection.Append("$");
                finalSelection.Append(minInt);
            }

            return finalSelection;
        }
    }
}
