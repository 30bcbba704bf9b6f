/*
 * Managed enums of the renderer event model: which event it is, what it targets, and the kinds of
 * scenes, parts, marks, picks, mouse actions, scene actions, meshes and plots the events carry.
 * The MGD_ names are the managed counterparts of the native renderer's enums.
 */
namespace mgdeventapi
{
    /// <summary>
    /// Members have no explicit values, so each number is the member's position: NotSupported is 0,
    /// CreateScene 1, DESTROY_SCENE 21 and SET_CAMERA_ANGLE_AND_SCALE 37; inserting or reordering a
    /// member renumbers every member after it.
    /// </summary>
    public enum MgdRendererEventType
    {
        NotSupported,
        CreateScene,
        ConnectScene,
        SceneAction,
        RenderDataGeom,
        RenderDataGeomNoPick,
        RenderDataGeomPick,
        RenderDataGeomOverlayMarkerImage,
        RenderDataMesh,
        RenderDataScatterPoint,
        RenderDataScatterCurve,
        RenderDataCurve,
        RenderDataSurface,
        RenderDataArrow,
        RenderDataSlice,
        CreatePlot,
        RemovePlot,
        FillPlot,
        FillPlotInteractive,
        PlotStyle,
        PlotGroupStyle,
        DESTROY_SCENE,
        RENDER_MASK,
        CHANGE_PICKING_PARAMETERS,
        MARK_PARTS,
        ENABLE_MOUSE_EVENTS,
        GEOMETRY_BOOL_OPERATION,
        RENDER_PARTITIONED_SCENE,
        CLEAR_ALL_LINK_DOMAINS,
        END_RENDER_SCENE,
        FACE_DRAW_TEXTURED,
        END_TRANSPARENCY_SORT,
        INSERT_ORTHOGONAL_SLICE,
        MOVE_GEOMETRY_ON_CURVE,
        PICK_NEXT_OBJECT,
        PICK_PERSISTENT_EVENT,
        SET_CAMERA_ANGLE,
        SET_CAMERA_ANGLE_AND_SCALE
    }

    /// <summary>
    /// Numbered by position: MGD_TARGET_NA is 0 and CONTEXT is 5.
    /// </summary>
    public enum MgdEventTargetType
    {
        MGD_TARGET_NA,
        MGD_TARGET_SCENE,
        MGD_TARGET_CANVAS,
        MGD_TARGET_GLOBAL,
        MGD_TARGET_VIEW,
        CONTEXT
    }

    /// <summary>
    /// SURFACE, VOLUME and BOUNDARY follow the workplane entry and take the values 13, 14 and 15.
    /// </summary>
    public enum MgdSceneType
    {
        MGD_SCENE_UNDEFINED,
        MGD_SCENE_DRAW_1D,
        MGD_SCENE_DRAW_2D,
        MGD_SCENE_DRAW_3D,
        MGD_SCENE_GEOM_1D,
        MGD_SCENE_GEOM_2D,
        MGD_SCENE_GEOM_3D,
        MGD_SCENE_POST_GRAPH,
        MGD_SCENE_POST_POLAR,
        MGD_SCENE_POST_2D,
        MGD_SCENE_POST_3D,
        MGD_SCENE_DIAGRAM,
        MGD_SCENE_WORKPLANE,
        SURFACE,
        VOLUME,
        BOUNDARY
    }

    /// <summary>
    /// FilterScene and ZoomScene come last, with the values 7 and 8.
    /// </summary>
    public enum MgdSceneActionType
    {
        MGD_SCENE_ACTION_UNDEFINED,
        MGD_SCENE_ACTION_CLEAR_SCENE,
        MGD_SCENE_ACTION_CLEAR_MESH,
        MGD_SCENE_ACTION_CLEAR_PLOTS,
        MGD_FOCUS_DRAW_ON_WORKPLANE,
        MGD_STOP_FOCUS_DRAW_ON_WORKPLANE,
        MGD_SCENE_ACTION_CLEAR_PROJECTION,
        FilterScene,
        ZoomScene
    }

    /// <summary>
    /// This is the only enum here with explicit values, so its numbers stay fixed if the names are
    /// moved; MGD_MarkFeatureLastNr is 8, one above MGD_MarkFeature3.
    /// </summary>
    public enum MgdMarkType
    {
        MGD_MarkTypeUndefined = 0,
        MGD_MarkSelected = 1,
        MGD_MarkLocked = 2,
        MGD_MarkSuppressed = 3,
        MGD_MarkUnpickable = 4,
        MGD_MarkFeature1 = 5,
        MGD_MarkFeature2 = 6,
        MGD_MarkFeature3 = 7,
        MGD_MarkFeatureLastNr = 8
    }

    /// <summary>
    /// Zero is MGD_ObjectOnlyPart rather than an undefined value, so a part type field that was
    /// never set reads as that member.
    /// </summary>
    public enum MgdObjectPartType
    {
        MGD_ObjectOnlyPart,
        MGD_PointPart,
        MGD_EdgePart,
        MGD_FacePart,
        MGD_SubdomainPart,
        MGD_EmptyPart
    }

    /// <summary>
    /// The default value, 0, is MGD_PickNothing.
    /// </summary>
    public enum MgdPickTarget
    {
        MGD_PickNothing,
        MGD_PickObject,
        MGD_PickSubdomain,
        MGD_PickBoundary,
        MGD_PickEdge,
        MGD_PickPoint,
        MGD_PickPlot,
        MGD_PickOverlay,
        MGD_PickDiagramEntity
    }

