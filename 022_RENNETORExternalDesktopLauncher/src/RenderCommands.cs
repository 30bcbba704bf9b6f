/*
 * Forwards rendering commands received through IManagedRenderCommands to the handlers registered
 * on the static RenderEvents members. Each public method wraps its work in a MethodInvoker and
 * passes it to the embedded desktop's SynchronizationControl.InvokeIfNecessary, which decides how
 * and where that work runs. Inside each wrapper the matching RenderEvents member is checked for
 * null, so a command with no subscriber does nothing. The only state is the desktop reference
 * given to the constructor, and every method depends on it. Deriving from MarshalByRefObject lets
 * a caller in another application domain hold this object by reference through a proxy.
 */
using System;
using System.Collections.Generic;
using System.AddIn;
using System.Windows.Forms;
using System.Windows;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.ManagedRenderEvents;

namespace RENNETOR.External.DesktopLauncher
{
    /// <summary>
    /// Instances passed across an application domain boundary stay in their home domain, and calls
    /// on them arrive through a proxy. Apart from the desktop reference, the methods keep no state
    /// or locks of their own.
    /// </summary>
    public class RenderCommands : MarshalByRefObject, IManagedRenderCommands
    {
        /// <summary>
        /// The desktop is stored without a check. A null argument only shows up when a command is
        /// called, because reading SynchronizationControl on it then throws NullReferenceException.
        /// </summary>
        public RenderCommands(ICadEmbeddedDesktop cadEmbeddedDesktop)
        {
            m_cadEmbeddedDesktop = cadEmbeddedDesktop;
        }

