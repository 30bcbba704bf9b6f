/*
 * Adjusts display settings of the most recently delivered plot and feeds new plot results into the
 * list those settings act on. FillPlotCalled appends incoming data sets to m_lastResults, queues
 * each new feature id in m_plotQueue and starts a results render. The setters then act on the
 * feature added last. Each setter takes the feature id of the last entry in m_lastResults, selects
 * every data set with that id, and writes a flag, range, scale or uniform color onto them; some
 * also filter by representation first. SetDataRange also deletes out-of-range elements or points
 * from the plot data in place. The class also clears color tables on disposal and handles
 * activation of geometry selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Inventor;

using System.Windows.Forms;

using Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling;

namespace Rennetor.InventorOneWindowAddIn.Graphics
{
    internal partial class GraphicsHandler : IDisposable
    {
        #region Private color table methods

        /// <summary>
        /// Sets the reversal flag on every data set of the latest plot feature; the plot routines
        /// pass it to ColorTable.ReverseColorTable when coloring. m_lastResults must not be empty,
        /// because Last() throws InvalidOperationException on an empty sequence, and the same
        /// precondition holds for every setter below.
        /// </summary>
        private void SetReverseColorTable(bool reverse)
        {
            var plotId = m_lastResults.Last().PlotFeatureId;

            var plotDataSets = m_lastResults.Where(pdset => pdset.PlotFeatureId.Equals(plotId));

            foreach (var plotDataSet in plotDataSets)
                plotDataSet.isReverseColorTable = reverse;

        }

        /// <summary>
        /// Same selection as SetReverseColorTable, storing the flag that the plot routines hand to
        /// ColorTable.SymmetricColorTable.
        /// </summary>
        private void SetSymmetrizeColorTable(bool symmetric)
        {
            var plotId = m_lastResults.Last().PlotFeatureId;

            var plotDataSets = m_lastResults.Where(pdset => pdset.PlotFeatureId.Equals(plotId));

            foreach (var plotDataSet in plotDataSets)
                plotDataSet.isSymmetricColorTable = symmetric;
        }

        private void SetShowLegend(bool showLegend)
        {
            // get the last plot called, that is, the last in the list
            var lastPlot = m_lastResults.Last();

            // For a mesh plot, every data set of the feature is first switched off and the
            // requested value then lands on a single set: the last triangle data set found, or the
            // original last entry if the feature has no triangle data. For other plots only the
            // last entry is changed and the other sets keep their flags.
            if (lastPlot.MeshPlot)
            {
                var plotDataSets = m_lastResults.Where(pdset => pdset.PlotFeatureId.Equals(lastPlot.PlotFeatureId));

                foreach (var plotDataSet in plotDataSets)
                {
                    plotDataSet.ShowLegend = false;
                    if (plotDataSet.Representation == PlotDataSet.Representations.TriangleData)
                        lastPlot = plotDataSet;
                }

            }

            lastPlot.ShowLegend = showLegend;
        }

        #endregion

        #region Private mesh plot methods
        /// <summary>
        /// Hides or shows the filled surface by toggling SkipPlot on triangle data sets only; line
        /// and other sets of the same feature keep their current SkipPlot.
        /// </summary>
        private void SetShowMeshFaces(bool showMeshFaces)
        {
            var plotId = m_lastResults.Last().PlotFeatureId;

            var plotDataSets = m_lastResults.Where(pdset => pdset.PlotFeatureId.Equals(plotId));
                            
            foreach (var plotDataSet in plotDataSets)
            {
                if (plotDataSet.Representation == PlotDataSet.Representations.TriangleData)
                    plotDataSet.SkipPlot = !showMeshFaces;
            }

        }

        /// <summary>
        /// Counterpart of SetShowMeshFaces that toggles SkipPlot only on the feature's Lines data
        /// sets.
        /// </summary>
        private void ShowMeshWireFrame(bool showWireFrame)
        {
            var currentPlot = m_lastResults.Last();

            var plotId = currentPlot.PlotFeatureId;

            var plotDataSets = m_lastResults.Where(pdset => pdset.PlotFeatureId.Equals(plotId));

            foreach (var plotDataSet in plotDataSets)
            {
                if (plotDataSet.Representation == PlotDataSet.Representations.Lines)
                    plotDataSet.SkipPlot = !showWireFrame;
            }
        }

        /// <summary>
        /// Switches the values used for mesh coloring to column number source, a 0-based position
        /// in the data dictionary's enumeration order. Only triangle sets that already have a
        /// "Color" entry and more than source entries are changed, and nothing happens when the
        /// entry at that position is "Color" itself. Example: source 1 on a set whose second key is
        /// not "Color" makes "Color" refer to the values of DataTypes[1].
        /// </summary>
        private void SetMeshColorSource(int source)
        {
            var plotId = m_lastResults.Last().PlotFeatureId;

            var plotDataSets = m_lastResults.Where(pdset => pdset.PlotFeatureId.Equals(plotId));

            foreach (var plotDataSet in plotDataSets)
            {
                if (plotDataSet.Representation == PlotDataSet.Representations.TriangleData && plotDataSet.PlotData.Data.Count > source && plotDataSet.PlotData.Data.ContainsKey("Color"))
                {
                    if (plotDataSet.PlotData.Data.ElementAt(source).Key != "Color")
                    {
                        plotDataSet.PlotData.Data["Color"] = plotDataSet.PlotData.Data[plotDataSet.DataTypes[source]];
                        // ColorRange is reset to the minimum and maximum of the new values, so a
                        // color range chosen earlier is discarded.
                        plotDataSet.ColorRange = new double[] { plotDataSet.PlotData.Data["Color"].Min(), plotDataSet.PlotData.Data["Color"].Max() };
                    }
                }
            }
        }

        /// <summary>
        /// Gives the feature's Lines data sets one uniform color, an ARGB integer that the line
        /// plotting turns into RGB bytes via Color.FromArgb. The per-vertex "Color" values are
        /// removed and the color table name is cleared, so data-driven coloring is dropped for
        /// these sets.
        /// </summary>
        private void SetWireFrameColor(int color)
        {
            var plotId = m_lastResults.Last().PlotFeatureId;

            var plotDataSets = m_lastResults.Where(pdset => pdset.PlotFeatureId.Equals(plotId));

            // When the feature has only one data set nothing changes, even if that set is a Lines
            // set.
            if (plotDataSets.Count() == 1)
                return;

            foreach (var plotDataSet in plotDataSets)
            {
                if (plotDataSet.Representation == PlotDataSet.Representations.Lines)
                {
                    plotDataSet.isColorSet = true;
                    plotDataSet.UniformColor = color;
                    plotDataSet.PlotData.Data.Remove("Color");
                    plotDataSet.ColorTableName = "";
                }
            }
        }

        #endregion

        #region Private generic methods

        /// <summary>
        /// Stores the range on every data set of the latest feature. When automatic data range is
        /// off, it also removes geometry whose "Color" values fall outside [dataRange[0],
        /// dataRange[1]]. The bounds are inclusive, since only strictly smaller or larger values
        /// count as outside. The removal edits PlotData in place, and this method does not restore
        /// entries dropped by an earlier, narrower range.
        /// </summary>
        private void SetDataRange(double[] dataRange)
        {
            var plotId = m_lastResults.Last().PlotFeatureId;

            var plotDataSets = m_lastResults.Where(pdset => pdset.PlotFeatureId.Equals(plotId));

            foreach (var plotDataSet in plotDataSets)
            {
                plotDataSet.DataRange = dataRange;

                if (!plotDataSet.AutomaticDataRange)
                {
                    var drIterator = 1;
                    var indexList = new List<int>();

                    var dims = 0;
                    switch (plotDataSet.Representation)
                    {
                        case (PlotDataSet.Representations.TriangleData):
                            dims = 3;
                            break;
                        case (PlotDataSet.Representations.Scalars):
                            dims = 1;
                            break;
                        case (PlotDataSet.Representations.Vectors):
                            dims = 1;
                            break;
                        case (PlotDataSet.Representations.Lines):
                            dims = 2;
                            break;
                        case (PlotDataSet.Representations.Points):
                            dims = 1;
                            break;
                    }

                    switch (dims)
                    {
                        case (3):
                            // Triangle vertex indices in Elements are 1-based, so the counter
                            // starts at 1 and the n-th Color value maps to vertex n. This case
                            // expects the set to hold a "Color" entry.
                            foreach (var colora in plotDataSet.PlotData.Data["Color"])
                            {
                                var color = colora;
                                if (color > dataRange[1] || color < dataRange[0])
                                {
                                    indexList.Add(drIterator);
                                }
                                drIterator++;
                            }

                            if (indexList.Count > 0)
                            {
                                indexList.Reverse();
                                var deleteFrom = new List<bool>() { false, false, false };

                                // Triangles are visited from the end, so RemoveRange never shifts
                                // a triangle that has not been visited yet. A triangle is dropped
                                // only when all three of its vertices are out of range;
                                // coordinates and data values stay, only the index triple goes.
                                // Example: Color [2, 9, 11, 12] with range [0, 10] marks vertices
                                // 3 and 4, so triangle (2, 3, 4) stays because vertex 2 holds 9.
                                for (var i = plotDataSet.PlotData.Elements.Count - 3; i >= 0; i -= 3)
                                {
                                    var curElement = plotDataSet.PlotData.Elements.GetRange(i, 3);
                                    if (indexList.Contains(curElement[0]))
                                        deleteFrom[0] = true;
                                    else
                                        deleteFrom[0] = false;
                                    if (indexList.Contains(curElement[1]))
                                        deleteFrom[1] = true;
                                    else
                                        deleteFrom[1] = false;
                                    if (indexList.Contains(curElement[2]))
                                        deleteFrom[2] = true;
                                    else
                                        deleteFrom[2] = false;

                                    if (deleteFrom[0] || deleteFrom[1] || deleteFrom[2])
                                    {
                                        if (deleteFrom[0] && deleteFrom[1] && deleteFrom[2])
                                        {
                                            plotDataSet.PlotData.Elements.RemoveRange(i, 3);
                                        }
                                    }
                                }
                            }
                            break;
                        case (2):
                            // Lines without per-vertex colors are left unfiltered.
                            if (!plotDataSet.PlotData.Data.ContainsKey("Color"))
                                break;
                            foreach (var colora in plotDataSet.PlotData.Data["Color"])
                            {
                                var color = colora;
                                if (color > dataRange[1] || color < dataRange[0])
                                {
                                    indexList.Add(drIterator);
                                }
                                drIterator++;
                            }

                            if (indexList.Count > 0)
                            {
                                indexList.Reverse();

                                // re-indexed lines have 6 indices per element

                                if (plotDataSet.ReIndexedTriangles)
                                {
                                    var deleteFrom = new List<bool>() { false, false, false };

                                    // Re-indexed elements are tested at positions 0, 1 and 3 only,
                                    // and a single out-of-range index is enough to drop all six
                                    // entries.
                                    for (var i = plotDataSet.PlotData.Elements.Count - 6; i >= 0; i -= 6)
                                    {
                                        var curElement = plotDataSet.PlotData.Elements.GetRange(i, 6);
                                        if (indexList.Contains(curElement[0]))
                                            deleteFrom[0] = true;
                                        else
                                            deleteFrom[0] = false;
                                        if (indexList.Contains(curElement[1]))
                                            deleteFrom[1] = true;
                                        else
                                            deleteFrom[1] = false;
                                        if (indexList.Contains(curElement[3]))
                                            deleteFrom[2] = true;
                                        else
                                            deleteFrom[2] = false;

                                        if (deleteFrom[0] || deleteFrom[1] || deleteFrom[2])
                                        {
                                            if (deleteFrom[0] || deleteFrom[1] || deleteFrom[2])
                                            {
                                                plotDataSet.PlotData.Elements.RemoveRange(i, 6);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // regular lines have 2 indices per element

                                    var deleteFrom = new List<bool>() { false, false};

                                    // A regular segment is dropped when either endpoint is out of
                                    // range, unlike triangles, which need all three. The backward
                                    // traversal keeps the positions not yet visited stable.
                                    for (var i = plotDataSet.PlotData.Elements.Count - 2; i >= 0; i -= 2)
                                    {
                                        var curElement = plotDataSet.PlotData.Elements.GetRange(i, 2);
                                        if (indexList.Contains(curElement[0]))
                                            deleteFrom[0] = true;
                                        else
                                            deleteFrom[0] = false;
                                        if (indexList.Contains(curElement[1]))
                                            deleteFrom[1] = true;
                                        else
                                            deleteFrom[1] = false;
                                        if (deleteFrom[0] || deleteFrom[1])
                                        {
                                            if (deleteFrom[0] || deleteFrom[1])
                                            {
                                                plotDataSet.PlotData.Elements.RemoveRange(i, 2);
                                            }
                                        }
                                    }
	                                
                                }
                            }
                            break;
                        case (1):
                            // Point-like sets store one value per point at 0-based positions, so
                            // the counter restarts at 0 here.
                            drIterator = 0;
                            foreach (var colora in plotDataSet.PlotData.Data["Color"])
                            {
                                var color = colora;
                                if (color > dataRange[1] || color < dataRange[0])
                                {
                                    indexList.Add(drIterator);
                                }
                                drIterator++;
                            }

                            // Descending order is required: removing the highest position first
                            // keeps the lower positions still to be removed valid. Example: Color
                            // [5, 12, 3] with range [4, 10] yields positions 1 and 2, reversed to
                            // [2, 1], so coordinates 6..8 go before 3..5.
                            indexList.Reverse();

                            foreach (var ind in indexList)
                            {
                                plotDataSet.PlotData.Coordinates.RemoveRange(ind * 3, 3);
                            }

                            // Every data column, "Color" included, loses the same positions, so
                            // all lists stay aligned with the coordinates.
                            foreach (var kvp in plotDataSet.PlotData.Data)
                            {
                                foreach (var ind in indexList)
                                {
                                    kvp.Value.RemoveAt(ind);
                                }
                            }
                            break;
                    }
                }
            }


        }

        private void SetColorRange(double[] colorRange)
        {
            var plotId = m_lastResults.Last().PlotFeatureId;

            var plotDataSets = m_lastResults.Where(pdset => pdset.PlotFeatureId.Equals(plotId));

            foreach (var plotDataSet in plotDataSets)
            {
                // All data sets of the feature receive the same array instance, so later changes
                // to its elements affect each of them.
                plotDataSet.ColorRange = colorRange;
            }


        }

        private void SetIsoLevels(double[] isoLevels)
        {
            var plotId = m_lastResults.Last().PlotFeatureId;

            var plotDataSets = m_lastResults.Where(pdset => pdset.PlotFeatureId.Equals(plotId));

            foreach (var plotDataSet in plotDataSets)
            {
                // Shares one array among the feature's data sets, as SetColorRange does.
                plotDataSet.IsoLevels = isoLevels;
            }
        }

        /// <summary>
        /// Only the strings "color" and "data" have an effect, and they only switch automatic mode
        /// on. This method never switches it off, and any other string leaves the sets unchanged.
        /// </summary>
        private void EnableAutomaticRange(string type)
        {
            var plotId = m_lastResults.Last().PlotFeatureId;

            var plotDataSets = m_lastResults.Where(pdset => pdset.PlotFeatureId.Equals(plotId));

            foreach (var plotDataSet in plotDataSets)
            {
                if(type == "color")
                    plotDataSet.AutomaticColorRange = true;
                if(type == "data")
                    plotDataSet.AutomaticDataRange = true;
            }
        }

        #endregion

        #region Private scalar plot methods

        /// <summary>
        /// The scale multiplies tube and ribbon radii when their geometry is built in PlotTubeData
        /// and PlotRibbonData.
        /// </summary>
        private void SetAutomaticScale(double scale)
        {
            var plotId = m_lastResults.Last().PlotFeatureId;

            var plotDataSets = m_lastResults.Where(pdset => pdset.PlotFeatureId.Equals(plotId));
            
            foreach (var plotDataSet in plotDataSets)
            {
                plotDataSet.AutomaticScale = scale;
            }

        }

        private void SetCometTailScale(double scale)
        {
            var plotId = m_lastResults.Last().PlotFeatureId;

            // Only Scalars sets are touched. Their PlotData is cast to ScalarPlotData, which
            // throws InvalidCastException if such a set carries another data type.
            var plotDataSets = m_lastResults.Where(pdset => pdset.PlotFeatureId.Equals(plotId) && pdset.Representation == PlotDataSet.Representations.Scalars);

            foreach (var plotDataSet in plotDataSets)
            {
                ((ScalarPlotData)plotDataSet.PlotData).CometTailScale = scale;
            }

        }

        #endregion

        #region Private vector plot methods

        /// <summary>
        /// Vector-only setter; the next two setters follow the same pattern, filtering on Vectors
        /// and casting PlotData to VectorPlotData.
        /// </summary>
        private void SetArrowBase(string arrowbase)
        {
            var plotId = m_lastResults.Last().PlotFeatureId;
            var plotDataSets = m_lastResults.Where(pdset => pdset.PlotFeatureId.Equals(plotId) && pdset.Representation == PlotDataSet.Representations.Vectors);

            foreach (var plotDataSet in plotDataSets)
            {
                ((VectorPlotData)plotDataSet.PlotData).ArrowBase = arrowbase;
            }
        }

        private void SetArrowScalingType(string scalingType)
        {

            var plotId = m_lastResults.Last().PlotFeatureId;

            var plotDataSets = m_lastResults.Where(pdset => pdset.PlotFeatureId.Equals(plotId) && pdset.Representation == PlotDataSet.Representations.Vectors);

            foreach (var plotDataSet in plotDataSets)
            {
                ((VectorPlotData)plotDataSet.PlotData).ArrowScalingType = scalingType;
            }
        }

        private void SetArrowLogRange(double range)
        {
            var plotId = m_lastResults.Last().PlotFeatureId;

            var plotDataSets = m_lastResults.Where(pdset => pdset.PlotFeatureId.Equals(plotId) && pdset.Representation == PlotDataSet.Representations.Vectors);

            foreach (var plotDataSet in plotDataSets)
            {
                ((VectorPlotData)plotDataSet.PlotData).ArrowLogRange = range;
            }
        }

        #endregion

        #region Plot data handling delegate wrapper

        /// <summary>
        /// Appends the batch to m_lastResults, which makes its feature the target of the setters
        /// above, queues each feature id, and renders in results mode. Exceptions are logged rather
        /// than propagated, so if rendering fails the sets already appended remain in
        /// m_lastResults.
        /// </summary>
        private void FillPlotCalled(List<PlotDataSet> plotDataSets)
        {
            try
            {
                m_lastResults.AddRange(plotDataSets);

                foreach (var plotDataSet in plotDataSets)
                {
                    // The Contains check keeps duplicate ids out of m_plotQueue when a batch holds
                    // several sets of one feature or the feature is already queued.
                    if (!m_plotQueue.Contains(plotDataSet.PlotFeatureId))
                        m_plotQueue.Add(plotDataSet.PlotFeatureId);
                }

                Plot(null, RenderMode.Results);

            }
            catch (Exception ex)
            {
                LogHandler.LogException(ex);
            }
        }

        #endregion

        #region IDisposable interface implementation
        public void Dispose()
        {
            try
            {
                // Exceptions from clearing the color tables are swallowed, so Dispose does not
                // throw from this call.
                ColorTablesHandler.ClearColorTables();
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Public fields

        internal GeomPlotData CurrentGeomPlotData { get; set; }
        public LiveLinkAutomationHandler LiveLinkAutomationHandler { get; set; }

        #endregion

        private bool m_selectionHandler_GeomSelectionActivated(InteractionGraphics interactionGraphics, List<SelectionFilterEnum> selectionFilterEnums)
        {
            // Draws selectable geometry entities into the given interaction graphics only when
            // both CurrentGeomPlotData and interactionGraphics are set. The result is scaled only
            // when one came back and the scale field is true. The method returns true whenever
            // drawing was attempted, even with no result, and false otherwise.
            if (CurrentGeomPlotData != null && interactionGraphics != null)
            {
                var result = PlotGeomSelectableEntitiesInteraction(CurrentGeomPlotData, interactionGraphics, selectionFilterEnums);

                if (result != null)
                    if (scale)
                        ScaleGraphics(result);

                return true;
            }
            return false;
        }
    }
}
