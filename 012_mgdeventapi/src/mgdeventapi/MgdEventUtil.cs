/*
 * Translates enum values from the flgraphics3d and fldatacarrier libraries into the matching Mgd
 * enums, so that events can be exposed through mgdeventapi's own types. Each method is a static
 * switch with a return in every branch. It maps one source member to one target member and sends
 * anything unlisted to a default branch, so no method throws and an unknown or out-of-range value
 * is turned into that default rather than rejected. The methods share no state and can be called
 * in any order. The toPlotStyleDataSettingType and toPlotGroupStyleDataSettingType names are
 * overloaded, and the compiler picks the variant from the argument's static type.
 */
using System;
using fldatacarrier;

namespace mgdeventapi
{
    /// <summary>
    /// Has no access modifier, so it is internal and only this assembly can call the converters. It
    /// holds no fields, and each method reads nothing but its argument.
    /// </summary>
    class MgdEventUtil
    {
        /// <summary>
        /// Only the add and remove actions have counterparts. Any other action value, including an
        /// integer cast to the enum outside its members, becomes MGD_UNDEFINED, so a caller that
        /// branches only on add and remove will do nothing for such values.
        /// </summary>
        public static MgdRenderDataAction toMgdRenderDataAction(flgraphics3d.RenderDataAction action_)
        {
            switch (action_)
            {
                case flgraphics3d.RenderDataAction.ADD_RENDERDATA: return MgdRenderDataAction.MGD_ADD_RENDER_DATA;
                case flgraphics3d.RenderDataAction.REMOVE_RENDERDATA: return MgdRenderDataAction.MGD_REMOVE_RENDER_DATA;
                default: return MgdRenderDataAction.MGD_UNDEFINED;
            }
        }

        /// <summary>
        /// Three carrier kinds map to geom, mesh and plot carrier, and everything else yields
        /// MGD_UNUSED. The case labels name IDataCarrier without qualification through the
        /// fldatacarrier using directive, so they refer to the same enum as the fully qualified
        /// parameter type.
        /// </summary>
        public static MgdDataCarrierType toMgdDataCarrierType(fldatacarrier.IDataCarrier.DataCarrierType type_)
        {
           switch(type_)
           {
              case IDataCarrier.DataCarrierType.DrawGeom: return MgdDataCarrierType.MGD_GEOM;
              case IDataCarrier.DataCarrierType.RenderMesh: return MgdDataCarrierType.MGD_MESH;
              case IDataCarrier.DataCarrierType.PlotObject: return MgdDataCarrierType.MGD_PLOT_CARRIER;
              default: return MgdDataCarrierType.MGD_UNUSED;
           }
        }

        /// <summary>
        /// The edge, domain and surface mesh types keep their names. Any other value becomes
        /// MeshTypeDefault.
        /// </summary>
        public static MgdRenderMeshType toMgdRenderMeshType(fldatacarrier.RenderMesh.Type type_)
        {
            switch (type_)
            {
                case fldatacarrier.RenderMesh.Type.MeshTypeEdge3D: return MgdRenderMeshType.MeshTypeEdge3D;
                case fldatacarrier.RenderMesh.Type.MeshTypeDomain3D: return MgdRenderMeshType.MeshTypeDomain3D;
                case fldatacarrier.RenderMesh.Type.MeshTypeSurface3D: return MgdRenderMeshType.MeshTypeSurface3D;
                default: return MgdRenderMeshType.MeshTypeDefault;
            }
        }

        /// <summary>
        /// Six geometry types map one to one. The default also returns MGD_Overlay, the same result
        /// as OVERLAY, so an unlisted or out-of-range value comes back as an overlay, and the
        /// result alone cannot tell the two apart.
        /// </summary>
        public static MgdGeomType toMgdGeomType(fldatacarrier.RenderDrawGeom.Type type_)
        {
            switch (type_)
            {
                case RenderDrawGeom.Type.GENERAL_3D: return MgdGeomType.MGD_General3D;
                case RenderDrawGeom.Type.SOLID_3D: return MgdGeomType.MGD_Solid3D;
                case RenderDrawGeom.Type.FACE_3D: return MgdGeomType.MGD_Face3D;
                case RenderDrawGeom.Type.CURVE_3D: return MgdGeomType.MGD_Curve3D;
                case RenderDrawGeom.Type.POINT_3D: return MgdGeomType.MGD_Point3D;
                case RenderDrawGeom.Type.OVERLAY: return MgdGeomType.MGD_Overlay;
                default: return MgdGeomType.MGD_Overlay; //Default MGD_Overlay
            }
        }

        /// <summary>
        /// Twelve scene kinds map one to one, covering the draw, geom and post families with their
        /// 1D, 2D and 3D variants plus graph, polar, diagram and workplane. Any other SceneType
        /// value becomes MGD_SCENE_UNDEFINED.
        /// </summary>
        public static MgdSceneType toMgdSceneType(flgraphics3d.SceneType type_)
        {
            switch (type_)
            {
                case flgraphics3d.SceneType.SCENE_DRAW_1D: return MgdSceneType.MGD_SCENE_DRAW_1D;
                case flgraphics3d.SceneType.SCENE_DRAW_2D: return MgdSceneType.MGD_SCENE_DRAW_2D;
                case flgraphics3d.SceneType.SCENE_DRAW_3D: return MgdSceneType.MGD_SCENE_DRAW_3D;
                case flgraphics3d.SceneType.SCENE_GEOM_1D: return MgdSceneType.MGD_SCENE_GEOM_1D;
                case flgraphics3d.SceneType.SCENE_GEOM_2D: return MgdSceneType.MGD_SCENE_GEOM_2D;
                case flgraphics3d.SceneType.SCENE_GEOM_3D: return MgdSceneType.MGD_SCENE_GEOM_3D;
                case flgraphics3d.SceneType.SCENE_POST_GRAPH: return MgdSceneType.MGD_SCENE_POST_GRAPH;
                case flgraphics3d.SceneType.SCENE_POST_POLAR: return MgdSceneType.MGD_SCENE_POST_POLAR;
                case flgraphics3d.SceneType.SCENE_POST_2D: return MgdSceneType.MGD_SCENE_POST_2D;
                case flgraphics3d.SceneType.SCENE_POST_3D: return MgdSceneType.MGD_SCENE_POST_3D;
                case flgraphics3d.SceneType.SCENE_DIAGRAM: return MgdSceneType.MGD_SCENE_DIAGRAM;
                case flgraphics3d.SceneType.SCENE_WORKPLANE: return MgdSceneType.MGD_SCENE_WORKPLANE;
                default: return MgdSceneType.MGD_SCENE_UNDEFINED;
            }
        }