    /// <summary>
    /// Numbered by position, so MGD_MOUSEBEHAVIOR_REMOVEALL is 3.
    /// </summary>
    public enum MgdMouseManagerAction
    {
        MGD_MOUSEBEHAVIOR_UNDEFINED,
        MGD_MOUSEBEHAVIOR_ADD,
        MGD_MOUSEBEHAVIOR_REMOVE,
        MGD_MOUSEBEHAVIOR_REMOVEALL
    }

    /// <summary>
    /// Numbered by position, so VISIBILITY is 2.
    /// </summary>
    public enum MgdEventOverlayBoolType
    {
        MGD_OverlayBoolTypeUndefined,
        MGD_ShowVisualizationToolbox,
        VISIBILITY
    }

    public enum MgdRenderDataAction
    {
        MGD_UNDEFINED,
        MGD_ADD_RENDER_DATA,
        MGD_REMOVE_RENDER_DATA
    }

    /// <summary>
    /// The default value, 0, is MGD_General3D and not an undefined entry.
    /// </summary>
    public enum MgdObjectType3D
    {
        MGD_General3D,
        MGD_Solid3D,
        MGD_Face3D,
        MGD_Curve3D,
        MGD_Point3D,
        MGD_Overlay
    }

    /// <summary>
    /// The default value, 0, is MeshTypeDefault.
    /// </summary>
    public enum MgdRenderMeshType
    {
        MeshTypeDefault,
        MeshTypeEdge3D,
        MeshTypeDomain3D,
        MeshTypeSurface3D
    }

    /// <summary>
    /// The positions differ from MgdPlotObjectType after the first few entries: both give 5 to a
    /// contour member, but 6 is MGD_PlotCoordSys2D here and MGD_Contour3D there, so a value of one
    /// enum cannot be cast to the other.
    /// </summary>
    public enum MgdPlotType
    {
        MGD_PlotUnknown,
        MGD_PlotArrow2D,
        MGD_PlotArrow3D,
        MGD_PlotComet2D,
        MGD_PlotComet3D,
        MGD_PlotContour,
        MGD_PlotCoordSys2D,
        MGD_PlotCoordSys3D,
        MGD_PlotDomainMesh3D,
        MGD_PlotEdge2D,
        MGD_PlotEdge3D,
        MGD_PlotGraph,
        MGD_PlotInteractive,
        MGD_PlotIsoInteractive3D,
        MGD_PlotIsoSurface3D,
        MGD_PlotMesh2D,
        MGD_PlotMesh3D,
        MGD_PlotPointLabel2D,
        MGD_PlotPointLabel3D,
        MGD_PlotPrincipal2D,
        MGD_PlotPrincipal3D,
        MGD_PlotRibbon3D,
        MGD_PlotSlice3D,
        MGD_PlotSphere2D,
        MGD_PlotSphere3D,
        MGD_PlotSurface2D,
        MGD_PlotSurface3D,
        MGD_PlotTube2D,
        MGD_PlotTube3D,
        MGD_PlotVolume3D
    }

    public enum MgdPlotObjectType
    {
        MGD_Invalid,
        MGD_Arrow2D,
        MGD_Arrow3D,
        MGD_Comet2D,
        MGD_Comet3D,
        MGD_Contour2D,
        MGD_Contour3D,
        MGD_CoordSys2D,
        MGD_CoordSys3D,
        MGD_Edge2D,
        MGD_Edge2DTube,
        MGD_Edge3D,
        MGD_Edge3DRibbon,
        MGD_Edge3DTube,
        MGD_Graph,
        MGD_Interactive,
        MGD_Isosurface,
        MGD_IsosurfaceInteractive,
        MGD_MaxMin2D,
        MGD_MaxMin3D,
        MGD_Mesh2D,
        MGD_Mesh3D,
        MGD_Principal2D,
        MGD_Principal3D,
        MGD_Slice,
        MGD_Sphere2D,
        MGD_Sphere3D,
        MGD_Surface2D,
        MGD_Surface3D,
        MGD_Volume3D
    }

    /// <summary>
    /// The numbers of the matrix members do not follow their names: MGD_Matrix11 is 11, but
    /// MGD_Matrix21 is 14 and MGD_Matrix33 is 19; MGD_Size, the last member, is 22.
    /// </summary>
    public enum MgdPlotDataType
    {
        MGD_Undefined,
        MGD_Color,
        MGD_DeformX,
        MGD_DeformY,
        MGD_DeformZ,
        MGD_Height,
        MGD_Radius,
        MGD_Filter,
        MGD_VectorX,
        MGD_VectorY,
        MGD_VectorZ,
        MGD_Matrix11,
        MGD_Matrix12,
        MGD_Matrix13,
        MGD_Matrix21,
        MGD_Matrix22,
        MGD_Matrix23,
        MGD_Matrix31,
        MGD_Matrix32,
        MGD_Matrix33,
        MGD_IsoLevel,
        MGD_Mesh,
        MGD_Size
    }

    /// <summary>
    /// There is no undefined member: the default value 0 is Surface, so a style type that was never
    /// set reads as Surface.
    /// </summary>
    public enum MgdPlotStyleType
    {
        Surface,
        Arrow,
        Volume,
        CometTrace,
        MeshSurface,
        MeshLine,
        Point,
        ParticleTrace,
        Pie
    }

    /// <summary>
    /// Bits of the render mask a RenderMask event carries.
    /// </summary>
    public static class MgdRenderMasks
    {
        /// <summary>
        /// Bit 0 of the mask; no other bits are named here.
        /// </summary>
        public const int RenderMesh = 0x1;

        /// <summary>
        /// Tests only that bit: a mask of 5 (binary 101) gives 5 &amp; 1 = 1 and so true, while a
        /// mask of 6 gives 0 and so false, whatever the other bits hold.
        /// </summary>
        public static bool IsRenderMeshIncluded(int renderMask)
        {
            return (renderMask & RenderMesh) != 0;
        }
    }
}
