/*
 * Declares commands that drive a managed renderer: committing mesh data, adding geometry with its
 * per-entity maps, creating, filling and removing plots, setting color tables, ranges, iso levels,
 * arrow scaling and display toggles, and creating, connecting or clearing scenes by tag. Plot IDs
 * are int in CreatePlot, RemovePlot and SetColorTable but string in FillPlot and
 * FillPlotInteractive, so callers converting between them must use one consistent text form.
 */
using System.Collections.Generic;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling;

namespace Rennetor.FendaTix.AddIn.DesktopHostHandling.ManagedRenderEvents
{
    public interface IManagedRenderCommands
    {
        void RenderMeshCollectionCommited(List<RenderMeshData> meshPlotData);

        /// <summary>
        /// The point, edge, boundary and domain maps follow the same four-way split as the entity
        /// strings in IMainWindowInitializer.SetSelection, and each dictionary groups int IDs under
        /// an int key.
        /// </summary>
        void NewRenderGeom(string label, double[] points, List<double[]> edgeVertexes, List<double[]> triangleVertexes,
            List<int[]> triangleIndices, List<double[]> sheetNormals, List<int> pointMap, List<int> edgeMap,
            List<int> boundaryMap, List<int> domainMap, List<int> edgeIdentities, List<int> triangleIdentities,
            Dictionary<int, List<int>> pointDomainGeomIdentities, Dictionary<int, List<int>> curvesDomainGeomIdentities,
            Dictionary<int, List<int>> sheetsDomainGeomIdentities, Dictionary<int, List<int>> solidsAdjacentSheets);

        void CreatePlot(int plotId, string plotType);

        void RemovePlot(int plotId);

        /// <summary>
        /// dataSetBounds is one 2D array for the whole set, while dataBounds, dataElementIndices,
        /// dataVerticesGroup and normalsGroups each hold one array per list entry.
        /// </summary>
        void FillPlot(string objectType, string plotID, string groups, string[] dataTypes, List<double[][]> data,
            List<double[,]> dataBounds, double[,] dataSetBounds, List<int[,]> dataElementIndices,
            List<double[,]> dataVerticesGroup, List<int[]> normalsIndexmap, List<float[,]> normalsGroups);

        /// <summary>
        /// Takes only element indices and vertices, a subset of FillPlot's arguments, with no data
        /// values, bounds or normals.
        /// </summary>
        void FillPlotInteractive(string objectType, string plotID, string groups, List<int[,]> dataElementIndices,
            List<double[,]> dataVerticesGroup);

        /// <summary>
        /// Image pixels arrive as a flat int array next to their height, width and dpi.
        /// </summary>
        void SetOverlayMarker(string iconFilePath, int height, int width, int[] imageData, int dpi);

        /// <summary>
        /// colors is a 2D double array, and isContinuos is passed alongside it as a separate flag.
        /// </summary>
        void SetColorTable(int plotId, string colorTableName, bool isContinuos, double[,] colors);

        void ReverseColorTable(bool reverse);

        void SymmetricColorTable(bool symmetric);

        void ShowMeshWireFrame(bool showWireFrame);

        void ShowMeshFaces(bool showMeshFaces);

        void ShowMeshLegend(bool showMeshWireFrame);

        void ShowLegend(bool showLegend);

        void SetSolidColor(int color);

        void SetMeshColorSource(int source);

        void SetWireFrameColor(int color);

        void SetColorRange(double[] colorRange);

        void SetDataRange(double[] dataRange);

        void SetIsoLevels(double[] isoLevels);

        void EnableAutomaticRange(string type);

        void ConnectScene(string sceneTag);

        void CreateScene(string sceneTag);

        void ClearScene(string sceneTag);

        void ClearPlot();

        void ClearMesh();

        void ClearAll();

        void InteractiveLinePoints(double[,] lineData);

        void InteractivePoints(double[,] pointData);

        void InteractiveLineSolidFraction(double solidFraction);

        void InteractiveClear();

        void PlotGroupStyle();

        void PlotStyle();

        void SetTitle(string title);

        void SetArrowLogRange(double range);

        void SetArrowScalingType(string arrowbase);

        void SetArrowBase(string arrowbase);

        void SetCometTailScale(double scale);

        void SetAutomaticScale(double scale);
    }
}
