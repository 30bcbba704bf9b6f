/*
 * Builds Inventor client graphics for result plots: arrows for vector and stress-tensor data,
 * spheres with optional cone tails for scalar data, and point clouds with optional value labels.
 * PlotVectorData and PlotScalarsData place a template surface once per data point, collect shifted
 * vertex indices, coordinates, normals and per-vertex RGB bytes into flat lists, then pass them to
 * CreateTriangles, which turns them into data sets on one graphics node. Every builder picks the
 * ClientGraphics and GraphicsDataSets for m_currentRenderMode, and each new node or data set takes
 * its id from ClientGraphicsHandler's free-id getters. The remaining helpers attach existing sets
 * to triangle, line and line-strip graphics and choose bindings from how the set sizes compare.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling;
using Inventor;
using Color = System.Drawing.Color;
using Point = Inventor.Point;

namespace Rennetor.InventorOneWindowAddIn.Graphics
{
    internal partial class GraphicsHandler : IDisposable
    {
        #region Generic graphics

        /// <summary>
        /// Draws one arrow per data point, or three to six per point when the data holds a stress
        /// matrix, and stores the resulting triangle graphics on plotDataSet.CreatedGraphicsObject.
        /// Each arrow's length is the vector's own length times scale and a factor chosen by
        /// ArrowScalingType. Colors come from a per-axis palette, the color table or a uniform
        /// color, checked in that order. Any exception is shown in a message box and logged, and
        /// CreatedGraphicsObject is then not assigned by this call.
        /// </summary>
        internal void PlotVectorData(PlotDataSet plotDataSet, ColorTable colorTable, Document document)
        {
            try
            {
                // The cast yields null for any other plot data type, and the member accesses below
                // then throw into the catch block.
                var plotData = plotDataSet.PlotData as VectorPlotData;
                var templateSurface =
                    m_templateSurfacesHandler.GetTemplateSurface(TemplateSurfaceType.Arrow);
                GraphicsNode graphicsNode = null;
                var clientGraphics = m_clientGraphics[m_currentRenderMode];
                // Every arrow goes into this single node, so the whole plot becomes one triangle
                // graphics object.
                graphicsNode = clientGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);
                // Normalises by the template length: with AutomaticScale 2 and a template length
                // of 4, scale is 0.5, so a vector of length 3 drawn with factor 1 becomes an arrow
                // of magnitude 1.5.
                var scale = plotDataSet.AutomaticScale * 1.0 / templateSurface.Length;
                var indices = new List<int>();
                var coordinates = new List<double>();
                var normals = new List<double>();
                // colors ends up holding three bytes per vertex for CreateTriangles; colorsRed
                // exists only for stress plots, collects bytes arrow by arrow, and replaces colors
                // once all arrows are built.
                List<byte> colors = null;
                List<byte> colorsRed = null;
                if (plotData.HasStressMatrix)
                {
                    colorsRed = new List<byte>();
                }
                // Every Data list is taken to hold one entry per point, so the first list's length
                // is the point count; an empty Data dictionary makes First() throw.
                var searchedListLenght = plotData.Data.First().Value.Count; // Only amount of vectors!
                var rgbColors = new List<byte[]>();
                // Weights for the three matrix rows; they stay 1 except in Principal3D plots,
                // where each point's VectorX/Y/Z values replace them.
                var arrowUnitVector = new[] {1.0, 1, 1};
                // Without a Color column, stress arrows are colored by axis: red for the first
                // matrix row, green for the second, blue for the third.
                if (plotData.HasStressMatrix && !plotData.Data.ContainsKey("Color"))
                {
                    var redRgbColor = new byte[] {255, 0, 0};
                    var greenRgbColor = new byte[] {0, 255, 0};
                    var blueRgbColor = new byte[] {0, 0, 255};
                    var redColorArray = new List<byte>();
                    var blueColorArray = new List<byte>();
                    var greenColorArray = new List<byte>();
                    // One RGB triple per template vertex, so each palette array is three times the
                    // vertex count long: a 30-vertex arrow gives 90 bytes per axis.
                    for (var i = 0; i < templateSurface.Coordinates.Length / 3; i++)
                    {
                        redColorArray.AddRange(redRgbColor);
                        greenColorArray.AddRange(greenRgbColor);
                        blueColorArray.AddRange(blueRgbColor);
                    }
                    rgbColors.Add(redColorArray.ToArray());
                    rgbColors.Add(greenColorArray.ToArray());
                    rgbColors.Add(blueColorArray.ToArray());
                }
                else if (plotDataSet.ColorTableName != "")
                {
                    // Both calls set the table's mode before GetColors reads it, so they must stay
                    // ahead of that call.
                    colorTable.ReverseColorTable(plotDataSet.isReverseColorTable);
                    colorTable.SymmetricColorTable(plotDataSet.isSymmetricColorTable);
                    // Repeats each point's Color value for every vertex of its arrow: 10 points
                    // with a 30-vertex template fill 300 slots, and point 2's value lands in slots
                    // 60 to 89.
                    var data = new double[searchedListLenght * templateSurface.Coordinates.Length / 3];
                    for (var i = 0; i < searchedListLenght; i++)
                    {
                        for (var j = 0; j < templateSurface.Coordinates.Length / 3; j++)
                        {
                            data[i * templateSurface.Coordinates.Length / 3 + j] = plotData.Data["Color"][i];
                        }
                    }
                    // ColorRange sets the value span mapped onto the table; the result is read as
                    // three bytes per vertex, matching the slicing further down.
                    colors = colorTable.GetColors(data, plotDataSet.ColorRange).ToList();
                }
                else if (plotDataSet.UniformColor != null)
                {
                    // UniformColor holds a packed ARGB integer; only R, G and B are kept, giving a
                    // single three-byte color.
                    var color = Color.FromArgb((int) plotDataSet.UniformColor);
                    colors = new[] {color.R, color.G, color.B}.ToList();
                    if (plotData.HasStressMatrix)
                    {
                        // For stress plots the single triple is repeated once per vertex of every
                        // point's arrow, so the list length follows the vertex count.
                        colors = Enumerable.Repeat(colors, searchedListLenght * templateSurface.Coordinates.Length / 3)
                            .SelectMany(c => c).ToList();
                    }
                }
                var vectorLength = 0.0;
                var coordinateLength = 0.0;
                var logOffset = 0.0;
                // logOffset is the natural log of the range: ArrowLogRange 1000 gives about 6.91,
                // which below turns any arrow at or under a thousandth of the longest into factor
                // 0.
                if (plotData.ArrowScalingType == "logarithmic")
                {
                    logOffset = Math.Log(plotData.ArrowLogRange);
                }
                // Only the none and logarithmic modes need the longest length; for any other mode
                // vectorLength stays 0 and is not read.
                if (plotData.ArrowScalingType == "logarithmic" || plotData.ArrowScalingType == "none")
                {
                    if (plotData.HasStressMatrix)
                    {
                        // Takes the maximum of the Euclidean norms of all three matrix rows at
                        // every point, so vectorLength is the longest single axis arrow in the
                        // data.
                        for (var i = 0; i < searchedListLenght; i++)
                        {
                            coordinateLength =
                                Math.Sqrt(Math.Pow(plotData.Data["Matrix11"][i], 2) +
                                          Math.Pow(plotData.Data["Matrix12"][i], 2) +
                                          Math.Pow(plotData.Data["Matrix13"][i], 2));
                            if (coordinateLength > vectorLength)
                            {
                                vectorLength = coordinateLength;
                            }
                            coordinateLength =
                                Math.Sqrt(Math.Pow(plotData.Data["Matrix21"][i], 2) +
                                          Math.Pow(plotData.Data["Matrix22"][i], 2) +
                                          Math.Pow(plotData.Data["Matrix23"][i], 2));
                            if (coordinateLength > vectorLength)
                            {
                                vectorLength = coordinateLength;
                            }
                            coordinateLength =
                                Math.Sqrt(Math.Pow(plotData.Data["Matrix31"][i], 2) +
                                          Math.Pow(plotData.Data["Matrix32"][i], 2) +
                                          Math.Pow(plotData.Data["Matrix33"][i], 2));
                            if (coordinateLength > vectorLength)
                            {
                                vectorLength = coordinateLength;
                            }
                        }
                    }
                    else
                    {
                        // Longest vector norm over all points, the reference length for none and
                        // logarithmic scaling.
                        for (var i = 0; i < searchedListLenght; i++)
                        {
                            coordinateLength = Math.Sqrt(Math.Pow(plotData.Data["VectorX"][i], 2) +
                                                         Math.Pow(plotData.Data["VectorY"][i], 2) +
                                                         Math.Pow(plotData.Data["VectorZ"][i], 2));
                            if (coordinateLength > vectorLength)
                            {
                                vectorLength = coordinateLength;
                            }
                        }
                    }
                }
                // Arrows start at their data point by default; ArrowBase "head" switches to
                // CenterAtPoint positioning.
                var position = TransformExtensionMethods.TemplateSurfacePositioning.StartAtBase;
                if (plotData.ArrowBase == "head")
                {
                    position = TransformExtensionMethods.TemplateSurfacePositioning.CenterAtPoint;
                }
                var arrowPosition = new double[3];
                var arrowDirection = new double[3];
                // Factor applied to each arrow's own length; reassigned for every arrow below.
                double logScale = 1;
                for (var i = 0; i < searchedListLenght; i++)
                {
                    // Coordinates is a flat list of x, y, z triples, so point i starts at index 3
                    // * i.
                    var x = plotData.Coordinates[i * 3];
                    var y = plotData.Coordinates[i * 3 + 1];
                    var z = plotData.Coordinates[i * 3 + 2];
                    arrowPosition[0] = x;
                    arrowPosition[1] = y;
                    arrowPosition[2] = z;
                    // Stress tensor-based solution
                    if (plotData.HasStressMatrix)
                    {
                        if (plotDataSet.PlotType == PlotDataSet.PlotTypes.Principal3D)
                        {
                            arrowUnitVector[0] = plotData.Data["VectorX"][i];
                            arrowUnitVector[1] = plotData.Data["VectorY"][i];
                            arrowUnitVector[2] = plotData.Data["VectorZ"][i];
                        }
                        // Here we need to handle three primary directions, which are due to symmetricity
                        // of a tensor in both + and - direction.
                        for (var k = 0; k < 3; k++)
                        {
                            // Row k of the point's matrix, read from MatrixData entries k*3 to
                            // k*3+2 and weighted by arrowUnitVector[k], gives this axis arrow's
                            // direction and length.
                            arrowDirection[0] = plotData.MatrixData[k * 3][i] * arrowUnitVector[k];
                            arrowDirection[1] = plotData.MatrixData[k * 3 + 1][i] * arrowUnitVector[k];
                            arrowDirection[2] = plotData.MatrixData[k * 3 + 2][i] * arrowUnitVector[k];
                            var arrowVectorLength = Math.Sqrt(Math.Pow(arrowDirection[0], 2) +
                                                              Math.Pow(arrowDirection[1], 2) +
                                                              Math.Pow(arrowDirection[2], 2));
                            // none draws every arrow exactly vectorLength long, since
                            // arrowVectorLength * (vectorLength / arrowVectorLength) is
                            // vectorLength; a zero-length arrow gets factor 0.
                            if (plotData.ArrowScalingType == "none")
                            {
                                logScale = arrowVectorLength > 0 ? vectorLength/arrowVectorLength : 0;
                            }
                            else if (plotData.ArrowScalingType == "logarithmic")
                            {
                                // Maps the length ratio onto a log scale: an arrow as long as
                                // vectorLength keeps that length, and with ArrowLogRange 1000 one
                                // a tenth as long gives (ln 0.1 + 6.91) / 6.91, about 0.67 of
                                // vectorLength.
                                logScale =
                                    ((Math.Log(arrowVectorLength/vectorLength) + logOffset)/logOffset)*vectorLength;
                                // Negative results are clamped to 0; dividing by arrowVectorLength
                                // turns the target length into a factor, because vectorMagnitude
                                // multiplies by arrowVectorLength again. A zero vector gives ln 0,
                                // negative infinity, and so factor 0.
                                logScale = logScale < 0 ? 0 : logScale/arrowVectorLength;
                            }
                            else
                            {
                                // Any other scaling type draws the arrow at its raw length times
                                // scale.
                                logScale = 1;
                            }
                            var vectorMagnitude = arrowVectorLength*scale*logScale;
                            // Places a copy of the template along arrowDirection at arrowPosition
                            // with the computed magnitude; its coordinates and normals are
                            // appended right after.
                            var plotVector = templateSurface.Transform(arrowDirection, arrowPosition,
                                vectorMagnitude, position, null);
                            // Template indices count from 0, so they are shifted by the number of
                            // vertices already stored: the third arrow of a 30-vertex template
                            // starts at 60.
                            var indexOffset = coordinates.Count/3;
                            indices.AddRange(templateSurface.VerexIndices.Select(index => index + indexOffset));
                            coordinates.AddRange(plotVector.Coordinates);
                            normals.AddRange(plotVector.Normals);
                            // With a Color column this takes the point's slice of the color table
                            // output, Coordinates.Length bytes from Coordinates.Length * i, which
                            // is three bytes per vertex of one arrow; otherwise the axis palette
                            // entry is used.
                            if (plotData.Data.ContainsKey("Color"))
                            {
                                colorsRed.AddRange(colors.GetRange(templateSurface.Coordinates.Length*i,
                                    templateSurface.Coordinates.Length));
                            }
                            else
                            {
                                colorsRed.AddRange(rgbColors[k]);
                            }
                            // In the principal stress vector, each primary axies has 
                            // also a vector in the negative direction.
                            if (plotDataSet.PlotType == PlotDataSet.PlotTypes.Principal3D)
                            {
                                // INFO: There is a bug in Inventor, which does not handle normals
                                // properly with negatively scaled vectors. To counter this effect,
                                // there is own colors array for arrows pointing to negative directions.
                                arrowDirection[0] = -plotData.MatrixData[k*3][i]*arrowUnitVector[k];
                                arrowDirection[1] = -plotData.MatrixData[k*3 + 1][i]*arrowUnitVector[k];
                                arrowDirection[2] = -plotData.MatrixData[k*3 + 2][i]*arrowUnitVector[k];
                                // Reuses the positive arrow's vectorMagnitude, so both halves of
                                // an axis are drawn the same length.
                                plotVector = templateSurface.Transform(arrowDirection, arrowPosition,
                                    vectorMagnitude, position, null);
                                // Recomputed because the positive arrow has just added its
                                // vertices.
                                indexOffset = coordinates.Count/3;
                                indices.AddRange(templateSurface.VerexIndices.Select(index => index + indexOffset));
                                coordinates.AddRange(plotVector.Coordinates);
                                normals.AddRange(plotVector.Normals);
                                // The negative arrow repeats its positive twin's colors, keeping
                                // colorsRed aligned with the vertices.
                                if (plotData.Data.ContainsKey("Color"))
                                {
                                    colorsRed.AddRange(colors.GetRange(templateSurface.Coordinates.Length*i,
                                        templateSurface.Coordinates.Length));
                                }
                                else
                                {
                                    colorsRed.AddRange(rgbColors[k]);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Plain vector data: one arrow per point, with direction and length taken
                        // straight from VectorX/Y/Z.
                        arrowDirection[0] = plotData.Data["VectorX"][i];
                        arrowDirection[1] = plotData.Data["VectorY"][i];
                        arrowDirection[2] = plotData.Data["VectorZ"][i];
                        var arrowVectorLength = Math.Sqrt(Math.Pow(arrowDirection[0], 2) +
                                                          Math.Pow(arrowDirection[1], 2) +
                                                          Math.Pow(arrowDirection[2], 2));
                        // Same scaling rules as the stress branch; the two copies must be changed
                        // together to keep both plot kinds consistent.
                        if (plotData.ArrowScalingType == "none")
                        {
                            logScale = arrowVectorLength > 0 ? vectorLength / arrowVectorLength : 0;
                        }
                        else if (plotData.ArrowScalingType == "logarithmic")
                        {
                            logScale = ((Math.Log(arrowVectorLength/vectorLength) + logOffset)/logOffset)*
                                       vectorLength;
                            logScale = logScale < 0 ? 0 : logScale/arrowVectorLength;
                        }
                        else
                        {
                            logScale = 1;
                        }
                        var vectorMagnitude = scale*logScale * arrowVectorLength;
                        var plotVector = templateSurface.Transform(arrowDirection, arrowPosition,
                            vectorMagnitude, position, null);
                        // Same index shift as in the stress branch: offset by the vertices already
                        // appended.
                        var indexOffset = coordinates.Count/3;
                        indices.AddRange(templateSurface.VerexIndices.Select(index => index + indexOffset));
                        coordinates.AddRange(plotVector.Coordinates);
                        normals.AddRange(plotVector.Normals);
                    }
                }
                // For stress plots the per-arrow list replaces colors, so its length, three bytes
                // per stored vertex, matches the coordinates.
                if (colorsRed != null)
                {
                    colors = colorsRed;
                }
                // Normals are always passed from here, so CreateTriangles always binds them for
                // vector plots.
                plotDataSet.CreatedGraphicsObject = CreateTriangles(
                    graphicsNode: graphicsNode, indexes: indices.ToArray(), coordinates: coordinates.ToArray(),
                    normals: normals.ToArray(), colors: colors);
            }
            catch (Exception e)
            {
                // Any graphics node already added above is left in place; only the error is
                // reported and logged.
                MessageBox.Show(e.Message);
                LogHandler.LogException(e);
            }
        }

        /// <summary>
        /// Wraps flat arrays into data sets on the current render mode's GraphicsDataSets and
        /// attaches them to a new TriangleGraphics on graphicsNode. One index set drives
        /// coordinates, normals and, when counts match, colors, so all arrays must follow the same
        /// vertex order. Each set takes its own free data-set id.
        /// </summary>
        private TriangleGraphics CreateTriangles(GraphicsNode graphicsNode, int[] indexes, double[] coordinates,
            double[] normals, List<byte> colors = null, Point fixedSizeAnchor = null)
        {
            // This method, used to create a triangle, has been encapsulated from IPT API sample code.
            // Some modifications have been done.
            // Get a free GraphicsDataSet ID for the part. A GraphicsDataSet must have 
            // a unique ID for the part. 
            // IMPORTANT: GraphicsDataSets is client independent and can be used for 
            // creating new graphics. Notice the order 
            // of operations. First create graphicsNode object and graphicsDataSet. Now create the graphics
            // using the graphicsNode and GraphicsDataSets objects.
            var graphicsDataSets =
                m_graphicsDataSets[m_currentRenderMode];
            Inventor.GraphicsCoordinateSet coordinateSet =
                graphicsDataSets.CreateCoordinateSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
            Inventor.GraphicsIndexSet
                graphicsIndexSet =
                    graphicsDataSets.CreateIndexSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
            graphicsIndexSet.PutIndices(ref indexes);
            coordinateSet.PutCoordinates(ref coordinates);
            var triangles = graphicsNode.AddTriangleGraphics();
            triangles.CoordinateSet = coordinateSet;
            triangles.CoordinateIndexSet = graphicsIndexSet;
            if (normals != null)
            {
                var normalsSet = graphicsDataSets.CreateNormalSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
                normalsSet.PutNormals(ref normals);
                triangles.NormalSet = normalsSet;
                // Normals are indexed with the coordinate index set, so the normals array needs
                // one entry per vertex in coordinate order.
                triangles.NormalIndexSet = graphicsIndexSet;
                triangles.NormalBinding = NormalBindingEnum.kPerTriangleIndexedNormalBinding;
            }
            if (fixedSizeAnchor != null)
            {
                // Keeps the triangles at a fixed on-screen size and depth around the anchor; 20 is
                // passed unchanged as the behavior's size argument.
                triangles.SetTransformBehavior(fixedSizeAnchor,
                    DisplayTransformBehaviorEnum.kFixedSizeOnViewAndDepth, 20);
            }
            if (colors != null)
            {
                try
                {
                    // An empty list, the default in PlotScalarsData when neither color source is
                    // set, creates no color set at all.
                    if (colors.Count > 0)
                    {
                        Inventor.GraphicsColorSet colorSet =
                            graphicsDataSets.CreateColorSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
                        colorSet.PutColors(colors.ToArray());
                        // When the color set holds as many entries as there are vertices, colors
                        // bind through the shared index set; any other count, such as a single
                        // uniform triple, uses cached binding.
                        if (coordinateSet.Count == colorSet.Count)
                        {
                            triangles.ColorBinding = ColorBindingEnum.kPerTriangleIndexedColorBinding;
                            triangles.ColorIndexSet = graphicsIndexSet;
                        }
                        else
                        {
                            triangles.ColorBinding = ColorBindingEnum.kPerTriangleCachedColorBinding;
                        }
                        triangles.ColorSet = colorSet;
                    }
                }
                catch (Exception e)
                {
                    // A failure while building colors is logged and the triangles are still
                    // returned, without the color set attached.
                    LogHandler.LogException(e);
                }
            }
            // Result triangles use m_resultPriority; non-selectable points and lines in this file
            // use m_resultPriority + 5 so they draw over them.
            triangles.DepthPriority = m_resultPriority;
            return triangles;
        }

        /// <summary>
        /// Labels a point with its own coordinates in yellow; the numbers come from string
        /// concatenation, so they follow the current culture's number format.
        /// </summary>
        private void AddPointCoordinatesAsText(Point point, GraphicsNode graphicsNode)
        {
            TextGraphics textCoords;
            textCoords = graphicsNode.AddTextGraphics();
            textCoords.Text = "(" + point.X + ", " + point.Y + ", " + point.Z + ")";
            textCoords.Anchor = point;
            textCoords.PutTextColor(Color.Yellow.R, Color.Yellow.G, Color.Yellow.B);
        }

        /// <summary>
        /// Adds a text label anchored at point; scalable picks AddScalableTextGraphics over plain
        /// text graphics, knownColor sets the RGB text color, and the graphics is returned for
        /// further changes by the caller.
        /// </summary>
        private TextGraphics AddTextGraphics(string text, Point point, GraphicsNode graphicsNode, bool scalable, KnownColor knownColor = KnownColor.Black)
        {
            TextGraphics graphicsNodeTextGraphics;
            if (!scalable)
            {
                graphicsNodeTextGraphics = graphicsNode.AddTextGraphics();
            }
            else
            {
                graphicsNodeTextGraphics = graphicsNode.AddScalableTextGraphics();
            }
            graphicsNodeTextGraphics.Text = text;
            graphicsNodeTextGraphics.Anchor = point;
            var color = Color.FromKnownColor(knownColor);
            graphicsNodeTextGraphics.PutTextColor(color.R, color.G, color.B);
            return graphicsNodeTextGraphics;
        }

        /// <summary>
        /// Draws point data either as one node per point, when Selectable, or as a single node
        /// holding all points. Null arguments fall back to the current render mode's client
        /// graphics and data sets, so callers can target other containers. Non-PointPlotData input
        /// returns without drawing, and exceptions are only logged.
        /// </summary>
        internal void PlotPointData(PlotDataSet plotDataSet, ClientGraphics clientGraphics = null, GraphicsDataSets graphicsDataSets = null)
        {
            try
            {
                var plotData = plotDataSet.PlotData as PointPlotData;
                if (plotData == null)
                    return;
                GraphicsNode graphicsNode = null;
                if (clientGraphics == null)
                {
                    clientGraphics = m_clientGraphics[m_currentRenderMode];
                }
                if (graphicsDataSets == null)
                {
                    graphicsDataSets = m_graphicsDataSets[m_currentRenderMode];
                }
                if (plotData.Selectable)
                {
                    // Steps by 3 through the flat coordinates; i / 3 is the point index into
                    // DisplayNames and RennetorLabels, which need one entry per point.
                    for (var i = 0; i < plotData.Coordinates.Count; i += 3)
                    {
                        // A separate node per point lets each point be picked and named on its
                        // own.
                        graphicsNode = clientGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);
                        graphicsNode.Selectable = plotData.Selectable;
                        graphicsNode.DisplayName = plotData.DisplayNames[i/3];
                        // Records which node id belongs to each label for the selection handler;
                        // assigning through the indexer replaces any earlier entry for a repeated
                        // label.
                        m_selectionHandler.CurrentSelectableEntities[plotData.RennetorLabels[i/3]] = graphicsNode.Id;
                        var pointGraphics = graphicsNode.AddPointGraphics();
                        pointGraphics.PointRenderStyle = plotData.PointRenderStyle;
                        // Selectable points use a fixed priority of 10 rather than the
                        // m_resultPriority-based value of the other branch.
                        pointGraphics.DepthPriority = 10;
                        var coordinateSet =
                            graphicsDataSets.CreateCoordinateSet(
                                ClientGraphicsHandler.GetFreeGraphicsDataSetId);
                        var pointCoordinates = new[]
                        {
                            plotData.Coordinates[i], plotData.Coordinates[i + 1], plotData.Coordinates[i + 2]
                        };
                        coordinateSet.PutCoordinates(ref pointCoordinates);
                        pointGraphics.CoordinateSet = coordinateSet;
                    }
                }
                else
                {
                    // Non-selectable points share one node and one coordinate set holding every
                    // triple.
                    graphicsNode = clientGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);
                    graphicsNode.Selectable = plotData.Selectable;
                    var pointGraphics = graphicsNode.AddPointGraphics();
                    pointGraphics.PointRenderStyle = plotData.PointRenderStyle;
                    pointGraphics.DepthPriority = m_resultPriority + 5;
                    var coordinateSet =
                        graphicsDataSets.CreateCoordinateSet(ClientGraphicsHandler
                            .GetFreeGraphicsDataSetId);
                    coordinateSet.PutCoordinates(plotData.Coordinates.ToArray());
                    pointGraphics.CoordinateSet = coordinateSet;

                    // Visualize maximum and minimum values of a numeric solution
                    if (plotDataSet.PlotType == PlotDataSet.PlotTypes.MaxMin3D)
                    {
                        var color = Color.Black;
                        if (plotDataSet.UniformColor != null)
                        {
                            color = Color.FromArgb((int) plotDataSet.UniformColor);
                        }
                        // Prefixes cover one or two points: a single point gets a blank prefix,
                        // and with two the first is marked min and the second max.
                        var prefix = new[] {"  ", "  "};
                        if (plotData.Coordinates.Count > 3)
                        {
                            prefix = new[] {"  min: ", "  max: "};
                        }
                        for (var i = 0; i < plotData.Coordinates.Count/3; i++)
                        {
                            var textGraphics = graphicsNode.AddTextGraphics();
                            // Values come from the Color column and print with five significant
                            // digits in invariant culture, so 12345.678 shows as 12346.
                            textGraphics.Text = prefix[i] + plotDataSet.PlotData.Data["Color"][i].ToString("G5", System.Globalization.CultureInfo.InvariantCulture);
                            // The label anchor is built through TransientGeometry from the same x,
                            // y, z triple as the drawn point.
                            textGraphics.Anchor =
                                m_inventorApplication.TransientGeometry.CreatePoint(plotData.Coordinates[i*3],
                                    plotData.Coordinates[i*3 + 1], plotData.Coordinates[i*3 + 2]);
                            textGraphics.PutTextColor(color.R, color.G, color.B);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
            }
        }

        /// <summary>
        /// This creates sphere graphics for scalar point data, with comet tails for comet plots
        /// </summary>
        /// <param name="plotDataSet">plot data set to visualize</param>
        /// <param name="colorTable">color table used for coloring the values</param>
        /// <param name="document"></param>
        internal void PlotScalarsData(PlotDataSet plotDataSet,
            ColorTable colorTable, Document document)
        {
            // Every exception is caught and shown in a message box without being logged; a
            // non-ScalarPlotData input returns without drawing.
            try
            {
                var plotData = plotDataSet.PlotData as ScalarPlotData;
                if (plotData == null)
                    return;
                GraphicsNode graphicsNode = null;
                var clientGraphics = m_clientGraphics[m_currentRenderMode];
                // All spheres and tails go into this single node, so the plot is one triangle
                // graphics object.
                graphicsNode = clientGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);
                var templateSurface =
                    m_templateSurfacesHandler.GetTemplateSurface(TemplateSurfaceType.Sphere);
                // Vertices per point, sphere plus cone for comet plots, so color data lines up
                // with the coordinates: 50 sphere and 20 cone vertices give 70 per point.
                var vertexCountPerElement = templateSurface.Coordinates.Length/3;
                TemplateSurface tailSurface = null;
                if (plotDataSet.PlotType == PlotDataSet.PlotTypes.Comet3D)
                {
                    tailSurface =
                        m_templateSurfacesHandler.GetTemplateSurface(TemplateSurfaceType.Cone);
                    vertexCountPerElement += tailSurface.Coordinates.Length/3;
                }
                // Every sphere uses the fixed direction (0, 1, 0); only its position and magnitude
                // vary per point.
                var unitSphereVector = new double[3];
                unitSphereVector[1] = 1;
                var spherePosition = new double[3];
                var vector = new double[3];
                var unitPosition = new double[3];
                // A sphere's magnitude is scale * radius * AutomaticScale: template length 2,
                // Radius 0.5 and AutomaticScale 4 give 1.
                var scale = 1.0/templateSurface.Length;
                var indices = new List<int>();
                var coordinates = new List<double>();
                var normals = new List<double>();
                List<byte> colors = new List<byte>();
                double radius = 1;
                // Due to template surface placement and scaled transformation
                // the z-direction has to be negative (magnitude of the template surface 
                // starts at z = 0 and end z < 0).
                for (var i = 0; i < plotData.Coordinates.Count()/3; i++)
                {
                    // Transform the unit vector to the coordinates (x,y,z)
                    spherePosition[0] = plotData.Coordinates[i*3];
                    spherePosition[1] = plotData.Coordinates[i*3 + 1];
                    spherePosition[2] = plotData.Coordinates[i*3 + 2];
                    // Radius is read per point when the column exists; otherwise every sphere uses
                    // 1.
                    if (plotData.Data.ContainsKey("Radius"))
                    {
                        radius = plotData.Data["Radius"][i];
                    }
                    else
                    {
                        radius = 1;
                    }
                    // Added radius, because template sphere has radius 1.0 --> magnitude has to based on data source.
                    var plotSphere = templateSurface.Transform(unitSphereVector, spherePosition,
                        scale * radius * plotDataSet.AutomaticScale, TransformExtensionMethods.TemplateSurfacePositioning.IgnoreBasePoint,
                        null);
                    // Shifts the template indices past the vertices already stored, as in
                    // PlotVectorData.
                    var indexOffset = coordinates.Count / 3;
                    indices.AddRange(templateSurface.VerexIndices.Select(index => index + indexOffset));
                    coordinates.AddRange(plotSphere.Coordinates);
                    normals.AddRange(plotSphere.Normals);
                    if (plotDataSet.PlotType == PlotDataSet.PlotTypes.Comet3D)
                    {
                        // The tail points along the point's VectorX/Y/Z vector.
                        vector[0] = plotDataSet.PlotData.Data["VectorX"][i];
                        vector[1] = plotDataSet.PlotData.Data["VectorY"][i];
                        vector[2] = plotDataSet.PlotData.Data["VectorZ"][i];
                        unitPosition[0] = 3;
                        // The middle component grows with CometTailScale and the vector's norm;
                        // dividing by scale multiplies by the template length, so CometTailScale
                        // 0.5, norm 4 and length 2 give 4.
                        unitPosition[1] = plotData.CometTailScale*Math.Sqrt(Math.Pow(vector[0], 2) + Math.Pow(vector[1], 2) + Math.Pow(vector[2], 2))/scale;
                        unitPosition[2] = 3;
                        // The cone sits at the sphere's center with the sphere's magnitude, and
                        // unitPosition is passed as the extra transform argument; its vertices
                        // follow the sphere's, matching vertexCountPerElement.
                        plotSphere = tailSurface.Transform(vector, spherePosition,
                            scale * radius * plotDataSet.AutomaticScale, TransformExtensionMethods.TemplateSurfacePositioning.IgnoreBasePoint,
                            unitPosition);
                        indexOffset = coordinates.Count / 3;
                        indices.AddRange(tailSurface.VerexIndices.Select(index => index + indexOffset));
                        coordinates.AddRange(plotSphere.Coordinates);
                        normals.AddRange(plotSphere.Normals);
                    }
                }
                // Colors are built after all geometry so each point's value can be repeated
                // vertexCountPerElement times, in the sphere-then-tail order the vertices were
                // appended.
                if (plotDataSet.ColorTableName != "")
                {
                    colorTable.ReverseColorTable(plotDataSet.isReverseColorTable);
                    colorTable.SymmetricColorTable(plotDataSet.isSymmetricColorTable);
                    // 3 points with 70 vertices each fill 210 slots, and point 1's value fills
                    // slots 70 to 139.
                    var data = new double[plotData.Coordinates.Count / 3*vertexCountPerElement];
                    for (var i = 0; i < plotData.Coordinates.Count / 3; i++)
                    {
                        for (var j = 0; j < vertexCountPerElement; j++)
                        {
                            data[i*vertexCountPerElement + j] = plotData.Data["Color"][i];
                        }
                    }
                    colors = colorTable.GetColors(data, plotDataSet.ColorRange).ToList();
                }
                else if (plotDataSet.UniformColor != null)
                {
                    // A single triple; CreateTriangles binds it with cached binding because its
                    // count differs from the vertex count.
                    var color = Color.FromArgb((int) plotDataSet.UniformColor);
                    colors = new[] {color.R, color.G, color.B}.ToList();
                }
                plotDataSet.CreatedGraphicsObject = CreateTriangles(
                    graphicsNode: graphicsNode, indexes: indices.ToArray(), coordinates: coordinates.ToArray(),
                    normals: normals.ToArray(), colors: colors);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        #endregion Generic graphics

        #region Additions

        /// <summary>
        /// Bare triangles from existing sets, with no normals, colors or depth priority; on failure
        /// the error is logged and null returned, so callers must check the result.
        /// </summary>
        private TriangleGraphics AddIndexedTriangles(GraphicsNode graphicsNode, GraphicsCoordinateSet graphicsCoordinates, GraphicsIndexSet graphicsIndexSet)
        {
            try
            {
                var graphicsTriangles = graphicsNode.AddTriangleGraphics();
                graphicsTriangles.CoordinateSet = graphicsCoordinates;
                graphicsTriangles.CoordinateIndexSet = graphicsIndexSet;
                return graphicsTriangles;
            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// Attaches optional normal, color and texture data to new triangles. Normals or colors
        /// whose count equals the coordinate count reuse the coordinate index set; other counts
        /// switch to cached binding. A color set takes precedence over colorMapper, and texture
        /// mapping needs both colorMapper and texture coordinates. Errors are logged and null
        /// returned.
        /// </summary>
        private TriangleGraphics DrawIndexedTriangles(GraphicsNode graphicsNode, GraphicsCoordinateSet graphicsCoordinates, GraphicsIndexSet graphicsIndexSet, NormalsSet normalsSet = null, GraphicsColorSet graphicsColorSet = null, GraphicsColorMapper colorMapper = null, GraphicsTextureCoordinateSet graphicsTextureCoordinateSet = null)
        {
            try
            {
                var graphicsTriangles = graphicsNode.AddTriangleGraphics();
                graphicsTriangles.CoordinateSet = graphicsCoordinates;
                graphicsTriangles.CoordinateIndexSet = graphicsIndexSet;
                if (normalsSet != null)
                {
                    graphicsTriangles.NormalSet = normalsSet.GraphicsNormalSet;
                    // Equal counts mean one normal per vertex, indexed exactly like the
                    // coordinates.
                    if (normalsSet.GraphicsNormalSet.Count == graphicsCoordinates.Count)
                    {
                        // Perform per triangle normals and corrdinates
                        graphicsTriangles.NormalBinding = NormalBindingEnum.kPerTriangleIndexedNormalBinding;
                        graphicsTriangles.NormalIndexSet = graphicsIndexSet;
                    }
                    else
                    {
                        // With a different count, the set's own normal index set is used when
                        // NormalsSet carries one.
                        if (normalsSet.GraphicsNormalsIndexSet != null)
                        {
                            graphicsTriangles.NormalIndexSet = normalsSet.GraphicsNormalsIndexSet;
                        }
                        // Perform per triangle normals, but index is lets
                        graphicsTriangles.NormalBinding = NormalBindingEnum.kPerTriangleCachedNormalBinding;
                        
                    }
                }
                if (graphicsColorSet != null)
                {
                    graphicsTriangles.ColorSet = graphicsColorSet;
                    if (graphicsCoordinates.Count == graphicsColorSet.Count)
                    {
                        graphicsTriangles.ColorBinding = ColorBindingEnum.kPerTriangleIndexedColorBinding;
                        graphicsTriangles.ColorIndexSet = graphicsIndexSet;
                    }
                    else
                    {
                        graphicsTriangles.ColorBinding = ColorBindingEnum.kPerTriangleCachedColorBinding;
                    }
                }
                else if (colorMapper != null && graphicsTextureCoordinateSet != null)
                {
                    // Texture coordinates reuse the coordinate index set, so they need one entry
                    // per vertex in coordinate order.
                    graphicsTriangles.ColorBinding = ColorBindingEnum.kPerTriangleIndexedColorBinding;
                    graphicsTriangles.TextureCoordinateSet = graphicsTextureCoordinateSet;
                    graphicsTriangles.TextureCoordinateIndexSet = graphicsIndexSet;
                    graphicsTriangles.ColorMapper = colorMapper;
                }
                return graphicsTriangles;
            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
            }
            return null;
        }

        /// <summary>
        /// Line graphics over existing coordinates; useIndicies false leaves the coordinate index
        /// set unassigned. Colors bind per line through graphicsIndexSet when their count equals
        /// the coordinate count, even if useIndicies is false, and use cached binding otherwise.
        /// </summary>
        private LineGraphics DrawIndexedLines(GraphicsNode graphicsNode, GraphicsCoordinateSet graphicsCoordinates,
            GraphicsIndexSet graphicsIndexSet, GraphicsColorSet graphicsColorSet = null, bool useIndicies = true)
        {
            var tesselationBrowser = graphicsNode.AddLineGraphics();
            tesselationBrowser.CoordinateSet = graphicsCoordinates;
            tesselationBrowser.DepthPriority = m_resultPriority + 5;  // Prioritize over surface geometry
            if (useIndicies)
            {
                tesselationBrowser.CoordinateIndexSet = graphicsIndexSet;
            }
            if (graphicsColorSet != null)
            {
                tesselationBrowser.ColorSet = graphicsColorSet;
                if (graphicsCoordinates.Count == graphicsColorSet.Count)
                {
                    tesselationBrowser.ColorBinding = ColorBindingEnum.kPerLineIndexedColorBinding;
                    tesselationBrowser.ColorIndexSet = graphicsIndexSet;
                }
                else
                {
                    tesselationBrowser.ColorBinding = ColorBindingEnum.kPerLineCachedColorBinding;
                }
            }
            return tesselationBrowser;
        }

        /// <summary>
        /// Line strips over existing coordinates; stripLengths, when given, splits the coordinate
        /// list into consecutive strips of those lengths instead of one continuous strip.
        /// </summary>
        private LineStripGraphics DrawStripLines(GraphicsNode graphicsNode, GraphicsCoordinateSet graphicsCoordinates,
            GraphicsColorSet graphicsColorSet = null, List<int> stripLengths = null)
        {
            var tesselationBrowser = graphicsNode.AddLineStripGraphics();
            tesselationBrowser.CoordinateSet = graphicsCoordinates;
            tesselationBrowser.DepthPriority = m_resultPriority + 5;  // Prioritize over surface geometry
            if (graphicsColorSet != null)
            {
                tesselationBrowser.ColorSet = graphicsColorSet;
                // Colors are bound per line as indexed, with no color index set of their own
                // assigned here.
                tesselationBrowser.ColorBinding = ColorBindingEnum.kPerLineIndexedColorBinding;
            }
            if (stripLengths != null)
            {
                tesselationBrowser.PutStripLengths(stripLengths.ToArray());
            }
            return tesselationBrowser;
        }

        #endregion
    }
}
