/*
 * Public static delegate fields act as hooks for render, plot and scene commands, one field per
 * command, each holding whatever handler is assigned to it. Because they are static, handlers are
 * shared by everything in one application domain, and each application domain has its own set.
 * Assigning with = replaces all existing handlers, while += adds one. A field with no handler is
 * null, so invoking it directly throws NullReferenceException.
 */
using System;
using System.Collections.Generic;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling;

namespace Rennetor.FendaTix.AddIn.DesktopHostHandling.ManagedRenderEvents
{
    public class RenderEvents
    {

        public static Action<List<RenderMeshData>> RenderMeshCollectionCommited;

        /// <summary>
        /// Its sixteen type parameters follow the order of NewRenderGeom's arguments in
        /// ManagedCommandsWrapper. Action allows no more than sixteen, so one more argument would
        /// need a custom delegate type.
        /// </summary>
        public static Action<string, double[], List<double[]>, List<double[]>, List<int[]>, List<double[]>, List<int>, List<int>,
                List<int>, List<int>, List<int>, List<int>, Dictionary<int, List<int>>, Dictionary<int, List<int>>,
                Dictionary<int, List<int>>, Dictionary<int, List<int>>> NewRenderGeomCalled;

        #region Plot Commands
        public static Action<int, string> CreatePlotCalled;

        public static Action<int> RemovePlotCalled;

        /// <summary>
        /// Its eleven type parameters follow the order of the FillPlot arguments in
        /// ManagedCommandsWrapper.
        /// </summary>
        public static Action<string, string, string, string[], List<double[][]>, List<double[,]>, double[,], List<int[,]>, List<double[,]>,
                                                List<int[]>, List<float[,]>> FillPlotCalled;

        public static Action<string, string, string, List<int[,]>, List<double[,]>> FillPlotInteractiveCalled;

        /// <summary>
        /// Matches SetOverlayMarker's signature: icon path, height, width, image data, dpi.
        /// </summary>
        public static Action<string, int, int, int[], int> SetOverlayMarkerCalled;

        public static Action<string, string, double[,], bool> SetColorTableCalled;

        public static Action<bool> ReverseColorTableCalled;

        public static Action<bool> SymmetrizeColorTableCalled;

        public static Action<bool> ShowMeshWireFrameCalled;

        public static Action<bool> ShowMeshFacesCalled;

        public static Action<bool> ShowMeshLegendCalled;

        public static Action<bool> ShowLegendCalled;

        public static Action<int> SetSolidColorCalled;

        public static Action<int> SetMeshColorSourceCalled;

        public static Action<int> SetWireFrameColorCalled;

        public static Action<double[]> SetColorRangeCalled;

        public static Action<double[]> SetDataRangeCalled;

        public static Action<double[]> SetIsoLevelsCalled;

        public static Action<string> EnableAutomaticRangeCalled;

        public static Action<double> SetAutomaticScaleCalled;

        public static Action<double> SetCometTailScaleCalled;

        public static Action<string> SetArrowBaseCalled;

        public static Action<string> SetArrowScalingTypeCalled;

        public static Action<double> SetArrowLogRangeCalled;

        public static Action<string> SetTitleCalled;

        /// <summary>
        /// PlotStyle, PlotGroupStyle, InteractiveClear and the three clear commands take no
        /// arguments and so use the non-generic Action.
        /// </summary>
        public static Action PlotStyleCalled;

        public static Action PlotGroupStyleCalled;

        public static Action InteractiveClearCalled;

        public static Action<double> InteractiveLineSolidFractionCalled;

        public static Action<double[,]> InteractivePointsCalled;

        public static Action<double[,]> InteractiveLinePointsCalled;

        public static Action ClearAllCalled;

        public static Action ClearMeshCalled;

        public static Action ClearPlotCalled;

        public static Action<string> ClearSceneCalled;

        public static Action<string> CreateSceneCalled;

        public static Action<string> ConnectSceneCalled;
        #endregion
    }
}
