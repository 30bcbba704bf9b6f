using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SolidEdgeFramework;
using SolidEdgeGeometry;

namespace Rennetor.SolidEdgeAddIn
{
    using SolidEdgeAssembly;

public partial class BidirectionalHandler
{
    /// <summary>
    /// Retrieve the top-level document of a document that is edited in place, i.e. the open assembly that holds it
    /// among its occurrences and sub occurrences. Returns null if there is none.
    /// </summary>
    internal static SolidEdgeDocument GetTopLevelDocument(SolidEdgeDocument document)
    {
        foreach (SolidEdgeDocument openDocument in ((SolidEdgeFramework.Application)document.Application).Documents)
        {
            if (openDocument.InPlaceActivated)
                continue;
            if (openDocument.Type != DocumentTypeConstants.igAssemblyDocument && openDocument.Type != DocumentTypeConstants.igSyncAssemblyDocument)
                continue;

            List<SolidEdgeDocument> occurrenceDocumentList = new List<SolidEdgeDocument>();
            RetrieveOccurrenceDocuments(((AssemblyDocument)openDocument).Occurrences, ref occurrenceDocumentList);
            if (occurrenceDocumentList.Contains(document))
                return openDocument;
        }
        return null;
    }

    /// <summary>
    /// Export the bodies of a visible (part or sheet metal) occurrence with its transform. An occurrence with a body
    /// override shows a body of the assembly: the top-level document is exported while it is the only visible one, its
    /// labels kept under the occurrence as those of a placed body. Returns the number of exported bodies.
    /// </summary>
    int UpdateAndExportAssocOccurrence(Occurrence occurrence, AssocGlobalMap assocGlobalMap, StringBuilder strGeomAssocEntities, bool initialize, ref List<string> filenames)
    {
        SolidEdgeDocument topLevelDocument = (SolidEdgeDocument)_Application.ActiveDocument;
        if (!occurrence.HasBodyOverride)
            return UpdateAndExportAssocPart((SolidEdgeDocument)occurrence.OccurrenceDocument, occurrence.PersistentId, assocGlobalMap, topLevelDocument.UnitsOfMeasure, occurrence.Matrix, strGeomAssocEntities, initialize, ref filenames);

        occurrence.Visible = true;
        ExportBody(OverriddenBody(occurrence.OccurrenceDocument), null, occurrence.PersistentId, topLevelDocument, assocGlobalMap, null, null, strGeomAssocEntities, initialize, ref filenames);
        occurrence.Visible = false;
        return 1;
    }

    /// <summary>
    /// Same as UpdateAndExportAssocOccurrence for an occurrence inside a sub assembly.
    /// </summary>
    int UpdateAndExportAssocSubOccurrence(SubOccurrence subOccurrence, AssocGlobalMap assocGlobalMap, StringBuilder strGeomAssocEntities, bool initialize, ref List<string> filenames)
    {
        SolidEdgeDocument topLevelDocument = (SolidEdgeDocument)_Application.ActiveDocument;
        if (!subOccurrence.HasBodyOverride)
            return UpdateAndExportAssocPart((SolidEdgeDocument)subOccurrence.SubOccurrenceDocument, subOccurrence.PersistentId, assocGlobalMap, topLevelDocument.UnitsOfMeasure, subOccurrence.Matrix, strGeomAssocEntities, initialize, ref filenames);

        subOccurrence.Visible = true;
        ExportBody(OverriddenBody(subOccurrence.SubOccurrenceDocument), null, subOccurrence.PersistentId, topLevelDocument, assocGlobalMap, null, null, strGeomAssocEntities, initialize, ref filenames);
        subOccurrence.Visible = false;
        return 1;
    }

    /// <summary>
    /// The body an occurrence with a body override shows: that of its document's first model.
    /// </summary>
    static Body OverriddenBody(object occurrenceDocument)
    {
        SolidEdgePart.SheetMetalDocument sheetMetalDocument = occurrenceDocument as SolidEdgePart.SheetMetalDocument;
        return (Body)(sheetMetalDocument != null ? sheetMetalDocument.Models : ((SolidEdgePart.PartDocument)occurrenceDocument).Models).Item(1).Body;
    }

    /// <summary>
    /// Label each face, edge or vertex: an entity met in an earlier export (same persistent id) keeps its label, a new
    /// one gets the next label. Writes one record per entity: "FaceId: label, earlier label (-1 when new), ID in the
    /// Parasolid file". Entities of the map that were not met again are removed if asked.
    /// </summary>
    void UpdateAssocEntity(IEnumerable entities, GNTTypePropertyConstants entityType, PersistentIdDictionary<AssocEntity> assocEntities, AssocGlobalMap assocGlobalMap, StringBuilder strAssocGeomEntities, bool initializeAssocData, bool removedUnmatched)
    {
        string entityName = (entityType == (GNTTypePropertyConstants)167551075) ? "Face" : (entityType == (GNTTypePropertyConstants)167551093) ? "Edge" : "Vertex";

        foreach (TopologyEntity entity in entities)
        {
            AssocEntity assocEntity = initializeAssocData ? null : assocEntities.Retrieve(entity.PersistentId);
            int earlierLabel = -1;
            if (assocEntity == null)
            {
                assocEntity = new AssocEntity(++assocGlobalMap.NextAvailableLabelEntity);
                assocEntities.Add(entity.PersistentId, assocEntity);
            }
            else
            {
                earlierLabel = assocEntity.Label;
            }

            strAssocGeomEntities.AppendFormat("{0}Id: {1}, {2}, {3}\r\n", entityName, assocEntity.Label, earlierLabel, entity.ID);
        }

        if (removedUnmatched)
            assocEntities.RemoveUnMacthed();
    }
}

}
