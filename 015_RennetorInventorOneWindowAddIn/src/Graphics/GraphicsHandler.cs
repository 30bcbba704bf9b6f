/*
 * Manages the add-in's client graphics in Inventor across four render modes (Geom, Mesh, Results,
 * Draw), with m_currentRenderMode choosing which mode's graphics plots, titles and scaling go
 * into. ResetGraphicsHandler must run before most other calls, because it creates the
 * ClientGraphicsHandler that nearly every method uses. RefreshClientGraphics then fills per-mode
 * caches that ScaleGraphics and PlotTitle read. Plot takes lists of PlotDataSet: it first merges
 * color ranges per feature, then dispatches each set by representation, scales new nodes and draws
 * a legend. ChangeVisibiltyOfGeometry hides model bodies for the analysis view and records them so
 * that only those bodies are shown again later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Text.RegularExpressions;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling;
using Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling;
using Rennetor.FendaTix.AddIn;
using Inventor;

namespace Rennetor.InventorOneWindowAddIn.Graphics
{
    /// <summary>
    ///     The class responsible for handling the graphics rendered in Inventor.
    /// </summary>
    internal partial class GraphicsHandler : IDisposable
    {
        /// <summary>
        /// Per-mode cache of ClientGraphics, overwritten by RefreshClientGraphics.
        /// Plot(PlotDataSet) and PlotTitle index it by m_currentRenderMode, so a refresh must have
        /// run before they do, or the lookup throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<RenderMode, ClientGraphics> m_clientGraphics =
            new Dictionary<RenderMode, ClientGraphics>();

        /// <summary>
        /// Per-mode cache of GraphicsDataSets, refreshed together with m_clientGraphics in the same
        /// loop.
        /// </summary>
        private readonly Dictionary<RenderMode, GraphicsDataSets> m_graphicsDataSets =
            new Dictionary<RenderMode, GraphicsDataSets>();

        /// <summary>
        /// Feature ids whose results need plotting again. RedrawActiveView in Results mode replots
        /// the matching m_lastResults entries and then empties this list.
        /// </summary>
        private readonly List<string> m_plotQueue = new List<string>();
        /// <summary>
        /// When true, Plot(PlotDataSet) runs ScaleGraphics on the current mode's graphics after
        /// every data set it draws.
        /// </summary>
        private bool scale = true;

        #region Private fields

        private readonly Application m_inventorApplication;
        private readonly string m_clientId;
        /// <summary>
        /// Chooses the target graphics for plotting, scaling and titles. Changed by UpdateGraphics
        /// and Plot(list, mode); starts as Draw.
        /// </summary>
        internal RenderMode m_currentRenderMode = RenderMode.Draw;
        private readonly CsResources m_csResources;
        private readonly SelectionHandler m_selectionHandler;
        /// <summary>
        /// Incremented once per data set in Plot(list) and reset to 0 by Clear(Results), so it
        /// counts the result sets plotted since the last clear.
        /// </summary>
        private int m_resultPriority;
        /// <summary>
        /// Matrix whose diagonal cells [1,1], [2,2] and [3,3] hold the scale factor. ScaleGraphics
        /// multiplies it into node transformations.
        /// </summary>
        Matrix scalingMatrix;
        /// <summary>
        /// Model-space origin used as the anchor of title text, which is then placed in view space
        /// by SetViewSpaceAnchor.
        /// </summary>
        Inventor.Point m_overlayAnchor;
        private int m_numberOfColorBars;
        /// <summary>
        /// Vertical offset in pixels for the next title line. It grows by 15 per line and is reset
        /// to 0 by ResetPlotTitle.
        /// </summary>
        private double m_titleOffset;
        /// <summary>
        /// Titles already drawn since the last reset. PlotTitle skips any title that appears here.
        /// </summary>
        List<string> m_currentTitles = new List<string>();
        private double scalingFactor;
        private stdole.IPictureDisp m_renderPointStyleImage;
        private CurrentEnvironment m_currentEnvironment = CurrentEnvironment.Analyze;
        /// <summary>
        /// Bodies this handler made invisible. Showing geometry restores exactly these bodies, then
        /// clears the set.
        /// </summary>
        private readonly HashSet<SurfaceBody> oneWindowHiddenBodies = new HashSet<SurfaceBody>();
        private readonly TemplateSurfacesHandler m_templateSurfacesHandler;

        /// <summary>
        /// Guards the OnActivateView subscription so repeated resets attach the handler only once.
        /// </summary>
        private bool m_isOnActivateViewHandlerAttached;

        #endregion Private fields

        #region Constructors

        /// <summary>
        /// Sets up the handler without a document. ClientGraphicsHandler stays null until
        /// ResetGraphicsHandler, so rendering calls must wait until then.
        /// </summary>
        public GraphicsHandler(Application inventorApplication,
            string clientId, CsResources csResources, SelectionHandler selectionHandler)
        {
            m_inventorApplication = inventorApplication;
            m_clientId = clientId;
            m_csResources = csResources;
            m_selectionHandler = selectionHandler;
            m_overlayAnchor = m_inventorApplication.TransientGeometry.CreatePoint(0, 0, 0);
            m_selectionHandler.GeomSelectionActivated += m_selectionHandler_GeomSelectionActivated;
            // Unit diagonal, so multiplying a node's transformation by this matrix leaves the node
            // unchanged until SetScaleFactor writes another factor.
            if (scalingMatrix == null)
            {
                scalingMatrix = m_inventorApplication.TransientGeometry.CreateMatrix();
                scalingMatrix.Cell[1, 1] = 1;
                scalingMatrix.Cell[2, 2] = 1;
                scalingMatrix.Cell[3, 3] = 1;
            }
            scalingFactor = 1;
            Origo = m_inventorApplication.TransientGeometry.CreatePoint(0, 0, 0);
            m_templateSurfacesHandler = new TemplateSurfacesHandler(m_inventorApplication);
            // Every RenderMode starts at DateTime.MinValue, the earliest possible value, so any
            // real timestamp compares as later.
            foreach (RenderMode renderMode in Enum.GetValues(typeof (RenderMode)))
            {
                LastPlotCreations[renderMode] = DateTime.MinValue;
            }
            AttachRenderEvents();
        }

        #endregion Constructors

        #region Properties

        public TargetModellingDocument RennetorModelDocument { get; set; }

        public ClientGraphicsHandler ClientGraphicsHandler { get; private set; }
        internal List<PlotDataSet> m_lastResults = new List<PlotDataSet>();
        internal InteractiveFeature m_interactiveFeature;
        private ReattachPostInteractionHandler br;

        /// <summary>
        /// Converts the point-style image to an IPictureDisp on the first read and returns the
        /// cached conversion on later reads.
        /// </summary>
        private stdole.IPictureDisp RenderPointStyleImage
        {
            get
            {
                Image image = ResourceHandler.GetRenderPointStyleImage();
                if (m_renderPointStyleImage == null)
                {
                    m_renderPointStyleImage = ResourceHandler.ConverterForImageAndIPictureDisp
                        .ConvertWithHandleCheck(image);
                }
                return m_renderPointStyleImage;
            }
        }
        private DirectoryInfo m_iconsDirectory;

        /// <summary>
        /// Set to true while ChangeVisibiltyOfGeometry changes body visibility, and reset in its
        /// finally block even if that work throws.
        /// </summary>
        public bool IsUpdatingGeometryVisibility { get; set; }

        public HashSet<SurfaceBody> OneWindowHiddenBodies
        {
            get { return oneWindowHiddenBodies; }
        }    

        /// <summary>
        /// Origin point created once in the constructor.
        /// </summary>
        public Inventor.Point Origo { get; private set; }
        #endregion Properties

        #region Public methods

        /// <summary>
        /// Points the handler at the given modelling document: its client graphics are handled by a
        /// new ClientGraphicsHandler, and view activations are followed from the first call on.
        /// </summary>
        internal void ResetGraphicsHandler(TargetModellingDocument targetModellingDocument)
        {
            RennetorModelDocument = targetModellingDocument;
            ClientGraphicsHandler = new ClientGraphicsHandler(targetModellingDocument, m_clientId);
            // The flag is never cleared here, so switching documents replaces
            // ClientGraphicsHandler but keeps a single event subscription.
            if (!m_isOnActivateViewHandlerAttached)
            {
                m_inventorApplication.ApplicationEvents.OnActivateView += ApplicationEventsOnActivateView;
                m_isOnActivateViewHandlerAttached = true;
            }
        }

        /// <summary>
        /// Always reports the event as handled. Only in Results mode does it ask the selection
        /// handler to reattach its post-mouse events, which the view activation may have detached.
        /// </summary>
        public void ApplicationEventsOnActivateView(View viewObj, EventTimingEnum beforeorafter,
            NameValueMap context, out HandlingCodeEnum handlingcode)
        {
            handlingcode = HandlingCodeEnum.kEventHandled;
            if (m_currentRenderMode != RenderMode.Results) return;
            if (m_selectionHandler != null)
                m_selectionHandler.ReattachPostMouseEvents();
            return;
        }

        /// <summary>
        /// Other hides all client graphics and restores hidden bodies. Analyze activates the
        /// document, hides bodies and reapplies the current mode's visibility. Both end with
        /// RedrawActiveView, and any other value throws.
        /// </summary>
        public void SetEnvironment(CurrentEnvironment currentEnvironment)
        {
            switch (currentEnvironment)
            {
                case CurrentEnvironment.Other:
                    m_currentEnvironment = CurrentEnvironment.Other;
                    ClientGraphicsHandler.HideAllGraphics();
                    ChangeVisibiltyOfGeometry(show: true);
                    break;
                case CurrentEnvironment.Analyze:
                    // With no document, the Analyze branch does nothing and m_currentEnvironment
                    // keeps its previous value. The environment changes only after activation,
                    // hiding and the graphics update all succeed.
                    if (RennetorModelDocument.Document != null)
                    {
                        RennetorModelDocument.Document.Activate();
                        ChangeVisibiltyOfGeometry(show: false);
                        UpdateGraphics(m_currentRenderMode);
                        m_currentEnvironment = CurrentEnvironment.Analyze;
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException("currentEnvironment");
            }
            RedrawActiveView();
        }

        /// <summary>
        /// Sets m_currentRenderMode and visibility for each mode. Geom shows only geometry, Mesh
        /// shows the mesh over the geometry, Results shows only results, and Draw clears and
        /// rebuilds its own graphics. Other values throw.
        /// </summary>
        internal void UpdateGraphics(RenderMode activatedRenderMode)
        {
            switch (activatedRenderMode)
            {
                case RenderMode.Geom:
                    m_currentRenderMode = RenderMode.Geom;
                    ClientGraphicsHandler.SetVisibility(RenderMode.Results, @visible: false);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Draw, @visible: false);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Geom, @visible: true);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Mesh, @visible: false);
                    break;

                case RenderMode.Mesh:
                    m_currentRenderMode = RenderMode.Mesh;
                    ClientGraphicsHandler.SetVisibility(RenderMode.Results, @visible: false);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Draw, @visible: false);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Geom, @visible: true);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Mesh, @visible: true);
                    break;

                case RenderMode.Results:
                    m_currentRenderMode = RenderMode.Results;
                    ClientGraphicsHandler.SetVisibility(RenderMode.Geom, @visible: false);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Mesh, @visible: false);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Results, @visible: true);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Draw, @visible: false);
                   
                        break;

                case RenderMode.Draw:
                    m_currentRenderMode = RenderMode.Draw;
                    // Refreshing first keeps the cached ClientGraphics and data sets in step with
                    // what ClientGraphicsHandler holds before the Draw graphics are cleared and
                    // replotted.
                    RefreshClientGraphics();
                    ClientGraphicsHandler.Clear(m_currentRenderMode);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Geom, @visible: false);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Mesh, @visible: false);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Results, @visible: false);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Draw, @visible: true);
                    
                    // Draw content is rebuilt from scratch on every activation: cleared above,
                    // then plotted again through PlotGeometry into the Draw client graphics.
                    ClientGraphics clientGraphics = ClientGraphicsHandler.GetClientGraphics(m_currentRenderMode);
                    PlotGeometry(clientGraphics, true, true);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
                    }

        /// <summary>
        /// Writes the factor onto the diagonal; for example, 2.0 doubles the size of nodes scaled
        /// from now on. Nodes already listed in ScaledGraphicsNodes are skipped by ScaleGraphics,
        /// so they keep the factor they were given.
        /// </summary>
        public void SetScaleFactor(double scaleFactor)
        {
            if (scalingMatrix != null)
            {
                scalingMatrix.Cell[1, 1] = scaleFactor;
                scalingMatrix.Cell[2, 2] = scaleFactor;
                scalingMatrix.Cell[3, 3] = scaleFactor;
            }
            scalingFactor = scaleFactor;
        }


        internal void ClearAll()
        {
            ClientGraphicsHandler.ClearAll();
        }

        /// <summary>
        /// Loops over every RenderMode value and replaces both cache entries with what
        /// ClientGraphicsHandler currently returns.
        /// </summary>
        internal void RefreshClientGraphics()
        {
            foreach (RenderMode renderMode in Enum.GetValues(typeof(RenderMode)))
            {
                m_clientGraphics[renderMode] = ClientGraphicsHandler.GetClientGraphics(renderMode);
                m_graphicsDataSets[renderMode] = ClientGraphicsHandler.GetGraphicsDataSets(renderMode);
            }
        }

        /// <summary>
        /// Plots a batch inside one global transaction named "Plot" on the model document, so the
        /// batch's changes are grouped. The transaction is ended in finally, even when plotting
        /// throws.
        /// </summary>
        public void Plot(List<PlotDataSet> plotDataSets)
        {
            var rennetorTransactionManager = m_inventorApplication.TransactionManager;
            Transaction updateTransaction =
                rennetorTransactionManager.StartGlobalTransaction((_Document)RennetorModelDocument.Document, "Plot");
            try
            {
                RefreshClientGraphics();
                ClientGraphics clientGraphics  = ClientGraphicsHandler.GetClientGraphics(m_currentRenderMode);
            GraphicsDataSets graphicsDataSets = ClientGraphicsHandler.GetGraphicsDataSets(m_currentRenderMode);
                // Color tables are composed for the whole batch first, so each table's min and max
                // are set before the single-set Plot fetches it by name and feature id.
                ComposeColorTables(plotDataSets);
                foreach (PlotDataSet plotDataSet in plotDataSets) 
                {
                    // The counter goes up before each set is plotted, so the first set in a fresh
                    // batch after a clear sees 1.
                    m_resultPriority++;
                    Plot(plotDataSet);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                updateTransaction.End();
            }
        }

        /// <summary>
        /// Checks that the document exists and has a first view, throwing a plain Exception
        /// otherwise. Inventor view collections are 1-based, hence Views[1]. It then resets the
        /// color bar count.
        /// </summary>
        private void ResetColorBarAndTextPositions()
        {
            if (RennetorModelDocument == null)
            {
                throw new Exception("RENNETOR Model document is null.");
            }
            if (RennetorModelDocument.Views.Count == 0)
            {
                throw new Exception("RENNETOR Model document has no views.");
            }
            if (RennetorModelDocument.Views[1] == null)
            {
                throw new Exception("RENNETOR Model document view 1 is null.");
            }
            int left, top, right, bottom;
            RennetorModelDocument.Views[1].GetWindowExtents(pLeft: out left, pTop: out top, pRight: out right,
                pBottom: out bottom);
            m_numberOfColorBars = 0;
        }

        /// <summary>
        /// Resets the title offset and the drawn-title list, so the next title starts at the top
        /// and earlier titles can be drawn again.
        /// </summary>
        private void ResetPlotTitle()
        {
            m_titleOffset = 0;
            m_currentTitles.Clear();
        }

        /// <summary>
        /// Merges value ranges per PlotFeatureId across the batch, then configures one color table
        /// per feature. For example, two sets with the same feature id and ranges [0,5] and [-2,3]
        /// give one table with min -2 and max 5. An exception stops the work and returns the tables
        /// collected so far.
        /// </summary>
        private IEnumerable<ColorTable> ComposeColorTables(List<PlotDataSet> plotDataSets)
        {
            var colorTables = new List<ColorTable>();
            try
            {
                var colorTablesInfo = new Dictionary<string, ColorTableInfo>();
                foreach (PlotDataSet plotDataSet in plotDataSets)
                {
                    // Sets without a color table name or plot data take no part in the range
                    // merge.
                    if (plotDataSet.ColorTableName.Length == 0 || plotDataSet.PlotData == null) continue;
                    if (!plotDataSet.PlotData.Data.ContainsKey("Color") &&
                        !plotDataSet.PlotData.Data.ContainsKey("IsoLevel")) continue;
                    List<double> plotValues;
                    // Vector sets take their values only from "Color"; an empty list skips the
                    // set.
                    if (plotDataSet.Representation == PlotDataSet.Representations.Vectors)
                    {
                        var vectorData = plotDataSet.PlotData as VectorPlotData;
                        if (vectorData.Data["Color"].Count == 0) continue;
                        plotValues = vectorData.Data["Color"];
                    }
                    else
                    {
                        // "Color" takes priority, and "IsoLevel" is used only when no "Color" key
                        // exists.
                        plotValues = plotDataSet.PlotData.Data.ContainsKey("Color")
                            ? plotDataSet.PlotData.Data["Color"]
                            : plotDataSet.PlotData.Data["IsoLevel"];
                    }
                    if (plotValues.Count == 0) continue;
                    // Without an explicit ColorRange, a list that is all NaN is skipped, because
                    // removing NaN would leave an empty sequence and Max would throw.
                    if (plotDataSet.ColorRange == null && plotValues.All(double.IsNaN)) continue;

                    // ColorRange holds min at index 0 and max at index 1. Otherwise max and min
                    // come from the data with NaN values removed.
                    var max = plotDataSet.ColorRange == null
                        ? plotValues.Except(new[] { Double.NaN }).Max()
                        : plotDataSet.ColorRange[1];
                    var min = plotDataSet.ColorRange == null
                        ? plotValues.Except(new[] { Double.NaN }).Min()
                        : plotDataSet.ColorRange[0];
                    // The first set for a feature creates its entry; later sets can only widen
                    // that range.
                    if (!colorTablesInfo.ContainsKey(plotDataSet.PlotFeatureId))
                    {
                        colorTablesInfo.Add(plotDataSet.PlotFeatureId, new ColorTableInfo(plotDataSet.ColorTableName,
                            max, min,
                            plotDataSet.PlotFeatureId));
                    }
                    else
                    {
                        if (colorTablesInfo[plotDataSet.PlotFeatureId].Max < max)
                            colorTablesInfo[plotDataSet.PlotFeatureId].Max = max;
                        if (colorTablesInfo[plotDataSet.PlotFeatureId].Min > min)
                            colorTablesInfo[plotDataSet.PlotFeatureId].Min = min;
                    }
                }
                // Existing tables are cleared first, so only features from this batch get
                // configured tables.
                ColorTablesHandler.ClearColorTables();
                foreach (var info in colorTablesInfo)
                {
                    string plotFeatureId = info.Key;
                    ColorTableInfo colorTableInfo = info.Value;
                    var colorTable = ColorTablesHandler.GetColorTable(colorTableInfo.ColorTableName, plotFeatureId);
                    colorTable.SetMinMax(colorTableInfo.Min, colorTableInfo.Max);
                    colorTables.Add(colorTable);
                }

            }
            catch (Exception)
            {
            }
            return colorTables;
        }

        /// <summary>
        /// Plots one set unless SkipPlot is set. It fetches the set's color table, dispatches on
        /// Representation, scales, and adds a color bar when ShowLegend is true. Any exception is
        /// caught and dropped, so a failing set can leave partial graphics while the list overload
        /// goes on to the next set.
        /// </summary>
        public void Plot(PlotDataSet plotDataSet)
        {
            try
            {
                if (plotDataSet.SkipPlot) return;
                PlotDataSet.Representations representation = plotDataSet.Representation;
                ColorTable colorTable = null;
                // An empty table name leaves colorTable null, which also suppresses the legend
                // below.
                if (plotDataSet.ColorTableName.Length != 0)
                {
                    colorTable =
                        ColorTablesHandler.GetColorTable(plotDataSet.ColorTableName, plotDataSet.PlotFeatureId);
                }
                switch (representation)
                {
                    case PlotDataSet.Representations.Mesh:
                        {
                            var meshData = plotDataSet.PlotData as MeshPlotData;
                            // The PlotData must be of the type that matches the representation;
                            // otherwise the set draws nothing and the code moves on to scaling.
                            if (meshData != null)
                            {
                                    PlotMeshData(plotDataSet, RennetorModelDocument.Document, false);
                                break;
                            }
                            break;
                        }
                    case PlotDataSet.Representations.Points:

                        {
                            var pointData = plotDataSet.PlotData as PointPlotData;
                            if (pointData != null)
                            {
                                    PlotPointData(plotDataSet, null, null);

                            }
                            break;
                        }
                    case PlotDataSet.Representations.TriangleData:
                        {
                            var triangleData = plotDataSet.PlotData as TrianglePlotData;
                            if (triangleData != null)
                            {
                                    PlotTriangleData(plotDataSet, colorTable, RennetorModelDocument.Document, null, null);
                                break;
                            }
                            break;
                        }
                    case PlotDataSet.Representations.Vectors:
                        {
                            var vectorData = plotDataSet.PlotData as VectorPlotData;
                            if (vectorData != null)
                            {
                                PlotVectorData(plotDataSet, colorTable, RennetorModelDocument.Document);
                            }
                            break;
                        }
                    case PlotDataSet.Representations.Lines:
                        {
                            var lineData = plotDataSet.PlotData as LinePlotData;
                            if (lineData != null)
                            {
                                // Line data is split by PlotType: Edge3DTube gives tubes,
                                // Edge3DRibbon gives ribbons, and any other type gives plain
                                // lines.
                                if (plotDataSet.PlotType == PlotDataSet.PlotTypes.Edge3DTube)
                                {
                                    PlotTubeData(plotDataSet, colorTable, RennetorModelDocument.Document);
                                }
                                else if (plotDataSet.PlotType == PlotDataSet.PlotTypes.Edge3DRibbon)
                                {
                                    PlotRibbonData(plotDataSet, colorTable, RennetorModelDocument.Document);
                                }
                                else
                                {
                                        PlotLineData(plotDataSet, colorTable, RennetorModelDocument.Document, null, null);
                                }
                            }
                            break;
                        }
                    case PlotDataSet.Representations.Scalars:
                        {
                            var scalarData = plotDataSet.PlotData as ScalarPlotData;
                            if (scalarData != null)
                            {
                                PlotScalarsData(plotDataSet, colorTable, RennetorModelDocument.Document);
                            }
                            break;
                        }
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                
                // Scaling runs after every set, but already-scaled nodes are skipped, so each pass
                // only affects nodes added since the last one.
                if (scale)
                    ScaleGraphics(m_clientGraphics[m_currentRenderMode]);
                if (colorTable != null && plotDataSet.ShowLegend)
                {
                    // With "Color" data, the bar shows the continuous range. Otherwise the set's
                    // IsoLevels are passed so the bar can show the iso levels.
                    if (plotDataSet.PlotData.Data.ContainsKey("Color"))
                    {
                        PlotColorBar(colorTable, RennetorModelDocument.Document,
                        plotDataSet.DataRange, null);
                    }
                    else
                    {
                        PlotColorBar(colorTable, RennetorModelDocument.Document,
                        plotDataSet.DataRange, plotDataSet.IsoLevels);
                    }
                }
                
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Scales each node in the given graphics at most once. Nodes listed in
        /// GraphicsNodesNoScale or ScaledGraphicsNodes for the current mode are skipped, and the
        /// node's id is recorded before its transformation is multiplied by scalingMatrix and
        /// written back. With a factor of 2, a node is enlarged twice over a single time and left
        /// alone on later passes.
        /// </summary>
        private void ScaleGraphics(ClientGraphics clientGraphics)
        {
            foreach (GraphicsNode node in clientGraphics)
            {if (ClientGraphicsHandler.GraphicsNodesNoScale[m_currentRenderMode].Contains(node.Id))
                    continue;
                if (ClientGraphicsHandler.ScaledGraphicsNodes[m_currentRenderMode].Contains(node.Id))
                    continue;
                ClientGraphicsHandler.ScaledGraphicsNodes[m_currentRenderMode].Add(node.Id);
                var scale = node.Transformation.Cell[1, 1];
                var transformation = node.Transformation;
                transformation.MultiplyBy(scalingMatrix);
                node.Transformation = transformation;
                scale = node.Transformation.Cell[1, 1];

            }
        }

        /// <summary>
        /// Switches mode, refreshes the caches and sets the same visibility as UpdateGraphics. Geom
        /// and Mesh then plot the batch, while Results only changes visibility. Draw throws, after
        /// m_currentRenderMode has already been changed and the caches refreshed.
        /// </summary>
        internal void Plot(List<PlotDataSet> plotDataSets, RenderMode renderMode)
        {
            m_currentRenderMode = renderMode;
            RefreshClientGraphics();
            switch (renderMode)
            {
                case RenderMode.Geom:
                    ClientGraphicsHandler.SetVisibility(RenderMode.Geom, @visible: true);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Mesh, @visible: false);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Results, @visible: false);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Draw, @visible: false);
                    Plot(plotDataSets);
                    break;

                case RenderMode.Mesh:
                    ClientGraphicsHandler.SetVisibility(RenderMode.Geom, @visible: true);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Mesh, @visible: true);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Results, @visible: false);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Draw, @visible: false);
                    Plot(plotDataSets);
                    break;

                case RenderMode.Results:
                    ClientGraphicsHandler.SetVisibility(RenderMode.Geom, @visible: false);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Mesh, @visible: false);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Results, @visible: true);
                    ClientGraphicsHandler.SetVisibility(RenderMode.Draw, @visible: false);
                    break;

                default:
                    throw new ArgumentOutOfRangeException("renderMode");
            }
        }

        /// <summary>
        /// Clears one mode's graphics. Results also resets the priority counter, the stored
        /// results, the titles and the color bar position, and that last step throws if the
        /// document has no views. Mesh also clears every selection highlight. The active view is
        /// updated in all cases.
        /// </summary>
        internal void Clear(RenderMode renderMode)
        {
            ClientGraphicsHandler.Clear(renderMode);
            if (renderMode == RenderMode.Results)
            {
                m_resultPriority = 0;
                m_lastResults.Clear();
                ResetPlotTitle();
                ResetColorBarAndTextPositions();
            }
            if (renderMode == RenderMode.Mesh && m_selectionHandler != null)
              m_selectionHandler.HighlightSelected(0, null, false, -1, clearAll: true);
          m_inventorApplication.ActiveView.Update();
        }

        #endregion Public methods

        #region Private methods
        /// <summary>
        /// Does nothing without a document. For a part, it hides or restores the part's bodies and
        /// the bodies of each work surface. For an assembly, showing restores all recorded bodies
        /// first; hiding visits only visible occurrences and hides their bodies. Work surfaces are
        /// then handled for each unsuppressed occurrence whose definition is a part.
        /// </summary>
        internal void ChangeVisibiltyOfGeometry(bool show)
        {
            if (RennetorModelDocument != null)
            {
                try
                {
                    IsUpdatingGeometryVisibility = true;
                    if (RennetorModelDocument.Document.DocumentType == DocumentTypeEnum.kPartDocumentObject)
                    {
                        UpdateBodyVisibility(RennetorModelDocument.SurfaceBodies, show);
                        var partDocument = RennetorModelDocument.Document as PartDocument;
                        if (partDocument != null && partDocument.ComponentDefinition.WorkSurfaces != null)
                        {
                            foreach (WorkSurface surface in partDocument.ComponentDefinition.WorkSurfaces)
                            {
                                UpdateBodyVisibility(surface.SurfaceBodies, show);
                            }
                        }
                    }
                    else if (RennetorModelDocument.Document.DocumentType == DocumentTypeEnum.kAssemblyDocumentObject)
                    {
                        if (show)
                        {
                            //Update to Visible first
                            UpdateBodyVisibility(null, show);
                        }
                        foreach (ComponentOccurrence occurrence in ((AssemblyDocument)RennetorModelDocument.Document).ComponentDefinition.Occurrences)
                        {
                            if (show || occurrence.Visible)
                            {
                                if (!show)
                                {
                                    UpdateBodyVisibility(occurrence.SurfaceBodies, show);
                                }
                                // A suppressed occurrence is skipped only after its own bodies
                                // were handled above; its definition's work surfaces are not
                                // visited.
                                if (occurrence.Suppressed) continue;
                                Document effectedComponentDefinition = occurrence.Definition.Document as Document;
                                if (effectedComponentDefinition.DocumentType == DocumentTypeEnum.kPartDocumentObject)
                                {
                                    var partDocument = effectedComponentDefinition as PartDocument;
                                    if (partDocument != null && partDocument.ComponentDefinition.WorkSurfaces != null)
                                    {
                                        foreach (WorkSurface surface in partDocument.ComponentDefinition.WorkSurfaces)
                                        {
                                            UpdateBodyVisibility(surface.SurfaceBodies, show);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Runs even if hiding fails partway. On show, the transfer list is reset to
                    // null and the record cleared. On hide, the current set of hidden bodies is
                    // handed to LiveLinkAutomationHandler.
                    if (show)
                    {
                        if (LiveLinkAutomationHandler != null)
                            LiveLinkAutomationHandler.SetHiddenBodiesToTransfer(null);
                        oneWindowHiddenBodies.Clear();
                    }
                    else
                    {
                        if (LiveLinkAutomationHandler != null)
                            LiveLinkAutomationHandler.SetHiddenBodiesToTransfer(oneWindowHiddenBodies);
                    }
                    IsUpdatingGeometryVisibility = false;
                }
            }
        }

        /// <summary>
        /// Showing makes every recorded body visible and leaves the set intact for the caller to
        /// clear. Hiding only records bodies that were visible, so a body already hidden beforehand
        /// is never recorded and stays hidden when geometry is shown again.
        /// </summary>
        private void UpdateBodyVisibility(SurfaceBodies surfaceBodies, bool show)
        {
            if (show)
            {
                if (oneWindowHiddenBodies.Count != 0)
                {
                    foreach (var surfaceBody in oneWindowHiddenBodies)
                    {
                        surfaceBody.Visible = true;
                    }
                }
            }
            else
            {
                foreach (SurfaceBody surface in surfaceBodies)
                {
                    if (surface.Visible)
                    {
                        surface.Visible = false;
                        if (!oneWindowHiddenBodies.Contains(surface))
                        {
                            oneWindowHiddenBodies.Add(surface);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only Results mode does work here. Queued features are replotted from m_lastResults and
        /// the queue emptied. Then the interaction redraw event is raised if m_interactiveFeature
        /// allows it, and the view is updated otherwise. This requires m_interactiveFeature to be
        /// set. Geom, Mesh and Draw do nothing, and other values throw.
        /// </summary>
        internal void RedrawActiveView()
        {
            switch (m_currentRenderMode)
            {
                case RenderMode.Results:
                    //clear queue on results
                    if (m_plotQueue.Count > 0)
                    {
                        var plotDataSet = m_lastResults
                            .Where(pd => m_plotQueue.Contains(pd.PlotFeatureId)).ToList();
                        Plot(plotDataSet);
                        m_plotQueue.Clear();
                    }

                    // The interaction redraw event is raised instead of a plain view update when
                    // the interactive feature allows a redraw.
                    if (m_interactiveFeature.allowRedraw)
                        RedrawnInteractionGraphicsEvent();
                    else
                        m_inventorApplication.ActiveView.Update();
                    
                    // Post-mouse events are reattached after every Results redraw, whichever
                    // branch ran above.
                    m_selectionHandler.ReattachPostMouseEvents();
                  
                break;

                default:
                    throw new ArgumentOutOfRangeException();
                case RenderMode.Geom:
                case RenderMode.Mesh:
                case RenderMode.Draw:
                    break;
            }
        }

        /// <summary>
        /// Draws a title once per reset; empty and already-drawn titles are ignored. Each
        /// CRLF-separated line gets its own text on one new node in the current mode's cached
        /// graphics. For example, a two-line title drawn after ResetPlotTitle puts its lines at y
        /// 25 and 40, and the next title starts at 55.
        /// </summary>
        internal void PlotTitle(string title)
        {
            if (title == "")
            {
                return;
            }
            if (m_currentTitles.Contains(title))
            {
                return;
            }
            m_currentTitles.Add(title);
            // Only "\r\n" splits lines, so a title with bare "\n" stays a single text line.
            List<string> titleLines = Regex.Split(title, "\r\n").ToList();
            ClientGraphics clientGraphics = m_clientGraphics[m_currentRenderMode];
            GraphicsDataSets graphicsDataSets = m_graphicsDataSets[m_currentRenderMode]; 
            GraphicsNode graphicsNode = clientGraphics.AddNode(ClientGraphicsHandler.GetFreeGraphicsNodeId);
            foreach (string titleLine in titleLines)
            {
                Point2d screenAnchor = m_inventorApplication.TransientGeometry.CreatePoint2d(0, 0);
                // The screen anchor sits 25 pixels down plus the offset built up by earlier lines,
                // with x at half the active view's width.
                screenAnchor.Y = 25+ m_titleOffset;
                screenAnchor.X = m_inventorApplication.ActiveView.Width / 2;
                TextGraphics titleGraphics = AddTextGraphics(titleLine, m_overlayAnchor, graphicsNode, false,
                            KnownColor.LightBlue);
                titleGraphics.HorizontalAlignment = HorizontalTextAlignmentEnum.kAlignTextCenter;
                titleGraphics.VerticalAlignment = VerticalTextAlignmentEnum.kAlignTextUpper;
                // Ties the model-space origin to the screen point, relative to the top-right view
                // corner, so the text keeps its screen position as the view changes.
                titleGraphics.SetViewSpaceAnchor(m_overlayAnchor, screenAnchor, ViewLayoutEnum.kTopRightViewCorner);
                // Each line moves the next one down by 15 pixels. The offset persists across calls
                // until ResetPlotTitle.
                m_titleOffset += 15;
            }

        }

        #endregion Private methods
    }
}
