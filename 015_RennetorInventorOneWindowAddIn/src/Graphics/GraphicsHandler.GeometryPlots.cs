/*
 * Builds Inventor client graphics from plot data: selectable preview entities for interactive
 * picking, wireframe edges of volume and surface meshes, surface-body geometry taken from part and
 * assembly documents, and per-entity triangle surfaces with optional face labels. The mesh
 * routines share the handler's current render mode and read m_clientGraphics and
 * m_graphicsDataSets for that mode. Each node and data set created here takes its id from
 * ClientGraphicsHandler's free-id getters. Mesh coordinates are uploaded once into a
 * GraphicsCoordinateSet, and index sets for lines, points and triangles then refer into it. The
 * entry points catch exceptions and then log them, show them in a message box or drop them, so
 * callers get whatever graphics were built before the failure, or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling;
using Rennetor.InventorOneWindowAddIn.Common;
using Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling;
using Inventor;

namespace Rennetor.InventorOneWindowAddIn.Graphics
{
    internal partial class GraphicsHandler : IDisposable
    {
        /// <summary>
        /// Plots into the interaction's preview client graphics, one entity kind per selection
        /// filter present in the list, and returns that preview graphics object even when plotting
        /// fails. An empty filter list draws nothing but still sets the selectability flags at the
        /// end.
        /// </summary>
        internal ClientGraphics PlotGeomSelectableEntitiesInteraction(GeomPlotData geomPlotData, InteractionGraphics interactionGraphics, List<SelectionFilterEnum> selectionFilterEnums)
        {
            ClientGraphics clientGraphics = interactionGraphics.PreviewClientGraphics;

            try
            {
                // Clear existing selectable entities from selection handler
                if (m_selectionHandler != null)
                {
                    m_selectionHandler.CurrentSelectableEntities.Clear();
                }

                // Coordinate and index sets for the preview entities are created in the
                // interaction's own data sets rather than in the render-mode data sets used by the
                // mesh methods.
                GraphicsDataSets interactionGraphicsDataSets = interactionGraphics.GraphicsDataSets;

                // The filters are tested independently, so a list holding several filters plots
                // several entity kinds into the same preview graphics.
                if (selectionFilterEnums.Contains(SelectionFilterEnum.kPartBodyFilter))
                {
                    geomPlotData.CreateBodiesTrianglePlotDataSets().ForEach(
                        plotDataSet =>
                        {
                            plotDataSet.Selectable = true;
                            PlotTriangleData(plotDataSet, null, RennetorModelDocument.Document, clientGraphics, interactionGraphicsDataSets);
                        }
                    );
                }
                // Unlike the other branches, this one sets the selectable flag on the Points
                // source before the point data sets are created, and does not set it on each set.
                if (selectionFilterEnums.Contains(SelectionFilterEnum.kPartVertexFilter))
                {
                    geomPlotData.Points.Selectable = true;

                    geomPlotData.CreatePointPlotDataSets().ForEach(
                        plotDataSet =>
                        {
                            PlotPointData(plotDataSet, clientGraphics, interactionGraphicsDataSets);
                        }
                    );
                }
                if (selectionFilterEnums.Contains(SelectionFilterEnum.kPartEdgeFilter))
                {
                    geomPlotData.CreateLinePlotDataSets(false, false).ForEach(
                        plotDataSet =>
                        {
                            plotDataSet.Selectable = true;
                            PlotLineData(plotDataSet, null, RennetorModelDocument.Document, clientGraphics, interactionGraphicsDataSets);
                        }
                    );
                }
                // Faces are plotted as triangle data sets, the same way as bodies, so the body and
                // face filters both produce triangle graphics.
                if (selectionFilterEnums.Contains(SelectionFilterEnum.kPartFaceFilter))
                {
                    geomPlotData.CreateTrianglePlotDataSets(false).ForEach(
                        plotDataSet =>
                        {
                            plotDataSet.Selectable = true;
                            PlotTriangleData(plotDataSet, null, RennetorModelDocument.Document, clientGraphics, interactionGraphicsDataSets);
                        }
                    );
                }

                // Set after all plotting, so the combined flags apply to the preview graphics as a
                // whole.
                clientGraphics.Selectable = GraphicsSelectabilityEnum.kGraphicsGeometry |
                                                   GraphicsSelectabilityEnum.kGraphicsMesh |
                                                   GraphicsSelectabilityEnum.kGraphicsPreview;
            }
            catch (Exception ex)
            {
                // Logged only; the preview graphics is returned with whatever entities were added
                // before the exception.
                LogHandler.LogException(ex);
            }

            return clientGraphics;
        }


        /// <summary>
        /// Get graphics node from the model tree with given id
        /// </summary>
        /// <param name="id">Id of the graphics node</param>
        /// <param name="interactionGraphics">Interactive graphics</param>
        /// <returns>Null is not found</returns>
        public GraphicsNode GetGraphicsNode(int id, InteractionGraphics interactionGraphics)
        {
            GraphicsNode graphicsNode = null;
            try
            {
                // A null interactionGraphics throws on the property access, and the empty catch
                // turns that into a null result.
                graphicsNode = GetGraphicsNode(interactionGraphics.PreviewClientGraphics, id);
            }
            catch (Exception)
            {
            }
            return graphicsNode;
        }

        /// <summary>
        /// Get graphics node from the model tree with given id
        /// </summary>
        /// <param name="id">Id of the graphics node</param>
        /// <param name="clientGraphics">Client graphics</param>
        private GraphicsNode GetGraphicsNode(ClientGraphics clientGraphics, int id)
        {
            GraphicsNode graphicsNode = null;
            try
            {
                // A null clientGraphics returns null without attempting the lookup.
                if (clientGraphics != null)
                {
                    // Any exception from the indexed lookup is dropped, so a failed lookup returns
                    // null instead of throwing.
                    graphicsNode = clientGraphics.ItemById[id];
                }
            }
            catch (Exception)
            {
            }
            return graphicsNode;
        }


        /// <summary>
        /// Assigned by PlotMeshData after the mesh edges are drawn, and left unchanged when that
        /// method returns early or draws nothing.
        /// </summary>
        public MeshPlotData CurrentMesh { get; set; }

        #region Surface mesh plotting

        /// <summary>
        /// Draws the mesh wireframe into the client graphics of the current render mode. When
        /// onlySelectableEntities is true nothing is drawn and CurrentMesh is not updated.
        /// </summary>
        internal void PlotMeshData(PlotDataSet plotDataSet, Document document, bool onlySelectableEntities)
        {
            try
            {
                // If PlotData is not a MeshPlotData, the as-cast yields null, the Count access
                // below throws, and the catch shows the exception message.
                MeshPlotData meshPlotData = plotDataSet.PlotData as MeshPlotData;
                // An empty coordinate list returns before any graphics or data set is created.
                if (meshPlotData.Coordinates.Count <= 0)
                {
                    return;
                }

                GraphicsCoordinateSet graphicsCoordinates = null;
                GraphicsNode graphicsNode = null;

                // Local flag fixed at true, so the Edges block below runs whenever Edges is
                // non-null.
                bool plotAllMeshesAsInteractive = true;
                ClientGraphics clientGraphics = m_clientGraphics[m_currentRenderMode];
                GraphicsDataSets graphicsDataSets = m_graphicsDataSets[m_currentRenderMode];

                if (!onlySelectableEntities)
                {
                    // A single coordinate set serves every element type below, so all element
                    // index lists must refer to positions in this one coordinate list.
                    graphicsCoordinates = graphicsDataSets.CreateCoordinateSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
                    graphicsCoordinates.PutCoordinates(meshPlotData.Coordinates.ToArray());

                    // Each non-empty element list gets its own node. Null and empty lists are
                    // skipped, so a mesh with only triangles adds nodes for triangles and, if
                    // present, edges only.
                    if (meshPlotData.Hexahedrals != null && meshPlotData.Hexahedrals.Count != 0)
                    {
                        graphicsNode = clientGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);
                        DrawMeshElementsEdges(MeshElementType.Hexahedrals, meshPlotData.Hexahedrals, graphicsNode, graphicsCoordinates);
                    }
                    if (meshPlotData.Prisms != null && meshPlotData.Prisms.Count != 0)
                    {
                        graphicsNode = clientGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);
                        DrawMeshElementsEdges(MeshElementType.Prisms, meshPlotData.Prisms, graphicsNode, graphicsCoordinates);
                    }
                    if (meshPlotData.Pyramids != null && meshPlotData.Pyramids.Count != 0)
                    {
                        graphicsNode = clientGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);
                        DrawMeshElementsEdges(MeshElementType.Pyramids, meshPlotData.Pyramids, graphicsNode, graphicsCoordinates);
                    }
                    if (meshPlotData.Quadrilaterals != null && meshPlotData.Quadrilaterals.Count != 0)
                    {
                        graphicsNode = clientGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);
                        // Only quadrilaterals pass IsRenderMesh, which selects the node order used
                        // to build their outline in DrawMeshElementsEdges.
                        DrawMeshElementsEdges(MeshElementType.Quadrilaterals, meshPlotData.Quadrilaterals, graphicsNode, graphicsCoordinates, meshPlotData.IsRenderMesh);
                    }
                    if (meshPlotData.Triangles != null && meshPlotData.Triangles.Count != 0)
                    {
                        graphicsNode = clientGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);
                        DrawMeshElementsEdges(MeshElementType.Triangles, meshPlotData.Triangles, graphicsNode, graphicsCoordinates);
                    }
                    // Edges are already stored as index pairs and are drawn as they are, without
                    // going through the element-to-edge expansion.
                    if (meshPlotData.Edges != null)
                    {
                        if (plotAllMeshesAsInteractive)
                        {
                            graphicsNode = clientGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);
                            DrawMeshEdges(meshPlotData.Edges, graphicsNode, graphicsCoordinates, graphicsDataSets);
                        }
                    }

                    CurrentMesh = meshPlotData;
                }                
            }
            catch (Exception ex)
            {
                // Shown to the user in a message box rather than written to the log, unlike
                // PlotGeomSelectableEntitiesInteraction.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        #endregion Surface mesh plotting

        #region 3D geometry plotting
        /// <summary>
        /// Plot geometry in 3d
        /// </summary>
        public void PlotGeometry(ClientGraphics clientGraphics, bool selectable, bool displayEdges)
        {
            try
            {
                // A null clientGraphics returns without plotting anything.
                if (clientGraphics == null)
                {
                    return;
                }
                // When RennetorModelDocument.Document is null this returns null, the loop below
                // then throws, and the empty catch absorbs it, so no ids are registered.
                List<GraphicsNode> geomNodes = PlotSurfaceGeomGraphics(clientGraphics, RennetorModelDocument.Document, displayEdges);

                foreach (GraphicsNode geomNode in geomNodes)
                {
                    // Selectability is applied per node after creation, because
                    // PlotSurfaceGeomGraphics creates the nodes with default selectability.
                    geomNode.Selectable = selectable;
                }

                if (geomNodes.Count > 0)
                {
                    foreach (GraphicsNode geomNode in geomNodes)
                    {
                        // Node ids are stored per render mode, so nodes plotted in one mode are
                        // recorded only in that mode's GraphicsNodesNoScale collection.
                        ClientGraphicsHandler.GraphicsNodesNoScale[m_currentRenderMode].Add(geomNode.Id);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Plot surfaces for synchronization 
        /// </summary>
        /// <param name="clientGraphics">Graphics node to which the surface gfx is added</param>
        /// <param name="sourceDocument">Source document for the plot (a part document or assembly document)</param>
        /// <returns>Returns a list of added graphics nodes</returns>
        public List<GraphicsNode> PlotSurfaceGeomGraphics(ClientGraphics clientGraphics, Document sourceDocument, bool displayEdges)
        {
            // Returns an empty list for a document that is neither a part nor an assembly, but
            // null when clientGraphics or sourceDocument is null.
            List<GraphicsNode> graphicsNodes = new List<GraphicsNode>();
            if (clientGraphics != null && sourceDocument != null)
            {
                RenderStyle renderStyle = null;
                SurfaceBodies surfaceBodies = null;

                if (sourceDocument.DocumentType == DocumentTypeEnum.kPartDocumentObject)
                {
                    PartDocument partDocument = sourceDocument as PartDocument;
                    // surfaceBodies only gates the loop below. The bodies actually drawn come from
                    // the oneWindowHiddenBodies collection, not from the part's own bodies.
                    surfaceBodies = partDocument.ComponentDefinition.SurfaceBodies;
                    if (surfaceBodies != null)
                    {

                        foreach (SurfaceBody surfaceBody in oneWindowHiddenBodies)
                        {
                            GraphicsNode geomNode = clientGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);
                            if (renderStyle != null)
                            {
                                geomNode.RenderStyle = renderStyle;
                            }
                            // Part bodies are drawn directly, with no transient copy and no
                            // transform, unlike the assembly path handled by
                            // AddAssemblySurfaceBodyGraphics.
                            SurfaceGraphics surfaceGraphics = geomNode.AddSurfaceGraphics(surfaceBody);
                            surfaceGraphics.DepthPriority = 10;

                            if (!displayEdges)
                            {
                                // Clearing DisplayedEdges draws the surface without its body
                                // edges.
                                surfaceGraphics.DisplayedEdges.Clear();
                            }

                            graphicsNodes.Add(geomNode);

                        }
                    }
                }
                else if (sourceDocument.DocumentType == DocumentTypeEnum.kAssemblyDocumentObject)
                {
                    // The assembly path has two sources: hidden bodies of the root document, which
                    // are passed with no occurrence, and work-surface bodies of part documents
                    // placed directly in the assembly.
                    AssemblyDocument assemblyDocument = sourceDocument as AssemblyDocument;

                    // hidden surface bodies of the root document
                    foreach (SurfaceBody surfaceBody in oneWindowHiddenBodies)
                    {
                        if (surfaceBody != null)
                        {
                            // Passing a null occurrence makes the helper take the transform from
                            // the body's own SurfaceBodyProxy.ContainingOccurrence.
                            AddAssemblySurfaceBodyGraphics(clientGraphics, renderStyle, displayEdges, graphicsNodes, null, surfaceBody);
                        }
                    }

                    // work surface bodies of child part documents
                    foreach (ComponentOccurrence componentOccurrence in assemblyDocument.ComponentDefinition.Occurrences)
                    {
                        // Only direct occurrences are visited, and only those whose definition
                        // document is a part. Sub-assemblies and their nested parts are not
                        // walked.
                        Document document = componentOccurrence.Definition.Document as Document;
                        if (document != null && document.DocumentType == DocumentTypeEnum.kPartDocumentObject)
                        {
                            PartDocument partDocument = document as PartDocument;
                            if (partDocument != null && partDocument.ComponentDefinition.WorkSurfaces != null)
                            {
                                foreach (WorkSurface workSurface in partDocument.ComponentDefinition.WorkSurfaces)
                                {
                                    foreach (SurfaceBody surfaceBody in workSurface.SurfaceBodies)
                                    {
                                        // Each work-surface body is placed with its owning
                                        // occurrence's transform, so a part used twice gets two
                                        // graphics nodes at two placements.
                                        AddAssemblySurfaceBodyGraphics(clientGraphics, renderStyle, displayEdges, graphicsNodes, componentOccurrence, surfaceBody);
                                    }
                                }
                            }
                        }
                    }
                }

                if (graphicsNodes.Count > 0 && renderStyle != null)
                {
                    foreach (GraphicsNode geomNode in graphicsNodes)
                    {
                        geomNode.RenderStyle = renderStyle;
                    }
                }
                return graphicsNodes;
            }
            // Reached only when clientGraphics or sourceDocument is null.
            return null;
        }
        #region PlotSurfaceGeomGraphics auxiliary method
        /// <summary>
        /// Create graphics for surface bodies for the Surface Geometry synchronization
        /// </summary>
        /// <param name="componentOccurrence">The work surface is a member belonging the component occurrence. Can be null in case of work surfaces the belong to the assemply itself</param>
        private void AddAssemblySurfaceBodyGraphics(ClientGraphics clientGraphics, RenderStyle renderStyle, bool displayEdges,
            List<GraphicsNode> graphicsNodes, ComponentOccurrence componentOccurrence, SurfaceBody surfaceBody)
        {
            // Adds one node per body and appends it to the caller's graphicsNodes list, so the
            // caller's list grows with each call.
            GraphicsNode graphicsNode = clientGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);
            if (renderStyle != null)
            {
                graphicsNode.RenderStyle = renderStyle;
            }

            // The body is copied through TransientBRep, and the node's transformation, not the
            // copied geometry, places it in assembly space.
            SurfaceBody transientBody = m_inventorApplication.TransientBRep.Copy(surfaceBody);

            SurfaceGraphics surfaceGraphics = graphicsNode.AddSurfaceGraphics(transientBody);
            surfaceGraphics.DepthPriority = 10;

            // The node's matrix is read, combined with the occurrence transform, and assigned back
            // to the node below, so the placement is applied through the node.
            Matrix graphicsTransform = graphicsNode.Transformation;
            // With a null occurrence the body must be a SurfaceBodyProxy. Any other body type
            // makes the cast throw out of this method and out of PlotSurfaceGeomGraphics, whose
            // callers then see the exception.
            if (componentOccurrence == null)
            {
                // A root level body
                graphicsTransform.TransformBy(((SurfaceBodyProxy)surfaceBody).ContainingOccurrence.Transformation);
            }
            else
            {
                // A child assembly body
                graphicsTransform.TransformBy(componentOccurrence.Transformation);
            }
            graphicsNode.Transformation = graphicsTransform;

            // Same edge handling as the part path: clearing DisplayedEdges removes body edges from
            // the drawn surface.
            if (!displayEdges)
            {
                surfaceGraphics.DisplayedEdges.Clear();
            }

            graphicsNodes.Add(graphicsNode);
        }
        #endregion PlotSurfaceGeomGraphics auxiliary method



        /// <summary>
        /// This method is now obsolete and will not be called as a part of any synchronization workflow 
        /// </summary>
        /// <param name="clientGraphics">Graphics node to which the geometry gfx is added</param>
        /// <param name="sourceDocument">Source document for the plot (a part document or assembly document)</param>
        /// <returns>Returns a graphics node where the geometry gfx has been added or null in case of failure</returns>
        public GraphicsNode PlotComponentGeomGraphics(ClientGraphics clientGraphics, Document sourceDocument)
        {
            // Adds one non-selectable node and fills it with component graphics for the definition
            // of the first surface body found. Null is returned when either argument is null or
            // the document is neither a part nor an assembly.
            if (clientGraphics != null && sourceDocument != null)
            {
                GraphicsNode geomNode = clientGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);

                geomNode.Selectable = false;

                RenderStyle renderStyle = null;

                Color color = m_inventorApplication.TransientObjects.CreateColor(160, 160, 160, 1);

                SurfaceBodies surfaceBodies = null;

                if (sourceDocument.DocumentType == DocumentTypeEnum.kPartDocumentObject)
                {
                    PartDocument partDocument = sourceDocument as PartDocument;
                    surfaceBodies = partDocument.ComponentDefinition.SurfaceBodies;
                }

                if (sourceDocument.DocumentType == DocumentTypeEnum.kAssemblyDocumentObject)
                {
                    AssemblyDocument assemblyDocument = sourceDocument as AssemblyDocument;
                    surfaceBodies = assemblyDocument.ComponentDefinition.SurfaceBodies;
                }

                // For a document that is neither a part nor an assembly, surfaceBodies stays null
                // and null is returned, even though the node was already added to clientGraphics
                // above.
                if (surfaceBodies != null)
                {
                    // The break makes only the first body's component definition be used. An empty
                    // body collection leaves the node empty, and that empty node is still
                    // returned.
                    foreach (SurfaceBody surfaceBody in surfaceBodies)
                    {
                        if (renderStyle != null)
                        {
                            geomNode.RenderStyle = renderStyle;
                        }
                        geomNode.AddComponentGraphics(surfaceBody.ComponentDefinition);
                        break;
                    }
                }
                else
                {
                    return null;
                }
                if (geomNode != null && renderStyle != null)
                {
                    geomNode.RenderStyle = renderStyle;
                }
                return geomNode;
            }
            return null;
        }

        #endregion 3D geometry plotting

        #region Mesh plotting

        #region Entities

        /// <summary>
        /// Draw a sphere at the first vertex node of the given indices
        /// </summary>
        private void DrawMeshElementsPoint2(List<int> elementIndicies, GraphicsNode graphicsNode, GraphicsCoordinateSet graphicsCoordinates, GraphicsDataSets graphicsDataSets)
        {
            // Only the first index is used, so the sphere marks a single vertex however many
            // indices are passed. An empty list draws nothing.
            if (elementIndicies.Count <= 0)
            {
                return;
            }

            TemplateSurface templateSurface = m_templateSurfacesHandler.GetTemplateSurface(TemplateSurfaceType.Sphere);
            double[] axis = new double[3] { 0, 1, 0 };
            double[] axisPosition = new double[3] { graphicsCoordinates.Coordinate[elementIndicies[0]].X, graphicsCoordinates.Coordinate[elementIndicies[0]].Y, graphicsCoordinates.Coordinate[elementIndicies[0]].Z };
            // Divides by the template length so the template becomes unit length, and the factor
            // 0.1 below scales it down further. For example, a template of length 2 gives
            // axisScale 0.5, and 0.05 is passed to Transform.
            double axisScale = 1.0 / templateSurface.Length;
            TransformedCoordinates transformedCoordinates = templateSurface.Transform(axis, axisPosition, axisScale * 0.1, TransformExtensionMethods.TemplateSurfacePositioning.CenterAtBase, null);
            // The sphere is drawn as triangles from the template's vertex indices, using the
            // transformed coordinates and normals.
            CreateTriangles(graphicsNode, templateSurface.VerexIndices, transformedCoordinates.Coordinates, transformedCoordinates.Normals, null, null);
        }

        /// <summary>
        /// Draws a cross marker at each coordinate named in elementIndicies, all sharing the given
        /// coordinate set. An empty list adds nothing to the node.
        /// </summary>
        private void DrawMeshElementsPoints(List<int> elementIndicies, GraphicsNode graphicsNode, GraphicsCoordinateSet graphicsCoordinates, GraphicsDataSets graphicsDataSets)
        {
            if (elementIndicies.Count <= 0)
            {
                return;
            }
            GraphicsIndexSet graphicsIndexSet = graphicsDataSets.CreateIndexSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
            graphicsIndexSet.PutIndices(elementIndicies.ToArray());
            PointGraphics pointGraphics = graphicsNode.AddPointGraphics();
            pointGraphics.CoordinateIndexSet = graphicsIndexSet;
            pointGraphics.PointRenderStyle = PointRenderStyleEnum.kCrossPointStyle;
            pointGraphics.DepthPriority = 10;
            pointGraphics.CoordinateSet = graphicsCoordinates;
        }

        /// <summary>
        /// Turns element node lists into a flat line list of index pairs, where every two entries
        /// form one segment, and draws it. Each list length must be a multiple of the element's
        /// node count; otherwise reading a missing trailing node throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void DrawMeshElementsEdges(MeshElementType meshElementType, List<int> indicies, GraphicsNode graphicsNode, GraphicsCoordinateSet graphicsCoordinates, bool renderMesh = false)
        {
            if (indicies.Count <= 0)
            {
                return;
            }

            // The client graphics and data sets are taken from the current render mode, not from
            // the caller. The lines go into a node created here, and the graphicsNode argument is
            // replaced before it is used.
            ClientGraphics clientGraphics = m_clientGraphics[m_currentRenderMode];
            GraphicsDataSets graphicsDataSets = m_graphicsDataSets[m_currentRenderMode];

            List<int> edges = new List<int>();
            switch (meshElementType)
            {
                case MeshElementType.Edges:
                    // The input list is used as it is, not copied. Its entries are taken as pairs
                    // like every other case.
                    edges = indicies;
                    break;
                case MeshElementType.Triangles:
                    // Example: triangle nodes (a, b, c) give the pairs a-b, b-c and c-a, which is
                    // six indices per triangle.
                    for (int i = 0; i < indicies.Count; i += 3)
                    {
                        int node1 = indicies[i];
                        int node2 = indicies[i + 1];
                        int node3 = indicies[i + 2];
                        edges.AddRange(new int[] { node1, node2, node2, node3, node3, node1 });
                    }
                    break;
                case MeshElementType.Quadrilaterals:
                    // Without renderMesh the outline runs 1-2, 2-4, 4-3, 3-1, so nodes 3 and 4 are
                    // taken as diagonal to each other. With renderMesh it runs 1-2-3-4 in order.
                    if (!renderMesh)
                    {
                        for (int i = 0; i < indicies.Count; i += 4)
                        {
                            int node1 = indicies[i];
                            int node2 = indicies[i + 1];
                            int node3 = indicies[i + 2];
                            int node4 = indicies[i + 3];
                            edges.AddRange(new int[] { node1, node2, node2, node4, node4, node3, node3, node1 });
                        }
                    }
                    else
                    {
                        for (int i = 0; i < indicies.Count; i += 4)
                        {
                            int node1 = indicies[i];
                            int node2 = indicies[i + 1];
                            int node3 = indicies[i + 2];
                            int node4 = indicies[i + 3];
                            edges.AddRange(new int[] { node1, node2, node2, node3, node3, node4, node4, node1 });
                        }
                    }
                    break;
                case MeshElementType.Tetrahedrons:
                    // Four nodes per element give six segments: the base triangle 1-2-3 and a
                    // segment from each base node to node 4.
                    for (int i = 0; i < indicies.Count; i += 4)
                    {
                        int node1 = indicies[i];
                        int node2 = indicies[i + 1];
                        int node3 = indicies[i + 2];
                        int node4 = indicies[i + 3];
                        edges.AddRange(new int[] { node1, node2, node2, node3, node3, node1, node1, node4, node2, node4, node3, node4 });
                    }
                    break;
                case MeshElementType.Pyramids:
                    // Five nodes per element give eight segments: the base loop 1-2-4-3, using the
                    // same order as the non-render quadrilateral, and one segment from each base
                    // node to apex node 5.
                    for (int i = 0; i < indicies.Count; i += 5)
                    {
                        int node1 = indicies[i];
                        int node2 = indicies[i + 1];
                        int node3 = indicies[i + 2];
                        int node4 = indicies[i + 3];
                        int node5 = indicies[i + 4];
                        edges.AddRange(new int[] { node1, node2, node2, node4, node4, node3, node3, node1, node1, node5, node2, node5, node4, node5, node3, node5 });
                    }
                    break;
                case MeshElementType.Prisms:
                    // Six nodes per element give nine segments: triangle 1-2-3, triangle 4-5-6,
                    // and the links 1-4, 2-5 and 3-6 between them.
                    for (int i = 0; i < indicies.Count; i += 6)
                    {
                        int node1 = indicies[i];
                        int node2 = indicies[i + 1];
                        int node3 = indicies[i + 2];
                        int node4 = indicies[i + 3];
                        int node5 = indicies[i + 4];
                        int node6 = indicies[i + 5];
                        edges.AddRange(new int[] { node1, node2, node2, node3, node3, node1, node1, node4, node2, node5, node3, node6, node4, node5, node5, node6, node6, node4 });
                    }
                    break;
                case MeshElementType.Hexahedrals:
                    // Eight nodes per element give twelve segments: the loop 1-2-4-3, the loop
                    // 5-6-8-7, and the links 1-5, 2-6, 4-8 and 3-7.
                    for (int i = 0; i < indicies.Count; i += 8)
                    {
                        int node1 = indicies[i];
                        int node2 = indicies[i + 1];
                        int node3 = indicies[i + 2];
                        int node4 = indicies[i + 3];
                        int node5 = indicies[i + 4];
                        int node6 = indicies[i + 5];
                        int node7 = indicies[i + 6];
                        int node8 = indicies[i + 7];
                        edges.AddRange(new int[] { node1, node2, node2, node4, node4, node3, node3, node1, node1, node5, node2, node6, node4, node8, node3, node7, node5, node6, node6, node8, node8, node7, node7, node5 });
                    }
                    break;
                default:
                    // Thrown outside any catch in this method, so PlotMeshData's catch would show
                    // it as a message. The only types PlotMeshData passes are hexahedrals, prisms,
                    // pyramids, quadrilaterals and triangles.
                    throw new ArgumentOutOfRangeException("meshElementType");
            }

            if (edges.Count != 0)
            {
                graphicsNode = clientGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);

                GraphicsIndexSet graphicsIndexSet = graphicsDataSets.CreateIndexSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
                graphicsIndexSet.PutIndices(edges.ToArray());

                LineGraphics lineGraphics = DrawIndexedLines(graphicsNode, graphicsCoordinates, graphicsIndexSet, null, true);
                // Set to 12, above the surfaces' 10 and the face-entity triangles' -2 in this
                // file.
                lineGraphics.DepthPriority = 12;
            }
        }

        /// <summary>
        /// Creates one selectable node per face entity and returns those nodes. When entity data is
        /// missing or empty, an empty list is returned and nothing is drawn, even if triangles
        /// exist.
        /// </summary>
        internal List<GraphicsNode> DrawMeshTriangleSurfaces(MeshPlotData meshPlotData, bool plotTriangleFaceEntities, ClientGraphics clientGraphics, GraphicsCoordinateSet graphicsCoordinates, GraphicsDataSets graphicsDataSets)
        {
            List<GraphicsNode> graphicsNodes = new List<GraphicsNode>();
            if (meshPlotData.Triangles.Count <= 0)
            {
                return graphicsNodes;
            }

            // plot based on face entities if entity data exists
            if (meshPlotData.TrianglesEntities != null && meshPlotData.TrianglesEntities.Count != 0)
            {
                // At first plot entities with no rendering in order to get correct plot results in the graphics window
                Dictionary<int, List<int>> geometryEntityTriangles = meshPlotData.GetTrianglesPerEntity();
                // Keys come from the GetTrianglesPerEntity dictionary, so they are unique and the
                // Add below cannot hit a duplicate key.
                Dictionary<int, GraphicsNode> entityNodes = new Dictionary<int, GraphicsNode>();
                foreach (KeyValuePair<int, List<int>> entityTriangle in geometryEntityTriangles)
                {
                    GraphicsNode graphicsNode = clientGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);
                    graphicsNode.Selectable = true;
                    // The display name is the face identifier string from Utils followed by the
                    // entity key.
                    graphicsNode.DisplayName = Utils.GetEntityIdentifierString(EntityType.Face) + entityTriangle.Key;

                    GraphicsIndexSet graphicsIndexSet = graphicsDataSets.CreateIndexSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
                    graphicsIndexSet.PutIndices(entityTriangle.Value.ToArray());
                    TriangleGraphics triangleGraphics = AddIndexedTriangles(graphicsNode, graphicsCoordinates, graphicsIndexSet);

                    // Set to -2, the lowest value used in this file, so the face labels at -1 rank
                    // above these triangles.
                    triangleGraphics.DepthPriority = -2;

                    // Memorize entity nodes where individual triangles have been added
                    entityNodes.Add(entityTriangle.Key, graphicsNode);
                }

                // Then place entities with rendering
                if (entityNodes.Count > 0)
                {
                    graphicsNodes.AddRange(entityNodes.Values);

                    if (plotTriangleFaceEntities)
                    {
                        // All labels go into one shared node set to non-selectable, so the labels
                        // themselves cannot be picked.
                        GraphicsNode faceIdNode = clientGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);
                        faceIdNode.Selectable = false;

                        foreach (KeyValuePair<int, GraphicsNode> entityNode in entityNodes)
                        {
                            Box bBox = entityNode.Value.RangeBox;
                            // The label sits at the midpoint of the entity's range box. For
                            // example, Min (0,0,0) and Max (2,4,6) give the point (1,2,3).
                            double facePositionX = bBox.MinPoint.X + (bBox.MaxPoint.X - bBox.MinPoint.X) / 2;
                            double facePositionY = bBox.MinPoint.Y + (bBox.MaxPoint.Y - bBox.MinPoint.Y) / 2;
                            double facePositionZ = bBox.MinPoint.Z + (bBox.MaxPoint.Z - bBox.MinPoint.Z) / 2;
                            Point facePoint = m_inventorApplication.TransientGeometry.CreatePoint(facePositionX, facePositionY, facePositionZ);
                            // The label text is "FaceId:" followed by the entity key, drawn in
                            // black.
                            TextGraphics faceIdGraphics = AddTextGraphics("FaceId:" + entityNode.Key, facePoint, faceIdNode, false, System.Drawing.KnownColor.Black);

                            faceIdGraphics.BurnThrough = false;
                            faceIdGraphics.DepthPriority = -1;
                        }
                    }
                }
            }

            return graphicsNodes;
        }

        #endregion

        #region Rendering

        /// <summary>
        /// Draws the triangles with one color per triangle, making a red, then green, then blue
        /// ramp over the triangle order. An empty triangle list draws nothing.
        /// </summary>
        private void DrawMeshTriangles(MeshPlotData meshPlotData, GraphicsNode graphicsNode, GraphicsCoordinateSet graphicsCoordinates)
        {
            if (meshPlotData.Triangles.Count <= 0)
            {
                return;
            }

            GraphicsDataSets graphicsDataSets = m_graphicsDataSets[m_currentRenderMode];
            GraphicsIndexSet graphicsIndexSet = graphicsDataSets.CreateIndexSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
            graphicsIndexSet.PutIndices(meshPlotData.Triangles.ToArray());

            double[] mapping = new double[meshPlotData.Triangles.Count];
            List<byte> elementColors = new List<byte>();
            int red = 0, green = 0, blue = 0;
            // The index list holds three entries per triangle, so this value is the triangle
            // count.
            int colorCounter = meshPlotData.Triangles.Count / 3;
            int red_counter_limit = 0, green_counter_limit = 0, blue_counter_limit = 0;
            for (int i = 0; i < colorCounter; i++)
            {
                // Color the mesh with a red, green and blue gradient, one third each
                if (i <= colorCounter / 3)
                {
                    // Integer division sets the band limits, and each band restarts at 0. Example
                    // with 9 triangles: the first band covers i 0 to 3 with red 0, 85, 170, 255;
                    // green covers i 4 to 6 with 0, 85, 170; blue covers i 7 and 8 with 0, 85.
                    red = (int)(red_counter_limit * (255.0 / (colorCounter / 3.0)));
                    red_counter_limit++;
                    if (red > 255)
                    {
                        red = 255;
                    }
                }
                else
                {
                    red = 0;
                }

                if (i > colorCounter / 3 && i <= 2 * colorCounter / 3)
                {
                    green = (int)(green_counter_limit * (255.0 / (colorCounter / 3.0)));
                    green_counter_limit++;
                    if (green > 255)
                    {
                        green = 255;
                    }
                }
                else
                {
                    green = 0;
                }

                if (i > 2 * colorCounter / 3)
                {
                    blue = (int)(blue_counter_limit * (255.0 / (colorCounter / 3.0)));
                    blue_counter_limit++;
                    if (blue > 255)
                    {
                        blue = 255;
                    }
                }
                else
                {
                    blue = 0;
                }

                // Three bytes are added per triangle, so the color set holds one RGB triple for
                // each triangle, in triangle order.
                elementColors.Add(Convert.ToByte(red));
                elementColors.Add(Convert.ToByte(green));
                elementColors.Add(Convert.ToByte(blue));
            }
            for (int i = 0; i < colorCounter; i++)
            {
                mapping[i] = i;
            }
            List<int> colors = new List<int>();
            // Color indices run from 1 to the triangle count, so triangle k takes the k-th RGB
            // triple.
            for (int i = 1; i <= colorCounter; i++)
            {
                colors.Add(i);
            }

            var triangleGraphics = AddIndexedTriangles(graphicsNode, graphicsCoordinates, graphicsIndexSet);
            // The color set and color index set are attached only when triangle graphics were
            // created; otherwise the node is left without colors.
            if (triangleGraphics != null)
            {
                GraphicsColorSet graphicsElementColors = graphicsDataSets.CreateColorSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
                graphicsElementColors.PutColors(elementColors.ToArray());
                triangleGraphics.ColorSet = graphicsElementColors;
                GraphicsIndexSet meshColorIndices = graphicsDataSets.CreateIndexSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
                meshColorIndices.PutIndices(colors.ToArray());
                triangleGraphics.ColorIndexSet = meshColorIndices;
                // The per-triangle binding makes the color index set be read once per triangle
                // rather than once per vertex.
                triangleGraphics.ColorBinding = ColorBindingEnum.kPerTriangleColor;
            }
        }

        /// <summary>
        /// Draws an already paired edge index list as lines into the given node, using the caller's
        /// data sets. An empty list adds nothing.
        /// </summary>
        private void DrawMeshEdges(List<int> edges, GraphicsNode graphicsNode, GraphicsCoordinateSet graphicsCoordinates, GraphicsDataSets graphicsDataSets)
        {
            if (edges.Count <= 0)
            {
                return;
            }

            GraphicsIndexSet graphicsIndexSet = graphicsDataSets.CreateIndexSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
            graphicsIndexSet.PutIndices(edges.ToArray());

            DrawIndexedLines(graphicsNode, graphicsCoordinates, graphicsIndexSet, null, true);
        }

        #endregion Rendering

        #endregion
    }
}
