using System.Collections;
using System.Collections.Generic;
#if NATIVE_RENDERER
using fldatacarrier;
#endif

namespace mgdeventapi
{
    public class MgdVertex
    {
        public float x;
        public float y;
        public float z;

        public MgdVertex(float x_, float y_, float z_)
        {
            x = x_;
            y = y_;
            z = z_;
        }
    }

    public class MgdTriangleIndices
    {
        public int i;
        public int j;
        public int k;

        public MgdTriangleIndices(int i_, int j_, int k_)
        {
            i = i_;
            j = j_;
            k = k_;
        }
    }

    public class MgdQuadIndices
    {
        public int i;
        public int j;
        public int k;
        public int l;

        public MgdQuadIndices(int i_, int j_, int k_, int l_)
        {
            i = i_;
            j = j_;
            k = k_;
            l = l_;
        }
    }

    public class MgdRenderMesh
    {
        internal MgdRenderMeshType _propRenderMeshType;
        public MgdRenderMeshType RenderMeshType { get { return _propRenderMeshType; } }
        internal int _propDomainGeomIdentity;
        public int DomainGeomIdentity { get { return _propDomainGeomIdentity; } }
        internal int _propDimension;
        public int Dimension { get { return _propDimension; } }

        internal int _propEDimension;
        public int EDimension { get { return _propEDimension; } }

#if NATIVE_RENDERER
        protected unsafe MgdRenderMesh(RenderMesh* nativeMesh)
        {
            _propDimension = Module1.ahv(nativeMesh);
            _propDomainGeomIdentity = Module1.ahu(nativeMesh);
            _propEDimension = Module1.ahw(nativeMesh);
            _propRenderMeshType = MgdEventUtil.toMgdRenderMeshType(Module1.ago(nativeMesh));
        }
#else
        internal MgdRenderMesh()
        {
        }
#endif

    }

    public class MgdRendererEvent
    {
        internal string _propEventTargetTag;
        internal MgdEventTargetType _propEventTargetType;
        internal MgdRendererEventType _propRendererEventType;
        public MgdEventTargetType EventTargetType { get { return _propEventTargetType; } }
        public string EventTargetTag { get { return _propEventTargetTag; } }
        public MgdRendererEventType RendererEventType { get { return _propRendererEventType; } }
    }

    class EnumerableInteger : IEnumerable<int>
    {
        int[] totalArray;
        int offset;
        int count;

        internal EnumerableInteger(int[] totalArray_, int offset_, int count_)
        {
            totalArray = totalArray_;
            offset = offset_;
            count = count_;
        }

        public IEnumerator<int> GetEnumerator()
        {
            return new SubArrayEnumerator(totalArray, offset, count);
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorBase();
        }

        public virtual IEnumerator GetEnumeratorBase()
        {
            return this.GetEnumerator();
        }

        class SubArrayEnumerator : IEnumerator<int>
        {
            int[] totalArray;
            int offset;
            int count;
            int pos;

            public SubArrayEnumerator(int[] totalArray_, int offset_, int count_)
            {
                totalArray = totalArray_;
                offset = offset_;
                count = count_;
                pos = -1;
            }

            public virtual int Current
            {
                get
                {
                    return totalArray[pos + offset];
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            public virtual bool MoveNext()
            {
                return totalArray != null && ++pos < count;
            }

            public virtual void Reset()
            {
                pos = -1;
            }

            protected virtual void Dispose(bool disposing)
            {
            }

            public void Dispose()
            {
                Dispose(true);
                System.GC.SuppressFinalize(this);
            }
        }
    }

    public class MgdAdjacent
    {
        internal MgdSourcePart[] _propTotalSources;
        internal int[] _propTotalAdjacents;

        public int GetNumberOfAdjacents(int idx)
        {
            MgdSourcePart[] sources = _propTotalSources;
            if (sources != null && sources.Length > 0)
            {
                MgdSourcePart part = sources[idx];
                int start = part.startIndex;
                if (start >= 0)
                {
                    return part.nAdjacents;
                }
            }
            return 0;
        }

        public IEnumerable<int> GetAdjacents(int idx)
        {
            MgdSourcePart[] sources = _propTotalSources;
            if (sources != null && sources.Length > 0)
            {
                MgdSourcePart part = sources[idx];
                int start = part.startIndex;
                if (start >= 0)
                {
                    return new EnumerableInteger(_propTotalAdjacents, start, part.nAdjacents);
                }
            }
            return new EnumerableInteger(_propTotalAdjacents, 0, 0);
        }