        /// <summary>
        /// Each of the 29 listed plot types maps to the Mgd member with the same name and an MGD_
        /// prefix, and anything else becomes MGD_PlotUnknown. A PlotType member that has no case
        /// here therefore reaches consumers as unknown rather than raising an error. The source
        /// enum has a single PlotContour, while the post data object conversion below keeps
        /// Contour2D and Contour3D apart.
        /// </summary>
        public static MgdPlotType toMgdPlotType(flgraphics3d.PlotType type_)
        {
           switch(type_)
           {
              case flgraphics3d.PlotType.PlotArrow2D: return MgdPlotType.MGD_PlotArrow2D;
              case flgraphics3d.PlotType.PlotArrow3D: return MgdPlotType.MGD_PlotArrow3D;
              case flgraphics3d.PlotType.PlotComet2D: return MgdPlotType.MGD_PlotComet2D;
              case flgraphics3d.PlotType.PlotComet3D: return MgdPlotType.MGD_PlotComet3D;
              case flgraphics3d.PlotType.PlotContour: return MgdPlotType.MGD_PlotContour;
              case flgraphics3d.PlotType.PlotCoordSys2D: return MgdPlotType.MGD_PlotCoordSys2D;
              case flgraphics3d.PlotType.PlotCoordSys3D: return MgdPlotType.MGD_PlotCoordSys3D;
              case flgraphics3d.PlotType.PlotDomainMesh3D: return MgdPlotType.MGD_PlotDomainMesh3D;
              case flgraphics3d.PlotType.PlotEdge2D: return MgdPlotType.MGD_PlotEdge2D;
              case flgraphics3d.PlotType.PlotEdge3D: return MgdPlotType.MGD_PlotEdge3D;
              case flgraphics3d.PlotType.PlotGraph: return MgdPlotType.MGD_PlotGraph;
              case flgraphics3d.PlotType.PlotInteractive: return MgdPlotType.MGD_PlotInteractive;
              case flgraphics3d.PlotType.PlotIsoInteractive3D: return MgdPlotType.MGD_PlotIsoInteractive3D;
              case flgraphics3d.PlotType.PlotIsoSurface3D: return MgdPlotType.MGD_PlotIsoSurface3D;
              case flgraphics3d.PlotType.PlotMesh2D: return MgdPlotType.MGD_PlotMesh2D;
              case flgraphics3d.PlotType.PlotMesh3D: return MgdPlotType.MGD_PlotMesh3D;
              case flgraphics3d.PlotType.PlotPointLabel2D: return MgdPlotType.MGD_PlotPointLabel2D;
              case flgraphics3d.PlotType.PlotPointLabel3D: return MgdPlotType.MGD_PlotPointLabel3D;
              case flgraphics3d.PlotType.PlotPrincipal2D: return MgdPlotType.MGD_PlotPrincipal2D;
              case flgraphics3d.PlotType.PlotPrincipal3D: return MgdPlotType.MGD_PlotPrincipal3D;
              case flgraphics3d.PlotType.PlotRibbon3D: return MgdPlotType.MGD_PlotRibbon3D;
              case flgraphics3d.PlotType.PlotSlice3D: return MgdPlotType.MGD_PlotSlice3D;
              case flgraphics3d.PlotType.PlotSphere2D: return MgdPlotType.MGD_PlotSphere2D;
              case flgraphics3d.PlotType.PlotSphere3D: return MgdPlotType.MGD_PlotSphere3D;
              case flgraphics3d.PlotType.PlotSurface2D: return MgdPlotType.MGD_PlotSurface2D;
              case flgraphics3d.PlotType.PlotSurface3D: return MgdPlotType.MGD_PlotSurface3D;
              case flgraphics3d.PlotType.PlotTube2D: return MgdPlotType.MGD_PlotTube2D;
              case flgraphics3d.PlotType.PlotTube3D: return MgdPlotType.MGD_PlotTube3D;
              case flgraphics3d.PlotType.PlotVolume3D: return MgdPlotType.MGD_PlotVolume3D;
              default: return MgdPlotType.MGD_PlotUnknown;
           }
        }

        /// <summary>
        /// Only the three axes X, Y and Z are mapped. Any other Direction value becomes MGD_UNDEF.
        /// </summary>
        public static MgdDirection toMgdDirection(fldatacarrier.PostDataObject.Direction type_)
        {
           switch(type_)
           {
              case fldatacarrier.PostDataObject.Direction.X: return MgdDirection.MGD_X;
              case fldatacarrier.PostDataObject.Direction.Y: return MgdDirection.MGD_Y;
              case fldatacarrier.PostDataObject.Direction.Z: return MgdDirection.MGD_Z;
              default: return MgdDirection.MGD_UNDEF;
           }
        }

