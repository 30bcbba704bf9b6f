/*
 * Forwards each IManagedRenderCommands call to the ManagedRenderCommands instance it holds, so
 * render, plot and scene commands can travel across a remoting boundary as calls on this object.
 * It does no checking, conversion or buffering. Arguments keep their order, and each method
 * returns only after the target call returns. The target is given in the constructor but stays
 * publicly settable, so it can be swapped later and subsequent calls go to the new instance.
 * Returning null from the lifetime service keeps a remote reference alive without lease renewal.
 */
using System;
using System.Collections.Generic;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling;

namespace Rennetor.FendaTix.AddIn.DesktopHostHandling.ManagedRenderEvents
{
    public class ManagedCommandsWrapper: System.MarshalByRefObject, IManagedRenderCommands
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// The setter is public: assigning null here makes every later forwarded call throw
        /// NullReferenceException.
        /// </summary>
        public IManagedRenderCommands ManagedRenderCommands
        {
            get;
            set;
        }
        /// <summary>
        /// Null is accepted without complaint; the failure only appears on the first command.
        /// </summary>
        public ManagedCommandsWrapper(IManagedRenderCommands managedRenderCommands)
        {
            ManagedRenderCommands = managedRenderCommands;
        }

        public void RenderMeshCollectionCommited(List<RenderMeshData> meshPlotData)
        {
            // When reached through a remoting proxy the list and its contents are serialized
            // across, so the receiver does not share the caller's list instance.
            ManagedRenderCommands.RenderMeshCollectionCommited(meshPlotData);
        }

        public void NewRenderGeom(string label, double[] points, List<double[]> edgeVertexes, List<double[]> triangleVertexes, List<int[]> triangleIndices, List<double[]> sheetNormals, List<int> pointMap, List<int> edgeMap, List<int> boundaryMap, List<int> domainMap, List<int> edgeIdentities, List<int> triangleIdentities, Dictionary<int, List<int>> pointDomainGeomIdentities, Dictionary<int, List<int>> curvesDomainGeomIdentities, Dictionary<int, List<int>> sheetsDomainGeomIdentities, Dictionary<int, List<int>> solidsAdjacentSheets)
        {
            // Sixteen arguments are passed in declaration order, many of them List<int> or
            // Dictionary<int, List<int>>. Swapping two of the same type would still compile and
            // silently mix up maps such as pointMap and edgeMap.
            ManagedRenderCommands.NewRenderGeom(label, points, edgeVertexes, triangleVertexes, triangleIndices, sheetNormals, pointMap, edgeMap, boundaryMap, domainMap, edgeIdentities, triangleIdentities, pointDomainGeomIdentities, curvesDomainGeomIdentities, sheetsDomainGeomIdentities, solidsAdjacentSheets);
        }

        public void CreatePlot(int plotId, string plotType)
        {
            ManagedRenderCommands.CreatePlot(plotId, plotType);
        }

        public void RemovePlot(int plotId)
        {
            ManagedRenderCommands.RemovePlot(plotId);
        }

        public void FillPlot(string objectType, string plotID, string groups, string[] dataTypes, List<double[][]> data, List<double[,]> dataBounds, double[,] dataSetBounds, List<int[,]> dataElementIndices, List<double[,]> dataVerticesGroup, List<int[]> normalsIndexmap, List<float[,]> normalsGroups)
        {
            // Eleven arguments are passed in the same order, several of them List<double[,]>
            // values that differ only by position.
            ManagedRenderCommands.FillPlot(objectType, plotID, groups, dataTypes, data, dataBounds, dataSetBounds, dataElementIndices, dataVerticesGroup, normalsIndexmap, normalsGroups);
        }

        public void FillPlotInteractive(string objectType, string plotID, string groups, List<int[,]> dataElementIndices, List<double[,]> dataVerticesGroup)
        {
            // A reduced form of FillPlot that carries only element indices and vertex groups.
            ManagedRenderCommands.FillPlotInteractive(objectType, plotID, groups, dataElementIndices, dataVerticesGroup);
        }

        public void SetOverlayMarker(string iconFilePath, int height, int width, int[] imageData, int dpi)
        {
            // Image data, size and dpi go through untouched; nothing here ties the length of
            // imageData to height and width.
            ManagedRenderCommands.SetOverlayMarker(iconFilePath, height, width, imageData, dpi);
        }

