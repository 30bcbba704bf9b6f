// Stand-in for the native renderer's event source: what the renderer would announce while it
// builds scenes, geometry, meshes and plots is made here from the values given, as the managed
// renderer events, and handed to MgdRendererEventManager like the native event listener does.
// Live CAD contexts are then told that their render data changed.
using System.Collections.Generic;
using System.Linq;
using mgdeventapi;

namespace cscadcontext3d
{
    public static class RendererEventSource
    {
        /// <summary>
        /// Geometry of one scene: point coordinates, curve and sheet vertexes (x, y, z in a row),
        /// sheet triangles and normals, the sheets of each solid, and the real ids of the
        /// domains, boundaries, edges and points in render order.
        /// </summary>
        public class GeometryData
        {
            public string Label;
            public double[][] Points = new double[0][];
            public double[][] Curves = new double[0][];
            public double[][] SheetVertexes = new double[0][];
            public int[][] SheetTriangles = new int[0][];
            public double[][] SheetNormals = new double[0][];
            public int[][] SolidSheets = new int[0][];
            public int[] DomainMap = new int[0];
            public int[] BoundaryMap = new int[0];
            public int[] EdgeMap = new int[0];
            public int[] PointMap = new int[0];
        }

        private static void Hand(MgdRendererEvent rendererEvent, MgdRendererEventType type, MgdEventTargetType targetType, string targetTag)
        {
            rendererEvent._propRendererEventType = type;
            rendererEvent._propEventTargetType = targetType;
            rendererEvent._propEventTargetTag = targetTag;
            MgdRendererEventManager.GetInstance().HandleNativeEvent(rendererEvent);
            ManagedCadContext.NotifyContextsChanged();
        }

        public static void CreateScene(string sceneTag, MgdSceneType sceneType)
        {
            Hand(new MgdEventCreateScene { _propSceneTag = sceneTag, _propSceneType = sceneType },
                MgdRendererEventType.CreateScene, MgdEventTargetType.MGD_TARGET_SCENE, sceneTag);
        }

        public static void ConnectScene(string canvasTag, string sceneTag)
        {
            Hand(new MgdEventConnectScene { _propSceneTag = sceneTag },
                MgdRendererEventType.ConnectScene, MgdEventTargetType.MGD_TARGET_CANVAS, canvasTag);
        }

        public static void RenderGeometry(string sceneTag, GeometryData geometry)
        {
            MgdEventRenderDataGeom geomEvent = new MgdEventRenderDataGeom
            {
                _propRenderDataAction = MgdRenderDataAction.MGD_ADD_RENDER_DATA,
                _propLabel = geometry.Label,
                _propObjectType = MgdObjectType3D.MGD_General3D,
                _propPoints = geometry.Points.Select(p => new MgdPoint3D { _propVertex = p }).ToArray(),
                _propCurves = geometry.Curves.Select(c => new MgdCurve3D { _propVertexes = c }).ToArray(),
                _propSheets = geometry.SheetVertexes.Select((v, i) => new MgdSheet3D
                {
                    _propVertexes = v,
                    _propTriangleIndices = geometry.SheetTriangles[i],
                    _propNormals = geometry.SheetNormals[i]
                }).ToArray(),
                _propSolids = geometry.SolidSheets.Select(s => new MgdSolid3D()).ToArray(),
                _propSolidToSheetAdjacents = CreateAdjacent(geometry.SolidSheets),
                _propDomainMap = geometry.DomainMap,
                _propBoundaryMap = geometry.BoundaryMap,
                _propEdgeMap = geometry.EdgeMap,
                _propPointMap = geometry.PointMap
            };
            geomEvent._propSolidToCurveAdjacents = CreateAdjacent(null);
            geomEvent._propSolidToPointAdjacents = CreateAdjacent(null);
            geomEvent._propSheetToCurveAdjacents = CreateAdjacent(null);
            geomEvent._propSheetToPointAdjacents = CreateAdjacent(null);
            geomEvent._propCurveToPointAdjacents = CreateAdjacent(null);
            geomEvent._propPointToSolidAdjacents = CreateAdjacent(null);
            geomEvent._propPointToSheetAdjacents = CreateAdjacent(null);
            geomEvent._propPointToCurveAdjacents = CreateAdjacent(null);
            geomEvent._propCurveToSolidAdjacents = CreateAdjacent(null);
            geomEvent._propCurveToSheetAdjacents = CreateAdjacent(null);
            geomEvent._propSheetToSolidAdjacents = CreateAdjacent(null);
            Hand(geomEvent, MgdRendererEventType.RenderDataGeom, MgdEventTargetType.MGD_TARGET_SCENE, sceneTag);
        }

        /// <summary>
        /// Adjacency lists by source index; null gives an adjacency without sources.
        /// </summary>
        private static MgdAdjacent CreateAdjacent(int[][] adjacentsBySource)
        {
            MgdAdjacent adjacent = new MgdAdjacent();
            if (adjacentsBySource == null)
            {
                return adjacent;
            }
            List<int> total = new List<int>();
            adjacent._propTotalSources = adjacentsBySource.Select(list =>
            {
                MgdAdjacent.MgdSourcePart part = new MgdAdjacent.MgdSourcePart { startIndex = total.Count, nAdjacents = list.Length };
                total.AddRange(list);
                return part;
            }).ToArray();
            adjacent._propTotalAdjacents = total.ToArray();
            return adjacent;
        }

        public static MgdRenderMesh CreateBoundaryMesh(int domainGeomIdentity, double[] vertexes, int[] triangleIndices, int[] quadIndices)
        {
            return new MgdRenderMeshBoundary3D
            {
                _propRenderMeshType = MgdRenderMeshType.MeshTypeSurface3D,
                _propDomainGeomIdentity = domainGeomIdentity,
                _propDimension = 3,
                _propEDimension = 2,
                _propVertexes = vertexes,
                _propTriangleIndices = triangleIndices,
                _propQuadIndices = quadIndices
            };
        }

        public static MgdRenderMesh CreateEdgeMesh(int domainGeomIdentity, double[] vertexes)
        {
            return new MgdRenderMeshEdge3D
            {
                _propRenderMeshType = MgdRenderMeshType.MeshTypeEdge3D,
                _propDomainGeomIdentity = domainGeomIdentity,
                _propDimension = 3,
                _propEDimension = 1,
                _propVertexes = vertexes
            };
        }

        public static void RenderMesh(string sceneTag, int sDim, params MgdRenderMesh[] renderMeshes)
        {
            Hand(new MgdEventRenderDataMesh { _propSDim = sDim, _propRenderMeshes = renderMeshes },
                MgdRendererEventType.RenderDataMesh, MgdEventTargetType.MGD_TARGET_SCENE, sceneTag);
        }

        public static void MarkParts(string sceneTag, MgdObjectPartType partType, MgdMarkType markType, bool markFlag, params int[] partIds)
        {
            Hand(new MgdEventMarkParts { _propPartType = partType, _propMarkType = markType, _propMarkFlag = markFlag, _propPartIds = partIds },
                MgdRendererEventType.MARK_PARTS, MgdEventTargetType.MGD_TARGET_SCENE, sceneTag);
        }

        public static void CreatePlot(string sceneTag, int plotId, MgdPlotType plotType)
        {
            Hand(new MgdEventCreatePlot { _propPlotID = plotId, _propPlotType = plotType },
                MgdRendererEventType.CreatePlot, MgdEventTargetType.MGD_TARGET_SCENE, sceneTag);
        }
    }
}