        /// <summary>
        /// Returns MgdPlotObjectType, not a type named after the method. The 29 PostDataObject
        /// types map by name, including the tube and ribbon edge variants and the two isosurface
        /// kinds, which stay distinct. Unlisted values become MGD_Invalid.
        /// </summary>
        public static MgdPlotObjectType toMgdPostDataObjectType(fldatacarrier.PostDataObject.Type type_)
        {
           switch(type_)
           {
              case fldatacarrier.PostDataObject.Type.Arrow2D: return MgdPlotObjectType.MGD_Arrow2D;
              case fldatacarrier.PostDataObject.Type.Arrow3D: return MgdPlotObjectType.MGD_Arrow3D;
              case fldatacarrier.PostDataObject.Type.Comet2D: return MgdPlotObjectType.MGD_Comet2D;
              case fldatacarrier.PostDataObject.Type.Comet3D: return MgdPlotObjectType.MGD_Comet3D;
              case fldatacarrier.PostDataObject.Type.Contour2D: return MgdPlotObjectType.MGD_Contour2D;
              case fldatacarrier.PostDataObject.Type.Contour3D: return MgdPlotObjectType.MGD_Contour3D;
              case fldatacarrier.PostDataObject.Type.CoordSys2D: return MgdPlotObjectType.MGD_CoordSys2D;
              case fldatacarrier.PostDataObject.Type.CoordSys3D: return MgdPlotObjectType.MGD_CoordSys3D;
              case fldatacarrier.PostDataObject.Type.Edge2D: return MgdPlotObjectType.MGD_Edge2D;
              case fldatacarrier.PostDataObject.Type.Edge2DTube: return MgdPlotObjectType.MGD_Edge2DTube;
              case fldatacarrier.PostDataObject.Type.Edge3D: return MgdPlotObjectType.MGD_Edge3D;
              case fldatacarrier.PostDataObject.Type.Edge3DRibbon: return MgdPlotObjectType.MGD_Edge3DRibbon;
              case fldatacarrier.PostDataObject.Type.Edge3DTube: return MgdPlotObjectType.MGD_Edge3DTube;
              case fldatacarrier.PostDataObject.Type.Graph: return MgdPlotObjectType.MGD_Graph;
              case fldatacarrier.PostDataObject.Type.Interactive: return MgdPlotObjectType.MGD_Interactive;
              case fldatacarrier.PostDataObject.Type.Isosurface: return MgdPlotObjectType.MGD_Isosurface;
              case fldatacarrier.PostDataObject.Type.IsosurfaceInteractive: return MgdPlotObjectType.MGD_IsosurfaceInteractive;
              case fldatacarrier.PostDataObject.Type.MaxMin2D: return MgdPlotObjectType.MGD_MaxMin2D;
              case fldatacarrier.PostDataObject.Type.MaxMin3D: return MgdPlotObjectType.MGD_MaxMin3D;
              case fldatacarrier.PostDataObject.Type.Mesh2D: return MgdPlotObjectType.MGD_Mesh2D;
              case fldatacarrier.PostDataObject.Type.Mesh3D: return MgdPlotObjectType.MGD_Mesh3D;
              case fldatacarrier.PostDataObject.Type.Principal2D: return MgdPlotObjectType.MGD_Principal2D;
              case fldatacarrier.PostDataObject.Type.Principal3D: return MgdPlotObjectType.MGD_Principal3D;
              case fldatacarrier.PostDataObject.Type.Slice: return MgdPlotObjectType.MGD_Slice;
              case fldatacarrier.PostDataObject.Type.Sphere2D: return MgdPlotObjectType.MGD_Sphere2D;
              case fldatacarrier.PostDataObject.Type.Sphere3D: return MgdPlotObjectType.MGD_Sphere3D;
              case fldatacarrier.PostDataObject.Type.Surface2D: return MgdPlotObjectType.MGD_Surface2D;
              case fldatacarrier.PostDataObject.Type.Surface3D: return MgdPlotObjectType.MGD_Surface3D;
              case fldatacarrier.PostDataObject.Type.Volume3D: return MgdPlotObjectType.MGD_Volume3D;
              default: return MgdPlotObjectType.MGD_Invalid;
           }
        }