        public void SetColorTable(int plotId, string colorTableName, bool isContinuos, double[,] colors)
        {
            // Plot id, table name, continuity flag and color matrix keep the order the target
            // method declares.
            ManagedRenderCommands.SetColorTable(plotId, colorTableName, isContinuos, colors);
        }

        public void ReverseColorTable(bool reverse)
        {
            ManagedRenderCommands.ReverseColorTable(reverse);
        }

        public void SymmetricColorTable(bool symmetric)
        {
            ManagedRenderCommands.SymmetricColorTable(symmetric);
        }

        public void ShowMeshWireFrame(bool showWireFrame)
        {
            ManagedRenderCommands.ShowMeshWireFrame(showWireFrame);
        }

        public void ShowMeshFaces(bool showMeshFaces)
        {
            ManagedRenderCommands.ShowMeshFaces(showMeshFaces);
        }

        public void ShowMeshLegend(bool showMeshWireFrame)
        {
            ManagedRenderCommands.ShowMeshLegend(showMeshWireFrame);
        }

        public void ShowLegend(bool showLegend)
        {
            ManagedRenderCommands.ShowLegend(showLegend);
        }

        public void SetSolidColor(int color)
        {
            ManagedRenderCommands.SetSolidColor(color);
        }

        public void SetMeshColorSource(int source)
        {
            ManagedRenderCommands.SetMeshColorSource(source);
        }

        public void SetWireFrameColor(int color)
        {
            ManagedRenderCommands.SetWireFrameColor(color);
        }

        /// <summary>
        /// Range arrays are forwarded without length or order checks; what counts as a valid range
        /// is left to the target.
        /// </summary>
        public void SetColorRange(double[] colorRange)
        {
            ManagedRenderCommands.SetColorRange(colorRange);
        }

        public void SetDataRange(double[] dataRange)
        {
            ManagedRenderCommands.SetDataRange(dataRange);
        }

        public void SetIsoLevels(double[] isoLevels)
        {
            ManagedRenderCommands.SetIsoLevels(isoLevels);
        }

        public void EnableAutomaticRange(string type)
        {
            ManagedRenderCommands.EnableAutomaticRange(type);
        }

        public void ConnectScene(string sceneTag)
        {
            // Scene tags are forwarded as plain strings; matching a tag to a scene happens in the
            // target.
            ManagedRenderCommands.ConnectScene(sceneTag);
        }

        public void CreateScene(string sceneTag)
        {
            ManagedRenderCommands.CreateScene(sceneTag);
        }

        public void ClearScene(string sceneTag)
        {
            ManagedRenderCommands.ClearScene(sceneTag);
        }

        public void ClearPlot()
        {
            ManagedRenderCommands.ClearPlot();
        }

        public void ClearMesh()
        {
            ManagedRenderCommands.ClearMesh();
        }

        public void ClearAll()
        {
            ManagedRenderCommands.ClearAll();
        }

        public void InteractiveLinePoints(double[,] lineData)
        {
            // The two-dimensional point arrays for interactive lines and points are forwarded
            // without reshaping.
            ManagedRenderCommands.InteractiveLinePoints(lineData);
        }

        public void InteractivePoints(double[,] pointData)
        {
            ManagedRenderCommands.InteractivePoints(pointData);
        }

        public void InteractiveLineSolidFraction(double solidFraction)
        {
            ManagedRenderCommands.InteractiveLineSolidFraction(solidFraction);
        }

        public void InteractiveClear()
        {
            ManagedRenderCommands.InteractiveClear();
        }

        public void PlotGroupStyle()
        {
            ManagedRenderCommands.PlotGroupStyle();
        }

        public void PlotStyle()
        {
            ManagedRenderCommands.PlotStyle();
        }

        public void SetTitle(string title)
        {
            ManagedRenderCommands.SetTitle(title);
        }

        public void SetArrowLogRange(double range)
        {
            ManagedRenderCommands.SetArrowLogRange(range);
        }

        public void SetArrowScalingType(string arrowbase)
        {
            ManagedRenderCommands.SetArrowScalingType(arrowbase);
        }

        public void SetArrowBase(string arrowbase)
        {
            ManagedRenderCommands.SetArrowBase(arrowbase);
        }

        public void SetCometTailScale(double scale)
        {
            ManagedRenderCommands.SetCometTailScale(scale);
        }

        /// <summary>
        /// Scale values are forwarded as given; no range is enforced at this layer.
        /// </summary>
        public void SetAutomaticScale(double scale)
        {
            ManagedRenderCommands.SetAutomaticScale(scale);
        }
    }
}
