/*
 * Builds solids for rooms and spaces and the surfaces of the walls, roofs, ceilings, floors and
 * openings next to them inside a new conceptual-mass family document, then exports that family as
 * SAT plus a text file of association records. Callers set the static spatial-element filter
 * first, then call CreateSimplifiedGeometryWithoutEnergyAnalysisDetailModel, which clears earlier
 * export files and takes either the solids-only path or the full path. The full path creates every
 * room solid and caches it in spatialElementSolids before any surface work starts, because insert
 * intersections read those cached room solids. It then walks adjacency data grouped by host
 * element and turns each boundary loop into a capped form and then a FreeFormElement. Each result
 * is registered once in AssocHandler's shared dictionaries under a string id built from the host
 * element.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Architecture;
using RENNETOR.LiveLink.Revit.Interfaces;
using LiveLinkForRevitUtils;
using LiveLinkForRevitUtils.AssocHandling;
using Document = Autodesk.Revit.DB.Document;
using Opening = Autodesk.Revit.DB.Opening;
using View3D = Autodesk.Revit.DB.View3D;
using Wall = Autodesk.Revit.DB.Wall;
using SpatialElement = Autodesk.Revit.DB.SpatialElement;
using Visibility = System.Windows.Visibility;

namespace RENNETOR.LiveLink.Revit.GeometryHandling
{
    /// <summary>
    /// Owns the geometry options, the family document reference and the per-run room solids for one
    /// export run; Dispose releases the filter elements and the display style but does not close
    /// any document.
    /// </summary>
    public class RoomSurfacesHandler : IDisposable
    {
        public ILogger Logger { get; private set; }
        public bool OnlyExportInteriorClosedShellToSAT = true;

        public static List<string> createdView = new List<string>();

        private IConfigurationSettings configurationSettings;
        /// <summary>
        /// Geometry options that compute references, set to medium detail; spatial element geometry
        /// is read with these. Each export entry point recreates them before any geometry work, so
        /// they stay null until then.
        /// </summary>
        private Options geomOptions;
        /// <summary>
        /// Medium-detail options without references. These are used for every temporary form, cap
        /// and host solid read in the family document, and they are assigned in the same place as
        /// geomOptions.
        /// </summary>
        private Options geomOptionsWithoutReferences;
        /// <summary>
        /// Only released in Dispose; nothing in this class assigns it.
        /// </summary>
        private AnalysisDisplayStyle markerAnalysisDisplayStyle;
        /// <summary>
        /// Host project document of the current run, assigned at the start of
        /// CreateSimplifiedGeometryWithoutEnergyAnalysisDetailModel. Wall, roof, ceiling and floor
        /// ids from the adjacency data are resolved against it.
        /// </summary>
        private Document currentDocument;
        private readonly IProgressPresenter progressPresenter;

        /// <summary>
        /// Copy of the adjacency list taken when the handler is built, so boundary data added to
        /// AssocHandler afterwards is not seen by this instance.
        /// </summary>
        private List<SpatialElementAdjacentsBoundaryInfo> spatialElementAdjacentsBoundaryInfos;

        /// <summary>
        /// Room solid per spatial element unique id, filled only by the full export path and read
        /// when insert intersection volumes are widened by room solids; because Add is used, a
        /// unique id may appear only once per handler.
        /// </summary>
        private Dictionary<string, Solid> spatialElementSolids = new Dictionary<string, Solid>();

        /// <summary>
        /// Groups insert surfaces by the category name of the insert; that key later becomes the
        /// type label passed to SurfaceAssocInfo.
        /// </summary>
        public class InsertSurfaces
        {
            public Dictionary<string, List<InsertSurface>> Surfaces { get; set; }

            public InsertSurfaces()
            {
                Surfaces = new Dictionary<string, List<InsertSurface>>();
            }
        }

        /// <summary>
        /// One surface cut for an insert: the free-form element in the family document and the
        /// project element it belongs to.
        /// </summary>
        public class InsertSurface
        {
            public FreeFormElement SurfaceForm { get; set; }
            public Element Element { get; set; }

            /// <summary>
            /// Set only on the curtain-wall path, where it holds the partial solid left after the
            /// curtain box is subtracted; other paths leave it null.
            /// </summary>
            public Solid solid { get; set; }

            public InsertSurface(FreeFormElement surfaceForm, Element element, Solid solid = null)
            {
                Element = element;
                SurfaceForm = surfaceForm;
                this.solid = solid;
            }
        }

        public Dictionary<string, List<string>> CreatedInteriorWallSurfaces = new Dictionary<string, List<string>>();

        /// <summary>
        /// Released in Dispose; no code in this class creates them.
        /// </summary>
        private SelectionFilterElement filterElement, hidefilterElement;

        private ElementCategoryFilter elementDoorCategoryFilter;

        /// <summary>
        /// Static, so the list set through one handler is the one every handler uses. While it is
        /// null the export entry point deletes old files and does nothing more.
        /// </summary>
        private static List<string> SpatialElementUniqueIdFilters = null;

        private Dictionary<int, List<string>> wallsToRoomSolids;

        /// <summary>
        /// Shared across all instances and emptied only by ClearCache.
        /// </summary>
        private readonly static Dictionary<int, Solid> CachedInteriorWallSurfaces = new Dictionary<int, Solid>();

        /// <summary>
        /// The adjacency snapshot is taken here, so AssocHandler must already hold its boundary
        /// adjacency data when the handler is created.
        /// </summary>
        public RoomSurfacesHandler(IConfigurationSettings configurationSettings, ILogger logger, IProgressPresenter progressPresenter)
        {
            this.progressPresenter = progressPresenter;
            Logger = logger;
            this.configurationSettings = configurationSettings;
            // Cast throws if any adjacency entry is not a SpatialElementAdjacentsBoundaryInfo.
            this.spatialElementAdjacentsBoundaryInfos = AssocHandler.SpatialElementBoundaryAdjacency.SpatialElementAdjacentsBoundaryInfos.Cast<SpatialElementAdjacentsBoundaryInfo>().ToList();
        }

        /// <summary>
        /// Empties the static interior-wall cache for all handlers; instance state such as
        /// spatialElementSolids is not touched.
        /// </summary>
        public static void ClearCache()
        {
            if (CachedInteriorWallSurfaces != null)
            {
                CachedInteriorWallSurfaces.Clear();
            }
        }

        /// <summary>
        /// Releases the display style and filter elements and forgets the project document; calling
        /// it twice is harmless because each field is nulled after release.
        /// </summary>
        public void Dispose()
        {
            if (markerAnalysisDisplayStyle != null)
            {
                markerAnalysisDisplayStyle.Dispose();
                markerAnalysisDisplayStyle = null;
            }
            if (currentDocument != null)
            {
                currentDocument = null;
            }
            if (filterElement != null)
            {
                filterElement.Dispose();
                filterElement = null;
            }
            if (hidefilterElement != null)
            {
                hidefilterElement.Dispose();
                hidefilterElement = null;
            }
        }

        /// <summary>
        /// Replaces the static filter for every handler; the same list object is kept, so later
        /// changes to it by the caller are visible here.
        /// </summary>
        public void SetSpatialElementsFilter(List<string> spatialElementsUniqueIds)
        {
            SpatialElementUniqueIdFilters = spatialElementsUniqueIds;
        }

        /// <summary>
        /// Clears earlier export files, then runs the solids-only or the full export, but only when
        /// a filter list has been set; with no filter, only the deletions happen.
        /// </summary>
        public void CreateSimplifiedGeometryWithoutEnergyAnalysisDetailModel(Document document, bool onlySpatialElementSolids)
        {
            currentDocument = document;
            // Removes per-space files from earlier runs; any file that cannot be deleted throws
            // and stops the whole export.
            var existingFiles = Directory.EnumerateFiles(SynchronizationOptions.ExportFolder, "RENNETOR_SpatialElement_*_energySpaceName_*.*");

            foreach (var file in existingFiles)
            {
                File.Delete(file);
            }

            // ToList materialises the file names before deleting, so the directory is not
            // enumerated while it is being changed.
            var existingFilesToDelete = Directory.EnumerateFiles(SynchronizationOptions.ExportFolder, "RENNETOR_EnergyAnalysisSpace_*SpaceAndSurfaces.sat").ToList();
            foreach (var file in existingFilesToDelete)
            {
                File.Delete(file);
            }

            // An empty, non-null filter still runs an export; it just produces a family with no
            // room solids.
            if (SpatialElementUniqueIdFilters != null)
            {
                if (onlySpatialElementSolids)
                {
                    CreateOnlySpatialElementSolids(document, SpatialElementUniqueIdFilters);
                }
                else
                {
                    CreateSpaceAndSurfaces(document);
                }
            }
        }

        /// <summary>
        /// Solids-only export: one free-form element per room solid in a fresh mass family,
        /// exported as SAT together with the association text file. Unlike the full path, it does
        /// not fill spatialElementSolids.
        /// </summary>
        private void CreateOnlySpatialElementSolids(Document document, List<string> spatialElementIds)
        {
            Document spaceEnergyAnalysisDoc = null;
            try
            {
                string templateFullFilename = Paths.GetConceptualMassTemplate(document);

                spaceEnergyAnalysisDoc = document.Application.NewFamilyDocument(templateFullFilename);
                // The family is first saved at a fixed name in the export folder so later Save
                // calls and the export have a file to write to.
                string familyFileName = Path.Combine(SynchronizationOptions.ExportFolder, "RENNETOR_EnergyAnalysisSpace_SpaceAndSurfaces.rfa");
                File.Delete(familyFileName);

                // Save is allowed to overwrite, so the delete before it only matters if the old
                // file is locked, in which case Delete throws first.
                spaceEnergyAnalysisDoc.SaveAs(familyFileName, new SaveAsOptions { OverwriteExistingFile = true });

                var viewFileType = new FilteredElementCollector(spaceEnergyAnalysisDoc).OfClass(typeof(ViewFamilyType)).ToElements();

                // First throws when the template has no view family type named "3D View", which
                // ends the export before any geometry is made.
                ElementId a3DViewTypeId = viewFileType.Where(e => e.Name == "3D View").First().Id;
                View3D aView3D = null;
                IList<ElementId> aViewIdList = null;

                // Copies the project's units into the family so exported lengths use the same
                // units as the source model.
                using (Transaction t = new Transaction(spaceEnergyAnalysisDoc))
                {
                    t.Start("Setting units of spatial Elements export document");
                    spaceEnergyAnalysisDoc.SetUnits(document.GetUnits());
                    t.Commit();
                }
                AssocOutputInfo assocOutputInfo = new AssocOutputInfo(2);

                // Both option sets must be ready before CreateSpatialElementSolid runs, since it
                // reads geomOptions from the field.
                geomOptionsWithoutReferences = document.Application.Create.NewGeometryOptions();
                geomOptionsWithoutReferences.ComputeReferences = false;
                geomOptionsWithoutReferences.DetailLevel = ViewDetailLevel.Medium;

                geomOptions = document.Application.Create.NewGeometryOptions();
                geomOptions.ComputeReferences = true;
                geomOptions.DetailLevel = ViewDetailLevel.Medium;

                Logger.Log("Starting spatial elements geometries");
                // Each id is processed independently; ids that do not resolve to a spatial element
                // are skipped inside the called method.
                foreach (var spatialElementId in spatialElementIds)
                {
                    CreateSpatialElementSolid(document, spatialElementId, spaceEnergyAnalysisDoc, assocOutputInfo);
                }

                // The isometric view is created in the same transaction as the export, because SAT
                // export takes the ids of views to export.
                using (Transaction t = new Transaction(spaceEnergyAnalysisDoc))
                {
                    t.Start("Export SpatialElement Spaces");
                    aView3D = View3D.CreateIsometric(spaceEnergyAnalysisDoc, a3DViewTypeId);
                    ViewUtils.HideAnnotationsInFamilyDocumentView3D(spaceEnergyAnalysisDoc, aView3D);

                    aViewIdList = new List<ElementId> { aView3D.Id };
                    // The SAT file name comes from the family name with .rfa replaced by .sat, so
                    // both files share one stem in the export folder.
                    spaceEnergyAnalysisDoc.Export(SynchronizationOptions.ExportFolder, "RENNETOR_EnergyAnalysisSpace_SpaceAndSurfaces.rfa".Replace(".rfa", ".sat"), aViewIdList, new SATExportOptions());
                    // Association records gathered in assocOutputInfo during solid creation are
                    // written beside the SAT file as a .txt file.
                    assocOutputInfo.WriteSimplifiedRoomToFile(Path.Combine(SynchronizationOptions.ExportFolder, "RENNETOR_EnergyAnalysisSpace_SpaceAndSurfaces.rfa".Replace(".rfa", ".txt")), configurationSettings.CreateBoundarySelections);
                    t.Commit();
                }

                // Save is called after the export transaction commits, so the saved family
                // includes the view.
                spaceEnergyAnalysisDoc.Save();
            }
            finally
            {
                // The family document is closed even when creation or export throws; an exception
                // still propagates to the caller after closing.
                if (spaceEnergyAnalysisDoc != null)
                {
                    // close
                    spaceEnergyAnalysisDoc.Close();
                }
            }
        }

        /// <summary>
        /// Example: ("Creating wall surfaces", 3, 10) shows "Creating wall surfaces (3 of 10)".
        /// </summary>
        private void UpdateProgress(string progressText, int progressValue, int endValue)
        {
            progressPresenter.ProgressMessage = "" + progressText + " (" + progressValue + " of " + endValue + ")";
        }

        /// <summary>
        /// Full export: room solids first, then wall, roof, ceiling, floor and opening surfaces,
        /// all in one mass family that is then exported as SAT and text. The progress UI is shown
        /// for the run and hidden in finally.
        /// </summary>
        private void CreateSpaceAndSurfaces(Document document)
        {
            Document spaceEnergyAnalysisDoc = null;
            try
            {
                // Visibility comes from WPF; the presenter is assumed to show it in a window.
                progressPresenter.ProgressVisibility = Visibility.Visible;
                // get the template for SEs.

                string templateFullFilename = Paths.GetConceptualMassTemplate(document);

                // create conceptual mass family from it
                spaceEnergyAnalysisDoc = document.Application.NewFamilyDocument(templateFullFilename);

                string familyFileName = Path.Combine(SynchronizationOptions.ExportFolder, "RENNETOR_EnergyAnalysisSpace_SpaceAndSurfaces.rfa");
                File.Delete(familyFileName);

                spaceEnergyAnalysisDoc.SaveAs(familyFileName, new SaveAsOptions { OverwriteExistingFile = true });

                var viewFileType = new FilteredElementCollector(spaceEnergyAnalysisDoc).OfClass(typeof(ViewFamilyType)).ToElements();

                ElementId a3DViewTypeId = viewFileType.Where(e => e.Name == "3D View").First().Id;
                View3D aView3D = null;
                IList<ElementId> aViewIdList = null;

                using (Transaction t = new Transaction(spaceEnergyAnalysisDoc))
                {
                    t.Start("Setting units of energy analysis export document");
                    spaceEnergyAnalysisDoc.SetUnits(document.GetUnits());
                    t.Commit();
                }

                AssocOutputInfo assocOutputInfo = new AssocOutputInfo(2);

                // These options must be set before the room loop below, because
                // CreateSpatialElementSolid reads geomOptions.
                geomOptionsWithoutReferences = document.Application.Create.NewGeometryOptions();
                geomOptionsWithoutReferences.ComputeReferences = false;
                geomOptionsWithoutReferences.DetailLevel = ViewDetailLevel.Medium;

                geomOptions = document.Application.Create.NewGeometryOptions();
                geomOptions.ComputeReferences = true;
                geomOptions.DetailLevel = ViewDetailLevel.Medium;


                Logger.Log("Starting creating surface geometries");
                // The static filter is known to be non-null here, since the caller checks it
                // before calling this method.
                int progressMax = SpatialElementUniqueIdFilters.Count;
                int progressCurrent = 0;

                progressPresenter.ProgressMessage = "Creating room volumes";
                foreach (var spatialElementId in SpatialElementUniqueIdFilters)
                {
                    UpdateProgress("Creating room volumes", ++progressCurrent, progressMax);
                    var spatialElementSolid = CreateSpatialElementSolid(document, spatialElementId, spaceEnergyAnalysisDoc, assocOutputInfo);
                    // Caches each room solid for later insert intersections. A duplicate id in the
                    // filter makes Add throw, and an id with no geometry stores null.
                    spatialElementSolids.Add(spatialElementId, spatialElementSolid);
                }


                // Must run after the loop above, because CreateSolidForInsertIntersection widens
                // insert volumes with the room solids cached in spatialElementSolids.
                CreateSpaceAndSurfacesExtracted(document, spaceEnergyAnalysisDoc, familyFileName, assocOutputInfo);

                using (Transaction t = new Transaction(spaceEnergyAnalysisDoc))
                {
                    t.Start("Export Space and Surfaces");
                    aView3D = View3D.CreateIsometric(spaceEnergyAnalysisDoc, a3DViewTypeId);
                    ViewUtils.HideAnnotationsInFamilyDocumentView3D(spaceEnergyAnalysisDoc, aView3D);

                    aViewIdList = new List<ElementId> { aView3D.Id };

                    spaceEnergyAnalysisDoc.Export(SynchronizationOptions.ExportFolder, "RENNETOR_EnergyAnalysisSpace_SpaceAndSurfaces.rfa".Replace(".rfa", ".sat"), aViewIdList, new SATExportOptions());
                    assocOutputInfo.WriteSimplifiedRoomToFile(Path.Combine(SynchronizationOptions.ExportFolder, "RENNETOR_EnergyAnalysisSpace_SpaceAndSurfaces.rfa".Replace(".rfa", ".txt")), configurationSettings.CreateBoundarySelections);
                    t.Commit();
                }

                spaceEnergyAnalysisDoc.Save();
            }
            finally
            {
                if (spaceEnergyAnalysisDoc != null)
                {
                    // close
                    spaceEnergyAnalysisDoc.Close();
                }
                // Progress text and visibility are reset even on failure, so the UI does not stay
                // at the last step.
                progressPresenter.ProgressMessage = "";
                progressPresenter.ProgressVisibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Turns each solid of a spatial element into a free-form element in the family, registers
        /// the element in AssocHandler the first time it is seen, and returns the last solid read
        /// (null when the id does not resolve or there is no geometry).
        /// </summary>
        private Solid CreateSpatialElementSolid(Document document, string spatialElementUniqueId, Document familyDocument, AssocOutputInfo assocOutputInfo)
        {
            Solid aSolidForShell = null;
            var spatialElement = document.GetElement(spatialElementUniqueId) as SpatialElement;
            if (spatialElement != null)
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                // Uses the reference-computing options; this fails if the caller has not assigned
                // geomOptions first.
                var elementGeometry = spatialElement.get_Geometry(geomOptions);
                if (elementGeometry != null)
                {
                    // The foreach casts each geometry object to Solid, and that cast sits outside
                    // the try below.
                    foreach (Solid geometryOfSolid in elementGeometry)
                    {
                        try
                        {
                            aSolidForShell = geometryOfSolid as Solid;
                            FreeFormElement formEle = null;
                            // Each solid gets its own transaction, so a failure on one solid rolls
                            // back only that free form and is logged, while the rest continue.
                            using (Transaction ts = new Transaction(familyDocument))
                            {
                                ts.Start("Creating Spatial Element Free Form");

                                formEle = FreeFormElement.Create(familyDocument, geometryOfSolid);

                                ts.Commit();
                            }
                            if (formEle != null)
                            {
                                // Only the first form per spatial element is registered; the forms
                                // for later solids of the same element stay in the family without
                                // an association record.
                                if (!AssocHandler.SpatialElementAssocInfos.ContainsKey(spatialElement.UniqueId))
                                {
                                    var spatialElementAssocInfo = new SpatialElementAssocInfo(spatialElement, formEle, Logger);
                                    spatialElementAssocInfo.UpdateOldLabels(AssocHandler.XMLAssocInformation);
                                    spatialElementAssocInfo.AddAssocMapping(assocOutputInfo);
                                    AssocHandler.SpatialElementAssocInfos.Add(spatialElement.UniqueId, spatialElementAssocInfo);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex);
                        }
                    }
                }
                // Integer division gives whole seconds; for example, 2500 ms is logged as 2.
                Logger.Log($"Created spatial element geometry in {sw.ElapsedMilliseconds / 1000} seconds");
            }
            return aSolidForShell;
        }

        /// <summary>
        /// Walks the adjacency data grouped by host element and, depending on configuration,
        /// creates insert surfaces (openings, windows, curtain parts) and room-bounding surfaces
        /// for walls and roofs, bounding surfaces for ceilings and floors, and surfaces for faces
        /// whose host is unknown. Each surface is registered in AssocHandler and added to
        /// assocOutputInfo.
        /// </summary>
        private void CreateSpaceAndSurfacesExtracted(Document document, Document familyDocument, string familyFileName, AssocOutputInfo assocOutputInfo)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // open family
            try
            {
                // A failure to open the family file is only logged, and surface creation goes on
                // in the family document passed in.
                document.Application.OpenDocumentFile(familyFileName);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }

            try
            {
                wallsToRoomSolids = new Dictionary<int, List<string>>();

                // Merges each room's wall-face map into one lookup keyed by wall id, so a wall
                // bounding several rooms is handled once, with the faces from all of those rooms.
                var wallSurfaces = spatialElementAdjacentsBoundaryInfos
                            .SelectMany(s => s.AdjacentWallFaces)
                            .ToLookup(kvp => kvp.Key);

                // Progress counts distinct walls, because the lookup has one group per wall id.
                int progressMax = wallSurfaces.Count;
                int progressCurrent = 0;
                string progressText = "Creating wall surfaces";

                var done = new List<ElementId>();
                foreach (var kvp in wallSurfaces)
                {
                    var wallId = kvp.Key;
                    UpdateProgress(progressText, ++progressCurrent, progressMax);
                    // The done list guards against processing the same wall id twice within this
                    // run.
                    if (!done.Contains(wallId))
                    {
                        done.Add(wallId);
                        var wall = currentDocument.GetElement(wallId) as Wall;
                        var boundaryFaceInfos = kvp.SelectMany(p => p.Value);
                        // Any host that does not resolve to a Wall, or whose wall type function is
                        // not Interior, is labelled ExteriorWall.
                        string wallTypeName = "ExteriorWall";
                        if (wall != null)
                        {
                            if (wall.WallType.Function == WallFunction.Interior)
                            {
                                wallTypeName = "InteriorWall";
                            }
                        }

                        // Insert surfaces need a real Wall, because the insert search and offsets
                        // use wall properties.
                        if (configurationSettings.SynchronizeSurfaceOpenings && wall != null)
                        {
                            var curtainWallInsertSurfaces = CreateWallInsertSurfaces(document, familyDocument, wall, boundaryFaceInfos);

                            // The counter runs across every category of this wall's inserts and
                            // restarts at 0 for the next wall.
                            int surfaceId = 0;
                            foreach (var surfaces in curtainWallInsertSurfaces.Surfaces)
                            {
                                var wallTypeNameTmp = surfaces.Key;
                                foreach (var surface in surfaces.Value)
                                {
                                    var ele = surface.Element;
                                    var surfaceForm = surface.SurfaceForm;
                                    if (surfaceForm != null)
                                    {
                                        // Example: the first surface of an element named "W1" with
                                        // id 345 gets the id "W1 Surface 0 345".
                                        var uniqueSurfaceId = ele.Name + " Surface " + surfaceId++ + " " + ele.Id.IntegerValue;
                                        // An id already in the shared dictionary keeps its first
                                        // record; the new free form stays in the family without an
                                        // association record.
                                        if (!AssocHandler.SurfaceAssocInfos.ContainsKey(uniqueSurfaceId))
                                        {
                                            var surfaceAssocInfo = new SurfaceAssocInfo(surfaceForm, false, wallTypeNameTmp, uniqueSurfaceId, ele);
                                            surfaceAssocInfo.UpdateOldLabels(AssocHandler.XMLAssocInformation);
                                            AssocHandler.SurfaceAssocInfos.Add(uniqueSurfaceId, surfaceAssocInfo);
                                            surfaceAssocInfo.AddAssocMapping(assocOutputInfo);
                                        }
                                    }
                                }
                            }
                        }

                        // Turns the wall's boundary faces into planar free forms. The ids take the
                        // form "Wall Surface n id", numbered in the order the faces come back.
                        if (configurationSettings.SynchronizeSurfaceRoomBoundingElements)
                        {

                            var hostElement = currentDocument.GetElement(wallId);
                            var boundingSurfaces =
                           CreateBoundingSurfaces(familyDocument, hostElement.UniqueId, boundaryFaceInfos);

                            int surfaceId = 0;
                            foreach (var surface in boundingSurfaces)
                            {
                                // Example: the third bounding surface of wall 345 gets the id
                                // "Wall Surface 2 345".
                                var uniqueSurfaceId = "Wall Surface " + surfaceId++ + " " + hostElement.Id.IntegerValue;
                                if (!AssocHandler.SurfaceAssocInfos.ContainsKey(uniqueSurfaceId))
                                {
                                    var surfaceAssocInfo = new SurfaceAssocInfo(surface, false, wallTypeName, uniqueSurfaceId, hostElement);
                                    surfaceAssocInfo.UpdateOldLabels(AssocHandler.XMLAssocInformation);
                                    AssocHandler.SurfaceAssocInfos.Add(uniqueSurfaceId, surfaceAssocInfo);
                                    surfaceAssocInfo.AddAssocMapping(assocOutputInfo);
                                }
                            }
                        }
                    }
                }

                {
                    // Roofs are handled like walls: insert surfaces when openings are synchronised
                    // and the element is a RoofBase, and bounding surfaces when room-bounding
                    // elements are synchronised.
                    var roofSurfaces = spatialElementAdjacentsBoundaryInfos
                        .SelectMany(s => s.AdjacentRoofFaces)
                        .ToLookup(kvp => kvp.Key);

                    progressMax = roofSurfaces.Count;
                    progressCurrent = 0;
                    progressText = "Creating roof surfaces";

                    var roofsDone = new List<ElementId>();
                    foreach (var kvp in roofSurfaces)
                    {
                        var roofId = kvp.Key;
                        UpdateProgress(progressText, ++progressCurrent, progressMax);
                        if (!roofsDone.Contains(roofId))
                        {
                            roofsDone.Add(roofId);
                            var roof = currentDocument.GetElement(roofId);
                            string wallTypeName = "Roof";
                            var boundaryFaceInfos = kvp.SelectMany(p => p.Value);
                            // The type pattern keeps non-roof elements out of
                            // CreateRoofsInsertSurfaces, which relies on RoofBase parameters.
                            if (configurationSettings.SynchronizeSurfaceOpenings && roof is RoofBase)
                            {
                                var roofInsertSurfaces = CreateRoofsInsertSurfaces(document, familyDocument, (RoofBase)roof, boundaryFaceInfos);
                                int surfaceId = 0;
                                foreach (var surfaces in roofInsertSurfaces.Surfaces)
                                {
                                    var wallTypeNameTmp = surfaces.Key;
                                    foreach (var surface in surfaces.Value)
                                    {
                                        var ele = surface.Element;
                                        var surfaceForm = surface.SurfaceForm;
                                        if (surfaceForm != null)
                                        {
                                            // Same id pattern as for wall inserts; the counter
                                            // restarts per roof.
                                            var uniqueSurfaceId = ele.Name + " Surface " + (surfaceId++) + " " + ele.Id.IntegerValue;
                                            if (!AssocHandler.SurfaceAssocInfos.ContainsKey(uniqueSurfaceId))
                                            {
                                                var surfaceAssocInfo = new SurfaceAssocInfo(surfaceForm, false, wallTypeNameTmp, uniqueSurfaceId, ele);
                                                surfaceAssocInfo.UpdateOldLabels(AssocHandler.XMLAssocInformation);
                                                AssocHandler.SurfaceAssocInfos.Add(uniqueSurfaceId, surfaceAssocInfo);
                                                surfaceAssocInfo.AddAssocMapping(assocOutputInfo);
                                            }
                                        }
                                    }
                                }
                            }

                            // Roof bounding surfaces use the fixed label Roof and ids such as
                            // "Roof Surface 0 id".
                            if (configurationSettings.SynchronizeSurfaceRoomBoundingElements)
                            {

                                var boundingSurfaces =
                                       CreateBoundingSurfaces(familyDocument, roof.UniqueId, boundaryFaceInfos);
                                int surfaceId = 0;
                                foreach (var surface in boundingSurfaces)
                                {
                                    var uniqueSurfaceId = "Roof Surface " + (surfaceId++) + " " + roof.Id.IntegerValue;

                                    if (!AssocHandler.SurfaceAssocInfos.ContainsKey(uniqueSurfaceId))
                                    {
                                        var surfaceAssocInfo = new SurfaceAssocInfo(surface, false, wallTypeName, uniqueSurfaceId, roof);
                                        surfaceAssocInfo.UpdateOldLabels(AssocHandler.XMLAssocInformation);
                                        AssocHandler.SurfaceAssocInfos.Add(uniqueSurfaceId, surfaceAssocInfo);
                                        surfaceAssocInfo.AddAssocMapping(assocOutputInfo);
                                    }
                                }
                            }
                        }
                    }
                }
                // Ceilings have no insert handling; their faces only produce bounding surfaces,
                // labelled Ceiling.
                if (configurationSettings.SynchronizeSurfaceRoomBoundingElements)
                {
                    var ceilingSurfaces = spatialElementAdjacentsBoundaryInfos
                        .SelectMany(s => s.AdjacentCeilingFaces)
                        .ToLookup(kvp => kvp.Key);

                    progressMax = ceilingSurfaces.Count;
                    progressCurrent = 0;
                    progressText = "Creating ceiling surfaces";

                    var ceilingsDone = new List<ElementId>();
                    foreach (var kvp in ceilingSurfaces)
                    {
                        var ceilingId = kvp.Key;
                        UpdateProgress(progressText, ++progressCurrent, progressMax);
                        if (!ceilingsDone.Contains(ceilingId))
                        {
                            ceilingsDone.Add(ceilingId);
                            var ceiling = currentDocument.GetElement(ceilingId);
                            string wallTypeName = "Ceiling";

                            var boundingSurfaces =
                                   CreateBoundingSurfaces(familyDocument, ceiling.UniqueId, kvp.SelectMany(p => p.Value));
                            int surfaceId = 0;
                            foreach (var surface in boundingSurfaces)
                            {
                                var uniqueSurfaceId = "Ceiling Surface " + (surfaceId++) + " " + ceiling.Id.IntegerValue;

                                if (!AssocHandler.SurfaceAssocInfos.ContainsKey(uniqueSurfaceId))
                                {
                                    var surfaceAssocInfo = new SurfaceAssocInfo(surface, false, wallTypeName, uniqueSurfaceId, ceiling);
                                    surfaceAssocInfo.UpdateOldLabels(AssocHandler.XMLAssocInformation);
                                    AssocHandler.SurfaceAssocInfos.Add(uniqueSurfaceId, surfaceAssocInfo);
                                    surfaceAssocInfo.AddAssocMapping(assocOutputInfo);
                                }
                            }
                        }
                    }
                }
                // Floors follow the ceiling pattern, with the label Floor and ids "Floor Surface n
                // id".
                if (configurationSettings.SynchronizeSurfaceRoomBoundingElements)
                {
                    var floorSurfaces = spatialElementAdjacentsBoundaryInfos
                        .SelectMany(s => s.AdjacentFloorFaces)
                        .ToLookup(kvp => kvp.Key);

                    progressMax = floorSurfaces.Count;
                    progressCurrent = 0;
                    progressText = "Creating floor surfaces";

                    var floorsDone = new List<ElementId>();
                    foreach (var kvp in floorSurfaces)
                    {
                        var floorId = kvp.Key;
                        UpdateProgress(progressText, ++progressCurrent, progressMax);
                        if (!floorsDone.Contains(floorId))
                        {
                            floorsDone.Add(floorId);
                            var floor = currentDocument.GetElement(floorId);
                            string wallTypeName = "Floor";
                            var boundingSurfaces =
                                   CreateBoundingSurfaces(familyDocument, floor.UniqueId, kvp.SelectMany(p => p.Value));
                            int surfaceId = 0;
                            foreach (var surface in boundingSurfaces)
                            {
                                var uniqueSurfaceId = "Floor Surface " + (surfaceId++) + " " + floor.Id.IntegerValue;

                                if (!AssocHandler.SurfaceAssocInfos.ContainsKey(uniqueSurfaceId))
                                {
                                    var surfaceAssocInfo = new SurfaceAssocInfo(surface, false, wallTypeName, uniqueSurfaceId, floor);
                                    surfaceAssocInfo.UpdateOldLabels(AssocHandler.XMLAssocInformation);
                                    AssocHandler.SurfaceAssocInfos.Add(uniqueSurfaceId, surfaceAssocInfo);
                                    surfaceAssocInfo.AddAssocMapping(assocOutputInfo);
                                }
                            }
                        }
                    }
                }

                // Faces that bound a room without a known host element become Opening surfaces.
                // Here the counter is shared across all rooms, so ids stay distinct across the
                // whole run.
                if (configurationSettings.SynchronizeSurfaceOpenings)
                {
                    int surfaceId = 0;
                    foreach (var spatialElementUniqueId in SpatialElementUniqueIdFilters)
                    {
                        string wallTypeName = "Opening";
                        // Adjacency entries are matched to the filter by spatial element unique
                        // id; rooms with no entry add nothing.
                        foreach (var adjacentsBoundaryInfo in spatialElementAdjacentsBoundaryInfos.Where(seabi => seabi.SpatialElement.UniqueId == spatialElementUniqueId))
                        {
                            var boundingSurfaces =
                                       CreateBoundingSurfaces(familyDocument, "Uknown_host", adjacentsBoundaryInfo.AdjacentUknownSideFaces);

                            foreach (var surface in boundingSurfaces)
                            {
                                // The id has no element id part and ends with a space, for example
                                // "Uknown host Surface 4 ".
                                var uniqueSurfaceId = "Uknown host Surface " + (surfaceId++) + " ";

                                if (!AssocHandler.SurfaceAssocInfos.ContainsKey(uniqueSurfaceId))
                                {
                                    // The free form itself is passed as the element and true is
                                    // passed as the second argument, unlike every other surface
                                    // registration here.
                                    var surfaceAssocInfo = new SurfaceAssocInfo(surface, true, wallTypeName, uniqueSurfaceId, surface);
                                    surfaceAssocInfo.UpdateOldLabels(AssocHandler.XMLAssocInformation);
                                    AssocHandler.SurfaceAssocInfos.Add(uniqueSurfaceId, surfaceAssocInfo);
                                    surfaceAssocInfo.AddAssocMapping(assocOutputInfo);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                // The exception is logged and rethrown, so the caller's finally still closes the
                // family and resets progress.
                throw;
            }
            sw.Stop();
            // Logged only on success, because the catch above rethrows.
            Logger.Log("Time elapsed (seconds) for exporting surfaces and spatial element solids = " + (sw.ElapsedMilliseconds / 1000));
        }

        /// <summary>
        /// Builds insert surfaces for one host wall inside a single family transaction. First it
        /// makes a thin solid for each boundary loop of the wall's room faces. Then, for each
        /// insert found in the wall, it cuts the matching patch: a capped rectangle for rectangular
        /// openings, open sides around a curtain wall, or intersections of the face solids with a
        /// shifted insert volume for family instances.
        /// </summary>
        private InsertSurfaces CreateWallInsertSurfaces(Document document, Document familyDocument, HostObject hostObject, IEnumerable<BoundaryFaceInfo> wallBoundaryFaces)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            var insertSurfaces = new InsertSurfaces();
            var wall = hostObject as Wall;

            // A host wall that is itself a curtain wall yields no insert surfaces.
            if (wall != null && wall.CurtainGrid != null)
            {
                return insertSurfaces;
            }

            // All temporary forms created and deleted below, and the free forms that are kept, are
            // committed together at the end.
            using (Transaction t2 = new Transaction(familyDocument))
            {
                t2.Start("Create Energy Analysis Surface Geometry");

                var failOpt = t2.GetFailureHandlingOptions();

                // Warnings from the mass-line preprocessor are handled while the transaction runs;
                // other failures keep their default handling.
                failOpt.SetFailuresPreprocessor(new SwallowMassLineInaccuracyWarnings());

                t2.SetFailureHandlingOptions(failOpt);

                IList<Face> interiorWallFaces = new List<Face>();
                bool flipped = false;
                if (wall != null && wall.Flipped)
                {
                    flipped = true;
                }

                var wallSolids = new List<Solid>();
                // One solid per boundary loop; GetFaceSolid returns null on failure, and that null
                // is still added, so later loops check for it.
                foreach (var boundaryInfo in wallBoundaryFaces)
                {
                    foreach (var boundary in boundaryInfo.FaceEdges)
                    {
                        var solid = GetFaceSolid(boundary, familyDocument, geomOptionsWithoutReferences, boundaryInfo.Normal, Logger);
                        wallSolids.Add(solid);
                    }
                }

                if (flipped)
                {
                    var sideFacesFlipped = HostObjectUtils.GetSideFaces(hostObject, ShellLayerType.Exterior);
                    foreach (var sideFace in sideFacesFlipped)
                    {
                        var face = hostObject.GetGeometryObjectFromReference(sideFace) as Face;
                        if (face != null)
                        {
                            interiorWallFaces.Add(face);
                        }
                    }
                }
                else
                {
                    var sideFaces = HostObjectUtils.GetSideFaces(hostObject, ShellLayerType.Interior);
                    foreach (var sideFace in sideFaces)
                    {
                        var face = hostObject.GetGeometryObjectFromReference(sideFace) as Face;
                        if (face != null)
                        {
                            interiorWallFaces.Add(face);
                        }
                    }
                }

                // The four true flags ask FindInserts for openings, shadows, embedded walls and
                // shared embedded inserts, so embedded curtain walls appear here as Wall inserts.
                var insertsIds = hostObject.FindInserts(true, true, true, true);

                foreach (var insertId in insertsIds)
                {
                    var insertElement = document.GetElement(insertId);
                    Logger.Log("------------------------------------------------------------------------");
                    Logger.Log($"insertElement category = { insertElement.Category.Name}");
                    Logger.Log("------------------------------------------------------------------------");
                    // Only rectangular openings produce a surface; for other openings the boundary
                    // curves are read and nothing is created.
                    if (insertElement is Opening)
                    {
                        var opening = insertElement as Opening;
                        if (!opening.IsRectBoundary)
                        {
                            var openingBoundaryCurves = opening.BoundaryCurves;
                        }
                        //Create Planar surface in case that it is a rectangular opening.
                        else
                        {
                            Form capForm = null;
                            try
                            {
                                // BoundaryRect gives two corners, and both lie in the opening's
                                // plane.
                                var boundaries = opening.BoundaryRect;

                                var max = boundaries[0];
                                var min = boundaries[1];

                                // The corners must share one coordinate for a rectangle to be
                                // built; see GetModelCurvesForRectangularPlaneBoundaries.
                                var modelCurves = GetModelCurvesForRectangularPlaneBoundaries(max, min, familyDocument);
                                capForm = GetCapForm(modelCurves, familyDocument, geomOptionsWithoutReferences, Logger);
                                var openingSolid = capForm.GetFirstSolid(geomOptionsWithoutReferences);

                                if (openingSolid != null && openingSolid.SurfaceArea > 0)
                                {
                                    var freeFormElement = FreeFormElement.Create(familyDocument, openingSolid);

                                    var cat = opening.Category.Name;
                                    if (!insertSurfaces.Surfaces.ContainsKey(cat))
                                    {
                                        insertSurfaces.Surfaces.Add(cat, new List<InsertSurface>());
                                    }

                                    insertSurfaces.Surfaces[cat].Add(new InsertSurface(freeFormElement, opening));
                                }
                            }
                            catch (Exception e)
                            {
                                Logger.LogException(e);
                            }
                            finally
                            {
                                {
                                    // The cap form is always deleted, because only the free form
                                    // built from its solid is kept.
                                    if (capForm != null)
                                    {
                                        familyDocument.Delete(capForm.Id);
                                    }
                                }
                            }
                        }
                    }
                    // An inserted wall is handled only when it has a curtain grid; other embedded
                    // walls produce no surface.
                    if (insertElement is Wall)
                    {
                        //Assume a curtain
                        var curtainWall = insertElement as Wall;

                        if (curtainWall.CurtainGrid != null)
                        {
                            // The curtain box is shifted by half the host wall's width, against
                            // the curtain orientation unless the curtain is flipped, so it sits
                            // inside the host wall.
                            var inwardDisplaceCurtain = wall.Width / 2;
                            XYZ curtainInwardDisplacement;
                            if (!curtainWall.Flipped)
                            {
                                curtainInwardDisplacement = curtainWall.Orientation.Negate().Multiply(inwardDisplaceCurtain);
                            }
                            else
                            {
                                curtainInwardDisplacement = curtainWall.Orientation.Multiply(inwardDisplaceCurtain);
                            }

                            if (wall != null && wall.Flipped)
                            {
                                flipped = true;
                            }

                            var cachedInteriorWallVoid = new List<Face>();

                            if (flipped)
                            {
                                var sideFacesFlipped = HostObjectUtils.GetSideFaces(curtainWall, ShellLayerType.Exterior);
                                foreach (var sideFace in sideFacesFlipped)
                                {
                                    var face = curtainWall.GetGeometryObjectFromReference(sideFace) as Face;
                                    cachedInteriorWallVoid.Add(face);
                                }
                            }
                            else
                            {
                                var sideFaces = HostObjectUtils.GetSideFaces(curtainWall, ShellLayerType.Interior);
                                foreach (var sideFace in sideFaces)
                                {
                                    var face = curtainWall.GetGeometryObjectFromReference(sideFace) as Face;
                                    cachedInteriorWallVoid.Add(face);
                                }
                            }

                            // Stays null when the computation below throws; the cap is then built
                            // at full height.
                            double? clearHeight = null;

                            var curtainWAllBB = curtainWall.get_BoundingBox(null);
                            Solid curtainSolid = curtainWAllBB.ToSolid();
                            try
                            {
                                var innerWallSolid = wall.GetFirstSolid(geomOptionsWithoutReferences);
                                var clearHeighBoundingBoxIntersect = new BoundingBoxIntersectsFilter(new Outline(curtainWAllBB.Min, curtainWAllBB.Max));
                                var collector = new FilteredElementCollector(currentDocument);

                                var boundingBoxIntersectedElements = collector.OfClass(typeof(SpatialElement))
                                    .WherePasses(clearHeighBoundingBoxIntersect).ToElements();

                                // Starts from the overlap of the curtain box with the host wall
                                // solid and removes the wall's real geometry. It then removes the
                                // box of every room whose bounding box touches the curtain, and
                                // the Z extent of what remains becomes the clear height.
                                var outerWallClearHeighSolid = BooleanOperationsUtils.ExecuteBooleanOperation(curtainSolid, wall.ToSolid(), BooleanOperationsType.Intersect);

                                var clearHeighInnerWAllBB = BooleanOperationsUtils.ExecuteBooleanOperation(outerWallClearHeighSolid, innerWallSolid, BooleanOperationsType.Difference);

                                foreach (var boundingBoxElement in boundingBoxIntersectedElements)
                                {
                                    var room = boundingBoxElement as Room;
                                    if (room != null)
                                    {
                                        var roomBBSolid = room.BBoxToSolid(null);
                                        clearHeighInnerWAllBB = BooleanOperationsUtils.ExecuteBooleanOperation(clearHeighInnerWAllBB, roomBBSolid, BooleanOperationsType.Difference);
                                    }
                                }

                                // Example: if the remaining solid spans Z from 3.0 to 3.5, the
                                // clear height is 0.5, and each cap below is lowered by 0.5 at the
                                // top.
                                clearHeight = clearHeighInnerWAllBB.GetBoundingBox().Max.Z - clearHeighInnerWAllBB.GetBoundingBox().Min.Z;
                            }
                            catch (Exception e)
                            {
                                Logger.LogException(e);
                            }

                            // The displacement is applied after the clear-height step, so that
                            // step uses the curtain box in its original place.
                            curtainSolid = SolidUtils.CreateTransformed(curtainSolid, Transform.CreateTranslation(curtainInwardDisplacement));

                            //Extract open sides

                            foreach (var wallSolid in wallSolids)
                            {
                                Form capForm = null;
                                try
                                {
                                    // The cap covers the face solid's bounding rectangle, trimmed
                                    // at the top by the clear height when one is known.
                                    if (clearHeight.HasValue)
                                    {
                                        capForm = GetBoundingPlaneOfFaceSolid(
                                        wallSolid,
                                        familyDocument,
                                        geomOptionsWithoutReferences,
                                        Logger,
                                        clearHeight.Value);
                                    }
                                    else
                                    {
                                        capForm = GetBoundingPlaneOfFaceSolid(
                                        wallSolid,
                                        familyDocument,
                                        geomOptionsWithoutReferences,
                                        Logger);
                                    }

                                    var capSolid = capForm.GetFirstSolid(geomOptionsWithoutReferences);
                                    // continue inside try still runs the finally below, so the cap
                                    // form is deleted on this path too.
                                    if (capSolid == null || capSolid.SurfaceArea <= 0)
                                    {
                                        continue;
                                    }
                                    Solid partialSolid = null;
                                    try
                                    {
                                        // The open side is the cap minus the shifted curtain box;
                                        // a failed Boolean is logged and the face is skipped.
                                        partialSolid = BooleanOperationsUtils.ExecuteBooleanOperation(capSolid, curtainSolid, BooleanOperationsType.Difference);
                                    }
                                    catch (Exception e)
                                    {
                                        Logger.LogException(e);
                                    }
                                    if (partialSolid != null && partialSolid.SurfaceArea > 0)
                                    {
                                        var freeFormElement = FreeFormElement.Create(familyDocument, partialSolid);

                                        var cat = insertElement.Category.Name;
                                        if (!insertSurfaces.Surfaces.ContainsKey(cat))
                                        {
                                            insertSurfaces.Surfaces.Add(cat, new List<InsertSurface>());
                                        }

                                        // Only this path stores the partial solid on the
                                        // InsertSurface.
                                        insertSurfaces.Surfaces[cat].Add(new InsertSurface(freeFormElement, insertElement, partialSolid));
                                    }
                                }
                                catch (Exception e)
                                {
                                    Logger.LogException(e);
                                }
                                finally
                                {
                                    if (capForm != null)
                                    {
                                        familyDocument.Delete(capForm.Id);
                                    }
                                }
                            }
                        }
                    }
                    else
                    //insert solids in case they are family types e.g. window families
                    if (insertElement is FamilyInstance)
                    {
                        var insert = insertElement as FamilyInstance;

                        elementDoorCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_Doors);

                        // Only hosted instances are processed; instances placed on a host face are
                        // just logged.
                        if (insert.Host != null)
                        {
                            if (insert.HostFace != null)
                            {
                                Logger.Log($"familyInstance {insert.Name} has HostFace ");
                            }
                            else
                            {
                                // The offset is half the host wall's width along the insert's
                                // facing direction, which moves the insert volume toward the face
                                // solids on that side.
                                var insertOffsetStep = wall.Width / 2;

                                var inwardOffset = insert.FacingOrientation.Multiply(insertOffsetStep);

                                // The first volume covers the insert's own room side; its
                                // intersection with each face solid gives the insert's patch on
                                // that side.
                                var cachedInteriorWall = CreateSolidForWallInsertIntersection(
                                        inwardOffset,
                                        familyDocument, insert, wall, insert.Room);

                                if (cachedInteriorWall != null && cachedInteriorWall.SurfaceArea > 0)
                                {
                                    // Each non-empty intersection becomes a separate free form
                                    // under the insert's category, so one window can yield several
                                    // surfaces.
                                    foreach (var wallSolid in wallSolids)
                                    {
                                        if (wallSolid != null)
                                        {
                                            Solid surfaceInsertIntersection = null;
                                            try
                                            {
                                                surfaceInsertIntersection = BooleanOperationsUtils.ExecuteBooleanOperation(
                                                   wallSolid, cachedInteriorWall, BooleanOperationsType.Intersect);
                                                if (surfaceInsertIntersection != null && surfaceInsertIntersection.SurfaceArea > 0)
                                                {
                                                    var freeFormElement = FreeFormElement.Create(familyDocument, surfaceInsertIntersection);

                                                    var cat = insert.Category.Name;
                                                    if (!insertSurfaces.Surfaces.ContainsKey(cat))
                                                    {
                                                        insertSurfaces.Surfaces.Add(cat, new List<InsertSurface>());
                                                    }
                                                    insertSurfaces.Surfaces[cat].Add(new InsertSurface(freeFormElement, insert));
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                Logger.LogException(e);
                                            }
                                        }
                                    }
                                }
                                // A second volume is built in the opposite direction when ToRoom
                                // or FromRoom differs from Room and that room is in the filter
                                // list.
                                cachedInteriorWall = null;
                                //Export surfaces
                                if ((insert.Room == null && insert.ToRoom != null) ||
                                    (insert.ToRoom != null &&
                                     insert.ToRoom.Id != insert.Room.Id))
                                {
                                    if (SpatialElementUniqueIdFilters.Contains(insert.ToRoom.UniqueId))
                                    {
                                        cachedInteriorWall = CreateSolidForWallInsertIntersection(
                                        inwardOffset.Negate(),
                                        familyDocument, insert, wall, insert.ToRoom);
                                    }
                                }
                                // When both ToRoom and FromRoom qualify, this later assignment
                                // replaces the ToRoom volume, so only the FromRoom side is
                                // intersected.
                                if ((insert.Room == null && insert.FromRoom != null) ||
                                    (insert.FromRoom != null &&
                                     insert.FromRoom.Id != insert.Room.Id))
                                {
                                    if (SpatialElementUniqueIdFilters.Contains(insert.FromRoom.UniqueId))
                                    {
                                        cachedInteriorWall = CreateSolidForWallInsertIntersection(
                                        inwardOffset.Negate(),
                                        familyDocument, insert, wall, insert.FromRoom);
                                    }
                                }
                                if (cachedInteriorWall != null && cachedInteriorWall.SurfaceArea > 0)
                                {
                                    foreach (var wallSolid in wallSolids)
                                    {
                                        if (wallSolid != null)
                                        {
                                            Solid surfaceInsertIntersection = null;
                                            try
                                            {
                                                surfaceInsertIntersection = BooleanOperationsUtils.ExecuteBooleanOperation(
                                                        wallSolid, cachedInteriorWall, BooleanOperationsType.Intersect);
                                                if (surfaceInsertIntersection != null && surfaceInsertIntersection.SurfaceArea > 0)
                                                {
                                                    var freeFormElement = FreeFormElement.Create(familyDocument, surfaceInsertIntersection);

                                                    var cat = insert.Category.Name;
                                                    if (!insertSurfaces.Surfaces.ContainsKey(cat))
                                                    {
                                                        insertSurfaces.Surfaces.Add(cat, new List<InsertSurface>());
                                                    }
                                                    insertSurfaces.Surfaces[cat].Add(new InsertSurface(freeFormElement, insert));
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                Logger.LogException(e);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Commits every free form created for this wall in one step.
                t2.Commit();
            }
            sw.Stop();
            // The log line has no space between "for" and the wall name.
            Logger.Log($"Time elapsed for creating insert surfaces for{wall.Name} = { sw.ElapsedMilliseconds / 1000}");

            return insertSurfaces;
        }

        /// <summary>
        /// Builds an axis-aligned rectangular cap over a solid's bounding box, with the top lowered
        /// by zUpperOffset. The rectangle is drawn only if the box is flat in X, Y or Z.
        /// </summary>
        public static Form GetBoundingPlaneOfFaceSolid(Solid solid,
            Document familyDocument, Options geomOptionsWithoutReferences, ILogger logger, double zUpperOffset)
        {
            // The identity transform with its origin moved to the centroid is a pure translation,
            // so OfPoint adds the centroid to each box corner.
            Transform faceSolidTransform = Transform.Identity;
            var solidCentroid = solid.ComputeCentroid();
            faceSolidTransform.Origin = solidCentroid;

            BoundingBoxXYZ solidBB = solid.GetBoundingBox();

            XYZ minForBBPointA = faceSolidTransform.OfPoint(solidBB.Min); //solid minumum corner
            // Example: box min (-1,0,-1.5), max (1,0,1.5), centroid (10,4,1.5) and offset 0.5 give
            // corners A (9,4,0) and B (11,4,2.5), a rectangle in the plane Y=4.
            XYZ maxForBBPointB = faceSolidTransform.OfPoint(new XYZ(solidBB.Max.X, solidBB.Max.Y, solidBB.Max.Z - zUpperOffset));

            var modelCurves = GetModelCurvesForRectangularPlaneBoundaries(minForBBPointA, maxForBBPointB, familyDocument);

            return GetCapForm(modelCurves, familyDocument, geomOptionsWithoutReferences, logger);
        }

        /// <summary>
        /// Same as the overload above with no top trim.
        /// </summary>
        public static Form GetBoundingPlaneOfFaceSolid(Solid solid,
            Document familyDocument, Options geomOptionsWithoutReferences, ILogger logger)
        {
            return GetBoundingPlaneOfFaceSolid(
            solid,
            familyDocument,
            geomOptionsWithoutReferences,
            logger,
            0);
        }

        /// <summary>
        /// Draws a rectangle of model curves between two corners that share one coordinate. X is
        /// tested first, then Y, then Z, within Revit's IsAlmostEqualTo tolerance.
        /// </summary>
        public static List<ModelCurve> GetModelCurvesForRectangularPlaneBoundaries(XYZ min, XYZ max, Document familyDocument)
        {
            XYZ pointOnPlane1 = XYZ.Zero;
            XYZ pointOnPlane2 = XYZ.Zero;
            XYZ pointOnPlane3 = XYZ.Zero;
            XYZ pointOnPlane4 = XYZ.Zero;
            XYZ normal = XYZ.Zero;

            // Wall local coordinates
            if (new XYZ(min.X, 0, 0).IsAlmostEqualTo(new XYZ(max.X, 0, 0)))
            {
                {
                    // Example: min (2,0,0) and max (2,5,3) give the corners (2,0,0), (2,0,3),
                    // (2,5,3), (2,5,0) in the plane X=2.
                    var poZ = min.X;
                    pointOnPlane1 = min;
                    pointOnPlane2 = new XYZ(poZ, min.Y, max.Z);
                    pointOnPlane3 = new XYZ(poZ, max.Y, max.Z);
                    pointOnPlane4 = new XYZ(poZ, max.Y, min.Z);

                    normal = GetNormal(pointOnPlane1, pointOnPlane2, pointOnPlane3);
                }
            }
            // Floor/ceiling slab local coordinates (actually could also be wall local coordinates). 
            else if (new XYZ(0, min.Y, 0).IsAlmostEqualTo(new XYZ(0, max.Y, 0)))
            {
                {
                    // The corners vary in X and Z: min, (max.X,y,min.Z), (max.X,y,max.Z),
                    // (min.X,y,max.Z).
                    var poY = min.Y;
                    pointOnPlane1 = min;
                    pointOnPlane2 = new XYZ(max.X, poY, min.Z);
                    pointOnPlane3 = new XYZ(max.X, poY, max.Z);
                    pointOnPlane4 = new XYZ(min.X, poY, max.Z);

                    normal = GetNormal(pointOnPlane1, pointOnPlane2, pointOnPlane3);
                }
            }
            // Floor/ceiling slab local coordinates 
            else if (new XYZ(0, 0, min.Z).IsAlmostEqualTo(new XYZ(0, 0, max.Z)))
            {
                {
                    // The corners vary in X and Y at a fixed Z, as for a horizontal slab face.
                    var poZ = min.Z;
                    pointOnPlane1 = min;
                    pointOnPlane2 = new XYZ(max.X, min.Y, poZ);
                    pointOnPlane3 = new XYZ(max.X, max.Y, poZ);
                    pointOnPlane4 = new XYZ(min.X, max.Y, poZ);

                    normal = GetNormal(pointOnPlane1, pointOnPlane2, pointOnPlane3);
                }
            }

            if (normal == XYZ.Zero)
            {
                return null;
            }

            // The four lines close the loop in order 1-2-3-4-1, which the cap form needs.
            CurveArray curves = new CurveArray();
            curves.Append(Line.CreateBound(pointOnPlane1, pointOnPlane2));
            curves.Append(Line.CreateBound(pointOnPlane2, pointOnPlane3));
            curves.Append(Line.CreateBound(pointOnPlane3, pointOnPlane4));
            curves.Append(Line.CreateBound(pointOnPlane4, pointOnPlane1));

            // All four curves are drawn on one sketch plane built from the curve array.
            var modelCurves = CreateModelCurves(curves, familyDocument);

            return modelCurves;
        }

        /// <summary>
        /// Builds the insert's local axes from the normalised facing and hand directions, each
        /// negated unless flipped, and returns their normalised cross product. Example: facing
        /// (0,1,0) and hand (1,0,0), neither flipped, give (0,-1,0)×(-1,0,0) = (0,0,-1).
        /// </summary>
        private static XYZ GetRoofInsertedFamilyInstanceInwardDirection(FamilyInstance familyInstance)
        {
            var faceOrientation = familyInstance.FacingOrientation;
            var handOrientation = familyInstance.HandOrientation;

            faceOrientation = faceOrientation.Normalize();
            handOrientation = handOrientation.Normalize();

            // The negation depends on the flip flags, so a flipped instance keeps its raw
            // direction.
            if (!familyInstance.FacingFlipped)
            {
                faceOrientation = faceOrientation.Negate();
            }

            if (!familyInstance.HandFlipped)
            {
                handOrientation = handOrientation.Negate();
            }

            var famInstBasisX = faceOrientation;
            var famInstBasisY = handOrientation;
            var famInstBasisZ = famInstBasisX.CrossProduct(famInstBasisY);

            return famInstBasisZ.Normalize();
        }

        /// <summary>
        /// Builds the volume used to cut an insert's patch from a host's face solids: the union of
        /// the host's solids and the insert's bounding box, widened by the cached solids of the
        /// insert's rooms. It is then moved by the given offset through a temporary free form, and
        /// null is returned when the host has no geometry.
        /// </summary>
        public Solid CreateSolidForInsertIntersection(XYZ familyInstanceInwardDistance, Document familyDocument,
            FamilyInstance familyInstance, Element hostElement, Room room)
        {
            Solid cachedWall = null;
            FreeFormElement freeFormElement = null;
            try
            {
                Solid solid = null;

                // The foreach casts every host geometry object to Solid; a non-solid object
                // throws, and the exception is logged.
                foreach (Solid wallGeomSolid in hostElement.get_Geometry(geomOptionsWithoutReferences))
                {
                    if (solid == null)
                    {
                        // The first solid is united with itself to get a new solid, so the later
                        // in-place unions do not change the host's own geometry.
                        solid = BooleanOperationsUtils.ExecuteBooleanOperation(
                                        wallGeomSolid, wallGeomSolid, BooleanOperationsType.Union);
                    }
                    else
                    {
                        BooleanOperationsUtils.ExecuteBooleanOperationModifyingOriginalSolid(
                                        solid, wallGeomSolid, BooleanOperationsType.Union);
                    }
                }

                if (solid != null)
                {
                    // Adds the insert's bounding box, so the volume reaches past the host
                    // thickness where the insert sticks out.
                    cachedWall = BooleanOperationsUtils.ExecuteBooleanOperation(familyInstance.get_BoundingBox(null).ToSolid(), solid, BooleanOperationsType.Union);

                    // Room solids exist only for rooms in the filter that were cached by the full
                    // export path.
                    if (room != null && spatialElementSolids.ContainsKey(room.UniqueId))
                    {
                        var roomSolid = spatialElementSolids[room.UniqueId];
                        BooleanOperationsUtils.ExecuteBooleanOperationModifyingOriginalSolid(
                           cachedWall, roomSolid, BooleanOperationsType.Union);
                    }
                    // FromRoom and ToRoom are added only when they differ from Room, so the same
                    // room solid is not united twice.
                    if (familyInstance.FromRoom != null &&
                        spatialElementSolids.ContainsKey(familyInstance.FromRoom.UniqueId))
                    {
                        if (familyInstance.Room == null || familyInstance.Room.Id !=
                             familyInstance.FromRoom.Id)
                        {
                            var fromRoomSolid = spatialElementSolids[familyInstance.FromRoom.UniqueId];
                            BooleanOperationsUtils.ExecuteBooleanOperationModifyingOriginalSolid(
                                    cachedWall, fromRoomSolid, BooleanOperationsType.Union);
                        }
                    }
                    if (familyInstance.ToRoom != null &&
                        spatialElementSolids.ContainsKey(familyInstance.ToRoom.UniqueId))
                    {
                        if (familyInstance.Room == null || familyInstance.Room.Id !=
                             familyInstance.ToRoom.Id)
                        {
                            var toRoomSolid = spatialElementSolids[familyInstance.ToRoom.UniqueId];
                            BooleanOperationsUtils.ExecuteBooleanOperationModifyingOriginalSolid(
                                    cachedWall, toRoomSolid, BooleanOperationsType.Union);
                        }
                    }
                    //Transform indepndent of the curtain wall pos. (relative to its family instance "og position") to avoid errors
                    freeFormElement = FreeFormElement.Create(familyDocument, cachedWall);
                    // The solid is moved by moving a temporary free-form element and reading its
                    // geometry back.
                    freeFormElement.Location.Move(familyInstanceInwardDistance);
                    cachedWall = freeFormElement.GetFirstSolid(geomOptionsWithoutReferences);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }

            // The temporary free form is deleted whether or not an exception occurred; on failure,
            // whatever cachedWall held at that point is returned.
            if (freeFormElement != null)
            {
                familyDocument.Delete(freeFormElement.Id);
            }
            return cachedWall;
        }

        /// <summary>
        /// Builds the insert-cutting volume for a wall: the wall's bounding-box solid united with
        /// each wall solid and intersected with the insert's bounding box. The result is then moved
        /// by the given offset through a temporary free form.
        /// </summary>
        public Solid CreateSolidForWallInsertIntersection(XYZ familyInstanceInwardDistance,
            Document familyDocument,
            FamilyInstance familyInstance, Element wall, Room room)
        {
            Solid solidTest = null;
            FreeFormElement freeFormElement = null;
            try
            {
                // The volume starts from the wall's axis-aligned box, which for an angled wall
                // covers more than the wall.
                Solid solid = wall.get_BoundingBox(null).ToSolid();

                foreach (Solid wallGeomSolid in wall.get_Geometry(geomOptionsWithoutReferences))
                {
                    if (solid == null)
                    {
                        solid = BooleanOperationsUtils.ExecuteBooleanOperation(
                                        wallGeomSolid, wallGeomSolid, BooleanOperationsType.Difference);
                    }
                    else
                    {
                        BooleanOperationsUtils.ExecuteBooleanOperationModifyingOriginalSolid(
                                        solid, wallGeomSolid, BooleanOperationsType.Union);
                    }
                }

                // Keeps only the part of the wall box inside the insert's bounding box.
                solidTest = BooleanOperationsUtils.ExecuteBooleanOperation(familyInstance.get_BoundingBox(null).ToSolid(), solid, BooleanOperationsType.Intersect);

                //Transform indepndent of the curtain wall pos. (relative to its family instance "og position") to avoid errors
                freeFormElement = FreeFormElement.Create(familyDocument, solidTest);
                // Example: a facing of (0,1,0) and a wall width of 0.8 give a move of (0,0.4,0).
                freeFormElement.Location.Move(familyInstanceInwardDistance);
                solidTest = freeFormElement.GetFirstSolid(geomOptionsWithoutReferences);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }

            // The temporary form is removed, leaving only the returned solid.
            if (freeFormElement != null)
            {
                familyDocument.Delete(freeFormElement.Id);
            }
            return solidTest;
        }

        /// <summary>
        /// Builds a volume from a host element's solids, a curtain wall's bounding box and the
        /// boxes of every room touching that curtain box. It is then moved by the given direction
        /// through a temporary free form.
        /// </summary>
        public Solid CreateSolidForCurtainWallInsertIntersection(XYZ familyInstanceInwardDirection, Document familyDocument, Wall curtainWall, Element hostElement)
        {
            Solid cachedWall = null;
            FreeFormElement freeFormElement = null;
            try
            {
                Solid solid = null;

                foreach (Solid wallGeomSolid in hostElement.get_Geometry(geomOptionsWithoutReferences))
                {
                    if (solid == null)
                    {
                        solid = BooleanOperationsUtils.ExecuteBooleanOperation(
                                        wallGeomSolid, wallGeomSolid, BooleanOperationsType.Difference);
                    }
                    else
                    {
                        BooleanOperationsUtils.ExecuteBooleanOperationModifyingOriginalSolid(
                                        solid, wallGeomSolid, BooleanOperationsType.Union);
                    }
                }

                if (solid != null)
                {
                    var curtainAABBox = curtainWall.get_BoundingBox(null);
                    var curtainSolid = curtainAABBox.ToSolid();
                    cachedWall = BooleanOperationsUtils.ExecuteBooleanOperation(curtainSolid,
                        solid, BooleanOperationsType.Union);

                    // Rooms are found by bounding-box overlap in the project document, so a room
                    // near the curtain can qualify without sharing a face with it.
                    var clearHeighBoundingBoxIntersect = new BoundingBoxIntersectsFilter(new Outline(curtainAABBox.Min, curtainAABBox.Max));
                    var collector = new FilteredElementCollector(currentDocument);

                    var boundingBoxIntersectedElements = collector.OfClass(typeof(SpatialElement))
                        .WherePasses(clearHeighBoundingBoxIntersect).ToElements();

                    foreach (var boundingBoxElement in boundingBoxIntersectedElements)
                    {
                        var room = boundingBoxElement as Room;
                        if (room != null)
                        {
                            var roomSolid = room.BBoxToSolid(null);
                            cachedWall = BooleanOperationsUtils.ExecuteBooleanOperation(cachedWall, roomSolid, BooleanOperationsType.Union);
                        }
                    }
                    //Transform indepndent of the curtain wall pos. (relative to its family instance "og position") to avoid errors
                    freeFormElement = FreeFormElement.Create(familyDocument, cachedWall);
                    // The move is done through a temporary free form, as in the other intersection
                    // builders.
                    freeFormElement.Location.Move(familyInstanceInwardDirection);
                    cachedWall = freeFormElement.GetFirstSolid(geomOptionsWithoutReferences);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }

            if (freeFormElement != null)
            {
                familyDocument.Delete(freeFormElement.Id);
            }
            return cachedWall;
        }

        /// <summary>
        /// Roof counterpart of the wall insert pass: a face solid for each boundary loop of the
        /// roof, then each hosted family instance is cut from those solids with a volume moved half
        /// the roof thickness along the instance's inward axis.
        /// </summary>
        private InsertSurfaces CreateRoofsInsertSurfaces(Document document, Document familyDocument, HostObject hostObject,
            IEnumerable<BoundaryFaceInfo> roofsBoundaryFaces)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            var insertSurfaces = new InsertSurfaces();
            using (Transaction t2 = new Transaction(familyDocument))
            {
                t2.Start("Create Energy Analysis Surface Geometry");

                var failOpt = t2.GetFailureHandlingOptions();

                failOpt.SetFailuresPreprocessor(new SwallowMassLineInaccuracyWarnings());

                t2.SetFailureHandlingOptions(failOpt);

                // A null roof here is not checked; the caller passes only RoofBase hosts.
                var roof = hostObject as RoofBase;

                var roofSolids = new List<Solid>();
                foreach (var boundaryInfo in roofsBoundaryFaces)
                {
                    foreach (var boundary in boundaryInfo.FaceEdges)
                    {
                        var solid = GetFaceSolid(boundary, familyDocument, geomOptionsWithoutReferences, boundaryInfo.Normal, Logger);
                        roofSolids.Add(solid);
                    }
                }

                // Same insert search as for walls, with all four flags on.
                var insertsIds = hostObject.FindInserts(true, true, true, true);

                foreach (var insertId in insertsIds)
                {
                    var insertElement = document.GetElement(insertId);
                    Logger.Log("------------------------------------------------------------------------");
                    Logger.Log($"insertElement category = { insertElement.Category.Name}");
                    Logger.Log("------------------------------------------------------------------------");
                    // For a rectangular opening, four lines are built in the plane x = max.X; no
                    // surface or association is made from openings on roofs.
                    if (insertElement is Opening)
                    {
                        var opening = insertElement as Opening;
                        if (!opening.IsRectBoundary)
                        {
                            var openingBoundaryCurves = opening.BoundaryCurves;
                        }
                        //Create Planar surface in case that it is a rectangular opening.
                        else
                        {
                            var boundaries = opening.BoundaryRect;

                            var max = boundaries[0];
                            var min = boundaries[1];

                            var curveArray = new List<Curve>();

                            var curve1Point1 = max;
                            var curve1Point2 = new XYZ(max.X, max.Y, min.Z);

                            var curve2Point1 = new XYZ(max.X, max.Y, min.Z);
                            var curve2Point2 = new XYZ(max.X, min.Y, min.Z);

                            var curve3Point1 = new XYZ(max.X, min.Y, min.Z);
                            var curve3Point2 = new XYZ(max.X, min.Y, max.Z);

                            var curve4Point1 = new XYZ(max.X, min.Y, max.Z);
                            var curve4Point2 = max;

                            curveArray.Add(Line.CreateBound(curve1Point1, curve1Point2));
                            curveArray.Add(Line.CreateBound(curve2Point1, curve2Point2));
                            curveArray.Add(Line.CreateBound(curve3Point1, curve3Point2));
                            curveArray.Add(Line.CreateBound(curve4Point1, curve4Point2));
                        }
                    }
                    // Only hosted family instances without a host face produce surfaces.
                    if (insertElement is FamilyInstance)
                    {
                        var insert = insertElement as FamilyInstance;

                        if (insert.Host != null)
                        {
                            if (insert.HostFace != null)
                            {
                                Logger.Log("familyInstance.HostFace != null");
                            }
                            else
                            {
                                // Roofs without a "Thickness" parameter get a zero offset, so the
                                // volume is not moved.
                                const string thickness = "Thickness";
                                double offsetStep = 0;
                                if (roof.ParametersMap.Contains(thickness))
                                {
                                    offsetStep = roof.ParametersMap[thickness].AsDouble();
                                }

                                // Example: a thickness of 0.6 moves the volume 0.3 along the axis
                                // from GetRoofInsertedFamilyInstanceInwardDirection.
                                var inwardOffset = GetRoofInsertedFamilyInstanceInwardDirection(insert).Multiply(offsetStep * 0.5);
                                // Uses the host-solid union variant, which also widens the volume
                                // with the cached room solids.
                                var cachedInteriorWall = CreateSolidForInsertIntersection(
                                   inwardOffset,
                                   familyDocument, insert, roof, insert.Room);

                                if (cachedInteriorWall != null && cachedInteriorWall.SurfaceArea > 0)
                                {
                                    // Null face solids from failed cap forms are skipped; each
                                    // non-empty intersection becomes a free form under the
                                    // insert's category.
                                    foreach (var roofSolid in roofSolids)
                                    {
                                        if (roofSolid != null)
                                        {
                                            Solid surfaceInsertIntersection = null;
                                            try
                                            {
                                                surfaceInsertIntersection = BooleanOperationsUtils.ExecuteBooleanOperation(
                                               roofSolid, cachedInteriorWall, BooleanOperationsType.Intersect);
                                                if (surfaceInsertIntersection != null && surfaceInsertIntersection.SurfaceArea > 0)
                                                {
                                                    var freeFormElement = FreeFormElement.Create(familyDocument, surfaceInsertIntersection);

                                                    var cat = insert.Category.Name;
                                                    if (!insertSurfaces.Surfaces.ContainsKey(cat))
                                                    {
                                                        insertSurfaces.Surfaces.Add(cat, new List<InsertSurface>());
                                                    }
                                                    insertSurfaces.Surfaces[cat].Add(new InsertSurface(freeFormElement, insert));
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                Logger.LogException(e);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // All roof insert free forms are committed together.
                t2.Commit();
            }
            sw.Stop();
            Logger.Log($"Time elapsed for creating insert surfaces for{hostObject.Name} = { sw.ElapsedMilliseconds / 1000}");
            return insertSurfaces;
        }

        /// <summary>
        /// Normal of the plane through three points, taken as (p1-p3)×(p2-p3) and not normalised.
        /// Example: (2,0,0), (2,0,3), (2,5,3) give (0,-5,-3)×(0,-5,0) = (-15,0,0).
        /// </summary>
        public static XYZ GetNormal(XYZ pointOnPlane1, XYZ pointOnPlane2, XYZ pointOnPlane3)
        {
            XYZ planeVector1 = pointOnPlane1.Subtract(pointOnPlane3);
            XYZ planeVector2 = pointOnPlane2.Subtract(pointOnPlane3);
            return GetNormal(planeVector1, planeVector2);
        }

        /// <summary>
        /// The length of the result grows with both vectors, so callers that need a unit normal
        /// must normalise it.
        /// </summary>
        public static XYZ GetNormal(XYZ planeVector1, XYZ planeVector2)
        {
            return planeVector1.CrossProduct(planeVector2);
        }

        /// <summary>
        /// Creates one model curve per curve, all on a single sketch plane fitted to the array, so
        /// the curves must be coplanar.
        /// </summary>
        public static List<ModelCurve> CreateModelCurves(CurveArray curveArray, Document familyDocument)
        {
            List<ModelCurve> modelCurves = new List<ModelCurve>();

            // The plane comes from the curve array itself; curves that do not lie on one plane
            // make this call fail.
            Plane plane = familyDocument.Application.Create.NewPlane(curveArray);
            SketchPlane sketchPlane = SketchPlane.Create(familyDocument, plane);

            foreach (Curve c in curveArray)
            {
                ModelCurve modelCurve = familyDocument.FamilyCreate.NewModelCurve(c, sketchPlane);
                modelCurves.Add(modelCurve);
            }
            return modelCurves;
        }

        /// <summary>
        /// Caps a closed loop of model curves into a solid form. On failure it logs the error and
        /// returns null; the model curves stay in the document either way.
        /// </summary>
        public static Form GetCapForm(List<ModelCurve> modelCurves, Document familyDocument, Options geomOptions, ILogger logger)
        {
            ReferenceArray capCurveRefs = null;
            Form capForm = null;
            try
            {
                capCurveRefs = new ReferenceArray();
                foreach (ModelCurve modelCurve in modelCurves)
                {
                    capCurveRefs.Append(modelCurve.GeometryCurve.Reference);
                }

                //Form from cap for plane bounding solid
                capForm = familyDocument.FamilyCreate.NewFormByCap(true, capCurveRefs);
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }
            // Null when the cap fails; callers then hit a null reference that is caught and
            // logged.
            return capForm;
        }

        /// <summary>
        /// Makes a thin solid for one boundary loop by drawing each edge as a model curve and
        /// capping the loop. The form is deleted afterwards, and the solid is returned, or null on
        /// failure.
        /// </summary>
        public static Solid GetFaceSolid(System.Collections.Generic.IList<Curve> boundaries, Document familyDocument, Options geomOptions, XYZ normal, ILogger logger)
        {
            ReferenceArray capCurveRefsface = null;
            Solid solid = null;
            Form form = null;
            try
            {
                ModelCurve modelCurveTmp = null;
                capCurveRefsface = new ReferenceArray(); // curve refference of the plane boundaries
                foreach (Curve curveContainer in boundaries)
                {
                    // Each edge gets its own sketch plane through its end point, with the face
                    // normal.
                    modelCurveTmp = GetModelcurve(familyDocument, curveContainer.GetEndPoint(0), curveContainer.GetEndPoint(1), normal);
                    capCurveRefsface.Append(modelCurveTmp.GeometryCurve.Reference);
                }
                //Form from cap for plane bounding solid
                form = familyDocument.FamilyCreate.NewFormByCap(true, capCurveRefsface);
                solid = form.GetFirstSolid(geomOptions);
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }
            finally
            {
                // The cap form is deleted in finally, so only the solid read from it before
                // deletion is returned.
                if (form != null)
                {
                    familyDocument.Delete(form.Id);
                }
            }
            return solid;
        }

        /// <summary>
        /// Creates one planar free form per boundary loop of a host's faces, all in one
        /// transaction. The cap forms made along the way are deleted, and the free forms are built
        /// only after every loop has been tried.
        /// </summary>
        private List<FreeFormElement> CreateBoundingSurfaces(Document familyDocument, string hostUniqueId, IEnumerable<BoundaryFaceInfo> faces)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            var returns = new List<FreeFormElement>();
            using (Transaction t2 = new Transaction(familyDocument))
            {
                t2.Start("Create Energy Analysis Surface Geometry");

                var failOpt = t2.GetFailureHandlingOptions();

                failOpt.SetFailuresPreprocessor(new SwallowMassLineInaccuracyWarnings());

                t2.SetFailureHandlingOptions(failOpt);

                // A blank host id returns an empty list, but the transaction still starts and
                // commits.
                if (!string.IsNullOrWhiteSpace(hostUniqueId))
                {
                    var normal = XYZ.BasisZ;

                    ModelCurve modelCurve = null;
                    var boundingSolids = new List<Solid>();

                    foreach (var boundaryInfo in faces)
                    {
                        // The normal is updated per face, so every loop of a face uses that face's
                        // normal for its sketch planes.
                        normal = boundaryInfo.Normal;
                        foreach (var boundary in boundaryInfo.FaceEdges)
                        {
                            Form boundingPlaneOfFaceSolid = null;
                            try
                            {
                                ReferenceArray boundingRefs = new ReferenceArray();
                                foreach (var curveContainer in boundary)
                                {
                                    // Line.CreateBound throws for edges shorter than Revit's
                                    // tolerance; the catch below then skips just this loop.
                                    modelCurve = GetModelcurve(familyDocument, curveContainer.GetEndPoint(0), curveContainer.GetEndPoint(1), normal);
                                    boundingRefs.Append(modelCurve.GeometryCurve.Reference);
                                }

                                //Form from cap for plane bounding solid
                                boundingPlaneOfFaceSolid = familyDocument.FamilyCreate.NewFormByCap(true, boundingRefs);

                                //get solid from form
                                var cappingBoundingSolid = boundingPlaneOfFaceSolid.GetFirstSolid(geomOptions);
                                // Loops whose cap gives no solid are dropped without a log entry.
                                if (cappingBoundingSolid != null)
                                {
                                    boundingSolids.Add(cappingBoundingSolid);
                                }
                            }
                            catch (Exception e)
                            {
                                Logger.Log($"Failed to create a plane solid for {hostUniqueId}.");
                                Logger.LogException(e);
                            }
                            finally
                            {
                                // Each cap form is deleted once its solid has been read, so the
                                // family keeps only the free forms made below.
                                if (boundingPlaneOfFaceSolid != null)
                                {
                                    familyDocument.Delete(boundingPlaneOfFaceSolid.Id);
                                }
                            }
                        }
                    }

                    // Each free form keeps the order of the loops it came from, which fixes the
                    // surface numbering used by the caller.
                    foreach (var boundingSolid in boundingSolids)
                    {
                        var boundingSolidsFreeform = FreeFormElement.Create(familyDocument, boundingSolid);
                        returns.Add(boundingSolidsFreeform);
                    }
                }
                t2.Commit();
            }
            sw.Stop();
            // Integer division reports whole seconds.
            Logger.Log($"Time elapsed (seconds) for creating bounding surfaces for {hostUniqueId}  = {sw.ElapsedMilliseconds / 1000}");
            return returns;
        }

        /// <summary>
        /// Creates a straight model curve between two points on a new sketch plane through the
        /// second point, with the given normal; the normal must be perpendicular to the line for
        /// the curve to lie on that plane.
        /// </summary>
        private static ModelCurve GetModelcurve(Document familyDocument, XYZ point1, XYZ point2, XYZ normal)
        {
            Line line = Line.CreateBound(point1, point2);
            Plane plane = familyDocument.Application.Create.NewPlane(normal, point2);
            SketchPlane sketchPlane = SketchPlane.Create(familyDocument, plane);
            return familyDocument.FamilyCreate.NewModelCurve(line, sketchPlane);
        }
    }
}
