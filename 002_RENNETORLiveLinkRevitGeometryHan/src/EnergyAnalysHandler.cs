/*
 * Builds simplified energy-analysis geometry in a temporary conceptual-mass family document, then
 * exports it as a SAT file with a text association file beside it. It can also describe the
 * analytical model as XML. CreateSimplifiedGeometry records the host document and clears earlier
 * exports. When a spatial-element filter is set, it builds free forms from the filtered spatial
 * elements, or from the filtered spaces' surfaces and openings, either shifted toward the space
 * and clipped or drawn at their polyloops. Created elements are registered once in the shared
 * AssocHandler dictionaries. The filter and an interior-wall solid cache are static, shared by all
 * instances.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Architecture;
using RENNETOR.LiveLink.Revit.Interfaces;
using LiveLinkForRevitUtils;
using LiveLinkForRevitUtils.AssocHandling;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace RENNETOR.LiveLink.Revit.GeometryHandling
{
    /// <summary>
    /// Takes ownership of the EnergyAnalysisDetailModel passed in and disposes it in Dispose. A
    /// single instance keeps the host document and two geometry option sets as fields.
    /// CreateSimplifiedGeometry and the two export methods fill those fields, and every geometry
    /// helper below reads them, so the helpers depend on that call order.
    /// </summary>
    public class EnergyAnalysHandler : IDisposable
    {
        /// <summary>
        /// Supplies the switches SynchronizeSurfaceOpenings,
        /// SynchronizeSurfaceRoomBoundingElements, SyncrhonizeRoomInteriorWalls and
        /// CreateBoundarySelections. The first three decide which surfaces, openings and interior
        /// walls are built. The last is passed to the text association writer.
        /// </summary>
        private IConfigurationSettings configurationSettings;
        private EnergyAnalysisDetailModel energyAnalysisDetailModel;
        /// <summary>
        /// Options that compute references, at medium detail. Both export methods assign this field
        /// before any geometry is read, and the helpers use it for solid lookups. Until an export
        /// method runs, it is null.
        /// </summary>
        Autodesk.Revit.DB.Options geomOptions;
        /// <summary>
        /// Options without references at medium detail. They are passed only to AddInteriorWalls,
        /// which reads wall, roof and form solids through its own parameter of the same name.
        /// </summary>
        Autodesk.Revit.DB.Options geomOptionsWithoutReferences;
        AnalysisDisplayStyle markerAnalysisDisplayStyle;
        /// <summary>
        /// Host document recorded by CreateSimplifiedGeometry. The curtain-wall overlap search and
        /// the fallback lookups of source-element solids read from it, rather than from the
        /// document parameter passed down the call chain.
        /// </summary>
        Document currentDocument;
        /// <summary>
        /// Copy of the shared adjacency list, taken in the constructor. AddInteriorWalls looks up
        /// the entry whose spatial element unique id matches a space's CADObjectUniqueId.
        /// </summary>
        List<SpatialElementAdjacentsBoundaryInfo> spatialElementAdjacentsBoundaryInfos;
        /// <summary>
        /// Static, so a filter set through one instance applies to all of them. While it is null,
        /// CreateAndExportSimplifiedGeometry deletes old export files and builds nothing.
        /// </summary>
        private static List<string> SpatialElementUniqueIdFilters = null;
        SelectionFilterElement filterElement;
        SelectionFilterElement hidefilterElement;

        /// <summary>
        /// True sends spaces through the path that shifts each surface toward the space by its
        /// source element's thickness and clips it to the space solid. False draws surfaces and
        /// openings where the analytical polyloops lie, and may add interior walls.
        /// </summary>
        public bool OnlyExportInteriorClosedShellToSAT = true;
        /// <summary>
        /// Keyed by wall element integer id. When AddInteriorWalls finds a non-null solid here, it
        /// copies that solid into the family instead of rebuilding the wall face. Being static, the
        /// cache outlives instances until ClearCache empties it.
        /// </summary>
        private static Dictionary<int, Solid> CachedInteriorWallSurfaces = new Dictionary<int, Solid>();

        public ILogger Logger { get; private set; }

        public static List<string> createdView = new List<string>();

        public EnergyAnalysHandler(EnergyAnalysisDetailModel energyAnalysisDetailModel, IConfigurationSettings configurationSettings, ILogger logger)
        {
            this.Logger = logger;
            this.energyAnalysisDetailModel = energyAnalysisDetailModel;
            this.configurationSettings = configurationSettings;
            // Cast throws InvalidCastException if the shared collection holds an item of another
            // type. ToList copies the sequence, so entries added to the shared collection after
            // construction are not seen by this instance.
            this.spatialElementAdjacentsBoundaryInfos = AssocHandler.SpatialElementBoundaryAdjacency.SpatialElementAdjacentsBoundaryInfos.Cast<SpatialElementAdjacentsBoundaryInfo>().ToList();
        }

        /// <summary>
        /// Empties the static cache for every instance at once. The null check guards a field that
        /// is initialized at its declaration.
        /// </summary>
        public static void ClearCache()
        {
            if (CachedInteriorWallSurfaces != null)
            {
                CachedInteriorWallSurfaces.Clear();
            }
        }

        /// <summary>
        /// Releases the detail model, the display style and both selection filter elements, and
        /// nulls each field. A second call therefore finds only nulls and does nothing. The host
        /// document reference is dropped but the document is not closed.
        /// </summary>
        public void Dispose()
        {
            if (this.energyAnalysisDetailModel != null)
            {
                this.energyAnalysisDetailModel.Dispose();
                this.energyAnalysisDetailModel = null;
            }
            if (this.markerAnalysisDisplayStyle != null)
            {
                this.markerAnalysisDisplayStyle.Dispose();
                this.markerAnalysisDisplayStyle = null;
            }

            if (this.currentDocument != null)
            {
                this.currentDocument = null;
            }

            if (this.filterElement != null)
            {
                this.filterElement.Dispose();
                this.filterElement = null;
            }

            if (this.hidefilterElement != null)
            {
                this.hidefilterElement.Dispose();
                this.hidefilterElement = null;
            }
        }

        /// <summary>
        /// Stores the caller's list by reference in the static field. Later edits to that list, or
        /// a call on another instance, change which ids the next export uses. An empty list still
        /// runs an export that contains no geometry, while null skips the build.
        /// </summary>
        public void SetSpatialElementsFilter(List<string> spatialElementsUniqueIds)
        {
            SpatialElementUniqueIdFilters = spatialElementsUniqueIds;
        }

        /// <summary>
        /// Public entry point. currentDocument must be set before the export starts, because the
        /// curtain-wall search and the fallback solid lookups read it. onlySpatialElementSolids
        /// chooses between bare spatial-element solids and full energy surfaces with openings.
        /// </summary>
        public void CreateSimplifiedGeometry(Document document, bool onlySpatialElementSolids)
        {
            this.currentDocument = document;

            CreateAndExportSimplifiedGeometry(document, onlySpatialElementSolids);

        }

        /// <summary>
        /// Writes one Space element per analytical space, holding the matching spatial element's
        /// integer id, name and unique id. Nested Surface and Opening elements carry their ids,
        /// types, names, originating element descriptions and CAD unique ids. The XML is saved when
        /// outputFile is given, and the string form is returned in both cases.
        /// </summary>
        internal string CreateEnergyAnalysMapping(Document document, string outputFile = null)
        {
            XDocument analysMapping = new XDocument();
            analysMapping.Add(new XElement("EnergyAnalysMapping"));

            foreach (EnergyAnalysisSpace space in this.energyAnalysisDetailModel.GetAnalyticalSpaces())
            {
                string uniqueId = space.CADObjectUniqueId;
                // Scans every SpatialElement in the document for each space, so the work grows
                // with spaces times spatial elements. When nothing matches, the defaults declared
                // below are written.
                var spatialElement = new FilteredElementCollector(document).OfClass(typeof(SpatialElement)).Where(e => e.UniqueId == uniqueId).FirstOrDefault() as SpatialElement;

                string name = "";
                string sUniqueId = "";
                // -1 marks a space whose CADObjectUniqueId matched no spatial element. It is
                // written together with an empty name and an empty unique id.
                int intId = -1;

                if (spatialElement != null)
                {
                    intId = spatialElement.Id.IntegerValue;
                    name = spatialElement.Name;
                    sUniqueId = spatialElement.UniqueId;
                }
                
                XElement xSpace = new XElement("Space", new XAttribute("Name", space.Name),
                    new XElement("SpatialElementId", intId.ToString()),
                    new XElement("SpatialElement", new XElement("Name", name), new XElement("UniqueId", sUniqueId)));

                foreach (EnergyAnalysisSurface surface in space.GetAnalyticalSurfaces())
                {
                    // AdjacentSpaceUniqueId holds the neighbouring analytical space's CAD unique
                    // id, or an empty string when the surface has no adjacent space. Surface type
                    // and opening type are written through their ToString values.
                    XElement xSurface = new XElement("Surface",
                        new XAttribute("id", surface.Id),
                        new XAttribute("surfaceType", surface.Type),
                        new XElement("Name", surface.Name),
                        new XElement("AdjacentSpaceUniqueId", surface.GetAdjacentAnalyticalSpace() != null ? surface.GetAdjacentAnalyticalSpace().CADObjectUniqueId : ""),
                        new XElement("OriginatingElementDescription", surface.OriginatingElementDescription),
                        new XElement("CADObjectUniqueId", surface.CADObjectUniqueId)
                        );

                    foreach (EnergyAnalysisOpening opening in surface.GetAnalyticalOpenings())
                    {
                        XElement xopening = new XElement("Opening",
                            new XAttribute("id", opening.Id),
                            new XAttribute("openingType", opening.OpeningType),
                            new XElement("Name", opening.Name),
                            new XElement("OriginatingElementDescription", opening.OriginatingElementDescription),
                            new XElement("CADObjectUniqueId", opening.CADObjectUniqueId)
                            );

                        xSurface.Add(xopening);
                    }

                    xSpace.Add(xSurface);
                }

                if (analysMapping.Root != null)
                {
                    analysMapping.Root.Add(xSpace);
                }
            }

            // XDocument.Save replaces an existing file at outputFile. The returned string is
            // produced whether or not a file was written.
            if (outputFile != null)
            {
                analysMapping.Save(outputFile);
            }

            return analysMapping.ToString();
        }

        /// <summary>
        /// Old files are removed before the filter is checked. A call with no filter set therefore
        /// still clears earlier results from the export folder, leaving it without a SAT file.
        /// </summary>
        private void CreateAndExportSimplifiedGeometry(Document document, bool onlySpatialElementSolids)
        {
            // Clear old support document files
            foreach (var file in Directory.EnumerateFiles(SynchronizationOptions.ExportFolder, "RENNETOR_SpatialElement_*_energySpaceName_*.*"))
            {
                File.Delete(file);
            }

            // The asterisk may match nothing, so this pattern removes
            // RENNETOR_EnergyAnalysisSpace_SpaceAndSurfaces.sat, the name both export methods
            // produce. ToList reads the whole listing before the first file is deleted.
            foreach (var file in Directory.EnumerateFiles(SynchronizationOptions.ExportFolder, "RENNETOR_EnergyAnalysisSpace_*SpaceAndSurfaces.sat").ToList())
            {
                File.Delete(file);
            }

            // Create Spaces and Surfaces
            if (SpatialElementUniqueIdFilters != null)
            {
                if (onlySpatialElementSolids)
                {
                    CreateOnlySpatialElementSolids(document, SpatialElementUniqueIdFilters);
                }
                else
                {
                    List<EnergyAnalysisSpace> energyAnalysisSpaces = new List<EnergyAnalysisSpace>();
                    // Keeps the spaces whose CADObjectUniqueId appears in the filter list, in the
                    // model's order. Contains is a linear search, so the cost is spaces times
                    // filter entries. Filter ids that match no space add nothing.
                    energyAnalysisSpaces.AddRange(this.energyAnalysisDetailModel.GetAnalyticalSpaces().Where(eas => SpatialElementUniqueIdFilters.Contains(eas.CADObjectUniqueId)));
                    CreateEnergiAnalysisSpaceAndSurfaces(document, energyAnalysisSpaces, this.OnlyExportInteriorClosedShellToSAT);
                }
            }
        }

        /// <summary>
        /// Builds free forms for the filtered spatial elements in a new conceptual-mass family,
        /// exports an isometric view of the family to SAT, and writes the association text file
        /// beside it. It then saves the family. The finally block closes the family document even
        /// when a step throws, so no family stays open after a failure.
        /// </summary>
        private void CreateOnlySpatialElementSolids(Document document, List<string> spatialElementIds)
        {
            Document familyDocument = null;
            try
            {
                var templateFilePath = LiveLinkForRevitUtils.Paths.GetConceptualMassTemplate(document);

                familyDocument = document.Application.NewFamilyDocument(templateFilePath);

                string xFilenameCreated = Path.Combine(LiveLinkForRevitUtils.SynchronizationOptions.ExportFolder, "RENNETOR_EnergyAnalysisSpace_" + "SpaceAndSurfaces" + ".rfa");

                // The previous family file is removed so SaveAs can take its path. File.Delete
                // does not throw when the file is absent, which makes the first run work.
                File.Delete(xFilenameCreated);

                familyDocument.SaveAs(xFilenameCreated, new SaveAsOptions() { OverwriteExistingFile = true });

                var viewFamilyTypes = new FilteredElementCollector(familyDocument).OfClass(typeof(ViewFamilyType))
                    .ToElements();
                // First throws InvalidOperationException when the template has no view family type
                // named exactly 3D View. That ends the run before any geometry is made, and the
                // finally block still closes the family.
                var view3DFamilyId = viewFamilyTypes.Where(e => e.Name == "3D View").First().Id;

                View3D view3D = null;
                IList<ElementId> exportElement = null;


                // Setting new document's units to the source document's units:
                using (var t = new Autodesk.Revit.DB.Transaction(familyDocument, "Setting units of spatial Elements export document"))
                {
                    t.Start();
                    familyDocument.SetUnits(document.GetUnits());
                    t.Commit();
                }

                // Collects an association entry for every element registered during this run. It
                // is written to the .txt file only after all the geometry exists.
                var spaceAssocOutputInfo = new AssocOutputInfo(2);

                // Both option fields must be assigned before the loop below, because
                // CreateSpatialElementSolid reads geomOptions and the per-space helpers read both.
                geomOptionsWithoutReferences = document.Application.Create.NewGeometryOptions();
                geomOptionsWithoutReferences.ComputeReferences = false;
                geomOptionsWithoutReferences.DetailLevel = ViewDetailLevel.Medium;

                geomOptions = document.Application.Create.NewGeometryOptions();
                geomOptions.ComputeReferences = true;
                geomOptions.DetailLevel = ViewDetailLevel.Medium;

                this.Logger.Log(string.Format("Starting spatial elements geometries"));

                foreach (var spatialElementId in spatialElementIds)
                {
                    // Ids that do not resolve to a spatial element in the host document are
                    // skipped without a log entry. A failure on one geometry object is logged and
                    // the remaining objects are still processed.
                    CreateSpatialElementSolid(document, spatialElementId, familyDocument, spaceAssocOutputInfo);
                }

                using (Autodesk.Revit.DB.Transaction transaction2 = new Autodesk.Revit.DB.Transaction(familyDocument))
                {
                    transaction2.Start("Export SpatialElement Spaces");


                    // The new isometric view is the only element handed to Export, with
                    // annotations hidden first, so the SAT holds what that view shows.
                    view3D = View3D.CreateIsometric(familyDocument, view3DFamilyId);
                    LiveLinkForRevitUtils.ViewUtils.HideAnnotationsInFamilyDocumentView3D(familyDocument, view3D);
                    exportElement = new List<ElementId>() { view3D.Id };
                    // Replace applies only to the last literal, so the name resolves to
                    // RENNETOR_EnergyAnalysisSpace_SpaceAndSurfaces.sat. That is the name the
                    // cleanup pattern deletes on the next run.
                    familyDocument.Export(SynchronizationOptions.ExportFolder, "RENNETOR_EnergyAnalysisSpace_" + "SpaceAndSurfaces" + ".rfa".Replace(".rfa", ".sat"), exportElement, new SATExportOptions());

                    // The .txt association file gets the same base name as the SAT. It is written
                    // inside the same transaction, after the export.
                    spaceAssocOutputInfo.WriteSimplifiedRoomToFile(Path.Combine(SynchronizationOptions.ExportFolder, "RENNETOR_EnergyAnalysisSpace_" + "SpaceAndSurfaces" + ".rfa".Replace(".rfa", ".txt")), this.configurationSettings.CreateBoundarySelections);
                    transaction2.Commit();
                }


                // Persists the forms and the view into the .rfa file created by SaveAs above,
                // before the finally block closes the document.
                familyDocument.Save();
            }
            finally
            {
                if (familyDocument != null)
                {
                    familyDocument.Close();
                }
            }
        }

        /// <summary>
        /// Follows the same create, export, write and close sequence as
        /// CreateOnlySpatialElementSolids. Here each space contributes its surface and opening
        /// geometry, and with the interior-shell path also its own solid. onlyInteriorClosedShell
        /// chooses between the offset-and-clip path and the centre path.
        /// </summary>
        private void CreateEnergiAnalysisSpaceAndSurfaces(Document document, List<EnergyAnalysisSpace> energyAnalysisSpaces, bool onlyInteriorClosedShell = true)
        {
            Document familyDocument = null;
            try
            {
                var templateFilePath = LiveLinkForRevitUtils.Paths.GetConceptualMassTemplate(document);

                familyDocument = document.Application.NewFamilyDocument(templateFilePath);

                string xFilenameCreated = Path.Combine(LiveLinkForRevitUtils.SynchronizationOptions.ExportFolder, "RENNETOR_EnergyAnalysisSpace_" + "SpaceAndSurfaces" + ".rfa");

                File.Delete(xFilenameCreated);

                familyDocument.SaveAs(xFilenameCreated, new SaveAsOptions() { OverwriteExistingFile = true });

                var viewFamilyTypes = new FilteredElementCollector(familyDocument).OfClass(typeof(ViewFamilyType))
                    .ToElements();
                var view3DFamilyId = viewFamilyTypes.Where(e => e.Name == "3D View").First().Id;

                View3D view3D = null;
                IList<ElementId> exportElement = null;


                // Setting new document's units to the source document's units:
                using (var t = new Autodesk.Revit.DB.Transaction(familyDocument, "Setting units of energy analysis export document"))
                {
                    t.Start();
                    familyDocument.SetUnits(document.GetUnits());
                    t.Commit();
                }

                var spaceAssocOutputInfo = new AssocOutputInfo(2);

                geomOptionsWithoutReferences = document.Application.Create.NewGeometryOptions();
                geomOptionsWithoutReferences.ComputeReferences = false;
                geomOptionsWithoutReferences.DetailLevel = ViewDetailLevel.Medium;

                geomOptions = document.Application.Create.NewGeometryOptions();
                geomOptions.ComputeReferences = true;
                geomOptions.DetailLevel = ViewDetailLevel.Medium;

                this.Logger.Log(string.Format("Starting creating energy analysis surface geometries"));

                foreach (var energyAnalysisSpace in energyAnalysisSpaces)
                {
                    // Every space writes into the same family document, and the same
                    // AssocOutputInfo gathers their mappings. The saved family file name is passed
                    // along as well.
                    CreateEnergiAnalysisSpaceAndSurfacesExtracted(document, energyAnalysisSpace, onlyInteriorClosedShell, familyDocument, xFilenameCreated, spaceAssocOutputInfo);
                }

                using (Autodesk.Revit.DB.Transaction transaction2 = new Autodesk.Revit.DB.Transaction(familyDocument))
                {
                    transaction2.Start("Export Energy Analysis Space and Surfaces");


                    view3D = View3D.CreateIsometric(familyDocument, view3DFamilyId);
                    LiveLinkForRevitUtils.ViewUtils.HideAnnotationsInFamilyDocumentView3D(familyDocument, view3D);
                    exportElement = new List<ElementId>() { view3D.Id };
                    familyDocument.Export(SynchronizationOptions.ExportFolder, "RENNETOR_EnergyAnalysisSpace_" + "SpaceAndSurfaces" + ".rfa".Replace(".rfa", ".sat"), exportElement, new SATExportOptions());

                    spaceAssocOutputInfo.WriteSimplifiedRoomToFile(Path.Combine(SynchronizationOptions.ExportFolder, "RENNETOR_EnergyAnalysisSpace_" + "SpaceAndSurfaces" + ".rfa".Replace(".rfa", ".txt")), this.configurationSettings.CreateBoundarySelections);
                    transaction2.Commit();
                }


                familyDocument.Save();
            }
            finally
            {
                if (familyDocument != null)
                {
                    familyDocument.Close();
                }
            }
        }

        /// <summary>
        /// Makes a free form in the family from each geometry object of the spatial element. It
        /// returns the last object cast to Solid. The result is null when the element is missing,
        /// has no geometry, or its last object is not a solid.
        /// </summary>
        private Solid CreateSpatialElementSolid(Document document, string spatialElementUniqueId, Document familyDocument, AssocOutputInfo assocOutputInfo)
        {
            var originalSpatialElement = document.GetElement(spatialElementUniqueId) as SpatialElement;

            Solid spaceSolid = null;
            if (originalSpatialElement != null)
            {
                var stopWatch = new Stopwatch();
                stopWatch.Start();
                // Uses the reference-computing options, so an export method must have assigned
                // geomOptions before this call.
                var detailedExportGeometryElement = originalSpatialElement.get_Geometry(this.geomOptions);
                if (detailedExportGeometryElement != null)
                {
                    foreach (var geomObject in detailedExportGeometryElement)
                    {
                        try
                        {
                            // Overwritten for every object, so only the last object reaches the
                            // caller, even if an earlier one was the solid.
                            spaceSolid = geomObject as Solid;

                            FreeFormElement freeForm = null;
                            using (Transaction transaction = new Transaction(familyDocument, "Creating Spatial Element Free Form"))
                            {
                                transaction.Start();
                                // Each free form gets its own committed transaction, so free forms
                                // made before a later failure stay in the family.
                                freeForm = FreeFormElement.Create(familyDocument, geomObject as Solid);
                                transaction.Commit();
                            }


                            if (freeForm != null)
                            {
                                // Only the first free form per spatial element unique id is
                                // registered. A later object of the same element, or the same
                                // element reached again, adds geometry but no new mapping.
                                if (!AssocHandler.SpatialElementAssocInfos.ContainsKey(originalSpatialElement.UniqueId))
                                {
                                    var spaceAssocInformation = new LiveLinkForRevitUtils.AssocHandling.SpatialElementAssocInfo(originalSpatialElement, freeForm, this.Logger);
                                    spaceAssocInformation.UpdateOldLabels(AssocHandler.XMLAssocInformation);

                                    spaceAssocInformation.AddAssocMapping(assocOutputInfo);

                                    AssocHandler.SpatialElementAssocInfos.Add(originalSpatialElement.UniqueId, spaceAssocInformation);
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex);
                        }
                    }
                }
                // ElapsedMilliseconds / 1000 is integer division, so 1999 ms is logged as 1 second
                // and anything under a second as 0.
                Logger.Log(string.Format("Created spatial element geometry in {0} seconds", stopWatch.ElapsedMilliseconds / 1000));
            }

            return spaceSolid;
        }

        /// <summary>
        /// Adds one space's geometry to the family. With onlyInteriorClosedShell, each bounding
        /// surface is shifted toward the space by its source element's thickness and clipped to the
        /// space solid, and openings follow the same shift. Otherwise, optional interior walls are
        /// added first, then surfaces and openings are drawn at their polyloops without clipping.
        /// </summary>
        private void CreateEnergiAnalysisSpaceAndSurfacesExtracted(Document document, EnergyAnalysisSpace energyAnalysisSpace, bool onlyInteriorClosedShell, Document familyDocument, string familyFileName, AssocOutputInfo assocOutputInfo)
        {
            try
            {
                // A failure while opening the family file is logged and does not stop this space
                // from being processed.
                document.Application.OpenDocumentFile(familyFileName);
            }
            catch (Exception ex)
            {
                this.Logger.LogException(ex);
            }

            // The list is read once, so both branches iterate the same surfaces.
            var analyticalSurfaces = energyAnalysisSpace.GetAnalyticalSurfaces().ToList();

            if (onlyInteriorClosedShell)
            {
                // This call also adds the space's own free form and association. Without a solid
                // there is nothing to clip against or probe, so the space gets no surfaces or
                // openings.
                var spaceSolid = CreateSpatialElementSolid(document, energyAnalysisSpace.CADObjectUniqueId, familyDocument, assocOutputInfo);
                if (spaceSolid == null)
                {
                    return;
                }
                XYZ translationInward = new XYZ();

                // The bounding-box diagonal, for example 5 for a box from (0,0,0) to (3,4,0), sets
                // the probe length. A probe from a surface centroid along its normal can then
                // reach across the whole solid.
                var boundingBoxDisplacement = spaceSolid.GetBoundingBox().Max.DistanceTo(spaceSolid.GetBoundingBox().Min);

                foreach (var energyAnalysisSurface in analyticalSurfaces)
                {
                    try
                    {
                        // Surfaces with an empty CADObjectUniqueId are skipped unless they are
                        // shading or air, because the cases below read thickness from the source
                        // element. Air surfaces continue with no offset, and shading surfaces are
                        // dropped by the switch.
                        if (energyAnalysisSurface.SurfaceType != EnergyAnalysisSurfaceType.Shading && energyAnalysisSurface.SurfaceType != EnergyAnalysisSurfaceType.Air)
                        {
                            if (energyAnalysisSurface.CADObjectUniqueId.Length == 0)
                            {
                                continue;
                            }
                        }

                        var stopWatch = new Stopwatch();
                        stopWatch.Start();

                        var currentSpaceSolid = spaceSolid;
                        var isTop = false;

                        var normalTranslation = energyAnalysisSurface.Normal.Normalize().Multiply(boundingBoxDisplacement);
                        var translationMatrix = Transform.CreateTranslation(normalTranslation);
                        // The probe runs from the surface centroid along the normal, ending one
                        // diagonal away. The intersection asks for the probe segments that lie
                        // inside the space solid.
                        var normalLineIntersction = Line.CreateBound(energyAnalysisSurface.GetPolyloop().Centroid, translationMatrix.OfPoint(energyAnalysisSurface.GetPolyloop().Centroid));
                        var solidCurveIntersectionOptions = new SolidCurveIntersectionOptions() { ResultType = SolidCurveIntersectionMode.CurveSegmentsInside };

                        var solidCurveIntersection = spaceSolid.IntersectWithCurve(normalLineIntersction, solidCurveIntersectionOptions);

                        // An inside segment means the normal points into the space, and each case
                        // below then negates its offset. CreateSurfaceAtWall subtracts the offset,
                        // so in both cases the loop moves to the side where the probe found the
                        // space.
                        if (solidCurveIntersection.Any())
                        {
                            isTop = true;
                        }

                        XYZ translationOutward = null;
                        var roofTypeFromCeiling = false;
                        // Both flags are inverted settings. onlyOpenings true stops the opening
                        // loop below, and onlyBoundingElements true skips surface creation. For
                        // example, with SynchronizeSurfaceOpenings off, onlyOpenings is true and
                        // the surface gets no openings.
                        var onlyOpenings = !this.configurationSettings.SynchronizeSurfaceOpenings;
                        var onlyBoundingElements = !this.configurationSettings.SynchronizeSurfaceRoomBoundingElements;
                        // Reset for every surface, so a case that sets no offset, such as Air or a
                        // source element of an unexpected type, draws the loop unshifted rather
                        // than reusing the previous surface's offset.
                        translationInward = new XYZ();

                        var cadObjectUniqueId = energyAnalysisSurface.CADObjectUniqueId;

                        switch (energyAnalysisSurface.SurfaceType)
                        {
                            case EnergyAnalysisSurfaceType.Shading:
                                continue;

                            case EnergyAnalysisSurfaceType.Ceiling:
                                if (document.GetElement(cadObjectUniqueId) is Autodesk.Revit.DB.Ceiling ceiling1)
                                {
                                    var parameterThickness = "Thickness";
                                    var ceilingThickness = 0.0;
                                    // The Thickness parameter is used first. Otherwise a flat
                                    // ceiling's thickness is its Volume divided by its Area, for
                                    // example 20 / 100 = 0.2. A non-zero Slope or a non-positive
                                    // value leaves 0, so the surface is not shifted.
                                    if (ceiling1.ParametersMap.Contains(parameterThickness))
                                    {
                                        ceilingThickness = ceiling1.ParametersMap[parameterThickness].AsDouble();
                                    }
                                    else if (ceiling1.ParametersMap.Contains("Volume") && ceiling1.ParametersMap.Contains("Area"))
                                    {
                                        bool isSlopped = false;
                                        if (ceiling1.ParametersMap.Contains("Slope") && ceiling1.ParametersMap["Slope"].AsDouble() != 0.0)
                                        {
                                            isSlopped = true;
                                        }

                                        if (!isSlopped)
                                        {
                                            var ceilVolume = ceiling1.ParametersMap["Volume"].AsDouble();
                                            var ceilArea = ceiling1.ParametersMap["Area"].AsDouble();

                                            if (ceilVolume > 0 && ceilArea > 0 && ((ceilVolume / ceilArea)) > 0)
                                            {
                                                ceilingThickness = (ceilVolume / ceilArea);
                                            }
                                        }
                                    }

                                    // The shift is the ceiling thickness along the normal, with
                                    // the sign chosen by the probe as described above.
                                    translationInward = energyAnalysisSurface.Normal.Normalize().Multiply(ceilingThickness);

                                    if (isTop)
                                    {
                                        translationInward = energyAnalysisSurface.Normal.Negate().Normalize().Multiply(ceilingThickness);
                                    }
                                }
                                break;

                            case EnergyAnalysisSurfaceType.InteriorWall:
                                if (document.GetElement(cadObjectUniqueId) is Autodesk.Revit.DB.Wall wall)
                                {
                                    // Half the wall width, for example 0.25 for a wall 0.5 wide.
                                    // Moving the loop by this amount takes it half a wall
                                    // thickness toward the space.
                                    var offset = wall.Width / 2.0;

                                    // For a curtain wall, when openings are being synchronized,
                                    // surface creation is forced on and its openings are dropped.
                                    // The curtain wall is then represented by the clipped surface
                                    // alone. When openings are off, surface creation keeps
                                    // following its own setting.
                                    if (wall.WallType.Kind == WallKind.Curtain)
                                    {
                                        if (!onlyOpenings)
                                        {
                                            onlyBoundingElements = false;
                                        }
                                        onlyOpenings = true;

                                        // Combined Storefronts
                                        var bboxFilter = new ElementIntersectsElementFilter(wall);
                                        // The overlap search runs in the host document. The first
                                        // overlapping wall that is not a curtain wall, in
                                        // collector order, supplies the half width, so the shift
                                        // follows that host wall's thickness instead of the
                                        // curtain wall's.
                                        var collector = new FilteredElementCollector(this.currentDocument);
                                        var overlappingWalls = collector.WherePasses(bboxFilter).OfClass(typeof(Autodesk.Revit.DB.Wall)).ToElements();

                                        var adjacentElement = overlappingWalls.Where(e => e is Autodesk.Revit.DB.Wall && (((Wall)e).WallType.Kind != WallKind.Curtain)).FirstOrDefault();

                                        if (adjacentElement != null)
                                        {
                                            offset = ((Autodesk.Revit.DB.Wall)adjacentElement).Width / 2.0;
                                        }

                                    }

                                    translationInward = energyAnalysisSurface.Normal.Normalize().Multiply(offset);

                                    if (isTop)
                                    {
                                        translationInward = energyAnalysisSurface.Normal.Negate().Normalize().Multiply(offset);
                                    }
                                }
                                break;
                            case EnergyAnalysisSurfaceType.ExteriorWall:
                                if (document.GetElement(cadObjectUniqueId) is Autodesk.Revit.DB.Wall wall1)
                                {
                                    // Uses the same offset and curtain-wall rules as the interior
                                    // wall case, applied to exterior walls.
                                    double offset = wall1.Width / 2.0;

                                    if (wall1.WallType.Kind == WallKind.Curtain)
                                    {
                                        if (!onlyOpenings)
                                        {
                                            onlyBoundingElements = false;
                                        }
                                        onlyOpenings = true;

                                        // Combined Storefronts
                                        var bboxFilter = new ElementIntersectsElementFilter(wall1);
                                        var collector = new FilteredElementCollector(this.currentDocument);
                                        var overlappingWalls = collector.WherePasses(bboxFilter).OfClass(typeof(Autodesk.Revit.DB.Wall)).ToElements();

                                        var adjacentElement = overlappingWalls.Where(e => e is Autodesk.Revit.DB.Wall && (((Wall)e).WallType.Kind != WallKind.Curtain)).FirstOrDefault();

                                        if (adjacentElement != null)
                                        {
                                            offset = ((Autodesk.Revit.DB.Wall)adjacentElement).Width / 2.0;
                                        }

                                    }


                                    translationInward = energyAnalysisSurface.Normal.Normalize().Multiply(offset);

                                    if (isTop)
                                    {
                                        translationInward = energyAnalysisSurface.Normal.Negate().Normalize().Multiply(offset);
                                    }
                                }
                                break;
                            // A roof element uses its Thickness parameter, or 0 when it has none.
                            // The inward shift is vertical and grows as 1 / cos(Tilt), with Tilt
                            // taken as radians: thickness 1 at Tilt π/3 gives a vertical shift of
                            // 2. As Tilt approaches π/2 the shift becomes very large.
                            case EnergyAnalysisSurfaceType.Roof:
                                var element = document.GetElement(cadObjectUniqueId);
                                if (element is Autodesk.Revit.DB.RoofBase roof)
                                {
                                    var parameterThickness = "Thickness";
                                    var roofThickness = 0.0;
                                    if (roof.ParametersMap.Contains(parameterThickness))
                                    {
                                        roofThickness = roof.ParametersMap[parameterThickness].AsDouble();
                                    }

                                    // translationOutward is the same thickness along the normal.
                                    // After the surface is made, it replaces the vertical shift
                                    // for the roof's openings.
                                    translationOutward = energyAnalysisSurface.Normal.Normalize().Multiply(roofThickness);
                                    translationInward = XYZ.BasisZ.Multiply(roofThickness / Math.Cos(energyAnalysisSurface.Tilt));

                                    if (isTop)
                                    {
                                        translationInward = XYZ.BasisZ.Negate().Multiply(roofThickness / Math.Cos(energyAnalysisSurface.Tilt));
                                        translationOutward = energyAnalysisSurface.Normal.Negate().Normalize().Multiply(roofThickness);
                                    }
                                }
                                else if (element is Autodesk.Revit.DB.Ceiling ceiling2)
                                {
                                    // A roof surface whose source element is a ceiling uses the
                                    // ceiling thickness along the normal for both shifts. It is
                                    // flagged so CreateSurfaceAtWall clips it like a wall instead
                                    // of keeping the uncut roof form.
                                    var parameterThickness = "Thickness";
                                    var ceilingThickness = 0.0;
                                    if (ceiling2.ParametersMap.Contains(parameterThickness))
                                    {
                                        ceilingThickness = ceiling2.ParametersMap[parameterThickness].AsDouble();
                                    }
                                    else if (ceiling2.ParametersMap.Contains("Volume") && ceiling2.ParametersMap.Contains("Area"))
                                    {
                                        bool isSlopped = false;
                                        if (ceiling2.ParametersMap.Contains("Slope") && ceiling2.ParametersMap["Slope"].AsDouble() != 0.0)
                                        {
                                            isSlopped = true;
                                        }

                                        if (!isSlopped)
                                        {
                                            var ceilVolume = ceiling2.ParametersMap["Volume"].AsDouble();
                                            var ceilArea = ceiling2.ParametersMap["Area"].AsDouble();

                                            if (ceilVolume > 0 && ceilArea > 0 && ((ceilVolume / ceilArea)) > 0)
                                            {
                                                ceilingThickness = (ceilVolume / ceilArea);
                                            }
                                        }
                                    }

                                    translationInward = energyAnalysisSurface.Normal.Normalize().Multiply(ceilingThickness);
                                    translationOutward = energyAnalysisSurface.Normal.Normalize().Multiply(ceilingThickness);

                                    if (isTop)
                                    {
                                        translationInward = energyAnalysisSurface.Normal.Negate().Normalize().Multiply(ceilingThickness);
                                        translationOutward = energyAnalysisSurface.Normal.Negate().Normalize().Multiply(ceilingThickness);
                                    }

                                    roofTypeFromCeiling = true;
                                }
                                break;
                            case EnergyAnalysisSurfaceType.Air:
                                break;
                        }

                        // Runs when room-bounding elements are synchronized, or when a curtain
                        // wall forced surface creation on above. Failures are logged per surface.
                        if (!onlyBoundingElements)
                        {
                            try
                            {
                                var formSurface = CreateSurfaceAtWall(familyDocument, translationInward, energyAnalysisSurface, currentSpaceSolid, roofTypeFromCeiling);

                                // When the mapping id is already in the shared dictionary, the
                                // first entry is kept. The new free form then stays in the family
                                // without a mapping of its own.
                                var cadObjectMapId = EnergySurfaceAssocInfo.CreateMappingId(energyAnalysisSpace, energyAnalysisSurface);
                                var alreadyExistEnergyOpeningAssoc = AssocHandler.EnergySurfaceAssocInfos.ContainsKey(cadObjectMapId);

                                if (formSurface != null && !alreadyExistEnergyOpeningAssoc)
                                {
                                    var energySurfaceAssocInfo = new EnergySurfaceAssocInfo(formSurface, energyAnalysisSurface);
                                    energySurfaceAssocInfo.UpdateOldLabels(AssocHandler.XMLAssocInformation);

                                    AssocHandler.EnergySurfaceAssocInfos.Add(cadObjectMapId, energySurfaceAssocInfo);
                                    energySurfaceAssocInfo.AddAssocMapping(assocOutputInfo);
                                }
                            }
                            catch (Exception ex)
                            {
                                this.Logger.LogException(ex);
                            }
                        }

                        // Openings on a roof element take the shift along the normal rather than
                        // the vertical one. For ceiling-based roof surfaces the two shifts are
                        // equal anyway.
                        if (energyAnalysisSurface.SurfaceType == EnergyAnalysisSurfaceType.Roof && translationOutward != null)
                        {
                            translationInward = translationOutward;
                        }

                        foreach (var surfaceOpening in energyAnalysisSurface.GetAnalyticalOpenings())
                        {
                            if (onlyOpenings)
                            {
                                break;
                            }
                            else
                            {
                                if (surfaceOpening.OpeningType == EnergyAnalysisOpeningType.Window && surfaceOpening.OpeningType == EnergyAnalysisOpeningType.Door || energyAnalysisSurface.CADObjectUniqueId.Length != 0)
                                {
                                    // The opening is shifted like its host surface and clipped to
                                    // the space solid. A null result, or an id already registered,
                                    // adds no mapping.
                                    FreeFormElement formOpening = CreateOpeningAtWall(familyDocument, translationInward, currentSpaceSolid, surfaceOpening);
                                    var cadObjectMapId = EnergyOpeningAssocInfo.CreateMappingId(energyAnalysisSpace, surfaceOpening);
                                    var alreadyExistEnergyOpeningAssoc = AssocHandler.EnergyOpeningAssocInfos.ContainsKey(cadObjectMapId);
                                    var isFormOk = !(formOpening is null);
                                    if (isFormOk && !alreadyExistEnergyOpeningAssoc)
                                    {
                                        var energyOpeningAssocInfo = new EnergyOpeningAssocInfo(formOpening, energyAnalysisSpace, surfaceOpening);
                                        energyOpeningAssocInfo.UpdateOldLabels(AssocHandler.XMLAssocInformation);

                                        AssocHandler.EnergyOpeningAssocInfos.Add(cadObjectMapId, energyOpeningAssocInfo);
                                        energyOpeningAssocInfo.AddAssocMapping(assocOutputInfo);
                                    }
                                }
                            }
                        }

                        this.Logger.Log(string.Format("Created energy analysis surface geometry for {0} in {1} seconds", energyAnalysisSurface.Name, stopWatch.ElapsedMilliseconds / 1000));
                    }
                    catch (Exception ex)
                    {
                        this.Logger.LogException(ex);
                    }
                }
            }
            else
            {
                // Centre path: interior walls are added first when enabled. Each surface and its
                // openings are then drawn at the analytical polyloops, without offset or clipping.
                if (this.configurationSettings.SyncrhonizeRoomInteriorWalls)
                {
                    AddInteriorWalls(document, familyDocument, geomOptionsWithoutReferences, energyAnalysisSpace, assocOutputInfo);
                }

                foreach (var energyAnalysisSurface in analyticalSurfaces)
                {
                    // Both flags are inverted settings, as in the other branch.
                    // isCurtainWallAndSkip true skips the openings, and createSurface true skips
                    // the surface.
                    var isCurtainWallAndSkip = !this.configurationSettings.SynchronizeSurfaceOpenings;
                    var createSurface = !this.configurationSettings.SynchronizeSurfaceRoomBoundingElements;

                    try
                    {


                        if (!isCurtainWallAndSkip)
                        {
                            // With opening sync on, a wall surface whose CADLinkUniqueId resolves
                            // in the host document to a curtain wall has its surface forced on and
                            // its openings skipped.
                            if (!String.IsNullOrWhiteSpace(energyAnalysisSurface.CADLinkUniqueId))
                            {
                                if (energyAnalysisSurface.SurfaceType == EnergyAnalysisSurfaceType.ExteriorWall || energyAnalysisSurface.SurfaceType == EnergyAnalysisSurfaceType.InteriorWall)
                                {
                                    if (document.GetElement(energyAnalysisSurface.CADLinkUniqueId) is Autodesk.Revit.DB.Wall wall)
                                    {
                                        if (wall.WallType.Kind == WallKind.Curtain)
                                        {
                                            if (!isCurtainWallAndSkip)
                                            {
                                                createSurface = false;
                                            }
                                            isCurtainWallAndSkip = true;
                                        }
                                    }
                                }
                            }
                        }

                        Form formWall = null;

                        if (!createSurface)
                        {
                            // An exception from the form creation leaves this surface at the catch
                            // below. Its openings are then not drawn either.
                            formWall = CreateSurfaceCenterOfWalls(familyDocument, energyAnalysisSurface);
                            var cadObjectMapId = EnergySurfaceAssocInfo.CreateMappingId(energyAnalysisSpace, energyAnalysisSurface);
                            var alreadyExistOpeningAssoc = AssocHandler.EnergyOpeningAssocInfos.ContainsKey(cadObjectMapId);
                            if (formWall != null && !alreadyExistOpeningAssoc)
                            {
                                var energySurfaceAssocInfo = new EnergySurfaceAssocInfo(formWall, energyAnalysisSurface);
                                energySurfaceAssocInfo.UpdateOldLabels(AssocHandler.XMLAssocInformation);

                                AssocHandler.EnergySurfaceAssocInfos.Add(cadObjectMapId, energySurfaceAssocInfo);
                                energySurfaceAssocInfo.AddAssocMapping(assocOutputInfo);
                            }

                            // An exterior wall or interior floor with openings, whose
                            // CADObjectUniqueId resolves in the host document to a curtain wall,
                            // also has its openings skipped once the surface is drawn.
                            if (energyAnalysisSurface.SurfaceType == EnergyAnalysisSurfaceType.ExteriorWall || energyAnalysisSurface.SurfaceType == EnergyAnalysisSurfaceType.InteriorFloor)
                            {
                                if (!String.IsNullOrWhiteSpace(energyAnalysisSurface.CADObjectUniqueId) && energyAnalysisSurface.GetAnalyticalOpenings().Any())
                                {
                                    var elementTemp = currentDocument.GetElement(energyAnalysisSurface.CADObjectUniqueId);

                                    if (elementTemp != null && (elementTemp is Autodesk.Revit.DB.Wall) && ((Autodesk.Revit.DB.Wall)elementTemp).WallType.Kind == WallKind.Curtain)
                                    {
                                        isCurtainWallAndSkip = true;
                                    }
                                }
                            }
                        }

                        foreach (var surfaceOpening in energyAnalysisSurface.GetAnalyticalOpenings())
                        {
                            if (isCurtainWallAndSkip)
                            {
                                break;
                            }

                            // Openings are drawn at their polyloops. On failure
                            // CreateOpeningCenterOfWalls returns null, and no mapping is added.
                            formWall = CreateOpeningCenterOfWalls(familyDocument, surfaceOpening, Logger);

                            var cadObjectMapId = EnergyOpeningAssocInfo.CreateMappingId(energyAnalysisSpace, surfaceOpening);
                            var alreadyExistEnergyOpeningAssoc = AssocHandler.EnergyOpeningAssocInfos.ContainsKey(cadObjectMapId);
                            if (formWall != null && !alreadyExistEnergyOpeningAssoc)
                            {
                                var energyOpeningAssocInfo = new EnergyOpeningAssocInfo(formWall, energyAnalysisSpace, surfaceOpening);
                                energyOpeningAssocInfo.UpdateOldLabels(AssocHandler.XMLAssocInformation);

                                AssocHandler.EnergyOpeningAssocInfos.Add(cadObjectMapId, energyOpeningAssocInfo);
                                energyOpeningAssocInfo.AddAssocMapping(assocOutputInfo);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        this.Logger.LogException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the surface polyloop, shifted by minus translationInward, as a capped form. Wall
        /// and ceiling-based surfaces are replaced by a free form cut to the space solid, or else
        /// to the source element's solid, or left uncut. Roof elements return the form itself.
        /// Failures before the form exists leave the method with the transaction uncommitted, and
        /// later ones are logged before commit.
        /// </summary>
        private Autodesk.Revit.DB.Element CreateSurfaceAtWall(Document familyDocument, XYZ translationInward, EnergyAnalysisSurface energyAnalysisSurface, Solid boundingCutOf, bool roofTypeFromCeiling = false)
        {
            Autodesk.Revit.DB.Element resultSolid = null;

            using (Transaction transaction3 = new Transaction(familyDocument, "Create Energy Analysis Surface Geometry"))
            {
                transaction3.Start();
                FailureHandlingOptions failureHandlingOptions = transaction3.GetFailureHandlingOptions();
                // Sends failures raised while the curves and form are made through
                // SwallowMassLineInaccuracyWarnings when the transaction commits.
                failureHandlingOptions.SetFailuresPreprocessor(new SwallowMassLineInaccuracyWarnings());
                transaction3.SetFailureHandlingOptions(failureHandlingOptions);


                var references = new ReferenceArray();

                var modelCurves = new List<Curve>();

                Polyloop polyloop = null;
                Autodesk.Revit.DB.Plane plane = null;
                Autodesk.Revit.DB.SketchPlane sketchPlane = null;

                polyloop = energyAnalysisSurface.GetPolyloop();

                int numPoints = polyloop.GetPoints().Count;
                var points = polyloop.GetPoints();

                // Edges join consecutive points, and a closing edge returns to the first: four
                // points give 0-1, 1-2, 2-3 and 3-0. A one-point loop yields a zero-length closing
                // line, which Line.CreateBound rejects.
                for (var i = 0; i < numPoints - 1; i++)
                {
                    modelCurves.Add(Line.CreateBound(
                        points[i].Subtract(translationInward), points[i + 1].Subtract(translationInward)));
                }

                modelCurves.Add(Line.CreateBound(points[numPoints - 1].Subtract(translationInward), points[0].Subtract(translationInward)));


                // The sketch plane passes through the shifted centroid, with the loop direction as
                // its normal. All points are shifted by the same vector, so the curves stay in
                // this plane for NewModelCurve.
                plane = familyDocument.Application.Create.NewPlane(polyloop.Direction, polyloop.Centroid.Subtract(translationInward));
                sketchPlane = SketchPlane.Create(familyDocument, plane);

                foreach (Curve curve in modelCurves)
                {
                    ModelCurve modelCurve = familyDocument.FamilyCreate.NewModelCurve(curve, sketchPlane);
                    references.Append(modelCurve.GeometryCurve.Reference);
                }

                // true asks for a solid form capped from the closed profile. Its solid is what the
                // boolean steps below cut.
                var form = familyDocument.FamilyCreate.NewFormByCap(true, references);


                if (energyAnalysisSurface.SurfaceType != EnergyAnalysisSurfaceType.Roof || roofTypeFromCeiling)
                {
                    try
                    {
                        var formSolid = form.GetFirstSolid(this.geomOptions);

                        Solid combinedSolid = null;
                        try
                        {
                            // The space solid is the cutter. If the boolean throws, the same
                            // intersection is tried with the operands swapped, and if that also
                            // throws, combinedSolid stays null.
                            combinedSolid = BooleanOperationsUtils.ExecuteBooleanOperation(formSolid, boundingCutOf, BooleanOperationsType.Intersect);
                        }
                        catch (Exception ex)
                        {
                            this.Logger.LogException(ex);
                            try
                            {
                                combinedSolid = BooleanOperationsUtils.ExecuteBooleanOperation(boundingCutOf, formSolid, BooleanOperationsType.Intersect);
                            }
                            catch (Exception ex1)
                            {
                                this.Logger.LogException(ex1);
                            }
                        }

                        // An empty or failed cut is retried against the source element's solid
                        // from the host document. If that is also empty, the uncut form solid is
                        // kept, as long as it has surface area.
                        if (combinedSolid is null || (combinedSolid is not null && combinedSolid.SurfaceArea <= 0))
                        {
                            if (formSolid is not null && formSolid.SurfaceArea > 0)
                            {
                                if (!String.IsNullOrWhiteSpace(energyAnalysisSurface.CADObjectUniqueId))
                                {
                                    try
                                    {
                                        var originalElement = this.currentDocument.GetElement(energyAnalysisSurface.CADObjectUniqueId);
                                        if (originalElement is not null)
                                        {
                                            var sourceSolid = originalElement.GetFirstSolid(geomOptions);
                                            if (sourceSolid is not null)
                                            {
                                                combinedSolid = BooleanOperationsUtils.ExecuteBooleanOperation(formSolid, sourceSolid, BooleanOperationsType.Intersect);
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        this.Logger.LogException(ex);
                                    }
                                }

                                if (combinedSolid is null || (combinedSolid is not null && combinedSolid.SurfaceArea <= 0))
                                {
                                    combinedSolid = formSolid;
                                }
                            }
                        }

                        // The temporary form is deleted once its solid has been read. The free
                        // form built from the chosen solid takes its place in the family.
                        familyDocument.Delete(form.Id);
                        form = null;

                        // When every candidate is empty, nothing is created and null is returned,
                        // so the caller adds no mapping.
                        if (combinedSolid is not null && combinedSolid.SurfaceArea > 0)
                        {
                            resultSolid = FreeFormElement.Create(familyDocument, combinedSolid);
                        }

                    }
                    catch (Exception ex)
                    {
                        if (form != null)
                        {
                            familyDocument.Delete(form.Id);
                        }
                        this.Logger.LogException(ex);
                    }
                }
                else if (form != null)
                {
                    // Roof elements keep the uncut form and are not clipped to the space.
                    resultSolid = form;
                }

                transaction3.Commit();
            }
            return resultSolid;
        }

        /// <summary>
        /// Applies the same shift, cap and clip sequence as CreateSurfaceAtWall to an opening
        /// polyloop. The form is created inside the try, so a failure there is logged, any form
        /// made is deleted, and null is returned. Failures while building the curves leave the
        /// method uncommitted.
        /// </summary>
        private FreeFormElement CreateOpeningAtWall(Document familyDocument, XYZ translationInward, Solid boundingCutOf, EnergyAnalysisOpening energyAnalysisOpening)
        {
            FreeFormElement resultSolid = null;
            using (Transaction transaction3 = new Transaction(familyDocument))
            {
                SketchPlane sketchPlane = null;
                Autodesk.Revit.DB.Plane plane = null;
                IList<XYZ> points = null;
                int numPoints = 0;

                Polyloop polyloop = energyAnalysisOpening.GetPolyloop();
                var modelCurves = new List<Curve>();
                ReferenceArray references = new ReferenceArray();

                transaction3.Start("Create Energy Analysis Surface Opening FreeFormElement");
                FailureHandlingOptions failureHandlingOptions = transaction3.GetFailureHandlingOptions();
                failureHandlingOptions.SetFailuresPreprocessor(new SwallowMassLineInaccuracyWarnings());
                transaction3.SetFailureHandlingOptions(failureHandlingOptions);

                references = new ReferenceArray();
                numPoints = polyloop.GetPoints().Count;
                points = polyloop.GetPoints();


                for (var i = 0; i < numPoints - 1; i++)
                {
                    modelCurves.Add(Line.CreateBound(
                        points[i].Subtract(translationInward), points[i + 1].Subtract(translationInward)));
                }

                modelCurves.Add(Line.CreateBound(points[numPoints - 1].Subtract(translationInward), points[0].Subtract(translationInward)));

                plane = familyDocument.Application.Create.NewPlane(polyloop.Direction, polyloop.Centroid.Subtract(translationInward));
                sketchPlane = SketchPlane.Create(familyDocument, plane);


                foreach (Curve curve in modelCurves)
                {
                    ModelCurve modelCurve = familyDocument.FamilyCreate.NewModelCurve(curve, sketchPlane);
                    references.Append(modelCurve.GeometryCurve.Reference);
                }

                Form form = null;

                try
                {
                    form = familyDocument.FamilyCreate.NewFormByCap(true, references);
                    var formSolid = form.GetFirstSolid(this.geomOptions);

                    Solid combinedSolid = null;
                    try
                    {
                        combinedSolid = BooleanOperationsUtils.ExecuteBooleanOperation(formSolid, boundingCutOf, BooleanOperationsType.Intersect);
                    }
                    catch (Exception ex)
                    {
                        this.Logger.LogException(ex);
                        try
                        {
                            combinedSolid = BooleanOperationsUtils.ExecuteBooleanOperation(boundingCutOf, formSolid, BooleanOperationsType.Intersect);
                        }
                        catch (Exception ex1)
                        {
                            this.Logger.LogException(ex1);
                        }

                    }

                    if (combinedSolid is null || (combinedSolid is not null && combinedSolid.SurfaceArea <= 0))
                    {
                        if (formSolid is not null && formSolid.SurfaceArea > 0)
                        {
                            if (!String.IsNullOrWhiteSpace(energyAnalysisOpening.CADObjectUniqueId))
                            {
                                try
                                {
                                    var originalElement = this.currentDocument.GetElement(energyAnalysisOpening.CADObjectUniqueId);
                                    if (originalElement is not null)
                                    {
                                        var sourceSolid = originalElement.GetFirstSolid(geomOptions);
                                        if (sourceSolid is not null)
                                        {
                                            combinedSolid = BooleanOperationsUtils.ExecuteBooleanOperation(formSolid, sourceSolid, BooleanOperationsType.Intersect);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    this.Logger.LogException(ex);
                                }
                            }

                            if (combinedSolid is null || (combinedSolid is not null && combinedSolid.SurfaceArea <= 0))
                            {
                                combinedSolid = formSolid;
                            }
                        }
                    }

                    familyDocument.Delete(form.Id);

                    if (combinedSolid is not null && combinedSolid.SurfaceArea > 0)
                    {
                        resultSolid = FreeFormElement.Create(familyDocument, combinedSolid);
                    }


                }
                catch (Exception ex)
                {
                    try
                    {
                        if (form != null)
                        {
                            familyDocument.Delete(form.Id);
                        }
                    }
                    catch (Exception ex1)
                    {
                        this.Logger.LogException(ex1);
                    }

                    this.Logger.LogException(ex);
                }

                transaction3.Commit();
            }
            return resultSolid;
        }

        /// <summary>
        /// Draws the surface polyloop unshifted as a capped form and returns the form without
        /// clipping. An exception leaves the method before commit, and the caller's catch logs it.
        /// </summary>
        private Form CreateSurfaceCenterOfWalls(Document familyDocument, EnergyAnalysisSurface energyAnalysisSurface)
        {
            Form resultSolid = null;
            var references = new ReferenceArray();
            Autodesk.Revit.DB.Plane plane = null;
            Autodesk.Revit.DB.SketchPlane sketchPlane = null;
            Polyloop polyloop = null;
            using (var transaction = new Autodesk.Revit.DB.Transaction(familyDocument, "Creating Energy Surface Form"))
            {
                transaction.Start();
                FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
                failureHandlingOptions.SetFailuresPreprocessor(new SwallowMassLineInaccuracyWarnings());
                transaction.SetFailureHandlingOptions(failureHandlingOptions);

                var modelCurves = new List<Curve>();

                polyloop = energyAnalysisSurface.GetPolyloop();

                int numPoints = polyloop.GetPoints().Count;
                var points = polyloop.GetPoints();
                for (var i = 0; i < numPoints - 1; i++)
                {
                    modelCurves.Add(Line.CreateBound(
                        points[i], points[i + 1]));
                }

                modelCurves.Add(Line.CreateBound(points[numPoints - 1], points[0]));

                plane = familyDocument.Application.Create.NewPlane(polyloop.Direction, polyloop.Centroid);
                sketchPlane = SketchPlane.Create(familyDocument, plane);

                foreach (Curve curve in modelCurves)
                {
                    ModelCurve modelCurve = familyDocument.FamilyCreate.NewModelCurve(curve, sketchPlane);
                    references.Append(modelCurve.GeometryCurve.Reference);
                }

                resultSolid = familyDocument.FamilyCreate.NewFormByCap(true, references);

                transaction.Commit();
            }

            return resultSolid;
        }

        /// <summary>
        /// Unshifted counterpart for openings. Errors are logged here and null is returned, and the
        /// transaction is committed either way.
        /// </summary>
        private static Form CreateOpeningCenterOfWalls(Document familyDocument, EnergyAnalysisOpening energyAnalysisOpening, ILogger logger)
        {
            Form resultSolid = null;
            using (Transaction transaction3 = new Transaction(familyDocument))
            {
                transaction3.Start("Creating Energy Opening Form");
                FailureHandlingOptions failureHandlingOptions = transaction3.GetFailureHandlingOptions();
                failureHandlingOptions.SetFailuresPreprocessor(new SwallowMassLineInaccuracyWarnings());
                transaction3.SetFailureHandlingOptions(failureHandlingOptions);
                try
                {

                    var references = new ReferenceArray();
                    Polyloop polyloop = energyAnalysisOpening.GetPolyloop();

                    var modelCurves = new List<Curve>();


                    int numPoints = polyloop.GetPoints().Count;
                    var points = polyloop.GetPoints();
                    for (var i = 0; i < numPoints - 1; i++)
                    {
                        modelCurves.Add(Line.CreateBound(
                            points[i], points[i + 1]));
                    }

                    modelCurves.Add(Line.CreateBound(points[numPoints - 1], points[0]));

                    var plane = familyDocument.Application.Create.NewPlane(polyloop.Direction, polyloop.Centroid);
                    var sketchPlane = SketchPlane.Create(familyDocument, plane);

                    foreach (Curve curve in modelCurves)
                    {
                        var modelCurve = familyDocument.FamilyCreate.NewModelCurve(curve, sketchPlane);
                        references.Append(modelCurve.GeometryCurve.Reference);
                    }

                    resultSolid = familyDocument.FamilyCreate.NewFormByCap(true, references);

                }
                catch (Exception ex)
                {
                    logger.LogException(ex);
                }

                transaction3.Commit();
            }
            return resultSolid;
        }

        /// <summary>
        /// Makes one model line on a plane through point2 with the given normal. The normal must be
        /// perpendicular to the line, or the line does not lie in the plane and NewModelCurve
        /// throws. The caller must have a transaction open on familyDocument.
        /// </summary>
        private static ModelCurve GetModelcurve(Document familyDocument, XYZ point1, XYZ point2, XYZ normal)
        {

            var line = Line.CreateBound(point1, point2);
            var plane = familyDocument.Application.Create.NewPlane(normal, point2);
            var sketchPlane = SketchPlane.Create(familyDocument, plane);
            var modelCurve = familyDocument.FamilyCreate.NewModelCurve(line, sketchPlane);

            return modelCurve;
        }

        /// <summary>
        /// Adds a vertical face for each adjacent wall whose type name contains Interior. The face
        /// is a rectangle raised from the wall's location line, cut to the union of all adjacent
        /// walls and roofs and to the space's extrusion. Results are registered under Interior
        /// Partition Surface plus the wall id, so a wall shared by two spaces is mapped once.
        /// </summary>
        private void AddInteriorWalls(Document document, Document familyDocument, Autodesk.Revit.DB.Options geomOptions, EnergyAnalysisSpace energyAnalysisSpace, AssocOutputInfo assocOutputInfo)
        {
            // When no adjacency entry matches, walls stays empty and roofs null, and nothing is
            // added for the space.
            var spatialElementAdjacentsBoundaryInfo = this.spatialElementAdjacentsBoundaryInfos.Where(seab => seab.SpatialElement.UniqueId == energyAnalysisSpace.CADObjectUniqueId).FirstOrDefault();
            IEnumerable<ElementId> walls = Enumerable.Empty<ElementId>();
            IEnumerable<ElementId> roofs = null;
            if (spatialElementAdjacentsBoundaryInfo != null)
            {
                walls = spatialElementAdjacentsBoundaryInfo.AdjacentWalls;
                roofs = spatialElementAdjacentsBoundaryInfo.AdjacentRoofs;
            }


            if (walls != null)
            {
                var geoWalls = new List<Autodesk.Revit.DB.Wall>();
                Autodesk.Revit.DB.Wall geoWall = null;
                foreach (var wallId in walls)
                {
                    geoWall = document.GetElement(wallId) as Autodesk.Revit.DB.Wall;

                    if (geoWall != null)
                    {
                        // The match is a case-sensitive substring check, so a type named interior
                        // partition is not selected.
                        var isInterior = geoWall.WallType.Name.Contains("Interior");
                        if (isInterior)
                        {
                            geoWalls.Add(geoWall);
                        }

                    }
                }

                // Unions every adjacent wall, interior or not, and then the roofs. The first solid
                // found seeds the union, and a failed union is logged while the previous result is
                // kept.
                Solid combinedSolid = null;
                foreach (var walltId in walls)
                {
                    try
                    {
                        var wallElement = document.GetElement(walltId);

                        if (wallElement == null)
                        {
                            continue;
                        }

                        var wallSolid = wallElement.GetFirstSolid(geomOptions);
                        if (wallSolid != null)
                        {
                            if (combinedSolid == null)
                            {
                                combinedSolid = wallSolid;
                                continue;
                            }
                            combinedSolid = BooleanOperationsUtils.ExecuteBooleanOperation(wallSolid, combinedSolid, BooleanOperationsType.Union);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                }

                if (roofs != null)
                {
                    foreach (var roofId in roofs)
                    {
                        try
                        {
                            var floorElement = document.GetElement(roofId);

                            if (floorElement != null)
                            {
                                var floorSolid = floorElement.GetFirstSolid(geomOptions);
                                if (floorSolid != null)
                                {
                                    if (combinedSolid == null)
                                    {
                                        combinedSolid = floorSolid;
                                        continue;
                                    }
                                    combinedSolid = BooleanOperationsUtils.ExecuteBooleanOperation(combinedSolid, floorSolid, BooleanOperationsType.Union);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex);
                        }
                    }
                }

                foreach (var wall in geoWalls)
                {
                    try
                    {
                        Form form = null;
                        FreeFormElement freeForm = null;

                        using (Transaction transaction = new Transaction(familyDocument))
                        {
                            transaction.Start("Creating interior walls");
                            try
                            {


                                if (wall != null)
                                {
                                    // A non-null cached solid for this wall id is copied into the
                                    // family as a free form, and the geometry steps are skipped. A
                                    // missing or null entry falls through to them.
                                    bool useCache = false;
                                    if (CachedInteriorWallSurfaces != null && CachedInteriorWallSurfaces.ContainsKey(wall.Id.IntegerValue))
                                    {
                                        try
                                        {
                                            var solid = CachedInteriorWallSurfaces[wall.Id.IntegerValue];
                                            if (solid != null)
                                            {
                                                freeForm = FreeFormElement.Create(familyDocument, solid);
                                                useCache = true;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.LogException(ex);
                                        }
                                    }

                                    if (!useCache)
                                    {
                                        var wallSolid = wall.GetFirstSolid(geomOptions);

                                        if (wallSolid != null)
                                        {
                                            var spatialElement = document.GetElement(energyAnalysisSpace.CADObjectUniqueId) as SpatialElement;
                                            // Rectangle height is the space's InnerVolume over its
                                            // Area, for example 300 / 100 = 3. For a Room it is
                                            // replaced by UnboundedHeight.
                                            var depth = energyAnalysisSpace.InnerVolume / energyAnalysisSpace.Area;

                                            if (spatialElement is Room room)
                                            {
                                                depth = room.UnboundedHeight;
                                            }
                                            var loc = wall.Location;
                                            if (loc != null)
                                            {
                                                var locurv = loc as LocationCurve;
                                                if (locurv != null)
                                                {
                                                    var points = new ReferenceArray();
                                                    var p1 = locurv.Curve.GetEndPoint(0);
                                                    var p2 = locurv.Curve.GetEndPoint(1);
                                                    var normal = XYZ.BasisZ;
                                                    // The normal comes from the last exterior side face,
                                                    // evaluated at half of its UV box maximum. With no
                                                    // face it stays BasisZ; the vertical edges then do
                                                    // not lie in the plane, and the exception is logged
                                                    // below.
                                                    var sideFaces = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Exterior);
                                                    foreach (var refs in sideFaces)
                                                    {
                                                        var genOb = wall.GetGeometryObjectFromReference(refs);
                                                        var surface = genOb as Autodesk.Revit.DB.Face;
                                                        if (surface != null)
                                                        {
                                                            normal = surface.ComputeNormal(new UV(surface.GetBoundingBox().Max.U / 2.0, surface.GetBoundingBox().Max.V / 2.0));
                                                        }
                                                    }


                                                    // p3 and p4 lift the endpoints by depth. The model
                                                    // lines run p2 to p1, p1 to p3, p3 to p4, and back
                                                    // to p2.
                                                    var p4 = new XYZ(p2.X, p2.Y, p2.Z + depth);
                                                    var p3 = new XYZ(p1.X, p1.Y, p1.Z + depth);
                                                    var mB1 = GetModelcurve(familyDocument, p2, p1, normal);
                                                    points.Append(mB1.GeometryCurve.Reference);
                                                    var mB2 = GetModelcurve(familyDocument, p1, p3, normal);
                                                    points.Append(mB2.GeometryCurve.Reference);
                                                    var mB3 = GetModelcurve(familyDocument, p3, p4, normal);
                                                    points.Append(mB3.GeometryCurve.Reference);
                                                    var mB4 = GetModelcurve(familyDocument, p4, p2, normal);
                                                    points.Append(mB4.GeometryCurve.Reference);

                                                    form = familyDocument.FamilyCreate.NewFormByCap(true, points);
                                                    var formSolid = form.GetFirstSolid(geomOptions);
                                                    // combinedSolid is cut by each extrusion of the
                                                    // spatial element at its boundary centre and
                                                    // reassigned. Later walls of this space start from
                                                    // the already cut solid.
                                                    foreach (var solid in SpatialElementUtils.GetSpatialElementExtrusionSolids(document, spatialElement, depth, SpatialElementBoundaryLocation.Center))
                                                    {
                                                        combinedSolid = BooleanOperationsUtils.ExecuteBooleanOperation(combinedSolid, solid, BooleanOperationsType.Intersect);
                                                    }

                                                    // The wall rectangle's form solid is cut to the
                                                    // combined solid. The free form keeps only the part
                                                    // inside the adjacent walls, roofs and space
                                                    // extrusion.
                                                    var intersectedSolid = BooleanOperationsUtils.ExecuteBooleanOperation(formSolid, combinedSolid, BooleanOperationsType.Intersect);

                                                    freeForm = FreeFormElement.Create(familyDocument, intersectedSolid);
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                Logger.LogException(ex);
                            }
                            // The transaction commits even after a logged failure, so model lines
                            // already created stay in the family.
                            transaction.Commit();

                        }

                        if (freeForm is not null)
                        {
                            // The id is built from the wall alone, for example Interior Partition
                            // Surface 12345. A second space bounded by the same wall finds it
                            // already present.
                            var cadObjectId = $"Interior Partition Surface {wall.Id.IntegerValue}";
                            if (!AssocHandler.EnergySurfaceAssocInfos.ContainsKey(cadObjectId))
                            {
                                var energySurfaceXMLAssocInfo = new EnergySurfaceAssocInfo(freeForm, energyAnalysisSpace, cadObjectId, wall, wall.Name);
                                energySurfaceXMLAssocInfo.UpdateOldLabels(AssocHandler.XMLAssocInformation);

                                AssocHandler.EnergySurfaceAssocInfos.Add(cadObjectId, energySurfaceXMLAssocInfo);
                                energySurfaceXMLAssocInfo.AddAssocMapping(assocOutputInfo);
                            }

                        }

                        // The cap form is deleted in its own transaction, whether or not the free
                        // form was built.
                        if (form != null)
                        {
                            using (var transaction1 = new Transaction(familyDocument))
                            {
                                transaction1.Start("Removing Cap form");
                                familyDocument.Delete(form.Id);
                                transaction1.Commit();
                            }

                        }
                    }
                    catch (Exception ex)
                    {

                        this.Logger.LogException(ex);
                    }
                }

            }
        }
    }
}
