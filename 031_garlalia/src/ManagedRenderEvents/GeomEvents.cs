/*
 * Turns a geometry render event into the arrays and lookup tables that
 * IManagedRenderCommands.NewRenderGeom takes. Only RenderDataGeom and RenderDataGeomNoPick events
 * that cast to MgdEventRenderDataDrawGeom are processed, and other events pass through untouched.
 * It first settles the id maps for points, curves, sheets and solids, then clears the renderer
 * with ClearAll. Next it flattens points, collects vertex data for each curve and each sheet along
 * with per-element identity lists, and builds adjacency dictionaries keyed by the map ids.
 * Everything is handed to the renderer in one final NewRenderGeom call.
 */
using System;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.ManagedRenderEvents;
using System.Collections.Generic;
using System.Linq;
using mgdeventapi;

namespace garlalia.ManagedRenderEvents
{
    public class GeomEvents
    {
        public static void HandleGeomEvents(IManagedRenderCommands managedRenderDataEventsHandler, MgdRendererEvent mgdRendererEvent, string eventTargetTag)
        {
            if (MgdRendererEventType.RenderDataGeom.Equals(mgdRendererEvent.RendererEventType)
                || MgdRendererEventType.RenderDataGeomNoPick.Equals(mgdRendererEvent.RendererEventType))
            {
                // display render data event in graphics area
                MgdEventRenderDataDrawGeom mgdEventRenderDataDrawGeom = mgdRendererEvent as MgdEventRenderDataDrawGeom;

                if (mgdEventRenderDataDrawGeom != null)
                {
                    List<int> pointMap = null;
                    List<int> edgeMap = null;
                    List<int> boundaryMap = null;
                    List<int> domainMap = null;

                    // Events that carry their own maps supply the ids for points, edges,
                    // boundaries and domains. Otherwise each map is the identity 0..n-1, so 3
                    // curves give an edgeMap of 0, 1, 2.
                    var mgdRdataGeom = mgdRendererEvent as MgdEventRenderDataGeom;
                    if (mgdRdataGeom != null)
                    {
                        
                        pointMap = mgdRdataGeom.PointMap.ToList();
                        edgeMap = mgdRdataGeom.EdgeMap.ToList();
                        boundaryMap = mgdRdataGeom.BoundaryMap.ToList();
                        domainMap = mgdRdataGeom.DomainMap.ToList();
                    }
                    else
                    {
                        // Capacity is preset to the element count, but the lists start empty and
                        // are filled by the loops below.
                        pointMap = new List<int>(mgdEventRenderDataDrawGeom.Points.Count());
                        edgeMap = new List<int>(mgdEventRenderDataDrawGeom.Curves.Count());
                        boundaryMap = new List<int>(mgdEventRenderDataDrawGeom.Sheets.Count());
                        domainMap = new List<int>(mgdEventRenderDataDrawGeom.Solids.Count());

                        for (int ind = 0; ind < mgdEventRenderDataDrawGeom.Points.Count(); ind++)
                        {
                            pointMap.Add(ind);
                        }

                        for (int ind = 0; ind < mgdEventRenderDataDrawGeom.Curves.Count(); ind++)
                        {
                            edgeMap.Add(ind);
                        }

                        for (int ind = 0; ind < mgdEventRenderDataDrawGeom.Sheets.Count(); ind++)
                        {
                            boundaryMap.Add(ind);
                        }

                        for (int ind = 0; ind < mgdEventRenderDataDrawGeom.Solids.Count(); ind++)
                        {
                            domainMap.Add(ind);
                        }
                    }
                    
                    // The renderer is cleared before any new data is built, so if a later step
                    // throws, the old geometry is already gone.
                    managedRenderDataEventsHandler.ClearAll();

                    //Handle label
                    string label = "";
                    // The label falls back to an empty string when the event's label is null.
                    double[] pointCoords = null;
                    if (mgdEventRenderDataDrawGeom.Label != null)
                        label = mgdEventRenderDataDrawGeom.Label;

                    // Wireframe data
                    List<double[]> edgeVertexes = new List<double[]>();

                    // Surface data
                    List<double[]> boundaryVertexes = new List<double[]>();
                    List<int[]> boundaryTriangleIndices = new List<int[]>();
                    List<double[]> boundaryNormals = new List<double[]>();

                    // Adjacents data
                    List<int> edgeIdentities = new List<int>();
                    List<int> triangleIdentities = new List<int>();

                    Dictionary<int, List<int>> pointToSolidAdjacents = new Dictionary<int, List<int>>();
                    Dictionary<int, List<int>> edgeToSolidAdjacents = new Dictionary<int, List<int>>();
                    Dictionary<int, List<int>> edgeToBoundaryAdjacents = new Dictionary<int, List<int>>();
                    Dictionary<int, List<int>> boundaryToSolidAdjacents = new Dictionary<int, List<int>>();
                    Dictionary<int, List<int>> solidToBoundaryAdjacents = new Dictionary<int, List<int>>();
                    Dictionary<int, List<int>> pointToBoundaryAdjacents = new Dictionary<int, List<int>>();
                    Dictionary<int, List<int>> pointToEdgeAdjacents = new Dictionary<int, List<int>>();
                    Dictionary<int, List<int>> edgeToPointAdjacents = new Dictionary<int, List<int>>();
                    Dictionary<int, List<int>> boundaryToPointAdjacents = new Dictionary<int, List<int>>();

                    for (int indEdge = 0; indEdge < mgdEventRenderDataDrawGeom.Sheets.Length; indEdge++)
                    {
                        mgdEventRenderDataDrawGeom.SheetToCurveAdjacents.GetAdjacents(indEdge);
                    }

                    // Built for every domain id whatever the other counts are. Dictionary.Add
                    // throws on a repeated key, so domainMap, like the other maps used as keys
                    // below, must hold distinct ids.
                    Dictionary<int, List<int>> domainToBoundary = new Dictionary<int, List<int>>();
                    foreach (int domInd in domainMap)
                    {
                        domainToBoundary.Add(domInd, mgdEventRenderDataDrawGeom.SolidToSheetAdjacents.GetAdjacents(domInd).ToList());
                    }

                    // With no points, pointCoords stays null and no point adjacency is recorded.
                    if (mgdEventRenderDataDrawGeom.Points.Count() > 0)
                    {
                        List<double> pointCoordsList = new List<double>();

                        foreach (MgdPoint3D p in mgdEventRenderDataDrawGeom.Points)
                        {
                            // Points are flattened into x, y, z triples in event order, so point k
                            // starts at index 3k of pointCoords.
                            pointCoordsList.AddRange(new double[] { p.Vertex[0], p.Vertex[1], p.Vertex[2] });
                        }

                        MgdAdjacent adjacents = mgdEventRenderDataDrawGeom.PointToSolidAdjacents;

                        // Adjacency is looked up by map id rather than by position, so an
                        // event-supplied pointMap decides which rows of PointToSolidAdjacents are
                        // read.
                        foreach (int pInd in pointMap)
                        {
                            pointToSolidAdjacents.Add(pInd, adjacents.GetAdjacents(pInd).ToList());
                        }

                        pointCoords = pointCoordsList.ToArray();
                    }


                    if (mgdEventRenderDataDrawGeom.Curves.Count() > 0)
                    {
                        List<double> edgeCoordsList = new List<double>();
                        List<int> edgeIndices = new List<int>();

                        int curveNumber = 0;
                        foreach (MgdCurve3D edgeData in mgdEventRenderDataDrawGeom.Curves)
                        {
                            // Each curve's raw vertex array is passed on unchanged, one entry per
                            // curve.
                            edgeVertexes.Add(edgeData.Vertexes);

                            int offset1 = edgeCoordsList.Count / 3;
                            edgeCoordsList.AddRange(edgeData.Vertexes);
                            int pointCount = (edgeData.Vertexes.Length / 3);

                            edgeIndices.AddRange(Enumerable.Range(1, pointCount).Select(index => index + offset1));

                            // Adds one identity per vertex, equal to the curve's position in the
                            // event: curves of 4 and 3 points give 0,0,0,0,1,1,1.
                            edgeIdentities.AddRange(Enumerable.Repeat(curveNumber, pointCount));

                            curveNumber++;
                        }

                        MgdAdjacent edgeToDomainAdjacents = mgdEventRenderDataDrawGeom.CurveToSolidAdjacents;

                        foreach (int edgeInd in edgeMap)
                        {
                            // Curve rows of CurveToSolidAdjacents are read by edgeMap id, in the
                            // same way as the point rows.
                            edgeToSolidAdjacents.Add(edgeInd, edgeToDomainAdjacents.GetAdjacents(edgeInd).ToList());
                        }
                    }
                    
                    if (mgdEventRenderDataDrawGeom.Sheets.Length > 0)
                    {
                        int cnt = -1;

                        List<double> boundaryCoordsList = new List<double>();
                        List<int> boundaryIndices = new List<int>();

                        int sheetNumber = 0;
                        int boundaryNumber = 0;
                        foreach (MgdSheet3D boundaryData in mgdEventRenderDataDrawGeom.Sheets)
                        {
                            // Vertexes, triangle indices and normals are appended per sheet in
                            // parallel, so position n in all three lists refers to the same sheet.
                            boundaryVertexes.Add(boundaryData.Vertexes);
                            boundaryTriangleIndices.Add(boundaryData.TriangleIndices);
                            boundaryNormals.Add(boundaryData.Normals);
                            sheetNumber++;

                            if (cnt != -1 && sheetNumber > cnt)
                            {
                                break;
                            }

                            int offset1 = boundaryCoordsList.Count / 3;
                            boundaryCoordsList.AddRange(boundaryData.Vertexes);

                            
                            boundaryIndices.AddRange(boundaryData.TriangleIndices.Select(index => index + offset1 + 1));

                            // The sheet number is repeated once per triangle index entry, not once
                            // per triangle: a sheet with 6 index entries adds six copies of its
                            // number.
                            triangleIdentities.AddRange(Enumerable.Repeat(boundaryNumber, boundaryData.TriangleIndices.Length));

                            boundaryNumber++;
                        }


                        // As with curves, sheet adjacency rows are read by boundaryMap id.
                        MgdAdjacent boundaryToDomainMap = mgdEventRenderDataDrawGeom.SheetToSolidAdjacents;

                        foreach (int boundaryInd in boundaryMap)
                        {
                            boundaryToSolidAdjacents.Add(boundaryInd, boundaryToDomainMap.GetAdjacents(boundaryInd).ToList());
                        }
                    }
                    
                    // Point coordinates, curve and sheet data, the four id maps, both identity
                    // lists and the adjacency tables all go to the renderer in this one call.
                    managedRenderDataEventsHandler.NewRenderGeom(label, pointCoords, edgeVertexes, boundaryVertexes, boundaryTriangleIndices, boundaryNormals, pointMap, edgeMap, boundaryMap, domainMap, edgeIdentities, triangleIdentities,
                    pointToSolidAdjacents, edgeToSolidAdjacents, boundaryToSolidAdjacents, domainToBoundary);
                }
            }
        }
        
    }
}