        /// <summary>
        /// Returns MgdPlotDataType. Each of 22 field roles maps by name; the nine Matrix11 to
        /// Matrix33 components remain separate members, not a grouped matrix. Any other value
        /// becomes MGD_Undefined.
        /// </summary>
        public static MgdPlotDataType toMgdPostDataFieldType(fldatacarrier.PostDataInfo.DataType type_)
        {
           switch(type_)
           {
              case fldatacarrier.PostDataInfo.DataType.Color: return MgdPlotDataType.MGD_Color;
              case fldatacarrier.PostDataInfo.DataType.DeformX: return MgdPlotDataType.MGD_DeformX;
              case fldatacarrier.PostDataInfo.DataType.DeformY: return MgdPlotDataType.MGD_DeformY;
              case fldatacarrier.PostDataInfo.DataType.DeformZ: return MgdPlotDataType.MGD_DeformZ;
              case fldatacarrier.PostDataInfo.DataType.Height: return MgdPlotDataType.MGD_Height;
              case fldatacarrier.PostDataInfo.DataType.Radius: return MgdPlotDataType.MGD_Radius;
              case fldatacarrier.PostDataInfo.DataType.Filter: return MgdPlotDataType.MGD_Filter;
              case fldatacarrier.PostDataInfo.DataType.VectorX: return MgdPlotDataType.MGD_VectorX;
              case fldatacarrier.PostDataInfo.DataType.VectorY: return MgdPlotDataType.MGD_VectorY;
              case fldatacarrier.PostDataInfo.DataType.VectorZ: return MgdPlotDataType.MGD_VectorZ;
              case fldatacarrier.PostDataInfo.DataType.Matrix11: return MgdPlotDataType.MGD_Matrix11;
              case fldatacarrier.PostDataInfo.DataType.Matrix12: return MgdPlotDataType.MGD_Matrix12;
              case fldatacarrier.PostDataInfo.DataType.Matrix13: return MgdPlotDataType.MGD_Matrix13;
              case fldatacarrier.PostDataInfo.DataType.Matrix21: return MgdPlotDataType.MGD_Matrix21;
              case fldatacarrier.PostDataInfo.DataType.Matrix22: return MgdPlotDataType.MGD_Matrix22;
              case fldatacarrier.PostDataInfo.DataType.Matrix23: return MgdPlotDataType.MGD_Matrix23;
              case fldatacarrier.PostDataInfo.DataType.Matrix31: return MgdPlotDataType.MGD_Matrix31;
              case fldatacarrier.PostDataInfo.DataType.Matrix32: return MgdPlotDataType.MGD_Matrix32;
              case fldatacarrier.PostDataInfo.DataType.Matrix33: return MgdPlotDataType.MGD_Matrix33;
              case fldatacarrier.PostDataInfo.DataType.IsoLevel: return MgdPlotDataType.MGD_IsoLevel;
              case fldatacarrier.PostDataInfo.DataType.Mesh: return MgdPlotDataType.MGD_Mesh;
              case fldatacarrier.PostDataInfo.DataType.Size: return MgdPlotDataType.MGD_Size;
              default: return MgdPlotDataType.MGD_Undefined;
           }
        }

        /// <summary>
        /// The scene, canvas, global and view targets map by name. Any other EventTarget value
        /// becomes MGD_TARGET_NA.
        /// </summary>
        public static MgdEventTargetType toMgdEventTargetType(flgraphics3d.EventTarget type_)
        {

           switch(type_)
           {
              case flgraphics3d.EventTarget.TARGET_SCENE: return MgdEventTargetType.MGD_TARGET_SCENE;
              case flgraphics3d.EventTarget.TARGET_CANVAS: return MgdEventTargetType.MGD_TARGET_CANVAS;
              case flgraphics3d.EventTarget.TARGET_GLOBAL: return MgdEventTargetType.MGD_TARGET_GLOBAL;
              case flgraphics3d.EventTarget.TARGET_VIEW: return MgdEventTargetType.MGD_TARGET_VIEW;
              default: return MgdEventTargetType.MGD_TARGET_NA;
           }
        }

        /// <summary>
        /// Six scene actions map one to one. The two workplane focus actions land on members
        /// without the SCENE_ACTION_ part (MGD_FOCUS_DRAW_ON_WORKPLANE and
        /// MGD_STOP_FOCUS_DRAW_ON_WORKPLANE), so searches for them must use that form. Anything
        /// else becomes MGD_SCENE_ACTION_UNDEFINED.
        /// </summary>
        public static MgdSceneActionType toMgdSceneActionType(flgraphics3d.SceneAction type_)
        {
            switch (type_)
            {
                case flgraphics3d.SceneAction.SCENE_ACTION_CLEAR_SCENE: return MgdSceneActionType.MGD_SCENE_ACTION_CLEAR_SCENE;
                case flgraphics3d.SceneAction.SCENE_ACTION_CLEAR_MESH: return MgdSceneActionType.MGD_SCENE_ACTION_CLEAR_MESH;
                case flgraphics3d.SceneAction.SCENE_ACTION_CLEAR_PLOTS: return MgdSceneActionType.MGD_SCENE_ACTION_CLEAR_PLOTS;
                case flgraphics3d.SceneAction.SCENE_ACTION_FOCUS_DRAW_ON_WORKPLANE: return MgdSceneActionType.MGD_FOCUS_DRAW_ON_WORKPLANE;
                case flgraphics3d.SceneAction.SCENE_ACTION_STOP_FOCUS_DRAW_ON_WORKPLANE: return MgdSceneActionType.MGD_STOP_FOCUS_DRAW_ON_WORKPLANE;
                case flgraphics3d.SceneAction.SCENE_ACTION_CLEAR_PROJECTION: return MgdSceneActionType.MGD_SCENE_ACTION_CLEAR_PROJECTION;
                default: return MgdSceneActionType.MGD_SCENE_ACTION_UNDEFINED;
            }
        }

        /// <summary>
        /// The result type is nested in MgdEventGeomOverlayPhysicsMarker, so callers name it
        /// through that class. Icon, normal and text markers map by name, and anything else gives
        /// MGD_UndefinedMarker.
        /// </summary>
        public static MgdEventGeomOverlayPhysicsMarker.MgdMarkerType toMgdPhysicsMarkerType(flgraphics3d.EventGeomOverlayPhysicsMarker.Type type_)
        {
            switch (type_)
            {
                case flgraphics3d.EventGeomOverlayPhysicsMarker.Type.ICON_MARKER: return MgdEventGeomOverlayPhysicsMarker.MgdMarkerType.MGD_IconMarker;
                case flgraphics3d.EventGeomOverlayPhysicsMarker.Type.NORMAL_MARKER: return MgdEventGeomOverlayPhysicsMarker.MgdMarkerType.MGD_NormalMarker;
                case flgraphics3d.EventGeomOverlayPhysicsMarker.Type.TEXT_MARKER: return MgdEventGeomOverlayPhysicsMarker.MgdMarkerType.MGD_TextMarker;
                default: return MgdEventGeomOverlayPhysicsMarker.MgdMarkerType.MGD_UndefinedMarker;
            }
        }

