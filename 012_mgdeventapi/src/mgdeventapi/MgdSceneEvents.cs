/*
 * Managed renderer events beside the geometry events of MgdEvents.cs: scene life cycle and
 * actions, render mask, picking, marking, mouse listeners, meshes and plots. Like the other
 * events, their values are filled when the event is made from the renderer's event and are read
 * only afterwards.
 */
namespace mgdeventapi
{
    /// <summary>
    /// Only code with internal access can set these fields, and listeners read them through the
    /// getters; an unset string reads as null and an unset enum as its 0 member,
    /// MGD_SCENE_UNDEFINED here.
    /// </summary>
    public class MgdEventCreateScene : MgdRendererEvent
    {
        internal string _propSceneTag;
        internal MgdSceneType _propSceneType;
        public string SceneTag { get { return _propSceneTag; } }
        public MgdSceneType SceneType { get { return _propSceneType; } }
    }

    public class MgdEventConnectScene : MgdRendererEvent
    {
        internal string _propSceneTag;
        public string SceneTag { get { return _propSceneTag; } }
    }

    /// <summary>
    /// Adds no values to the base event; its type alone identifies it.
    /// </summary>
    public class MgdEventDestroyScene : MgdRendererEvent
    {
    }

    public class MgdEventSceneAction : MgdRendererEvent
    {
        internal MgdSceneActionType _propSceneAction;
        public MgdSceneActionType SceneAction { get { return _propSceneAction; } }
    }

    /// <summary>
    /// Test the mesh bit with MgdRenderMasks.IsRenderMeshIncluded(RenderMask).
    /// </summary>
    public class MgdEventRenderMask : MgdRendererEvent
    {
        internal int _propRenderMask;
        public int RenderMask { get { return _propRenderMask; } }
    }

    public class MgdEventCanvasPickParameters : MgdRendererEvent
    {
        internal MgdPickTarget _propPickTarget;
        public MgdPickTarget PickTarget { get { return _propPickTarget; } }
    }

    /// <summary>
    /// The members with a Get prefix are properties, not methods.
    /// </summary>
    public class MgdEventMarkParts : MgdRendererEvent
    {
        internal MgdObjectPartType _propPartType;
        internal MgdMarkType _propMarkType;
        internal bool _propMarkFlag;
        internal bool _propMarkAll;
        internal int[] _propPartIds;
        public MgdObjectPartType PartType { get { return _propPartType; } }
        public MgdMarkType GetMarkType { get { return _propMarkType; } }
        public bool GetMarkFlag { get { return _propMarkFlag; } }
        public bool MarkAll { get { return _propMarkAll; } }
        /// <summary>
        /// Returns the stored array itself, so a listener that writes into it changes what every
        /// later listener of the same event sees; it is null when never set.
        /// </summary>
        public int[] GetPartIds { get { return _propPartIds; } }
    }

    public class MgdEventMouseManager : MgdRendererEvent
    {
        internal MgdMouseManagerAction _propActionType;
        public MgdMouseManagerAction ActionType { get { return _propActionType; } }
    }

    /// <summary>
    /// The getter hands out the stored mesh array itself, shared in the same way as the other array
    /// properties.
    /// </summary>
    public class MgdEventRenderDataMesh : MgdRendererEvent
    {
        internal int _propSDim;
        internal MgdRenderMesh[] _propRenderMeshes;
        public int SDim { get { return _propSDim; } }
        public MgdRenderMesh[] RenderMeshes { get { return _propRenderMeshes; } }
    }

    public class MgdEventCreatePlot : MgdRendererEvent
    {
        internal int _propPlotID;
        internal MgdPlotType _propPlotType;
        public int PlotID { get { return _propPlotID; } }
        public MgdPlotType PlotType { get { return _propPlotType; } }
    }

    public class MgdEventRemovePlot : MgdRendererEvent
    {
        internal int _propPlotID;
        public int PlotID { get { return _propPlotID; } }
    }

    /// <summary>
    /// MgdEventFillPlot derives from this class, so a type test for this class also matches full
    /// fill events; test for the derived type first.
    /// </summary>
    public class MgdEventFillPlotInteractive : MgdRendererEvent
    {
        internal MgdPlotObjectType _propObjectType;
        internal int _propPlotID;
        internal int _propGroups;
        /// <summary>
        /// Jagged arrays of two-dimensional arrays; the getters return these arrays without copying
        /// them.
        /// </summary>
        internal int[][,] _propDatasetElementIndices;
        internal double[][,] _propDatasetVerticesGroup;
        public MgdPlotObjectType ObjectType { get { return _propObjectType; } }
        public int PlotID { get { return _propPlotID; } }
        public int Groups { get { return _propGroups; } }
        public int[][,] DatasetElementIndices { get { return _propDatasetElementIndices; } }
        public double[][,] DatasetVerticesGroup { get { return _propDatasetVerticesGroup; } }
    }

    /// <summary>
    /// A fill event also carries every field of the interactive fill event, so code that reads only
    /// those fields can handle both alike.
    /// </summary>
    public class MgdEventFillPlot : MgdEventFillPlotInteractive
    {
        internal MgdPlotDataType[] _propDataTypes;
        /// <summary>
        /// A three-level jagged array; like the other array properties, its getter returns the
        /// stored instance, which is null if it was never set.
        /// </summary>
        internal double[][][] _propData;
        internal double[][,] _propDataBounds;
        internal double[,] _propDatasetBounds;
        internal int[][] _propDatasetNormalIndexMap;
        internal float[][,] _propDatasetNormalsGroup;
        public MgdPlotDataType[] DataTypes { get { return _propDataTypes; } }
        public double[][][] Data { get { return _propData; } }
        public double[][,] DataBounds { get { return _propDataBounds; } }
        public double[,] DatasetBounds { get { return _propDatasetBounds; } }
        public int[][] DatasetNormalIndexMap { get { return _propDatasetNormalIndexMap; } }
        public float[][,] DatasetNormalsGroup { get { return _propDatasetNormalsGroup; } }
    }

    public class MgdEventPlotStyle : MgdRendererEvent
    {
        internal int _propPlotID;
        internal MgdPlotStyleType _propStyleType;
        internal MgdPlotStyleData _propStyleData;
        public int PlotID { get { return _propPlotID; } }
        public MgdPlotStyleType StyleType { get { return _propStyleType; } }
        public MgdPlotStyleData StyleData { get { return _propStyleData; } }
    }

    public class MgdEventPlotGroupStyle : MgdRendererEvent
    {
        internal MgdPlotGroupStyleData _propStyleData;
        public MgdPlotGroupStyleData StyleData { get { return _propStyleData; } }
    }
}
