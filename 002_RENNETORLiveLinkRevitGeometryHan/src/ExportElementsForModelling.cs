/*
 * Exports Revit geometry as SAT files into SynchronizationOptions.ExportFolder and writes a
 * companion .txt association file beside most SATs. ExportElementsIn3DView is the driver. It sends
 * curtain walls next to spatial boundaries to ExporCurtainElements and symbol-geometry elements to
 * ExportSymbolElements. It exports the remaining visible elements from the given view, and turns
 * unioned-symbol and bounding-box simplified elements into masses through CreateSolidElementMass,
 * which builds them in a temporary conceptual-mass family document. Every exported element's
 * ElementAssocInfo goes through the same steps: UpdateOldLabels against
 * AssocHandler.XMLAssocInformation, registration in AssocHandler.ElementAssocInfos,
 * AddAssocMapping to an AssocOutputInfo, then that output info writes the .txt. The driver also
 * edits the configuration's compiled lists (NonSimplifiedElements, CreateElementSelections) as it
 * routes elements, so later steps see only what earlier steps left.
 */
using Autodesk.Revit.DB;
using RENNETOR.LiveLink.Revit.Interfaces;
using LiveLinkForRevitUtils;
using LiveLinkForRevitUtils.AssocHandling;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RENNETOR.LiveLink.Revit.GeometryHandling
{
    public class ExportElementsForModelling
    {
        /// <summary>
        /// Failures here go to the same logger that association handling uses.
        /// </summary>
        private static ILogger Logger => AssocHandler.Logger;
        /// <summary>
        /// For each curtain wall (key), every listed member gets its own temporary view showing the
        /// wall and that member, and each wall's views go out in one SAT export. A second pass
        /// finds each member's SAT by its view-name suffix and writes a .txt describing that single
        /// member. The returned list holds the SAT paths, with each written .txt placed right after
        /// its SAT. The temporary views are deleted in the finally block even when exporting fails.
        /// </summary>
        public static List<string> ExporCurtainElements(Document document, Dictionary<ElementId, List<ElementId>> curtainElements, bool createSelections, List<string> elementsWithSelection)
        {
            // Unique ids are kept rather than View objects; the finally block turns them back into
            // element ids for deletion.
            List<string> temporaryViewUniqueIds = new List<string>();
            ICollection<ElementId> exportViewIds = new List<ElementId>();
            Directory.CreateDirectory(SynchronizationOptions.ExportFolder);
            try
            {
                List<string> exportedFiles = new List<string>();
                Dictionary<ElementId, string> viewNames = new Dictionary<ElementId, string>();
                try
                {
                    foreach (KeyValuePair<ElementId, List<ElementId>> curtainElement in curtainElements)
                    {
                        ElementId key = curtainElement.Key;
                        // Reset for each wall, so each Export call below receives only that wall's
                        // member views.
                        exportViewIds = new List<ElementId>();
                        foreach (ElementId curtainMemberId in curtainElement.Value)
                        {
                            // A random 11-character stem, then the member's integer id, then
                            // "Curtains". For example, stem "k3f9a2bq1zx" with member id 5021
                            // gives "k3f9a2bq1zx5021Curtains". The lookup later in this method
                            // relies on the member's SAT file name ending with this view name.
                            string viewName = $"{Path.GetRandomFileName().Replace(".", "")}{curtainMemberId.IntegerValue}Curtains";
                            // A member id listed twice makes Add throw; the outer catch then logs
                            // it and the method returns whatever files were already collected.
                            viewNames.Add(curtainMemberId, viewName);
                            // When no view is returned, the member gets no view, but its name
                            // stays in viewNames. Its later file lookup then finds nothing, and
                            // the per-entry catch logs the resulting exception.
                            View view = ViewUtils.GetView(viewName, document, ViewDetailLevel.Medium);
                            if (view != null)
                            {
                                // The unique id is recorded before CreateViewForSynchronization
                                // replaces the local reference.
                                temporaryViewUniqueIds.Add(view.UniqueId);
                                view = ViewUtils.CreateViewForSynchronization(document, view, new List<ElementId> { key, curtainMemberId });
                                // Detail level is set again on the view that is actually exported.
                                view.DetailLevel = ViewDetailLevel.Medium;
                                exportViewIds.Add(view.Id);
                            }
                        }
                        // Every file this export produces starts with this prefix, which is what
                        // the "*.sat" search below matches on.
                        string exportFileName = Path.GetRandomFileName().Replace(".", "") + "_Curtains";
                        SATExportOptions options = new SATExportOptions();
                        Directory.CreateDirectory(SynchronizationOptions.ExportFolder);
                        document.Export(SynchronizationOptions.ExportFolder, exportFileName, exportViewIds, options);
                        // Adds every SAT this wall's export produced; the matching .txt entries
                        // are inserted in the next loop.
                        exportedFiles.AddRange(Directory.GetFiles(SynchronizationOptions.ExportFolder, exportFileName + "*.sat", SearchOption.TopDirectoryOnly));
                    }
                    // Runs only after all walls are exported, so each member's SAT can be looked
                    // up by name.
                    foreach (KeyValuePair<ElementId, string> elementViewName in viewNames)
                    {
                        try
                        {
                            string satFilePath = Directory.GetFiles(SynchronizationOptions.ExportFolder, $"*{elementViewName.Value}.sat", SearchOption.TopDirectoryOnly).FirstOrDefault();
                            string txtFilePath = satFilePath.Replace(".sat", ".txt");
                            // Puts the .txt right after its SAT, so the list reads SAT, TXT for
                            // each member. If the SAT were missing, IndexOf returns -1 and the
                            // .txt would go at index 0.
                            exportedFiles.Insert(exportedFiles.IndexOf(satFilePath) + 1, txtFilePath);
                            AssocOutputInfo assocOutputInfo = new AssocOutputInfo((int)AssocFileType.CurtainGeometry);
                            // Labels are updated from the stored XML before the info is registered
                            // and mapped, so the written file carries the previously known labels.
                            ElementAssocInfo elementAssocInfo = new ElementAssocInfo(document.GetElement(elementViewName.Key), null);
                            elementAssocInfo.UpdateOldLabels(AssocHandler.XMLAssocInformation);
                            AssocHandler.ElementAssocInfos.Add(elementAssocInfo.UniqueId, elementAssocInfo);
                            elementAssocInfo.AddAssocMapping(assocOutputInfo);
                            // The selection list is narrowed to this member alone. It is empty
                            // unless the caller asked for a selection on this member.
                            assocOutputInfo.WriteElementsToFile(txtFilePath, createSelections, elementsWithSelection.Where((string s) => s == elementAssocInfo.UniqueId).ToList());
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex);
                        }
                    }
                }
                catch (Exception ex2)
                {
                    Logger.Log("Failed to export curtain geometries ");
                    Logger.LogException(ex2);
                }
                // Returning from inside try still runs the finally block, so the temporary views
                // are deleted after the list is built.
                return exportedFiles;
            }
            finally
            {
                foreach (string viewUniqueId in temporaryViewUniqueIds)
                {
                    document.Delete(document.GetElement(viewUniqueId).Id);
                }
            }
        }

        /// <summary>
        /// Gives each symbol-geometry element its own temporary view and exports all of those views
        /// in one SAT call. It then matches each element to the SAT whose name ends with its view
        /// name and writes a one-element .txt for it. An element that is a spatial boundary uses
        /// the boundary-selection flag; any other uses the element-selection flag. Any exception is
        /// logged and the files gathered so far are returned. Temporary views are always deleted in
        /// finally.
        /// </summary>
        public static List<string> ExportSymbolElements(Document document, List<ElementAssocInfo> nonSimplifiedSymbolElements, List<string> spatialBoundaryElementIds, ConfigurationSettings configurationSettings)
        {
            List<string> temporaryViewUniqueIds = new List<string>();
            ICollection<ElementId> exportViewIds = new List<ElementId>();
            Directory.CreateDirectory(SynchronizationOptions.ExportFolder);
            List<string> exportedFiles = new List<string>();
            try
            {
                Dictionary<string, string> viewNames = new Dictionary<string, string>();
                foreach (ElementAssocInfo nonSimplifiedSymbolElement in nonSimplifiedSymbolElements)
                {
                    ElementId elementId = nonSimplifiedSymbolElement.ElementId;
                    // Unlike the curtain views, the name is the bare random stem with no suffix.
                    // The SAT lookup below matches on it.
                    string viewName = $"{Path.GetRandomFileName().Replace(".", "")}";
                    // Keyed by UniqueId, so a duplicate element makes Add throw into the catch
                    // below.
                    viewNames.Add(nonSimplifiedSymbolElement.UniqueId, viewName);
                    View view = ViewUtils.GetView(viewName, document, ViewDetailLevel.Medium);
                    if (view != null)
                    {
                        temporaryViewUniqueIds.Add(view.UniqueId);
                        view = ViewUtils.CreateViewForSynchronization(document, view, new List<ElementId> { elementId });
                        view.DetailLevel = ViewDetailLevel.Medium;
                        exportViewIds.Add(view.Id);
                    }
                }
                string exportFileName = Path.GetRandomFileName().Replace(".", "") + "_symbols";
                SATExportOptions options = new SATExportOptions();
                Directory.CreateDirectory(SynchronizationOptions.ExportFolder);
                document.Export(SynchronizationOptions.ExportFolder, exportFileName, exportViewIds, options);
                exportedFiles.AddRange(Directory.GetFiles(SynchronizationOptions.ExportFolder, exportFileName + "*.sat", SearchOption.TopDirectoryOnly));
                AssocOutputInfo assocOutputInfo;
                List<Tuple<string, string>> txtSatFilePairs = new List<Tuple<string, string>>();
                // A fresh AssocOutputInfo for each element means each .txt lists only that one
                // element.
                foreach (ElementAssocInfo nonSimplifiedSymbolElement in nonSimplifiedSymbolElements)
                {
                    assocOutputInfo = new AssocOutputInfo((int)AssocFileType.CurtainGeometry);
                    string symbolUniqueId = nonSimplifiedSymbolElement.UniqueId;
                    // Finds the first entry with this UniqueId. Because viewNames.Add above
                    // rejects duplicate UniqueIds, this is the current element. The mapping is
                    // added even when no SAT turns up below.
                    nonSimplifiedSymbolElements.Where((ElementAssocInfo eai) => eai.UniqueId == symbolUniqueId).FirstOrDefault().AddAssocMapping(assocOutputInfo);
                    string viewName = viewNames[symbolUniqueId];
                    string satFilePath = exportedFiles.Where((string file) => file.EndsWith(viewName + ".sat")).FirstOrDefault();
                    // No SAT for this element means no .txt and no pair; the element is skipped.
                    if (string.IsNullOrWhiteSpace(satFilePath))
                    {
                        continue;
                    }

                    string txtFilePath = satFilePath.Replace(".sat", ".txt");
                    // Elements bounding spatial elements follow CreateBoundarySelections, all
                    // others follow CreateElementsSelections.
                    if (spatialBoundaryElementIds.Contains(symbolUniqueId))
                    {
                        assocOutputInfo.WriteElementsToFile(txtFilePath, configurationSettings.CreateBoundarySelections, new List<string> { symbolUniqueId });
                    }
                    else
                    {
                        assocOutputInfo.WriteElementsToFile(txtFilePath, configurationSettings.CreateElementsSelections, new List<string> { symbolUniqueId });
                    }
                    txtSatFilePairs.Add(new Tuple<string, string>(txtFilePath, satFilePath));
                }
                // Each .txt is inserted directly after its own SAT. Each insert looks its SAT up
                // again, so earlier inserts do not shift later ones onto the wrong file.
                foreach (Tuple<string, string> filePair in txtSatFilePairs)
                {
                    exportedFiles.Insert(exportedFiles.IndexOf(filePair.Item2) + 1, filePair.Item1);
                }
                return exportedFiles;
            }
            catch (Exception ex)
            {
                Logger.Log("Failed to export symbol geometries ");
                Logger.LogException(ex);
                // The partial list may contain SATs with no .txt after them.
                return exportedFiles;
            }
            finally
            {
                foreach (string viewUniqueId in temporaryViewUniqueIds)
                {
                    document.Delete(document.GetElement(viewUniqueId).Id);
                }
            }
        }

        /// <summary>
        /// Routes the elements in the compiled configuration to separate exports, then exports the
        /// given view and writes one .txt for it. Curtain walls next to spatial boundaries go to
        /// per-member curtain files. Symbol geometries are hidden from the view and exported per
        /// element. Simplified symbols become unioned masses, and bounding-box elements become box
        /// masses in one family. Everything still left is exported from the view itself. The result
        /// collects the files from every stage.
        /// </summary>
        public static List<string> ExportElementsIn3DView(Document document, View view, ConfigurationSettings configurationSettings)
        {
            List<string> exportedFiles = new List<string>();
            List<ElementId> exportedElementIds = new List<ElementId>();
            List<ElementAssocInfo> elementAssocInfos = new List<ElementAssocInfo>();
            List<string> spatialBoundaryElementIds = new List<string>();
            // Precondition: CompiledElements must be a ConfigurationSettingsElementsCompiler, or
            // the next line dereferences null.
            ConfigurationSettingsElementsCompiler configurationSettingsElementsCompiler = configurationSettings.CompiledElements as ConfigurationSettingsElementsCompiler;
            // This is the compiler's own list. The Remove calls below change the configuration, so
            // an element moved to a separate export no longer requests a selection in the main
            // .txt.
            List<string> createElementSelections = configurationSettingsElementsCompiler.CreateElementSelections;
            // When this is null, the curtain-wall and room-bounding stages are both skipped.
            SpatialElementsBoundaryAdjacency spatialElementsBoundaryAdjacency = configurationSettingsElementsCompiler.SpatialElementsBoundaryAdjacency as SpatialElementsBoundaryAdjacency;
            List<ElementId> adjacentCurtainWallIds = new List<ElementId>();
            IEnumerable<ElementId> allAdjacentCurtainWalls = null;
            // Records curtain walls exported on their own, so their assoc infos are kept out of
            // the room-bounding set further down.
            List<string> curtaiWallsUniqueId = new List<string>();

            if (spatialElementsBoundaryAdjacency != null)
            {
                allAdjacentCurtainWalls = spatialElementsBoundaryAdjacency.GetAllAdjacents(SpatialBoundaryType.CurtainWalls);
                // Only curtain walls that are both boundary-adjacent and non-simplified take the
                // per-member curtain route.
                adjacentCurtainWallIds = (from id in configurationSettingsElementsCompiler.NonSimplifiedElements
                         where allAdjacentCurtainWalls.Contains(id)
                         select id).ToList();
                List<ElementId> curtainWallIds = new List<ElementId>();
                Dictionary<ElementId, List<ElementId>> curtainElements = new Dictionary<ElementId, List<ElementId>>();
                List<string> curtainElementsWithSelection = new List<string>();
                foreach (ElementId curtainWallId in adjacentCurtainWallIds)
                {
                    // Only walls that actually have a curtain grid are handled; other ids in the
                    // list are left untouched.
                    if (document.GetElement(curtainWallId) is Wall { CurtainGrid: not null } wall)
                    {
                        curtaiWallsUniqueId.Add(wall.UniqueId);
                        curtainWallIds.Add(curtainWallId);
                        ICollection<ElementId> panelIds = wall.CurtainGrid.GetPanelIds();
                        // Guards against the same wall id appearing twice, which would otherwise
                        // make Add throw.
                        if (!curtainElements.ContainsKey(curtainWallId))
                        {
                            curtainElements.Add(curtainWallId, new List<ElementId>());
                        }
                        curtainElements[curtainWallId].AddRange(panelIds);
                        ICollection<ElementId> mullionIds = wall.CurtainGrid.GetMullionIds();
                        curtainElements[curtainWallId].AddRange(mullionIds);
                        // A selection requested on the wall is moved onto its panels and mullions.
                        // The wall's own request is then removed so the main .txt does not repeat
                        // it.
                        if (createElementSelections.Contains(wall.UniqueId))
                        {
                            curtainElementsWithSelection.AddRange(panelIds.Select((ElementId id) => document.GetElement(id).UniqueId));
                            curtainElementsWithSelection.AddRange(mullionIds.Select((ElementId id) => document.GetElement(id).UniqueId));
                            createElementSelections.Remove(wall.UniqueId);
                        }

                        // Taking the wall out of NonSimplifiedElements keeps it from being
                        // registered again for the main export.
                        configurationSettingsElementsCompiler.NonSimplifiedElements.Remove(curtainWallId);
                    }
                }

                if (curtainElements.Any())
                {
                    List<string> curtainFiles = ExporCurtainElements(document, curtainElements, configurationSettings.CreateElementsSelections, curtainElementsWithSelection);
                    exportedFiles.AddRange(curtainFiles);
                }
            }

            // Room-bounding elements are exported only when the setting asks for them and
            // adjacency data exists.
            if (spatialElementsBoundaryAdjacency != null && configurationSettings.SynchronizeRoomBoundingElements)
            {
                if (allAdjacentCurtainWalls != null)
                {
                    // Curtain walls are kept out by id here, while their infos are kept out by the
                    // unique ids collected above.
                    exportedElementIds.AddRange(spatialElementsBoundaryAdjacency.GetAllAdjacents().Where((ElementId id) => !allAdjacentCurtainWalls.Contains(id)).ToList());
                    elementAssocInfos.AddRange(spatialElementsBoundaryAdjacency.GetAssocInfos(document).Where((ElementAssocInfo eai) => !curtaiWallsUniqueId.Contains(eai.UniqueId)).ToList());
                }
                else
                {
                    exportedElementIds.AddRange(spatialElementsBoundaryAdjacency.GetAllAdjacents().ToList());
                    elementAssocInfos.AddRange(spatialElementsBoundaryAdjacency.GetAssocInfos(document).ToList());
                }

                // These unique ids later choose the boundary selection flag instead of the element
                // one.
                spatialBoundaryElementIds.AddRange(from eai in elementAssocInfos
                                                   select eai.UniqueId);
            }

            // The same element can end up here and in the room-bounding set; Distinct further down
            // removes the repeats.
            elementAssocInfos.AddRange(from id in configurationSettingsElementsCompiler.NonSimplifiedElements
                                       select new ElementAssocInfo(document.GetElement(id), null));
            // Kept for the final filter, where symbol geometries are allowed through even without
            // faces.
            List<ElementId> symbolGeometries = (from eai in elementAssocInfos
                                                where eai.IsSymbolGeoemtetry
                                                select eai.ElementId).ToList();
            if (symbolGeometries.Count > 0)
            {
                List<ElementAssocInfo> symbolElementAssocInfos = (from eai in elementAssocInfos
                                                where eai.IsSymbolGeoemtetry
                                                select eai).ToList();
                // Each symbol element is registered now, leaves the main list, and loses its
                // selection request, because ExportSymbolElements writes its .txt separately.
                foreach (ElementAssocInfo symbolElementAssocInfo in symbolElementAssocInfos)
                {
                    symbolElementAssocInfo.UpdateOldLabels(AssocHandler.XMLAssocInformation);
                    AssocHandler.ElementAssocInfos.Add(symbolElementAssocInfo.UniqueId, symbolElementAssocInfo);
                    elementAssocInfos.Remove(symbolElementAssocInfo);
                    createElementSelections.Remove(symbolElementAssocInfo.UniqueId);
                }

                // Hiding them in the main view keeps them out of the main SAT, since they get
                // their own files.
                view.HideElements(symbolGeometries);
                List<string> symbolFiles = ExportSymbolElements(document, symbolElementAssocInfos, spatialBoundaryElementIds, configurationSettings);
                exportedFiles.AddRange(symbolFiles);
            }

            ICollection<ElementId> exportViewIds = new List<ElementId>();
            Directory.CreateDirectory(SynchronizationOptions.ExportFolder);
            view.DetailLevel = ViewDetailLevel.Medium;
            exportViewIds.Add(view.Id);
            // The main SAT name is a bare random stem. Its path is rebuilt later as stem + ".sat".
            string exportFileName = Path.GetRandomFileName().Replace(".", "");
            SATExportOptions options = new SATExportOptions();
            Directory.CreateDirectory(SynchronizationOptions.ExportFolder);
            document.Export(SynchronizationOptions.ExportFolder, exportFileName, exportViewIds, options);
            // Evaluated now and used by the final filter, so elements with no faces are not listed
            // in the main .txt.
            List<ElementId> elementsMissingFaces = (from eai in elementAssocInfos
                                                    where !eai.HasFaces()
                                                    select eai.ElementId).ToList();
            exportedElementIds.AddRange(configurationSettingsElementsCompiler.NonSimplifiedElements);
            // Numbers each unioned mass file, such as "0_unioned_symbol_geometry", then "1_…". It
            // advances only when a mass is attempted.
            int unionedSymbolIndex = 0;
            if (configurationSettingsElementsCompiler.SimplifiedElements.Count > 0)
            {
                List<ElementAssocInfo> simplifiedElementAssocInfos = new List<ElementAssocInfo>();
                simplifiedElementAssocInfos.AddRange(from id in configurationSettingsElementsCompiler.SimplifiedElements
                               select new ElementAssocInfo(document.GetElement(id), null));
                foreach (ElementAssocInfo simplifiedElementAssocInfo in simplifiedElementAssocInfos)
                {
                    // Only simplified elements that are symbol geometry and sit at a point
                    // location are unioned. Other simplified elements produce nothing here.
                    if (simplifiedElementAssocInfo.IsSymbolGeoemtetry && document.GetElement(simplifiedElementAssocInfo.ElementId).Location is LocationPoint original)
                    {
                        simplifiedElementAssocInfo.UnionSymbolGeometry(document);
                        // A failed union skips the element without using up an index number.
                        if (simplifiedElementAssocInfo.UnionedSymbolGeometry == null)
                        {
                            continue;
                        }

                        bool createSelection = createElementSelections.Contains(simplifiedElementAssocInfo.UniqueId);
                        // The element's location point is passed along, so the mass is rotated and
                        // moved to where the original sits.
                        List<string> unionedSymbolFiles = CreateSolidElementMass(document, $"{unionedSymbolIndex++}_unioned_symbol_geometry", simplifiedElementAssocInfo.UnionedSymbolGeometry, createSelection, original);
                        if (unionedSymbolFiles.Count > 0)
                        {
                            exportedFiles.AddRange(unionedSymbolFiles);
                        }
                    }
                }
            }
            // Each element here is replaced by an axis-aligned box extruded from its bounding box.
            // All the boxes go into one mass family.
            if (configurationSettingsElementsCompiler.BoundingBoxSimplifiedElements.Count > 0)
            {
                List<ElementAssocInfo> boundingBoxElementAssocInfos = new List<ElementAssocInfo>();
                boundingBoxElementAssocInfos.AddRange(from id in configurationSettingsElementsCompiler.BoundingBoxSimplifiedElements
                               select new ElementAssocInfo(document.GetElement(id), null));
                int count = boundingBoxElementAssocInfos.Count;
                List<Solid> boxSolids = new List<Solid>(count);
                List<string> boxSelectionNames = new List<string>(count);
                // Elements in the CAD links category are skipped outright.
                ElementCategoryFilter elementCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_CADLinks);
                List<ElementAssocInfo> boxedElementAssocInfos = new List<ElementAssocInfo>();
                List<bool> boxCreateSelections = new List<bool>();
                foreach (ElementAssocInfo boundingBoxElementAssocInfo in boundingBoxElementAssocInfos)
                {
                    Element element = document.GetElement(boundingBoxElementAssocInfo.ElementId);
                    if (elementCategoryFilter.PassesFilter(element))
                    {
                        continue;
                    }

                    if (element != null)
                    {
                        // Ordinary elements take their bounding box in the export view; import
                        // instances take the model bounding box (null view).
                        bool isImportInstance = element is ImportInstance;
                        if (!isImportInstance)
                        {
                            BoundingBoxXYZ boundingBoxXYZ = element.get_BoundingBox(view);
                            XYZ min = boundingBoxXYZ.Min;
                            XYZ max = boundingBoxXYZ.Max;
                            // The box is rebuilt at the bottom height and extruded upward. For
                            // example, Min (0,0,2) and Max (4,3,5) give the profile
                            // (0,0,2)-(4,0,2)-(4,3,2)-(0,3,2) and a height of 3.
                            double z = boundingBoxXYZ.Min.Z;
                            double height = max.Z - z;
                            XYZ corner1 = min;
                            XYZ corner2 = new XYZ(max.X, min.Y, z);
                            XYZ corner3 = new XYZ(max.X, max.Y, z);
                            XYZ corner4 = new XYZ(min.X, max.Y, z);
                            List<CurveLoop> profileLoops = new List<CurveLoop>();
                            CurveLoop curveLoop = new CurveLoop();
                            curveLoop.Append(Line.CreateBound(corner1, corner2));
                            curveLoop.Append(Line.CreateBound(corner2, corner3));
                            curveLoop.Append(Line.CreateBound(corner3, corner4));
                            curveLoop.Append(Line.CreateBound(corner4, corner1));
                            profileLoops.Add(curveLoop);
                            Solid solid = null;
                            try
                            {
                                // An extrusion failure is logged and the element gets no box.
                                solid = GeometryCreationUtilities.CreateExtrusionGeometry(profileLoops, XYZ.BasisZ, height);
                            }
                            catch (Exception ex)
                            {
                                Logger.Log("Failed to box simplify " + element.Name);
                                Logger.LogException(ex);
                            }

                            if (solid != null)
                            {
                                // These four lists grow together, so index i refers to the same
                                // element in each; CreateSolidElementMass depends on that.
                                boxSolids.Add(solid);
                                // The second item of the element's ElementType becomes the
                                // selection name for its mass.
                                boxSelectionNames.Add(boundingBoxElementAssocInfo.ElementType.Item2);
                                boxedElementAssocInfos.Add(boundingBoxElementAssocInfo);
                                boxCreateSelections.Add(createElementSelections.Contains(boundingBoxElementAssocInfo.UniqueId));
                            }
                        }
                        else if (isImportInstance && element is ImportInstance importInstance)
                        {
                            BoundingBoxXYZ boundingBoxXYZ = element.get_BoundingBox(null);
                            XYZ min = boundingBoxXYZ.Min;
                            XYZ max = boundingBoxXYZ.Max;
                            double z = boundingBoxXYZ.Min.Z;
                            double height = max.Z - z;
                            XYZ corner1 = min;
                            XYZ corner2 = new XYZ(max.X, min.Y, z);
                            XYZ corner3 = new XYZ(max.X, max.Y, z);
                            XYZ corner4 = new XYZ(min.X, max.Y, z);
                            List<CurveLoop> profileLoops = new List<CurveLoop>();
                            CurveLoop curveLoop = new CurveLoop();
                            curveLoop.Append(Line.CreateBound(corner1, corner2));
                            curveLoop.Append(Line.CreateBound(corner2, corner3));
                            curveLoop.Append(Line.CreateBound(corner3, corner4));
                            curveLoop.Append(Line.CreateBound(corner4, corner1));
                            profileLoops.Add(curveLoop);
                            Solid solid = null;
                            try
                            {
                                solid = GeometryCreationUtilities.CreateExtrusionGeometry(profileLoops, XYZ.BasisZ, height);
                            }
                            catch (Exception ex)
                            {
                                Logger.Log("Failed to box simplify " + element.Name);
                                Logger.LogException(ex);
                            }

                            if (solid != null)
                            {
                                boxSolids.Add(solid);
                                boxSelectionNames.Add(boundingBoxElementAssocInfo.ElementType.Item2);
                                boxedElementAssocInfos.Add(boundingBoxElementAssocInfo);
                                boxCreateSelections.Add(createElementSelections.Contains(boundingBoxElementAssocInfo.UniqueId));
                            }
                        }
                    }
                }

                // Boxed elements leave the main list, so only the box mass describes them.
                // Elements whose box failed stay in the main list.
                foreach (ElementAssocInfo boxedElementAssocInfo in boxedElementAssocInfos)
                {
                    elementAssocInfos.Remove(boxedElementAssocInfo);
                }

                List<string> boxSimplifiedFiles = CreateSolidElementMass(document, "Simplified_elements", boxSolids, boxSelectionNames, configurationSettings.CreateElementsSelections, boxCreateSelections);
                if (boxSimplifiedFiles.Count > 0)
                {
                    exportedFiles.AddRange(boxSimplifiedFiles);
                }
            }

            // Duplicate infos, such as an element that is both room-bounding and non-simplified,
            // collapse to one here.
            ElementAssocInfoComparer ieqComparer = new ElementAssocInfoComparer();
            List<ElementAssocInfo> distinctElementAssocInfos = elementAssocInfos.Distinct(ieqComparer).ToList();
            Dictionary<ElementId, ElementAssocInfo> elementAssocInfoDictionary = distinctElementAssocInfos.ToDictionary((ElementAssocInfo eai) => eai.ElementId, (ElementAssocInfo eai) => eai);
            // Lazily keeps each exported id that has an info and either has faces or is a symbol
            // geometry. It runs when the loop below enumerates it.
            IEnumerable<ElementAssocInfo> exportedElementAssocInfos = from id in exportedElementIds.Distinct()
                                                       where elementAssocInfoDictionary.ContainsKey(id) && (!elementsMissingFaces.Contains(id) || symbolGeometries.Contains(id))
                                                       select elementAssocInfos.Where((ElementAssocInfo eai) => eai.ElementId == id).FirstOrDefault();
            // With nothing left to describe, the main SAT is not added to the result and no .txt
            // is written.
            if (elementAssocInfos.Count <= 0)
            {
                return exportedFiles;
            }

            // One output info gathers the mappings of every element in the main SAT.
            AssocOutputInfo assocOutputInfo = new AssocOutputInfo((int)AssocFileType.CurtainGeometry);
            // Assumes the export above wrote exactly stem + ".sat" into the export folder.
            string satFilePath = Path.Combine(SynchronizationOptions.ExportFolder, exportFileName + ".sat");
            foreach (ElementAssocInfo exportedElementAssocInfo in exportedElementAssocInfos)
            {
                exportedElementAssocInfo.UpdateOldLabels(AssocHandler.XMLAssocInformation);
                AssocHandler.ElementAssocInfos.Add(exportedElementAssocInfo.UniqueId, exportedElementAssocInfo);
                exportedElementAssocInfo.AddAssocMapping(assocOutputInfo);
            }

            exportedFiles.Add(satFilePath);
            // Boundary elements follow the boundary flag. The element flag applies to the
            // remaining selection requests that are not boundary elements.
            assocOutputInfo.WriteElementsToFile(satFilePath.Replace(".sat", ".txt"), configurationSettings.CreateBoundarySelections, configurationSettings.CreateElementsSelections, spatialBoundaryElementIds, createElementSelections.Where((string id) => !spatialBoundaryElementIds.Contains(id)).ToList());
            return exportedFiles;
        }

        /// <summary>
        /// Builds one solid as a free-form element in a new conceptual-mass family saved as
        /// exportName.rfa in the export folder. When an original location is given, the solid is
        /// rotated about the world Z axis and moved onto that location. The family is then exported
        /// through a new isometric 3D view to exportName.sat, with a .txt written beside it. The
        /// family is saved, and finally closed without saving again. Returns the SAT path, or an
        /// empty list if the export reports failure.
        /// </summary>
        public static List<string> CreateSolidElementMass(Document document, string exportName, Solid solid, bool createSelection, LocationPoint originalLocation = null)
        {
            List<string> exportedFiles = new List<string>();
            string conceptualMassTemplate = Paths.GetConceptualMassTemplate(document);
            Document familyDocument = document.Application.NewFamilyDocument(conceptualMassTemplate);
            try
            {
            string familyFilePath = Path.Combine(SynchronizationOptions.ExportFolder, exportName + ".rfa");
            // Old .rfa and .sat files with this name are removed first, so a stale SAT cannot be
            // returned as new output.
            File.Delete(familyFilePath);
            File.Delete(familyFilePath.Replace(".rfa", ".sat"));
            // Saving first gives the family a file path, which the open calls and the final Save
            // below rely on.
            familyDocument.SaveAs(familyFilePath, new SaveAsOptions
            {
                OverwriteExistingFile = true
            });
            using (Transaction transaction = new Transaction(familyDocument))
            {
                transaction.Start("Setting units of simplification export document");
                // The family takes the host document's unit settings.
                familyDocument.SetUnits(document.GetUnits());
                transaction.Commit();
            }

            AssocOutputInfo assocOutputInfo = new AssocOutputInfo((int)AssocFileType.CurtainGeometry);
            FreeFormElement freeFormElement = null;
            using (Transaction transaction = new Transaction(familyDocument, "SolidElementToMass"))
            {
                transaction.Start();
                // Precondition: with an originalLocation, solid must be non-null, because
                // positioning uses the created element. The only caller in this file passes a
                // non-null union result.
                if (solid != null)
                {
                    freeFormElement = FreeFormElement.Create(familyDocument, solid);
                }

                transaction.Commit();
            }

            using (Transaction transaction = new Transaction(familyDocument, "PositionElement"))
            {
                transaction.Start();
                if (originalLocation != null)
                {
                    try
                    {
                        // Rotates about the vertical axis through the origin by the original's
                        // rotation angle, before any translation. A failed rotation is logged and
                        // positioning continues.
                        freeFormElement.Location.Rotate(Line.CreateUnbound(new XYZ(0.0, 0.0, 0.0), new XYZ(0.0, 0.0, 1.0)), originalLocation.Rotation);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log("Exception while rotating.");
                        Logger.LogException(ex);
                    }

                    if (freeFormElement.Location is LocationPoint locationPoint)
                    {
                        // Moves by the difference of the two points. For example, an original at
                        // (10,5,0) and an element at (0,0,0) move the element by (10,5,0). Nearly
                        // equal points skip the move.
                        if (!originalLocation.Point.IsAlmostEqualTo(locationPoint.Point))
                        {
                            freeFormElement.Location.Move(originalLocation.Point - locationPoint.Point);
                        }
                    }
                    else
                    {
                        // Without a point location, the original point is used as an offset from
                        // the origin.
                        freeFormElement.Location.Move(originalLocation.Point);
                    }
                }

                transaction.Commit();
            }

            View3D view3D = null;
            using (Transaction transaction = new Transaction(familyDocument, "Creating view for SolidElementToMass"))
            {
                transaction.Start();
                // Each open attempt is made on its own; a failure is only logged and the method
                // carries on.
                try
                {
                    document.Application.OpenBuildingComponentDocument(familyFilePath);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }

                try
                {
                    document.Application.OpenDocumentFile(familyFilePath);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }

                IList<Element> source = new FilteredElementCollector(familyDocument).OfClass(typeof(ViewFamilyType)).ToElements();
                // First throws if the template has no view family type named "3D View". The
                // finally block still closes the family.
                ElementId typeId = source.Where((Element e) => e.Name == "3D View").First().Id;
                view3D = View3D.CreateIsometric(familyDocument, typeId);
                ViewUtils.HideAnnotationsInFamilyDocumentView3D(familyDocument, view3D);
                Plane plane = familyDocument.Application.Create.NewPlane(new XYZ(0.0, 0.0, 1.0), XYZ.Zero);
                SketchPlane.Create(familyDocument, plane);
                transaction.Commit();
            }

            using (Transaction transaction = new Transaction(familyDocument, "ExportSimplifiedSolidElementToMass"))
            {
                transaction.Start();
                List<ElementId> viewIds = new List<ElementId> { view3D.Id };
                // The SAT is recorded and described only when Export reports success.
                bool exported = familyDocument.Export(SynchronizationOptions.ExportFolder, exportName + ".sat", viewIds, new SATExportOptions());
                if (exported)
                {
                    string satFilePath = Path.Combine(SynchronizationOptions.ExportFolder, exportName + ".sat");
                    exportedFiles.Add(satFilePath);
                    // This output info holds no mappings; the .txt is written through the
                    // simplified-room writer with false.
                    assocOutputInfo.WriteSimplifiedRoomToFile(satFilePath.Replace(".sat", ".txt"), false);
                }

                transaction.Commit();
            }

            familyDocument.Save();
            }
            finally
            {
                familyDocument.Close(false);
            }
            return exportedFiles;
        }

        /// <summary>
        /// Multi-solid form: solids, selectionNames and createSelection are read by the same index,
        /// as is originalLocations when given, so they must be at least as long as solids. Each
        /// solid becomes its own free-form element in one family. Each element is registered with
        /// AssocHandler under the given selection name and mapped into one shared output info. All
        /// are exported together to exportName.sat, with one .txt listing them. Elements whose flag
        /// is true are put in the selection list.
        /// </summary>
        public static List<string> CreateSolidElementMass(Document document, string exportName, List<Solid> solids, List<string> selectionNames, bool synchronizeSelections, List<bool> createSelection, List<LocationPoint> originalLocations = null)
        {
            List<string> exportedFiles = new List<string>();
            List<string> elementsWithSelection = new List<string>();
            string conceptualMassTemplate = Paths.GetConceptualMassTemplate(document);
            Document familyDocument = document.Application.NewFamilyDocument(conceptualMassTemplate);
            string familyFilePath = Path.Combine(SynchronizationOptions.ExportFolder, exportName + ".rfa");
            File.Delete(familyFilePath);
            File.Delete(familyFilePath.Replace(".rfa", ".sat"));
            familyDocument.SaveAs(familyFilePath, new SaveAsOptions
            {
                OverwriteExistingFile = true
            });
            using (Transaction transaction = new Transaction(familyDocument))
            {
                transaction.Start("Setting units of simplification export document");
                familyDocument.SetUnits(document.GetUnits());
                transaction.Commit();
            }

            AssocOutputInfo assocOutputInfo = new AssocOutputInfo((int)AssocFileType.CurtainGeometry);
            for (int i = 0; i < solids.Count; i++)
            {
                Solid solid = solids[i];
                LocationPoint locationPoint = null;
                // Without locations, every solid stays where its geometry puts it. The caller in
                // this file passes none.
                if (originalLocations != null)
                {
                    locationPoint = originalLocations[i];
                }

                FreeFormElement freeFormElement = null;
                string selectionName = selectionNames[i];
                using (Transaction transaction = new Transaction(familyDocument, "SolidElementToMass"))
                {
                    transaction.Start();
                    if (solid != null)
                    {
                        freeFormElement = FreeFormElement.Create(familyDocument, solid);
                    }

                    transaction.Commit();
                }

                using (Transaction transaction = new Transaction(familyDocument, "PositionElement"))
                {
                    transaction.Start();
                    // Same rotate-then-move positioning as the single-solid form, applied per
                    // solid.
                    if (locationPoint != null)
                    {
                        try
                        {
                            freeFormElement.Location.Rotate(Line.CreateUnbound(new XYZ(0.0, 0.0, 0.0), new XYZ(0.0, 0.0, 1.0)), locationPoint.Rotation);
                        }
                        catch (Exception ex)
                        {
                            Logger.Log("Exception while rotating.");
                            Logger.LogException(ex);
                        }

                        if (freeFormElement.Location is LocationPoint locationPoint2)
                        {
                            if (!locationPoint.Point.IsAlmostEqualTo(locationPoint2.Point))
                            {
                                freeFormElement.Location.Move(locationPoint.Point - locationPoint2.Point);
                            }
                        }
                        else
                        {
                            freeFormElement.Location.Move(locationPoint.Point);
                        }
                    }

                    transaction.Commit();
                }

                // A null solid creates no element and is not registered. The loop index still
                // advances, so the parallel lists stay aligned.
                if (freeFormElement != null)
                {
                    ElementAssocInfo elementAssocInfo = new ElementAssocInfo(freeFormElement, null);
                    // ElementType is replaced with the new element's id and the caller's selection
                    // name. For box masses, that name is the original element's ElementType name.
                    elementAssocInfo.ElementType = new Tuple<ElementId, string>(freeFormElement.Id, selectionName);
                    elementAssocInfo.UpdateOldLabels(AssocHandler.XMLAssocInformation);
                    // Registered under the new element's UniqueId, which belongs to the family
                    // document, not the host document.
                    AssocHandler.ElementAssocInfos.Add(elementAssocInfo.UniqueId, elementAssocInfo);
                    elementAssocInfo.AddAssocMapping(assocOutputInfo);
                    if (createSelection[i])
                    {
                        elementsWithSelection.Add(elementAssocInfo.UniqueId);
                    }
                }
            }

            View3D view3D = null;
            using (Transaction transaction = new Transaction(familyDocument, "Creating view for SolidElementToMass"))
            {
                transaction.Start();
                try
                {
                    document.Application.OpenBuildingComponentDocument(familyFilePath);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }

                try
                {
                    document.Application.OpenDocumentFile(familyFilePath);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }

                IList<Element> source = new FilteredElementCollector(familyDocument).OfClass(typeof(ViewFamilyType)).ToElements();
                ElementId typeId = source.Where((Element e) => e.Name == "3D View").First().Id;
                view3D = View3D.CreateIsometric(familyDocument, typeId);
                ViewUtils.HideAnnotationsInFamilyDocumentView3D(familyDocument, view3D);
                Plane plane = familyDocument.Application.Create.NewPlane(new XYZ(0.0, 0.0, 1.0), XYZ.Zero);
                SketchPlane.Create(familyDocument, plane);
                transaction.Commit();
            }

            using (Transaction transaction = new Transaction(familyDocument, "ExportSimplifiedSolidElementToMass"))
            {
                transaction.Start();
                List<ElementId> viewIds = new List<ElementId> { view3D.Id };
                bool exported = familyDocument.Export(SynchronizationOptions.ExportFolder, exportName + ".sat", viewIds, new SATExportOptions());
                if (exported)
                {
                    string satFilePath = Path.Combine(SynchronizationOptions.ExportFolder, exportName + ".sat");
                    exportedFiles.Add(satFilePath);
                    // Only elements whose createSelection flag was true are listed for selections.
                    // synchronizeSelections decides whether selections are written.
                    assocOutputInfo.WriteElementsToFile(satFilePath.Replace(".sat", ".txt"), synchronizeSelections, elementsWithSelection);
                }

                transaction.Commit();
            }

            familyDocument.Save();
            // Closed after the Save above.
            familyDocument.Close();
            return exportedFiles;
        }
    }
}