        internal MgdAdjacent()
        {
        }

        internal bool isValid(int idx)
        {
            MgdSourcePart[] sources = _propTotalSources;
            if (sources != null && sources.Length > 0)
            {
                int start = sources[idx].startIndex;
                if (start >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        internal class MgdSourcePart
        {
            public int startIndex;
            public int nAdjacents;

            public MgdSourcePart()
            {
            }
        }
    }

    public class MgdBoundingBox
    {
        private float xmin;
        private float xmax;
        private float ymin;
        private float ymax;
        private float zmin;
        private float zmax;

        public MgdBoundingBox()
        {
        }

        public float XMin
        {
            get
            {
                return xmin;
            }
            set
            {
                xmin = value;
            }
        }

        public float XMax
        {
            get
            {
                return xmax;
            }
            set
            {
                xmax = value;
            }
        }

        public float YMin
        {
            get
            {
                return ymin;
            }
            set
            {
                ymin = value;
            }
        }

        public float YMax
        {
            get
            {
                return ymax;
            }
            set
            {
                ymax = value;
            }
        }

        public float ZMin
        {
            get
            {
                return zmin;
            }
            set
            {
                zmin = value;
            }
        }

        public float ZMax
        {
            get
            {
                return zmax;
            }
            set
            {
                zmax = value;
            }
        }
    }

    public class MgdPoint3D
    {
        internal double[] _propVertex;
        public double[] Vertex { get { return _propVertex; } }

        internal MgdPoint3D()
        {
        }
    }

    public class MgdCurve3D
    {
        internal double[] _propVertexes;
        internal MgdBoundingBox _propBoundingBox;

        public MgdBoundingBox BoundingBox { get { return _propBoundingBox; } }
        public double[] Vertexes { get { return _propVertexes; } }

        internal MgdCurve3D()
        {
        }
    }

    public class MgdSheet3D
    {
        internal int[] _propTriangleIndices;
        internal double[] _propVertexes;
        internal MgdBoundingBox _propBoundingBox;
        internal double[] _propNormals;
        public MgdBoundingBox BoundingBox { get { return _propBoundingBox; } }
        public double[] Vertexes { get { return _propVertexes; } }
        public double[] Normals { get { return _propNormals; } }
        public int[] TriangleIndices { get { return _propTriangleIndices; } }

        internal MgdSheet3D()
        {
        }
    }

    public class MgdSolid3D
    {
        internal MgdBoundingBox _propBoundingBox;
        public MgdBoundingBox BoundingBox { get { return _propBoundingBox; } }

        internal MgdSolid3D()
        {
        }
    }

    public class MgdEventRenderDataDrawGeom : MgdRendererEvent
    {
        internal MgdRenderDataAction _propRenderDataAction;
        internal MgdBoundingBox _propBoundingBox;
        internal string _propLabel;
        internal MgdSolid3D[] _propSolids;
        internal MgdSheet3D[] _propSheets;
        internal MgdCurve3D[] _propCurves;
        internal MgdPoint3D[] _propPoints;
        internal MgdObjectType3D _propObjectType;
        internal MgdAdjacent _propSolidToSheetAdjacents;
        internal MgdAdjacent _propSolidToCurveAdjacents;
        internal MgdAdjacent _propSolidToPointAdjacents;
        internal MgdAdjacent _propSheetToCurveAdjacents;
        internal MgdAdjacent _propSheetToPointAdjacents;
        internal MgdAdjacent _propCurveToPointAdjacents;
        internal MgdAdjacent _propPointToSolidAdjacents;
        internal MgdAdjacent _propPointToSheetAdjacents;
        internal MgdAdjacent _propPointToCurveAdjacents;
        internal MgdAdjacent _propCurveToSolidAdjacents;
        internal MgdAdjacent _propCurveToSheetAdjacents;
        internal MgdAdjacent _propSheetToSolidAdjacents;
        public MgdRenderDataAction RenderDataAction { get { return _propRenderDataAction; } }
        public MgdBoundingBox BoundingBox { get { return _propBoundingBox; } }
        public string Label { get { return _propLabel; } }
        public MgdSolid3D[] Solids { get { return _propSolids; } }
        public MgdSheet3D[] Sheets { get { return _propSheets; } }
        public MgdCurve3D[] Curves { get { return _propCurves; } }
        public MgdPoint3D[] Points { get { return _propPoints; } }
        public MgdObjectType3D ObjectType { get { return _propObjectType; } }
        public MgdAdjacent SolidToSheetAdjacents { get { return _propSolidToSheetAdjacents; } }
        public MgdAdjacent SolidToCurveAdjacents { get { return _propSolidToCurveAdjacents; } }
        public MgdAdjacent SolidToPointAdjacents { get { return _propSolidToPointAdjacents; } }
        public MgdAdjacent SheetToCurveAdjacents { get { return _propSheetToCurveAdjacents; } }
        public MgdAdjacent SheetToPointAdjacents { get { return _propSheetToPointAdjacents; } }
        public MgdAdjacent CurveToPointAdjacents { get { return _propCurveToPointAdjacents; } }
        public MgdAdjacent PointToSolidAdjacents { get { return _propPointToSolidAdjacents; } }
        public MgdAdjacent PointToSheetAdjacents { get { return _propPointToSheetAdjacents; } }
        public MgdAdjacent PointToCurveAdjacents { get { return _propPointToCurveAdjacents; } }
        public MgdAdjacent CurveToSolidAdjacents { get { return _propCurveToSolidAdjacents; } }
        public MgdAdjacent CurveToSheetAdjacents { get { return _propCurveToSheetAdjacents; } }
        public MgdAdjacent SheetToSolidAdjacents { get { return _propSheetToSolidAdjacents; } }
    }

    public class MgdEventRenderDataGeom : MgdEventRenderDataDrawGeom
    {
        internal int[] _propDomainMap;
        internal int[] _propBoundaryMap;
        internal int[] _propEdgeMap;
        internal int[] _propPointMap;
        public int[] DomainMap { get { return _propDomainMap; } }
        public int[] BoundaryMap { get { return _propBoundaryMap; } }
        public int[] EdgeMap { get { return _propEdgeMap; } }
        public int[] PointMap { get { return _propPointMap; } }
    }

#if NATIVE_RENDERER
    partial class MgdDataCarrierFactory
    {
        private MgdDataCarrierFactory()
        {
        }

        private static MgdDataCarrierFactory instance;
        public static MgdDataCarrierFactory getInstance()
        {
            if (instance == null)
            {
                instance = new MgdDataCarrierFactory();
            }
            return instance;
        }

        public unsafe MgdRenderMesh createMgdRenderMeshBoundary3D(RenderMeshBoundary3D* renderMesh)
        {
            return new MgdRenderMeshBoundary3D(renderMesh);
        }

        public unsafe MgdRenderMesh createMgdRenderMeshEdge3D(RenderMeshEdge3D* renderMesh)
        {
            return new MgdRenderMeshEdge3D(renderMesh);
        }

        public unsafe MgdBoundingBox createMgdBoundingBox(BoundingBox3D* native)
        {
            MgdBoundingBox box = new MgdBoundingBox();
            box.XMin = Module1.aev(native);
            box.XMax = Module1.aew(native);
            box.YMin = Module1.aex(native);
            box.YMax = Module1.aey(native);
            box.ZMin = Module1.aez(native);
            box.ZMax = Module1.afa(native);
            return box;
        }

        public unsafe MgdSolid3D[] createMgdSolid3DArray(RenderDrawGeom3D* native)
        {
            int count = Module1.agh(native);
            MgdSolid3D solid;
            MgdSolid3D[] solids = new MgdSolid3D[count];
            int i = 0;
            if (0 < count)
            {
                do
                {
                    solid = new MgdSolid3D();
                    solid._propBoundingBox = createMgdBoundingBox(Module1.agg(native, i));
                    solids[i] = solid;
                    i = i + 1;
                }
                while (i < count);
            }
            return solids;
        }

        public unsafe MgdSheet3D[] createMgdSheet3DArray(RenderDrawGeom3D* native)
        {
            int count = Module1.agi(native);
            MgdSheet3D sheet;
            Sheet3D* nativeSheet;
            MgdSheet3D[] sheets = new MgdSheet3D[count];
            int i = 0;
            if (0 < count)
            {
                do
                {
                    nativeSheet = Module1.agl(native, i);
                    sheet = new MgdSheet3D();
                    sheet._propBoundingBox = createMgdBoundingBox(Module1.afu(nativeSheet));
                    sheet._propVertexes = createMgdVertexArray(nativeSheet);
                    sheet._propNormals = createMgdVertexNormalArray(nativeSheet);
                    sheet._propTriangleIndices = createMgdTriangleArray(nativeSheet);
                    sheets[i] = sheet;
                    i = i + 1;
                }
                while (i < count);
            }
            return sheets;
        }

        public unsafe MgdCurve3D[] createMgdCurve3DArray(RenderDrawGeom3D* native)
        {
            int count = Module1.agj(native);
            MgdCurve3D curve;
            Curve3D* nativeCurve;
            MgdCurve3D[] curves = new MgdCurve3D[count];
            int i = 0;
            if (0 < count)
            {
                do
                {
                    nativeCurve = Module1.agm(native, i);
                    curve = new MgdCurve3D();
                    curve._propBoundingBox = createMgdBoundingBox(Module1.aes(nativeCurve));
                    curve._propVertexes = createMgdVertexArray(nativeCurve);
                    curves[i] = curve;
                    i = i + 1;
                }
                while (i < count);
            }
            return curves;
        }

        public unsafe MgdSolid3D createMgdSolid3D(RenderDrawGeom3D* native, int idx)
        {
            MgdSolid3D solid = new MgdSolid3D();
            solid._propBoundingBox = createMgdBoundingBox(Module1.agg(native, idx));
            return solid;
        }

        public unsafe MgdSheet3D createMgdSheet3D(Sheet3D* native)
        {
            MgdSheet3D sheet = new MgdSheet3D();
            sheet._propBoundingBox = createMgdBoundingBox(Module1.afu(native));
            sheet._propVertexes = createMgdVertexArray(native);
            sheet._propNormals = createMgdVertexNormalArray(native);
            sheet._propTriangleIndices = createMgdTriangleArray(native);
            return sheet;
        }

        public unsafe MgdCurve3D createMgdCurve3D(Curve3D* native)
        {
            MgdCurve3D curve = new MgdCurve3D();
            curve._propBoundingBox = createMgdBoundingBox(Module1.aes(native));
            curve._propVertexes = createMgdVertexArray(native);
            return curve;
        }

        public unsafe double[,] createMgdPlotDatasetBounds(PostDataObject* native)
        {
            return createMgdDoubleArray2D(Module1.afl(native));
        }
    }
#endif

    public class MgdRenderMeshBoundary3D : MgdRenderMesh
    {
        internal int[] _propQuadIndices;
        internal int[] _propTriangleIndices;
        internal double[] _propVertexes;

#if NATIVE_RENDERER
        public unsafe MgdRenderMeshBoundary3D(RenderMeshBoundary3D* mesh)
            : base((RenderMesh*)mesh)
        {
            _propVertexes = MgdDataCarrierFactory.getInstance().createMgdVertexArray(mesh);
            _propTriangleIndices = MgdDataCarrierFactory.getInstance().createMgdTriangleArray(mesh);
            _propQuadIndices = MgdDataCarrierFactory.getInstance().createMgdQuadArray(mesh);
        }
#else
        internal MgdRenderMeshBoundary3D()
        {
        }
#endif

        public double[] Vertexes { get { return _propVertexes; } }
        public int[] TriangleIndices { get { return _propTriangleIndices; } }
        public int[] QuadIndices { get { return _propQuadIndices; } }
    }

    public class MgdRenderMeshEdge3D : MgdRenderMesh
    {
        internal double[] _propVertexes;
        public double[] Vertexes { get { return _propVertexes; } }

#if NATIVE_RENDERER
        public unsafe MgdRenderMeshEdge3D(RenderMeshEdge3D* mesh)
            : base((RenderMesh*)mesh)
        {
            _propVertexes = MgdDataCarrierFactory.getInstance().createMgdVertexArray(mesh);
        }
#else
        internal MgdRenderMeshEdge3D()
        {
        }
#endif
    }

    public class MgdPlotStyleData
    {
        internal MgdPlotStyleData()
        {
        }
    }

    public class MgdPlotStyleDataBoolean : MgdPlotStyleData
    {
        public enum MgdSettingType
        {
            AutoDataRange = 17,
            ShowSolid = 16,
            ColorArrowVectors = 15,
            DrawColorAggregates = 14,
            SpatialMesh = 13,
            AutoScaleAxis = 12,
            MGD_Undefined = 11,
            MGD_SymmetrizeColorTable = 10,
            MGD_SphereWorldScaleUnits = 9,
            MGD_ShowMeshWireframe = 8,
            MGD_ShowMeshInterior = 7,
            MGD_ShowLegend = 6,
            MGD_ShowHeightAxis = 5,
            MGD_ShowGraphUnitCircle = 4,
            MGD_ShowGraphLegend = 3,
            MGD_ShowContourLabels = 2,
            MGD_ReverseColorTable = 1,
            MGD_InterpolatedLineMarkers = 0,
        }

        internal MgdSettingType _propSettingType;
        internal bool _propSettingValue;
        public MgdSettingType SettingType { get { return _propSettingType; } }
        public bool SettingValue { get { return _propSettingValue; } }
    }

    public class MgdPlotStyleDataDouble : MgdPlotStyleData
    {
        public enum MgdSettingType
        {
            RelativeSize = 17,
            MeshOffset = 16,
            MeshDisplacement = 15,
            MeshScale = 14,
            ArrowLength = 13,
            ArrowHeadScale = 12,
            ArrowRelativeNorm = 11,
            MGD_Undefined = 10,
            MGD_TubeRadiusScale = 9,
            MGD_SphereRadiusScale = 8,
            MGD_RibbonWidthScale = 7,
            MGD_IsoLevelShift = 6,
            MGD_HeightScale = 5,
            MGD_HeightOffset = 4,
            MGD_CometTailScale = 3,
            MGD_ArrowScale = 2,
            MGD_ArrowLogRange = 1,
            MGD_ArrowHeadLength = 0,
        }

        internal MgdSettingType _propSettingType;
        internal double _propSettingValue;
        public MgdSettingType SettingType { get { return _propSettingType; } }
        public double SettingValue { get { return _propSettingValue; } }
    }

    public class MgdPlotStyleDataDoubleArray : MgdPlotStyleData
    {
        public enum MgdSettingType
        {
            MGD_Undefined = 3,
            MGD_IsoLevels = 2,
            MGD_DataRange = 1,
            MGD_ColorRange = 0,
        }

        internal MgdSettingType _propSettingType;
        internal double[] _propSettingValue;
        public MgdSettingType SettingType { get { return _propSettingType; } }
        public double[] SettingValue { get { return _propSettingValue; } }
    }

    public class MgdPlotStyleDataInteger : MgdPlotStyleData
    {
        public enum MgdSettingType
        {
            FilterRange = 20,
            ArrowColor = 19,
            ColumnPosition = 18,
            DrawAggregatesEdges = 17,
            DrawAggregatesSurfaces = 16,
            DrawAggregatesWireframe = 15,
            UsingColorAggregates = 14,
            ColorByColorTable = 13,
            ArrowRelativeCutoff = 12,
            MGD_Undefined = 11,
            MGD_WireframeColor = 10,
            MGD_MeshColorSource = 9,
            MGD_MarkerStyle = 8,
            MGD_LineWidth = 7,
            MGD_LineStyle = 6,
            MGD_LabelColor = 5,
            MGD_InterpolatedLineMarkers = 4,
            MGD_CycleMarkerStyle = 3,
            MGD_CycleLineStyle = 2,
            MGD_CycleLineColor = 1,
            MGD_Color = 0,
        }

        internal MgdSettingType _propSettingType;
        internal int _propSettingValue;
        public MgdSettingType SettingType { get { return _propSettingType; } }
        public int SettingValue { get { return _propSettingValue; } }
    }

    public class MgdPlotStyleDataString : MgdPlotStyleData
    {
        public enum MgdSettingType
        {
            ColorTable = 4,
            MGD_Undefined = 3,
            MGD_PlotTitle = 2,
            MGD_ArrowScalingType = 1,
            MGD_ArrowBase = 0,
        }

        internal MgdSettingType _propSettingType;
        internal string _propSettingValue;
        public MgdSettingType SettingType { get { return _propSettingType; } }
        public string SettingValue { get { return _propSettingValue; } }
    }

    public class MgdPlotStyleDataStringArray : MgdPlotStyleData
    {
        public enum MgdSettingType
        {
            ColorList = 7,
            DimensionTitles = 6,
            ColorLegend = 5,
            FieldTitles = 4,
            MGD_Undefined = 3,
            MGD_GraphLegend = 2,
            MGD_PointLabels = 1,
            MGD_ContourLabels = 0,
        }

        internal MgdSettingType _propSettingType;
        internal string[] _propSettingValue;
        public MgdSettingType SettingType { get { return _propSettingType; } }
        public string[] SettingValue { get { return _propSettingValue; } }
    }

    public class MgdPlotStyleDataVoid : MgdPlotStyleData
    {
        public enum MgdSettingType
        {
            ColorRange = 3,
            MGD_Undefined = 2,
            MGD_AutomaticDataRange = 1,
            MGD_AutomaticColorRange = 0,
        }

        internal MgdSettingType _propSettingType;
        public MgdSettingType SettingType { get { return _propSettingType; } }
    }

    public class MgdPlotStyleDataColorTable : MgdPlotStyleData
    {
        internal string _propName;
        internal bool _propIsContinous;
        internal double[,] _propColors;
        public string Name { get { return _propName; } }
        public bool IsContinous { get { return _propIsContinous; } }
        public double[,] Colors { get { return _propColors; } }
    }

    public class MgdPlotGroupStyleData
    {
        internal MgdPlotGroupStyleData()
        {
        }
    }

    public class MgdPlotGroupStyleDataDouble : MgdPlotGroupStyleData
    {
        public enum MgdSettingType
        {
            StreamMarkerScale = 2,
            MGD_Undefined = 1,
            MGD_InteractiveLineSolidFraction = 0,
        }

        internal MgdSettingType _propSettingType;
        internal double _propSettingValue;
        public MgdSettingType SettingType { get { return _propSettingType; } }
        public double SettingValue { get { return _propSettingValue; } }
    }

    public class MgdPlotGroupStyleDataDoubleMatrix : MgdPlotGroupStyleData
    {
        public enum MgdSettingType
        {
            UpdateStreamMarker = 3,
            MGD_Undefined = 2,
            MGD_InteractivePoints = 1,
            MGD_InteractiveLinePoints = 0,
        }

        internal MgdSettingType _propSettingType;
        internal double[,] _propSettingValue;
        public MgdSettingType SettingType { get { return _propSettingType; } }
        public double[,] SettingValue { get { return _propSettingValue; } }
    }

    public class MgdPlotGroupStyleDataString : MgdPlotGroupStyleData
    {
        public enum MgdSettingType
        {
            StreamInitStyle = 10,
            StreamPlotMarkerStyle = 9,
            StreamMarker = 8,
            StreamplotMarker = 7,
            StreamMarkerStyle = 6,
            MGD_Undefined = 5,
            PlotGroupTitle = 4,
            MGD_YLabel = 3,
            MGD_XLabel = 2,
            MGD_LineLegendPosition = 1,
            MGD_LegendPosition = 0,
        }

        internal MgdSettingType _propSettingType;
        internal string _propSettingValue;
        public MgdSettingType SettingType { get { return _propSettingType; } }
        public string SettingValue { get { return _propSettingValue; } }
    }

    public class MgdPlotGroupStyleDataVoid : MgdPlotGroupStyleData
    {
        public enum MgdSettingType
        {
            AddStreamMarker = 2,
            MGD_Undefined = 1,
            MGD_InteractiveClear = 0,
        }

        internal MgdSettingType _propSettingType;
        public MgdSettingType SettingType { get { return _propSettingType; } }
    }

    public class MgdEventGeomOverlayPhysicsMarker : MgdRendererEvent
    {
        public enum MgdMarkerType
        {
            MGD_Undefined = 3,
            MGD_TangentMarker = 2,
            MGD_NormalMarker = 1,
            MGD_IconMarker = 0,
        }

        internal string _propIconFilePath;
        internal MgdMarkerType _propMarkerType;
        internal int _propEdim;
        internal int _propGeomId;
        internal bool _propIsReverse;
        internal bool _propIsOnUpSide;
        public string IconFilePath { get { return _propIconFilePath; } }
        public MgdMarkerType MarkerType { get { return _propMarkerType; } }
        public int Edim { get { return _propEdim; } }
        public int GeomId { get { return _propGeomId; } }
        public bool IsReverse { get { return _propIsReverse; } }
        public bool IsOnUpSide { get { return _propIsOnUpSide; } }
    }
}