        /// <summary>
        /// AUTO_COLORRANGE and DELETE_GRAPHCASE are matched explicitly. Every other value returns
        /// MGD_NewGraphCase, which has no case of its own, so an unknown or out-of-range type is
        /// reported as a new graph case rather than as undefined.
        /// </summary>
        public static MgdPlotStyleDataVoid.MgdSettingType toPlotStyleDataSettingType(flgraphics3d.EventPlotStyleVoid.Type type_)
        {
            switch (type_)
            {
                case flgraphics3d.EventPlotStyleVoid.Type.AUTO_COLORRANGE: return MgdPlotStyleDataVoid.MgdSettingType.MGD_AutomaticColorRange;
                case flgraphics3d.EventPlotStyleVoid.Type.DELETE_GRAPHCASE: return MgdPlotStyleDataVoid.MgdSettingType.MGD_DeleteGraphCase;
                default: return MgdPlotStyleDataVoid.MgdSettingType.MGD_NewGraphCase;
            }
        }

        /// <summary>
        /// This overload for the UStringArray source returns the same MgdPlotStyleDataStringArray
        /// setting enum as the plain string array overload below, so both string kinds share one
        /// target enum.
        /// </summary>
        public static MgdPlotStyleDataStringArray.MgdSettingType toPlotStyleDataSettingType(flgraphics3d.EventPlotStyleUStringArray.Type type_)
        {
            switch (type_)
            {
               case flgraphics3d.EventPlotStyleUStringArray.Type.SAVE_GRAPHCASE_USTRING: return MgdPlotStyleDataStringArray.MgdSettingType.MGD_SaveGraphCaseUString;
                // C# lets default share a switch section with a case label, and their order inside
                // the section does not matter. SHOW_GRAPHCASE_USTRING and any unmatched value
                // therefore both return MGD_ShowGraphCaseUString.
                default: 
               case flgraphics3d.EventPlotStyleUStringArray.Type.SHOW_GRAPHCASE_USTRING: return MgdPlotStyleDataStringArray.MgdSettingType.MGD_ShowGraphCaseUString;
            }
        }

        /// <summary>
        /// For the string array source, contour labels and graph legend map by name. Any other
        /// value becomes MGD_SaveGraphCase, not an undefined member.
        /// </summary>
        public static MgdPlotStyleDataStringArray.MgdSettingType toPlotStyleDataSettingType(flgraphics3d.EventPlotStyleStringArray.Type type_)
        {
            switch (type_)
            {
                case flgraphics3d.EventPlotStyleStringArray.Type.CONTOURLABELS: return MgdPlotStyleDataStringArray.MgdSettingType.MGD_ContourLabels;
                case flgraphics3d.EventPlotStyleStringArray.Type.GRAPHLEGEND: return MgdPlotStyleDataStringArray.MgdSettingType.MGD_GraphLegend;
                default: return MgdPlotStyleDataStringArray.MgdSettingType.MGD_SaveGraphCase;
            }
        }

        /// <summary>
        /// Same shape as the UStringArray overload, but it returns the single-string
        /// MgdPlotStyleDataString setting enum.
        /// </summary>
        public static MgdPlotStyleDataString.MgdSettingType toPlotStyleDataSettingType(flgraphics3d.EventPlotStyleUString.Type type_)
        {
            switch (type_)
            {
                case flgraphics3d.EventPlotStyleUString.Type.SAVE_GRAPHCASE_USTRING: return MgdPlotStyleDataString.MgdSettingType.MGD_SaveGraphCaseUString;
                // Because default shares this section, any value other than
                // SAVE_GRAPHCASE_USTRING, out-of-range ones included, yields
                // MGD_ShowGraphCaseUString.
                default:
                case flgraphics3d.EventPlotStyleUString.Type.SHOW_GRAPHCASE_USTRING: return MgdPlotStyleDataString.MgdSettingType.MGD_ShowGraphCaseUString;
            }
        }

        /// <summary>
        /// ARROWBASE and ISOLEVELS map by name. Every other value falls back to MGD_SaveGraphCase,
        /// as in the string array overload.
        /// </summary>
        public static MgdPlotStyleDataString.MgdSettingType toPlotStyleDataSettingType(flgraphics3d.EventPlotStyleString.Type type_)
        {
            switch (type_)
            {
                case flgraphics3d.EventPlotStyleString.Type.ARROWBASE: return MgdPlotStyleDataString.MgdSettingType.MGD_ArrowBase;
                case flgraphics3d.EventPlotStyleString.Type.ISOLEVELS: return MgdPlotStyleDataString.MgdSettingType.MGD_IsoLevels;
                default: return MgdPlotStyleDataString.MgdSettingType.MGD_SaveGraphCase;
            }
        }