        /// <summary>
        /// The list is handed to the handler as the same reference this call received. It is not
        /// copied or validated here.
        /// </summary>
        public void RenderMeshCollectionCommited(List<RenderMeshData> meshPlotData)
        {
            // The anonymous delegate captures the parameters in a closure, so whichever thread
            // runs it sees the values given to this call. The null test turns a command with no
            // subscriber into a no-op rather than an exception.
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
            delegate { if (RenderEvents.RenderMeshCollectionCommited != null) RenderEvents.RenderMeshCollectionCommited(meshPlotData); }
            ));
        }

        /// <summary>
        /// All sixteen geometry arguments are passed on in the order they arrive. The RenderEvents
        /// delegate must have exactly this signature, so adding or reordering a parameter means
        /// changing the interface, this method and that delegate together.
        /// </summary>
        public void NewRenderGeom(string label, double[] points, List<double[]> edgeVertexes, List<double[]> triangleVertexes, List<int[]> triangleIndices,
            List<double[]> sheetNormals, List<int> pointMap, List<int> edgeMap, List<int> boundaryMap, List<int> domainMap, List<int> edgeIdentities,
            List<int> triangleIdentities, Dictionary<int, List<int>> pointDomainGeomIdentities, Dictionary<int, List<int>> curvesDomainGeomIdentities,
            Dictionary<int, List<int>> sheetsDomainGeomIdentities, Dictionary<int, List<int>> solidsAdjacentSheets)

        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
            delegate { if (RenderEvents.NewRenderGeomCalled != null) RenderEvents.NewRenderGeomCalled(label, points, edgeVertexes, triangleVertexes, triangleIndices,
                sheetNormals, pointMap, edgeMap, boundaryMap, domainMap, edgeIdentities, triangleIdentities, pointDomainGeomIdentities, curvesDomainGeomIdentities,
                sheetsDomainGeomIdentities, solidsAdjacentSheets); }
            ));
        }

        /// <summary>
        /// plotId stays an int here. FillPlot and FillPlotInteractive name the plot by a string
        /// plotID, and SetColorTable converts its int id to a string before raising its event.
        /// </summary>
        public void CreatePlot(int plotId, string plotType)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.CreatePlotCalled != null) RenderEvents.CreatePlotCalled(plotId, plotType); }
            ));
        }

        /// <summary>
        /// Takes the same integer id as CreatePlot. Nothing here checks that a plot with that id
        /// was created.
        /// </summary>
        public void RemovePlot(int plotId)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.RemovePlotCalled != null) RenderEvents.RemovePlotCalled(plotId); }
                ));
        }

        /// <summary>
        /// None of the array or list sizes are checked against each other here. Any agreement
        /// between data, bounds, element indices, vertex groups and normals is left to the
        /// FillPlotCalled handler.
        /// </summary>
        public void FillPlot(string objectType, string plotID, string groups, string[] dataTypes, List<double[][]> data, List<double[,]> dataBounds,
            double[,] dataSetBounds, List<int[,]> dataElementIndices, List<double[,]> dataVerticesGroup, List<int[]> normalsIndexmap, List<float[,]> normalsGroups)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.FillPlotCalled != null) RenderEvents.FillPlotCalled(objectType, plotID, groups, dataTypes, data, dataBounds,
                    dataSetBounds, dataElementIndices, dataVerticesGroup, normalsIndexmap, normalsGroups); }
                ));
        }

        /// <summary>
        /// A reduced form of FillPlot that carries only element indices and vertex groups, with no
        /// data values, bounds or normals. It raises the separate FillPlotInteractiveCalled event
        /// rather than FillPlotCalled.
        /// </summary>
        public void FillPlotInteractive(string objectType, string plotID, string groups, List<int[,]> dataElementIndices, List<double[,]> dataVerticesGroup)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.FillPlotInteractiveCalled != null) RenderEvents.FillPlotInteractiveCalled(objectType, plotID, groups,
                    dataElementIndices, dataVerticesGroup); }
                ));
        }

        /// <summary>
        /// height, width, imageData and dpi are passed on unchanged. No check here ties the length
        /// of imageData to height times width.
        /// </summary>
        public void SetOverlayMarker(string iconFilePath, int height, int width, int[] imageData, int dpi)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.SetOverlayMarkerCalled != null) RenderEvents.SetOverlayMarkerCalled(iconFilePath, height, width, imageData, dpi); }
                ));
        }

        /// <summary>
        /// Unlike its neighbours, this method does not pass its arguments straight through. plotId
        /// becomes its string form, so 7 becomes "7", and isContinuos moves after colors to match
        /// the parameter order of SetColorTableCalled.
        /// </summary>
        public void SetColorTable(int plotId, string colorTableName, bool isContinuos, double[,] colors)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.SetColorTableCalled != null) RenderEvents.SetColorTableCalled(plotId.ToString(), colorTableName, colors, isContinuos); }
                ));
        }

        /// <summary>
        /// Takes the wanted state as a flag instead of toggling. Repeated calls with the same value
        /// therefore send the same request again.
        /// </summary>
        public void ReverseColorTable(bool reverse)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.ReverseColorTableCalled != null) RenderEvents.ReverseColorTableCalled(reverse); }
                ));
        }

        /// <summary>
        /// The method is named SymmetricColorTable, but the event it raises is
        /// SymmetrizeColorTableCalled. Look for that name when tracing subscribers.
        /// </summary>
        public void SymmetricColorTable(bool symmetric)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.SymmetrizeColorTableCalled != null) RenderEvents.SymmetrizeColorTableCalled(symmetric); }
                ));
        }

        /// <summary>
        /// Each Show method forwards its boolean unchanged to an event of its own. Wireframe,
        /// faces, mesh legend and legend are therefore separate settings, and changing one raises
        /// nothing for the others.
        /// </summary>
        public void ShowMeshWireFrame(bool showWireFrame)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.ShowMeshWireFrameCalled != null) RenderEvents.ShowMeshWireFrameCalled(showWireFrame); }
                ));
        }

        public void ShowMeshFaces(bool showMeshFaces)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.ShowMeshFacesCalled != null) RenderEvents.ShowMeshFacesCalled(showMeshFaces); }
                ));
        }

        /// <summary>
        /// The parameter named showMeshWireFrame is delivered to ShowMeshLegendCalled, not to the
        /// wireframe event.
        /// </summary>
        public void ShowMeshLegend(bool showMeshWireFrame)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.ShowMeshLegendCalled != null) RenderEvents.ShowMeshLegendCalled(showMeshWireFrame); }
                ));
        }

        public void ShowLegend(bool showLegend)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.ShowLegendCalled != null) RenderEvents.ShowLegendCalled(showLegend); }
                ));
        }

        /// <summary>
        /// Solid and wireframe colours both travel as a plain int. Nothing in this class splits the
        /// int into components or checks its range.
        /// </summary>
        public void SetSolidColor(int color)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.SetSolidColorCalled != null) RenderEvents.SetSolidColorCalled(color); }
                ));
        }

        /// <summary>
        /// source is an int code passed on with no range check.
        /// </summary>
        public void SetMeshColorSource(int source)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.SetMeshColorSourceCalled != null) RenderEvents.SetMeshColorSourceCalled(source); }
                ));
        }

        public void SetWireFrameColor(int color)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.SetWireFrameColorCalled != null) RenderEvents.SetWireFrameColorCalled(color); }
                ));
        }

        /// <summary>
        /// SetColorRange, SetDataRange and SetIsoLevels each accept a double array of any length.
        /// Nothing here checks its length or whether it is null before the handler receives it.
        /// </summary>
        public void SetColorRange(double[] colorRange)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.SetColorRangeCalled != null) RenderEvents.SetColorRangeCalled(colorRange); }
                ));
        }

        public void SetDataRange(double[] dataRange)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.SetDataRangeCalled != null) RenderEvents.SetDataRangeCalled(dataRange); }
                ));
        }

        public void SetIsoLevels(double[] isoLevels)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.SetIsoLevelsCalled != null) RenderEvents.SetIsoLevelsCalled(isoLevels); }
                ));
        }

        /// <summary>
        /// type is a free-form string, and no check for recognised values happens here.
        /// </summary>
        public void EnableAutomaticRange(string type)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.EnableAutomaticRangeCalled != null) RenderEvents.EnableAutomaticRangeCalled(type); }
                ));
        }

        /// <summary>
        /// ConnectScene, CreateScene and ClearScene address scenes by a string tag. This class
        /// keeps no record of which tags exist, so an order such as creating a scene before
        /// connecting to it is not enforced here.
        /// </summary>
        public void ConnectScene(string sceneTag)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.ConnectSceneCalled != null) RenderEvents.ConnectSceneCalled(sceneTag); }
                ));
        }

        public void CreateScene(string sceneTag)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.CreateSceneCalled != null) RenderEvents.CreateSceneCalled(sceneTag); }
                ));
        }

        public void ClearScene(string sceneTag)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.ClearSceneCalled != null) RenderEvents.ClearSceneCalled(sceneTag); }
                ));
        }

        /// <summary>
        /// ClearPlot, ClearMesh and ClearAll raise three distinct events. ClearAll does not call
        /// the other two, so a handler attached only to ClearPlotCalled or ClearMeshCalled is not
        /// notified by ClearAll.
        /// </summary>
        public void ClearPlot()
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.ClearPlotCalled != null) RenderEvents.ClearPlotCalled(); }
                ));
        }

        public void ClearMesh()
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.ClearMeshCalled != null) RenderEvents.ClearMeshCalled(); }
                ));
        }

        public void ClearAll()
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.ClearAllCalled != null) RenderEvents.ClearAllCalled(); }
                ));
        }

        /// <summary>
        /// The two-dimensional point arrays for interactive lines and points are passed on
        /// unchanged, with no check on their dimensions.
        /// </summary>
        public void InteractiveLinePoints(double[,] lineData)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.InteractiveLinePointsCalled != null) RenderEvents.InteractiveLinePointsCalled(lineData); }
                ));
        }

        public void InteractivePoints(double[,] pointData)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.InteractivePointsCalled != null) RenderEvents.InteractivePointsCalled(pointData); }
                ));
        }

        /// <summary>
        /// solidFraction is forwarded without being clamped to any range.
        /// </summary>
        public void InteractiveLineSolidFraction(double solidFraction)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.InteractiveLineSolidFractionCalled != null) RenderEvents.InteractiveLineSolidFractionCalled(solidFraction); }
                ));
        }

        /// <summary>
        /// Raises its own event only. It does not go through ClearAll or ClearPlot, and they do not
        /// raise it.
        /// </summary>
        public void InteractiveClear()
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.InteractiveClearCalled != null) RenderEvents.InteractiveClearCalled(); }
                ));
        }


        /// <summary>
        /// PlotGroupStyle and PlotStyle carry no arguments. The handlers receive only the fact that
        /// the command was made.
        /// </summary>
        public void PlotGroupStyle()
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.PlotGroupStyleCalled != null) RenderEvents.PlotGroupStyleCalled(); }
                ));
        }

        public void PlotStyle()
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.PlotStyleCalled != null) RenderEvents.PlotStyleCalled(); }
                ));
        }

        public void SetTitle(string title)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.SetTitleCalled != null) RenderEvents.SetTitleCalled(title);  }
                ));
        }

        /// <summary>
        /// range is forwarded as given. Nothing here rejects zero or negative values.
        /// </summary>
        public void SetArrowLogRange(double range)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.SetArrowLogRangeCalled != null) RenderEvents.SetArrowLogRangeCalled(range); }
                ));
        }

        /// <summary>
        /// SetArrowScalingType and SetArrowBase both name their parameter arrowbase but raise
        /// different events. The string goes to SetArrowScalingTypeCalled here and to
        /// SetArrowBaseCalled below.
        /// </summary>
        public void SetArrowScalingType(string arrowbase)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.SetArrowScalingTypeCalled != null) RenderEvents.SetArrowScalingTypeCalled(arrowbase); }
                ));
        }

        public void SetArrowBase(string arrowbase)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.SetArrowBaseCalled != null) RenderEvents.SetArrowBaseCalled(arrowbase); }
                ));
        }

        /// <summary>
        /// SetCometTailScale and SetAutomaticScale each forward a single double unchanged to their
        /// own event.
        /// </summary>
        public void SetCometTailScale(double scale)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.SetCometTailScaleCalled != null) RenderEvents.SetCometTailScaleCalled(scale); }
                ));
        }

        public void SetAutomaticScale(double scale)
        {
            m_cadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(new MethodInvoker(
                delegate { if (RenderEvents.SetAutomaticScaleCalled != null) RenderEvents.SetAutomaticScaleCalled(scale); }
                ));
        }

        /// <summary>
        /// Assigned once in the constructor and never reassigned. Every command in this class goes
        /// through its SynchronizationControl.
        /// </summary>
        private ICadEmbeddedDesktop m_cadEmbeddedDesktop;
    }
}
