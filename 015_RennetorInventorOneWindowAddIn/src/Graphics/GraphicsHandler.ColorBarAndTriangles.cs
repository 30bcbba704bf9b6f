/*
 * Draws simulation results as Inventor client graphics. PlotColorBar picks legend ticks, either
 * rounded steps from the color table's range or the given iso levels, gets a bar bitmap from the
 * color table and pins it and its labels to the view's top-left corner, shifting each further bar
 * right by way of m_numberOfColorBars. PlotTriangleData turns triangle plot data into coordinate,
 * index, normal and color sets on a new graphics node. StoreColorDataInPlotDataSet and SetColor
 * record color choices on matching m_lastResults entries. Drawing uses the current render mode's
 * client graphics and data sets with ids from ClientGraphicsHandler, and failures are logged.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling;
using Inventor;
using Application = Inventor.Application;
using Color = Inventor.Color;
using DashStyleEnum = Inventor.DashStyleEnum;
using System;

namespace Rennetor.InventorOneWindowAddIn.Graphics
{
    internal partial class GraphicsHandler : IDisposable
    {
        /// <summary>
        /// Adds one legend to the overlay. dataRange[1] is written above the bar and dataRange[0]
        /// below it, while the inner labels come from the ticks computed here; positions are pixels
        /// from the view's top-left corner. A null bitmap draws nothing and leaves the bar count
        /// unchanged.
        /// </summary>
        internal void PlotColorBar(ColorTable colorTable, Document document, double[] dataRange, double[] isoLevels = null)
        {
            // barWidth is the x of the first bar, barDeltaX the x step per earlier bar, barHeight
            // the distance of the end labels above and below the center, and textMargin moves tick
            // labels left.
            int barWidth = 100;
            int barDeltaX = 80; //Breadth and x-distance between subsequent color bars (multiple color bars are possible) 
            int barHeight = 230; //The height of 1 bar is 2*barHeight
            int textMargin = 20;

            try
            {
                int Eformat, n;
                List<double> ticks;

                if (isoLevels == null)
                {
                    // Decimal exponent of the larger absolute end of the range, e.g. 37 gives
                    // floor(log10 37) = 1.
                    Eformat = (int)Math.Floor(Math.Log10(Math.Max(Math.Abs(colorTable.m_minValue), Math.Abs(colorTable.m_maxValue))));

                    double[] potTicks = { .01, .02, .05, .1, .2, .5, 1, 2, 5, 10, 20, 50, 100, 200, 500, 1000 };
                    int N = 10;
                    n = 0;
                    double bestTick = 0;
                    // At each exponent the first candidate that splits the span into more than 1
                    // and fewer than 10 steps wins; otherwise the exponent drops by one, for at
                    // most five exponents. Example: range 0 to 37 at exponent 1 is a span of 3.7;
                    // candidates 0.01 to 0.2 give 370 to 18.5 steps, 0.5 gives 7.4, so the step is
                    // 5 and n = 7. If no exponent fits, n stays 0 and no ticks are made.
                    for (int i = 5; bestTick == 0 && i > 0; i--)
                    {
                        foreach (double dt in potTicks)
                        {
                            double ttest = dt;
                            double Ntest = ((colorTable.m_maxValue - colorTable.m_minValue) / Math.Pow(10, Eformat)) / ttest;
                            if (Ntest < N && Ntest > 1)
                            {
                                bestTick = ttest;
                                n = (int)Math.Floor(Ntest);
                                break;
                            }
                        }
                        if (bestTick == 0)
                        {
                            Eformat--;
                        }
                    }

                    ticks = new List<double>(n);
                    for (int i = 0; i < n; i++)
                    {
                        // From zero, ticks are plain step multiples: 0, 5, ..., 30 in the example
                        // above.
                        if (colorTable.m_minValue == 0)
                        {
                            ticks.Add(i * bestTick * Math.Pow(10, Eformat));
                        }
                        else if (colorTable.m_minValue < 0)
                        {
                            // A negative minimum is rounded toward zero to a step multiple; %
                            // keeps the dividend's sign, so min -23 with step 10 gives -23 - (-3)
                            // = -20 as the first tick.
                            ticks.Add(i * bestTick * Math.Pow(10, Eformat) + colorTable.m_minValue - (colorTable.m_minValue % (-bestTick * Math.Pow(10, Eformat))));
                        }
                        else
                        {
                            // A positive minimum starts one step above its rounded-down multiple:
                            // min 23, step 10 gives 23 % -10 = 3 and 23 - 3 = 20, so ticks run 30,
                            // 40, ...; an exact multiple such as 20 also starts at 30.
                            ticks.Add((i + 1) * bestTick * Math.Pow(10, Eformat) + colorTable.m_minValue - (colorTable.m_minValue % (-bestTick * Math.Pow(10, Eformat))));
                        }
                    }
                    //Check for possibly skipped ticks:
                    if (n > 0 && ticks[n - 1] + bestTick * Math.Pow(10, Eformat) < colorTable.m_maxValue)
                    {
                        ticks.Add(ticks[n - 1] + bestTick * Math.Pow(10, Eformat));
                        n++;
                    }
                    // Tests the new last tick; when one more step lands exactly on the maximum,
                    // the maximum itself is added.
                    if (n > 0 && ticks[n - 1] + bestTick * Math.Pow(10, Eformat) == colorTable.m_maxValue)
                    {
                        ticks.Add(colorTable.m_maxValue);
                        n++;
                    }
                }
                else
                {
                    // Iso levels are the ticks as given; their exponent comes from the first and
                    // last level only.
                    Eformat = (int)Math.Floor(Math.Log10(Math.Max(Math.Abs(isoLevels.First()), Math.Abs(isoLevels.Last()))));
                    n = isoLevels.Length;
                    ticks = isoLevels.ToList();
                }

                colorTable.m_tickValues = ticks;

                //Create a color bar bitmap and place it in the graphics
                Bitmap colorBarBitmap = colorTable.GetColorBar(isoLevels);

                if (colorBarBitmap != null)
                {
                    GraphicsDataSets graphicsImageDataSets = m_graphicsDataSets[m_currentRenderMode];
                    GraphicsImageSet graphicsImageSet = graphicsImageDataSets.CreateImageSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
                    ClientGraphics colorBarGraphics = m_clientGraphics[m_currentRenderMode];

                    //Retrieve images from resources and save as a binary image object
                    int xPos, yPos, screenWidth, screenHeight;
                    // Views is 1-based; the window size in pixels drives the scaling and placement
                    // below.
                    document.Views[1].GetWindowExtents(out xPos, out yPos, out screenWidth, out screenHeight);

                    stdole.IPictureDisp currentColorBarBitmap;

                    //If the color bar is to big for the window we try to scale it down.
                    if (colorBarBitmap.Height >= screenWidth && document.Views[1].Visible)
                    {
                        double scale = screenWidth * 4d / 5d / colorBarBitmap.Height;
                        using (Bitmap smallerColorBar = new Bitmap(colorBarBitmap, Convert.ToInt32(colorBarBitmap.Width * scale), Convert.ToInt32(colorBarBitmap.Height * scale)))
                        {
                            currentColorBarBitmap = ResourceHandler.ConverterForImageAndIPictureDisp.ConvertWithHandleCheck(smallerColorBar);
                        }
                    }
                    else
                    {
                        currentColorBarBitmap = ResourceHandler.ConverterForImageAndIPictureDisp.ConvertWithHandleCheck(colorBarBitmap);
                    }

                    // If conversion returns null, the image set stays empty but the node, point
                    // graphics and labels are still created.
                    if (currentColorBarBitmap != null)
                    {
                        try
                        {
                            // Iso-level bars pass a color as the image's transparent color;
                            // continuous bars pass Missing, so no transparent color is given.
                            if (isoLevels != null)
                            {
                                Color black = m_inventorApplication.TransientObjects.CreateColor(254, 253, 252, 1);
                                graphicsImageSet.Add(1, currentColorBarBitmap, black, -1, -1);
                            }
                            else
                            {
                                graphicsImageSet.Add(1, currentColorBarBitmap, System.Reflection.Missing.Value, -1, -1);
                            }
                        }
                        catch (Exception e)
                        {
                            LogHandler.LogException(e);
                        }

                    }

                    //Set the coordinates and place to plot the image and write the text.
                    Point2d barPosition = m_inventorApplication.TransientGeometry.CreatePoint2d(barWidth + (barDeltaX * this.m_numberOfColorBars), screenWidth / 2d);
                    RennetorModelDocument.Views[1].Camera.ViewToModelSpace(barPosition);

                    GraphicsCoordinateSet barPointCoordinateSet = graphicsImageDataSets.CreateCoordinateSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
                    GraphicsNode graphicsNode = colorBarGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);

                    PointGraphics pointGraphics = graphicsNode.AddPointGraphics();
                    pointGraphics.SetCustomImage(graphicsImageSet, 1);
                    // The point lies at m_overlayAnchor in model space, and SetViewSpaceAnchor
                    // pins it to a pixel position from the top-left corner so it does not move
                    // with the camera.
                    barPointCoordinateSet.Add(1, m_overlayAnchor);
                    pointGraphics.CoordinateSet = barPointCoordinateSet;
                    pointGraphics.BurnThrough = true;

                    pointGraphics.SetViewSpaceAnchor(m_overlayAnchor, barPosition, ViewLayoutEnum.kTopLeftViewCorner);

                    double colorBarTickMinValue = dataRange[1];
                    double colorBarTickMaxValue = dataRange[0];

                    Point2d maxTickPos = m_inventorApplication.TransientGeometry.CreatePoint2d(barWidth + (barDeltaX * this.m_numberOfColorBars) - 10, (screenWidth / 2d) - barHeight);
                    // G5 in invariant culture gives at most five significant digits and a period
                    // as separator, e.g. 1234567 prints as 1.2346E+06.
                    TextGraphics maxTick = AddTextGraphics(colorBarTickMinValue.ToString("G5", CultureInfo.InvariantCulture), m_overlayAnchor, graphicsNode, false, KnownColor.Black);
                    maxTick.HorizontalAlignment = HorizontalTextAlignmentEnum.kAlignTextLeft;
                    maxTick.VerticalAlignment = VerticalTextAlignmentEnum.kAlignTextUpper;
                    maxTick.SetViewSpaceAnchor(m_overlayAnchor, maxTickPos, ViewLayoutEnum.kTopLeftViewCorner);
                    maxTick.SetTransformBehavior(m_overlayAnchor, DisplayTransformBehaviorEnum.kFrontFacingAndPixelScaling, 1);

                    Point2d minTickPos = m_inventorApplication.TransientGeometry.CreatePoint2d(barWidth + (barDeltaX * this.m_numberOfColorBars) - 10, (screenWidth / 2d) + barHeight);
                    TextGraphics minTick = AddTextGraphics(colorBarTickMaxValue.ToString("G5", CultureInfo.InvariantCulture), m_overlayAnchor, graphicsNode, false, KnownColor.Black);
                    minTick.HorizontalAlignment = HorizontalTextAlignmentEnum.kAlignTextLeft;
                    minTick.VerticalAlignment = VerticalTextAlignmentEnum.kAlignTextUpper;
                    minTick.SetViewSpaceAnchor(m_overlayAnchor, minTickPos, ViewLayoutEnum.kTopLeftViewCorner);
                    minTick.SetTransformBehavior(m_overlayAnchor, DisplayTransformBehaviorEnum.kFrontFacingAndPixelScaling, 1);

                    //Write multiplier string only if necessary
                    if (Eformat > 3 || Eformat < -2)
                    {
                        for (int i = 0; i < n; i++)
                        {
                            ticks[i] = ticks[i] / Math.Pow(10, Eformat);
                        }
                        string EformatMultiple = Eformat > 0 ? "+" : "-";
                        string EformatPadding = Math.Abs(Eformat) < 10 ? "0" : "";
                        TextGraphics multiplierTick = AddTextGraphics("E" + EformatMultiple + EformatPadding + Math.Abs(Eformat), m_overlayAnchor, graphicsNode, false, KnownColor.Black);
                        Point2d multiplierTickPos = m_inventorApplication.TransientGeometry.CreatePoint2d(barWidth + (barDeltaX * this.m_numberOfColorBars) - textMargin - 10, screenWidth / 2d - (colorBarBitmap.Height / 2) - 12);
                        multiplierTick.HorizontalAlignment = HorizontalTextAlignmentEnum.kAlignTextLeft;
                        multiplierTick.VerticalAlignment = VerticalTextAlignmentEnum.kAlignTextUpper;
                        multiplierTick.SetViewSpaceAnchor(m_overlayAnchor, multiplierTickPos, ViewLayoutEnum.kTopLeftViewCorner);
                        multiplierTick.SetTransformBehavior(m_overlayAnchor, DisplayTransformBehaviorEnum.kFrontFacingAndPixelScaling, 1);
                    }

                    //Write the color legend ticks
                    TextGraphics[] tickTexts = new TextGraphics[n];
                    // Tick labels start at the bitmap's top edge, offset by each m_tickLocations
                    // entry, which needs at least n entries; ticks are read from the end, so the
                    // first location gets the largest value. Each label gets its own copy of the
                    // point.
                    Point2d lastTickPos = m_inventorApplication.TransientGeometry.CreatePoint2d(barWidth + (barDeltaX * this.m_numberOfColorBars) - textMargin, (screenWidth / 2d) - (colorBarBitmap.Height / 2));
                    for (int i = 0; i < n; i++)
                    {
                        Point2d currentTickPos = lastTickPos.Copy();
                        currentTickPos.Y += colorTable.m_tickLocations[i];
                        tickTexts[i] = AddTextGraphics(ticks[n - 1 - i].ToString("G5", CultureInfo.InvariantCulture), m_overlayAnchor, graphicsNode, false, KnownColor.Black);
                        tickTexts[i].HorizontalAlignment = HorizontalTextAlignmentEnum.kAlignTextCenter;
                        tickTexts[i].VerticalAlignment = VerticalTextAlignmentEnum.kAlignTextUpper;
                        tickTexts[i].SetViewSpaceAnchor(m_overlayAnchor, currentTickPos.Copy(), ViewLayoutEnum.kTopLeftViewCorner);
                        tickTexts[i].SetTransformBehavior(m_overlayAnchor, DisplayTransformBehaviorEnum.kFrontFacingAndPixelScaling, 1);
                    }

                    m_numberOfColorBars++;
                }

            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
            }

        }

        ///<summary> 
        /// Adds the bitmap as point graphics at the given model coordinates.
        /// </summary>
        private PointGraphics AddImagePointGraphics(Bitmap bitmap, int x, int y, int z, byte[] transparentColor = null)
        {
            // Stays null when an exception occurs before the point graphics exist; a later failure
            // returns graphics that may lack their image or coordinates.
            PointGraphics pointGraphics = null;
            try
            {
                Inventor.Point pos = m_inventorApplication.TransientGeometry.CreatePoint(x, y, z);

                GraphicsDataSets graphicsImageDataSets = m_graphicsDataSets[m_currentRenderMode];
                ClientGraphics g = m_clientGraphics[m_currentRenderMode];
                GraphicsImageSet graphicsImageSet = graphicsImageDataSets.CreateImageSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
                
                stdole.IPictureDisp currentImage = ResourceHandler.ConverterForImageAndIPictureDisp.ConvertWithHandleCheck(bitmap);

                int colorDepth = graphicsImageSet.Count;
                // A null transparentColor passes Missing, so none is given; otherwise the byte
                // array is passed to Add as the transparent color.
                if (transparentColor == null)
                {
                    graphicsImageSet.Add(1, currentImage, System.Reflection.Missing.Value, -1, -1);
                }
                else
                {
                    graphicsImageSet.Add(1, currentImage, transparentColor, -1, -1);
                }

                GraphicsCoordinateSet pointCoordinateSet = graphicsImageDataSets.CreateCoordinateSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
                GraphicsNode graphicsNode = g.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);

                pointGraphics = graphicsNode.AddPointGraphics();
                pointGraphics.SetCustomImage(graphicsImageSet, 1);

                pointCoordinateSet.Add(1, pos);
                pointGraphics.CoordinateSet = pointCoordinateSet;
                pointGraphics.BurnThrough = true;
            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
            }

            return pointGraphics;
        }

        /// <summary>
        /// Records the color table and intervals on every result entry for plotId that has Color or
        /// IsoLevel data. A name starting with _uniform_ instead carries an integer color:
        /// _uniform_255 parses to 255 and goes to SetColor, ignoring intervals; non-integer text
        /// after the prefix makes int.Parse throw, which is logged.
        /// </summary>
        private void StoreColorDataInPlotDataSet(string plotId, string colorTableName, double[,] intervals, bool isContinuos=true)
        {
            try
            {
                if (colorTableName.StartsWith("_uniform_"))
                {
                    SetColor(int.Parse(colorTableName.Replace("_uniform_","")));
                    return;
                }
                // Entries without a data dictionary are skipped and keep their previous color
                // settings.
                var subset = from pdset in m_lastResults where pdset.PlotFeatureId.Equals(plotId) && pdset.PlotData.Data!=null && (pdset.PlotData.Data.ContainsKey("Color") || pdset.PlotData.Data.ContainsKey("IsoLevel")) select pdset;
                foreach (var pdSet in subset)
                {
                    pdSet.ColorTableName = colorTableName;
                    pdSet.ColorIntervals = intervals;
                    pdSet.isContinuos = isContinuos;
                }
            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
            }
        }

        /// <summary>
        /// Acts on the plot of the last entry in m_lastResults, not on a passed id; entries that
        /// already have a color keep it, so the first uniform color for a plot wins. An empty
        /// m_lastResults makes Last throw, which the caller's catch logs.
        /// </summary>
        private void SetColor(int color)
        {
            var plotId = m_lastResults.Last().PlotFeatureId;
            var subset = from pdset in m_lastResults where pdset.PlotFeatureId.Equals(plotId) select pdset;
            foreach (var pdSet in subset)
            {
                if (!pdSet.isColorSet)
                {
                    pdSet.isColorSet = true;
                    pdSet.UniformColor = color;
                }
            }

        }
        /// <summary>
        /// Builds one indexed triangle graphic from the set's TrianglePlotData and ignores other
        /// plot data types. Passed clientGraphics and graphicsDataSets replace the current render
        /// mode's. Coloring, in order: the color table when given, then the set's uniform color,
        /// then per-vertex RGB data for non-selectable geometry, else no color set.
        /// </summary>
        internal void PlotTriangleData(PlotDataSet plotDataSet, ColorTable colorTable, Document document, ClientGraphics clientGraphics = null, GraphicsDataSets graphicsDataSets = null)
        {
            try
            {
                TrianglePlotData plotData = plotDataSet.PlotData as TrianglePlotData;
                if (plotData == null) return;
                // A selectable data set forces the plot data to selectable; a non-selectable set
                // leaves the plot data's own flag.
                if (plotDataSet.Selectable)
                {
                    plotData.Selectable = plotDataSet.Selectable;
                }
                bool isNotSelectable = false;
                // isNotSelectable ends up equal to plotData.Selectable and only gates the RGB
                // branch below.
                if (plotData.Selectable) isNotSelectable = true;
                

                if (clientGraphics == null) clientGraphics = m_clientGraphics[m_currentRenderMode];

                if (graphicsDataSets == null) graphicsDataSets = m_graphicsDataSets[m_currentRenderMode];

                GraphicsCoordinateSet coordinateSet = null;
                GraphicsNode graphicsNode = null;

                // Color wins over IsoLevel when both exist; with neither, the key stays Color.
                string colorKey = "Color";
                if (plotDataSet.PlotData.Data.ContainsKey("Color")) colorKey = "Color";
                else if (plotDataSet.PlotData.Data.ContainsKey("IsoLevel")) colorKey = "IsoLevel";

                //Filter the values from NaN values
                if (plotDataSet.PlotData.Data.ContainsKey(colorKey) && plotDataSet.PlotData.Data[colorKey].Exists(Double.IsNaN))
                {
                    plotData.FilterElementsFromNaN(colorKey);
                }

                coordinateSet = graphicsDataSets.CreateCoordinateSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
                double[] coordinates = plotData.Coordinates.ToArray();
                // Coordinates go in as flat x, y, z triples; element indices are 1-based, which is
                // why the catch logs a note when any index is 0.
                coordinateSet.PutCoordinates(ref coordinates);

                GraphicsIndexSet indexSet = graphicsDataSets.CreateIndexSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
                int[] elements = plotData.Elements.ToArray();
                indexSet.PutIndices(ref elements);

                NormalsSet normalSet = null;

                if (plotData.Normals != null)
                {
                    GraphicsNormalSet normalPoints = null;
                    GraphicsIndexSet normalIndices = null;

                    normalPoints = graphicsDataSets.CreateNormalSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
                    double[] normals = plotData.Normals.ToArray();
                    normalPoints.PutNormals(ref normals);

                    // Per-vertex normals use their own index list when given, otherwise the
                    // triangle indices; any other binding gets a one-entry index set pointing at
                    // the first normal.
                    if (plotData.NormalsBinding == NormalBindingEnum.kPerVertexNormalBinding)
                    {
                        if (plotData.NormalIndicies != null)
                        {
                            normalIndices = graphicsDataSets.CreateIndexSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
                            int[] normalIndexValues = plotData.NormalIndicies.ToArray();
                            normalIndices.PutIndices(ref normalIndexValues);
                        }
                        else normalIndices = indexSet;
                    }
                    else
                    {
                        normalIndices = graphicsDataSets.CreateIndexSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
                        int[] singleIndex = new[] { 1 };
                        normalIndices.PutIndices(ref singleIndex);
                    }


                    normalSet = new NormalsSet(normalPoints, normalIndices, plotData.NormalsBinding);
                }

                graphicsNode = clientGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);

                graphicsNode.Selectable = plotData.Selectable;

                if (plotData.DisplayName != null) graphicsNode.DisplayName = plotData.DisplayName;
                // Labeled selectable geometry is registered under its label with the new node's id
                // for the selection handler.
                if (plotData.RennetorLabel != null && plotData.Selectable) m_selectionHandler.CurrentSelectableEntities[plotData.RennetorLabel] = graphicsNode.Id;

                TriangleGraphics triangleGraphics;

                if (colorTable != null)
                {
                    GraphicsColorSet colorSet = graphicsDataSets.CreateColorSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
                    colorTable.ReverseColorTable(plotDataSet.isReverseColorTable);
                    colorTable.SymmetricColorTable(plotDataSet.isSymmetricColorTable);
                    // Without a ColorRange the color set is created but left empty and still
                    // passed to DrawIndexedTriangles.
                    if (plotDataSet.ColorRange != null)
                    {
                        byte[] colors = colorTable.GetColors(plotData.Data[colorKey].ToArray(), plotDataSet.ColorRange);
                        colorSet.PutColors(ref colors);
                    }

                    triangleGraphics = DrawIndexedTriangles(graphicsNode, coordinateSet, indexSet, normalSet, colorSet);
                }
                else
                {
                    GraphicsColorSet colorSet = null;
                    if (plotDataSet.UniformColor != null)
                    {
                        // The stored int is read as ARGB and alpha is dropped: 255 (0x000000FF)
                        // gives R 0, G 0, B 255, one color for the whole mesh.
                        System.Drawing.Color color = System.Drawing.Color.FromArgb(plotDataSet.UniformColor.Value);
                        var byteColor = new[] { color.R, color.G, color.B };
                        colorSet = graphicsDataSets.CreateColorSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);

                        colorSet.PutColors(ref byteColor);
                    }
                    else if (plotData.Data.ContainsKey("RGB") && !isNotSelectable) //Selection geometry shouldn't have specified RGB colors
                    {
                        System.Collections.Generic.List<double> test = plotData.Data["RGB"];
                        if (test.Count > 0 )
                        {
                            colorSet = graphicsDataSets.CreateColorSet(ClientGraphicsHandler.GetFreeGraphicsDataSetId);
                            // Convert.ToByte rounds each value and throws outside 0 to 255; the
                            // outer catch logs that and the triangles are not drawn.
                            byte[] rgbColors = System.Array.ConvertAll(plotData.Data["RGB"].ToArray(), Convert.ToByte);
                            colorSet.PutColors(ref rgbColors);
                        }
                        
                    }

                    if (colorSet != null)
                    {
                        triangleGraphics = DrawIndexedTriangles(graphicsNode, coordinateSet, indexSet, normalSet, colorSet);
                    }
                    else
                    {
                        triangleGraphics = DrawIndexedTriangles(graphicsNode, coordinateSet, indexSet, normalSet);
                    }

                }

                if (triangleGraphics != null)
                {
                    // Selection geometry draws above results with depth priority 15 and the
                    // transparent selection style; only result geometry is stored on the data set
                    // as its created graphics object.
                    if (plotData.Selectable)
                    {
                        triangleGraphics.DepthPriority = 15; //This should be higher than the normal result priority
                        try
                        {
                            graphicsNode.RenderStyle = GetRenderStyle(RennetorRenderStyles.GeometrySelections);
                        }
                        catch (Exception e)
                        {
                            LogHandler.LogException(e);
                        }
                    }
                    else
                    {
                        triangleGraphics.DepthPriority = m_resultPriority;
                        plotDataSet.CreatedGraphicsObject = triangleGraphics;

                    }

                }

            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
                if (plotDataSet.PlotData != null)
                {
                    var data = plotDataSet.PlotData as TrianglePlotData;
                    if (data != null && data.Elements.Contains(0)) LogHandler.Log("Elements index contains a zero value.");
                }
            }
        }

        /// <summary>
        /// Returns the named style from the active document, creating it on first use as a copy of
        /// Default with opacity 0.1. Any other enum value throws, and that or any lookup failure is
        /// logged and yields null.
        /// </summary>
        internal RenderStyle GetRenderStyle(RennetorRenderStyles rennetorRenderStyles)
        {
            RenderStyle renderStyle = null;
            try
            {
                switch (rennetorRenderStyles)
                {
                    case RennetorRenderStyles.GeometrySelections:
                        try
                        {
                            renderStyle = ((Document)m_inventorApplication.ActiveDocument).RenderStyles["TransparentRENNETORSelections"];
                        }
                        catch
                        {
                            renderStyle = ((Document)m_inventorApplication.ActiveDocument).RenderStyles["Default"].Copy("TransparentRENNETORSelections");
                            renderStyle.Opacity = 0.1;
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException("rennetorRenderStyles");
                }
            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
            }

            return renderStyle;

        }

    }
}