        /// <summary>
        /// Eleven integer-valued style settings map by name, and anything else becomes
        /// MGD_Undefined. INTERPOLATELINEMARKERS appears here and again in the Boolean overload;
        /// each time it maps into that overload's own target enum, so the two results are different
        /// types.
        /// </summary>
        public static MgdPlotStyleDataInteger.MgdSettingType toPlotStyleDataSettingType(flgraphics3d.EventPlotStyleInteger.Type type_)
        {
            switch (type_)
            {
                case flgraphics3d.EventPlotStyleInteger.Type.COLOR: return MgdPlotStyleDataInteger.MgdSettingType.MGD_Color;
                case flgraphics3d.EventPlotStyleInteger.Type.CYCLELINECOLOR: return MgdPlotStyleDataInteger.MgdSettingType.MGD_CycleLineColor;
                case flgraphics3d.EventPlotStyleInteger.Type.CYCLELINESTYLE: return MgdPlotStyleDataInteger.MgdSettingType.MGD_CycleLineStyle;
                case flgraphics3d.EventPlotStyleInteger.Type.CYCLEMARKERSTYLE: return MgdPlotStyleDataInteger.MgdSettingType.MGD_CycleMarkerStyle;
                case flgraphics3d.EventPlotStyleInteger.Type.INTERPOLATELINEMARKERS: return MgdPlotStyleDataInteger.MgdSettingType.MGD_InterpolatedLineMarkers;
                case flgraphics3d.EventPlotStyleInteger.Type.LABELCOLOR: return MgdPlotStyleDataInteger.MgdSettingType.MGD_LabelColor;
                case flgraphics3d.EventPlotStyleInteger.Type.LINESTYLE: return MgdPlotStyleDataInteger.MgdSettingType.MGD_LineStyle;
                case flgraphics3d.EventPlotStyleInteger.Type.LINEWIDTH: return MgdPlotStyleDataInteger.MgdSettingType.MGD_LineWidth;
                case flgraphics3d.EventPlotStyleInteger.Type.MARKERSTYLE: return MgdPlotStyleDataInteger.MgdSettingType.MGD_MarkerStyle;
                case flgraphics3d.EventPlotStyleInteger.Type.MESHCOLORSOURCE: return MgdPlotStyleDataInteger.MgdSettingType.MGD_MeshColorSource;
                case flgraphics3d.EventPlotStyleInteger.Type.WIREFRAMECOLOR: return MgdPlotStyleDataInteger.MgdSettingType.MGD_WireframeColor;
                default: return MgdPlotStyleDataInteger.MgdSettingType.MGD_Undefined;
            }
        }

        /// <summary>
        /// The color range, data range and zoom box settings map by name. Any other double array
        /// setting becomes MGD_Undefined.
        /// </summary>
        public static MgdPlotStyleDataDoubleArray.MgdSettingType toPlotStyleDataSettingType(flgraphics3d.EventPlotStyleDoubleArray.Type type_)
        {
            switch (type_)
            {
                case flgraphics3d.EventPlotStyleDoubleArray.Type.COLORRANGE: return MgdPlotStyleDataDoubleArray.MgdSettingType.MGD_ColorRange;
                case flgraphics3d.EventPlotStyleDoubleArray.Type.DATARANGE: return MgdPlotStyleDataDoubleArray.MgdSettingType.MGD_DataRange;
                case flgraphics3d.EventPlotStyleDoubleArray.Type.ZOOM_BOX: return MgdPlotStyleDataDoubleArray.MgdSettingType.MGD_ZoomBox;
                default: return MgdPlotStyleDataDoubleArray.MgdSettingType.MGD_Undefined;
            }
        }

        /// <summary>
        /// Ten double-valued style settings, covering arrow, comet, height, iso-level, ribbon,
        /// sphere and tube scaling, map by name. Anything else becomes MGD_Undefined.
        /// </summary>
        public static MgdPlotStyleDataDouble.MgdSettingType toPlotStyleDataSettingType(flgraphics3d.EventPlotStyleDouble.Type type_)
        {
            switch (type_)
            {
                case flgraphics3d.EventPlotStyleDouble.Type.ARROWHEADLENGTH: return MgdPlotStyleDataDouble.MgdSettingType.MGD_ArrowHeadLength;
                case flgraphics3d.EventPlotStyleDouble.Type.ARROWLOGRANGE: return MgdPlotStyleDataDouble.MgdSettingType.MGD_ArrowLogRange;
                case flgraphics3d.EventPlotStyleDouble.Type.ARROWSCALE: return MgdPlotStyleDataDouble.MgdSettingType.MGD_ArrowScale;
                case flgraphics3d.EventPlotStyleDouble.Type.COMETTAILSCALE: return MgdPlotStyleDataDouble.MgdSettingType.MGD_CometTailScale;
                case flgraphics3d.EventPlotStyleDouble.Type.HEIGHT_OFFSET: return MgdPlotStyleDataDouble.MgdSettingType.MGD_HeightOffset;
                case flgraphics3d.EventPlotStyleDouble.Type.HEIGHT_SCALE: return MgdPlotStyleDataDouble.MgdSettingType.MGD_HeightScale;
                case flgraphics3d.EventPlotStyleDouble.Type.ISOLEVELSHIFT: return MgdPlotStyleDataDouble.MgdSettingType.MGD_IsoLevelShift;
                case flgraphics3d.EventPlotStyleDouble.Type.RIBBONWIDTHSCALE: return MgdPlotStyleDataDouble.MgdSettingType.MGD_RibbonWidthScale;
                case flgraphics3d.EventPlotStyleDouble.Type.SPHERERADIUSSCALE: return MgdPlotStyleDataDouble.MgdSettingType.MGD_SphereRadiusScale;
                case flgraphics3d.EventPlotStyleDouble.Type.TUBERADIUSSCALE: return MgdPlotStyleDataDouble.MgdSettingType.MGD_TubeRadiusScale;
                default: return MgdPlotStyleDataDouble.MgdSettingType.MGD_Undefined;
            }
        }

        /// <summary>
        /// Eleven Boolean style settings, mostly show toggles plus color table and sphere unit
        /// options, map by name. Any other value becomes MGD_Undefined.
        /// </summary>
        public static MgdPlotStyleDataBoolean.MgdSettingType toPlotStyleDataSettingType(flgraphics3d.EventPlotStyleBoolean.Type type_)
        {
            switch (type_)
            {
                case flgraphics3d.EventPlotStyleBoolean.Type.INTERPOLATELINEMARKERS: return MgdPlotStyleDataBoolean.MgdSettingType.MGD_InterpolatedLineMarkers;
                case flgraphics3d.EventPlotStyleBoolean.Type.REVERSECOLORTABLE: return MgdPlotStyleDataBoolean.MgdSettingType.MGD_ReverseColorTable;
                case flgraphics3d.EventPlotStyleBoolean.Type.SHOWCONTOURLABELS: return MgdPlotStyleDataBoolean.MgdSettingType.MGD_ShowContourLabels;
                case flgraphics3d.EventPlotStyleBoolean.Type.SHOWGRAPHLEGEND: return MgdPlotStyleDataBoolean.MgdSettingType.MGD_ShowGraphLegend;
                case flgraphics3d.EventPlotStyleBoolean.Type.SHOWGRAPHUNITCIRCLE: return MgdPlotStyleDataBoolean.MgdSettingType.MGD_ShowGraphUnitCircle;
                case flgraphics3d.EventPlotStyleBoolean.Type.SHOWHEIGHTAXIS: return MgdPlotStyleDataBoolean.MgdSettingType.MGD_ShowHeightAxis;
                case flgraphics3d.EventPlotStyleBoolean.Type.SHOWLEGEND: return MgdPlotStyleDataBoolean.MgdSettingType.MGD_ShowLegend;
                case flgraphics3d.EventPlotStyleBoolean.Type.SHOWMESHINTERIOR: return MgdPlotStyleDataBoolean.MgdSettingType.MGD_ShowMeshInterior;
                case flgraphics3d.EventPlotStyleBoolean.Type.SHOWMESHWIREFRAME: return MgdPlotStyleDataBoolean.MgdSettingType.MGD_ShowMeshWireframe;
                case flgraphics3d.EventPlotStyleBoolean.Type.SPHEREWORLDSCALEUNITS: return MgdPlotStyleDataBoolean.MgdSettingType.MGD_SphereWorldScaleUnits;
                case flgraphics3d.EventPlotStyleBoolean.Type.SYMMETRIZECOLORTABLE: return MgdPlotStyleDataBoolean.MgdSettingType.MGD_SymmetrizeColorTable;
                default: return MgdPlotStyleDataBoolean.MgdSettingType.MGD_Undefined;
            }
        }


        /// <summary>
        /// Only REMOVE is matched explicitly. Every other group void value returns
        /// MGD_EnsureVisible, so an unrecognised request becomes an ensure-visible setting rather
        /// than an undefined one.
        /// </summary>
        public static MgdPlotGroupStyleDataVoid.MgdSettingType toPlotGroupStyleDataSettingType(flgraphics3d.EventPlotGroupStyleVoid.Type type_)
        {
            switch (type_)
            {
                case flgraphics3d.EventPlotGroupStyleVoid.Type.REMOVE: return MgdPlotGroupStyleDataVoid.MgdSettingType.MGD_Remove;
                default: return MgdPlotGroupStyleDataVoid.MgdSettingType.MGD_EnsureVisible;
            }
        }

        /// <summary>
        /// Only ADD_GRAPH_CASE_USTRING is matched. Any other value, known or not, returns
        /// MGD_RemoveGraphCaseUString, so a group string type with no case here would arrive as a
        /// remove.
        /// </summary>
        public static MgdPlotGroupStyleDataString.MgdSettingType toPlotGroupStyleDataSettingType(flgraphics3d.EventPlotGroupStyleUString.Type type_)
        {
            switch (type_)
            {
                case flgraphics3d.EventPlotGroupStyleUString.Type.ADD_GRAPH_CASE_USTRING: return MgdPlotGroupStyleDataString.MgdSettingType.MGD_AddGraphCaseUString;
                default: return MgdPlotGroupStyleDataString.MgdSettingType.MGD_RemoveGraphCaseUString;
            }
        }

        /// <summary>
        /// The two interactive line point types are matched. All others, including out-of-range
        /// values, return MGD_SetInteractiveLineEndPoint.
        /// </summary>
        public static MgdPlotGroupStyleDataDoubleMatrix.MgdSettingType toPlotGroupStyleDataSettingType(flgraphics3d.EventPlotGroupStyleDoubleMatrix.Type type_)
        {
            switch (type_)
            {
                case flgraphics3d.EventPlotGroupStyleDoubleMatrix.Type.INTERACTIVE_LINE_POINTS: return MgdPlotGroupStyleDataDoubleMatrix.MgdSettingType.MGD_InteractiveLinePoints;
                case flgraphics3d.EventPlotGroupStyleDoubleMatrix.Type.SET_INTERACTIVE_LINE_POINT: return MgdPlotGroupStyleDataDoubleMatrix.MgdSettingType.MGD_SetInteractiveLinePoint;
                default: return MgdPlotGroupStyleDataDoubleMatrix.MgdSettingType.MGD_SetInteractiveLineEndPoint;
            }
        }

        /// <summary>
        /// Only ISOLEVELS_METHOD is matched, and every other value returns MGD_IsoLevelsValue.
        /// </summary>
        public static MgdPlotGroupStyleDataDouble.MgdSettingType toPlotGroupStyleDataSettingType(flgraphics3d.EventPlotGroupStyleDouble.Type type_)
        {
            switch (type_)
            {
                case flgraphics3d.EventPlotGroupStyleDouble.Type.ISOLEVELS_METHOD: return MgdPlotGroupStyleDataDouble.MgdSettingType.MGD_IsoLevelsMethod;
                default: return MgdPlotGroupStyleDataDouble.MgdSettingType.MGD_IsoLevelsValue;
            }
        }



        /// <summary>
        /// Selected, locked, suppressed, unpickable and the three feature marks map by name.
        /// MARK_FEATURE_LAST_NR passes through as its own member, MGD_MarkFeatureLastNr. Anything
        /// else becomes MGD_MarkTypeUndefined.
        /// </summary>
        public static MgdMarkType toMarkType(flgraphics3d.MarkType type_)
        {
            switch (type_)
            {
                case flgraphics3d.MarkType.MARK_SELECTED: return MgdMarkType.MGD_MarkSelected;
                case flgraphics3d.MarkType.MARK_LOCKED: return MgdMarkType.MGD_MarkLocked;
                case flgraphics3d.MarkType.MARK_SUPPRESSED: return MgdMarkType.MGD_MarkSuppressed;
                case flgraphics3d.MarkType.MARK_UNPICKABLE: return MgdMarkType.MGD_MarkUnpickable;
                case flgraphics3d.MarkType.MARK_FEATURE_1: return MgdMarkType.MGD_MarkFeature1;
                case flgraphics3d.MarkType.MARK_FEATURE_2: return MgdMarkType.MGD_MarkFeature2;
                case flgraphics3d.MarkType.MARK_FEATURE_3: return MgdMarkType.MGD_MarkFeature3;
                case flgraphics3d.MarkType.MARK_FEATURE_LAST_NR: return MgdMarkType.MGD_MarkFeatureLastNr;
                default: return MgdMarkType.MGD_MarkTypeUndefined;
            }
        }

        /// <summary>
        /// Point, edge, face, subdomain and empty parts map by name. MGD_ObjectOnlyPart has no case
        /// of its own and is reached only through the default branch, so any unlisted
        /// ObjectPartType becomes it.
        /// </summary>
        public static MgdObjectPartType toPartType(flgraphics3d.ObjectPartType type_)
        {

            switch (type_)
            {
                case flgraphics3d.ObjectPartType.POINT_PART: return MgdObjectPartType.MGD_PointPart;
                case flgraphics3d.ObjectPartType.EDGE_PART: return MgdObjectPartType.MGD_EdgePart;
                case flgraphics3d.ObjectPartType.FACE_PART: return MgdObjectPartType.MGD_FacePart;
                case flgraphics3d.ObjectPartType.SUBDOMAIN_PART: return MgdObjectPartType.MGD_SubdomainPart;
                case flgraphics3d.ObjectPartType.EMPTY_PART: return MgdObjectPartType.MGD_EmptyPart;
                default: return MgdObjectPartType.MGD_ObjectOnlyPart;
            }
        }

        /// <summary>
        /// Eight pick targets map by name, from whole object down to point, plus plot, overlay and
        /// diagram entity. Any other value returns MGD_PickNothing, so an unknown target is
        /// reported as picking nothing.
        /// </summary>
        public static MgdPickTarget toPickTarget(flgraphics3d.PickTarget type_)
        {

            switch (type_)
            {
                case flgraphics3d.PickTarget.PICK_OBJECT: return MgdPickTarget.MGD_PickObject;
                case flgraphics3d.PickTarget.PICK_SUBDOMAIN: return MgdPickTarget.MGD_PickSubdomain;
                case flgraphics3d.PickTarget.PICK_BOUNDARY: return MgdPickTarget.MGD_PickBoundary;
                case flgraphics3d.PickTarget.PICK_EDGE: return MgdPickTarget.MGD_PickEdge;
                case flgraphics3d.PickTarget.PICK_POINT: return MgdPickTarget.MGD_PickPoint;
                case flgraphics3d.PickTarget.PICK_PLOT: return MgdPickTarget.MGD_PickPlot;
                case flgraphics3d.PickTarget.PICK_OVERLAY: return MgdPickTarget.MGD_PickOverlay;
                case flgraphics3d.PickTarget.PICK_DIAGRAM_ENTITY: return MgdPickTarget.MGD_PickDiagramEntity;
                default: return MgdPickTarget.MGD_PickNothing;
            }
        }

        /// <summary>
        /// The add, remove and remove-all behaviour actions map by name. Any other value becomes
        /// MGD_MOUSEBEHAVIOR_UNDEFINED.
        /// </summary>
        public static MgdMouseManagerAction toMouseManagerAction(flgraphics3d.MouseManagerAction action_)
        {
            switch (action_)
            {
                case flgraphics3d.MouseManagerAction.MOUSEBEHAVIOR_ADD: return MgdMouseManagerAction.MGD_MOUSEBEHAVIOR_ADD;
                case flgraphics3d.MouseManagerAction.MOUSEBEHAVIOR_REMOVE: return MgdMouseManagerAction.MGD_MOUSEBEHAVIOR_REMOVE;
                case flgraphics3d.MouseManagerAction.MOUSEBEHAVIOR_REMOVEALL: return MgdMouseManagerAction.MGD_MOUSEBEHAVIOR_REMOVEALL;
                default: return MgdMouseManagerAction.MGD_MOUSEBEHAVIOR_UNDEFINED;
            }
        }


        /// <summary>
        /// Produces the MgdEventOverlayBoolType that MgdEventGeomOverlayBool exposes through Type.
        /// Only SHOWVISUALIZATIONTOOLBOX has a counterpart, and every other value becomes
        /// MGD_OverlayBoolTypeUndefined.
        /// </summary>
        public static MgdEventOverlayBoolType toOverlayBoolType(flgraphics3d.EventGeomOverlayBool.Type type_)
        {
            switch (type_)
            {
                case flgraphics3d.EventGeomOverlayBool.Type.SHOWVISUALIZATIONTOOLBOX: return MgdEventOverlayBoolType.MGD_ShowVisualizationToolbox;
                default: return MgdEventOverlayBoolType.MGD_OverlayBoolTypeUndefined;
            }
        }

    }




}
