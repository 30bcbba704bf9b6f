/*
 * Bridges a native CAD renderer to a CadCallback. CadContext3D owns the ManagedCadContext and
 * repaints on its ContextChanged event. The CadRenderEventListener it creates subscribes to the
 * process-wide MgdRendererEventManager and turns renderer events into render-mode,
 * selection-filter, highlighting, mouse-listener and symbol calls. Per scene tag, the listener
 * keeps four dictionaries (index 3 domain, 2 boundary, 1 edge, 0 point) mapping virtual part ids
 * to real ids: scene creation allocates them, geometry events refill them, and scene connection
 * picks the set used to translate marked parts. Which of the two repaint paths runs depends on
 * whether the callback's AdditionalRenderHandler is set.
 */
namespace Cadcontext {
    using Rennetor.Logging;
    using MineLia;
    using static MineLia.Controls.PerspectiveUtil;
    using cscontext3d;
    using cscadcontext3d;
    using mgdeventapi;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Media.Media3D;

    public class CadContext3D : IDisposable {
        
        private bool disposed = false;

        /// <summary>
        /// errorLogString must not be null, since its Length is read. An empty string leaves the
        /// native log target unchanged. Returns whatever the native init reports.
        /// </summary>
        public static bool initContext(String errorLogString)
        {
            if (errorLogString.Length > 0)
            {
                cscadcontext3d.ManagedCadContext.setErrorLogTarget(errorLogString);
            }
            return ManagedCadContext.init();            	
        }

        /// <summary>
        /// Passed to every callback; empty when the context is created through CadMainWindowView.
        /// </summary>
        private String m_desktopTag;
        private CadCallback m_callbackFunctions;
        private CadRenderEventListener m_renderEventListener;

        private ManagedCadContext m_context;
        /// <summary>
        /// If ManagedCadContext throws, no repaint subscription or listener is created. The
        /// ManagedException is rethrown as a plain Exception with only its message, so callers lose
        /// its type and stack trace.
        /// </summary>
        public CadContext3D(String desktopTag_, String canvasTag_, CadCallback handler_)
        {
            try
            {
                m_desktopTag = desktopTag_;
                m_context =
                    new ManagedCadContext(
                        desktopTag_, canvasTag_, 72);
                // Repaints through the callback whenever the native context reports a change.
                m_context.ContextChanged += repaint;
                m_callbackFunctions = handler_;
                // The listener subscribes itself to the global renderer event stream in its
                // constructor, so it receives renderer events with no further wiring.
                m_renderEventListener = new CadRenderEventListener(desktopTag_, canvasTag_, handler_);
            }
            catch (ManagedException e)
            {
                m_context = null;
                throw new Exception(e.Message);
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~CadContext3D() {
            Dispose(false);
        }

        /// <summary>
        /// Standard dispose pattern: only the managed-dispose path releases the native context
        /// wrapper, while the finalizer path just marks the object disposed. Repeated calls do
        /// nothing because of the disposed flag.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!disposed) {
                if (disposing) {
                    if (m_context != null) {
                        m_context.Dispose();
                        m_context = null;
                    }
                    MgdRendererEventManager.GetInstance().OnMgdRendererEvent -= m_renderEventListener.handleRenderEventWithCatch;
                }
                disposed = true;
            }
        }

        private void repaint() {

            // Skipped when AdditionalRenderHandler is set, because the listener then issues its
            // own batched repaint at the end of each canvas scene. This keeps exactly one repaint
            // path active.
            if(m_callbackFunctions != null && m_callbackFunctions.AdditionalRenderHandler == null) {
                m_callbackFunctions.Repaint(m_desktopTag);
            }
        }
    }

    class CadRenderEventListener
    {
        /// <summary>
        /// Number of part dimensions tracked; throughout this class, indexes 0 to 3 are point,
        /// edge, boundary and domain.
        /// </summary>
        private const int c_nDomains = 4;
        /// <summary>
        /// Set by CONTEXT draw events and cleared by the repaint on the next CANVAS
        /// END_RENDER_SCENE, which folds many draw events into one repaint.
        /// </summary>
        private bool m_newDataToRender = false;
        /// <summary>
        /// Type of the last connected scene; UNDEFINED for tags never announced by CREATE_SCENE.
        /// </summary>
        private MgdSceneType m_connectedSceneType;
        private CadCallback m_callBack;
        private String m_desktopTag;
        private String m_canvasTag;
        /// <summary>
        /// Per scene tag, an array of four dictionaries from virtual part index to real part id.
        /// </summary>
        private Dictionary<String, Dictionary<int, int>[]> m_sceneMaps;
        /// <summary>
        /// The connected scene's array, shared by reference with m_sceneMaps. RENDER_GEOM refills
        /// clear and add rather than replace, so they show up here without reconnecting. Keeps its
        /// previous value when a scene with no maps connects.
        /// </summary>
        private Dictionary<int, int>[] m_virtualToRealMapping;
        private String m_currentScene;
        private Dictionary<String, MgdSceneType> m_sceneTypes;
        /// <summary>
        /// Last mesh flag from RENDER_MASK; chooses between render modes 1 and 0.
        /// </summary>
        private bool m_renderMesh;

        public CadRenderEventListener(String desktopTag, String canvasTag, CadCallback callBack_)
        {
            MgdRendererEventManager.GetInstance().OnMgdRendererEvent += handleRenderEventWithCatch;
            m_callBack = callBack_;
            m_desktopTag = desktopTag;
            m_canvasTag = canvasTag;
            m_virtualToRealMapping = null;
            m_currentScene = "";
            m_sceneTypes = new Dictionary<String, MgdSceneType>();
            m_sceneMaps = new Dictionary<String, Dictionary<int, int>[]>();
        }

        /// <summary>
        /// Exceptions from either handler or from AdditionalRenderHandler are logged by message and
        /// swallowed, so they do not propagate back into the event manager.
        /// </summary>
        internal void handleRenderEventWithCatch(mgdeventapi.MgdRendererEvent rendererEvent)
        {
            try
            {
                // State updates run before the extra handler sees the event, so the handler
                // observes the already updated maps and render mode.
                handleRenderEvent(rendererEvent);
                if (m_callBack.AdditionalRenderHandler != null)
                {
                    m_callBack.AdditionalRenderHandler(rendererEvent);
                    if ((m_callBack != null) && (rendererEvent.EventTargetType == MgdEventTargetType.CONTEXT))
                    {
                        // These draw event types on the CONTEXT target mean new geometry was
                        // produced, and the flag holds until the canvas finishes its scene.
                        // Example: three RENDER_GEOM events followed by one END_RENDER_SCENE give
                        // a single Repaint call.
                        if (rendererEvent.RendererEventType == mgdeventapi.MgdRendererEventType.FACE_DRAW_TEXTURED ||
                            (rendererEvent.RendererEventType == mgdeventapi.MgdRendererEventType.END_TRANSPARENCY_SORT) ||
                            (rendererEvent.RendererEventType == mgdeventapi.MgdRendererEventType.RenderDataGeom) ||
                            (rendererEvent.RendererEventType == mgdeventapi.MgdRendererEventType.RENDER_PARTITIONED_SCENE)
                            )
                        {
                            m_newDataToRender = true;
                        }
                    }

                    if ((m_callBack != null) && (rendererEvent.EventTargetType == MgdEventTargetType.MGD_TARGET_CANVAS) && (rendererEvent.RendererEventType == mgdeventapi.MgdRendererEventType.END_RENDER_SCENE))
                    {
                        if (m_newDataToRender)
                        {
                            // Passes an empty desktop string here, unlike the other callbacks,
                            // which pass m_desktopTag.
                            m_callBack.Repaint("");
                            m_newDataToRender = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(e.Message);
            }
        }

        private void handleRenderEvent(MgdRendererEvent renderEvent)
        {
            // Returns early for an event of another canvas, and, when there is no callback, for
            // any event that targets neither this canvas, the application nor the context.
            if ((m_callBack == null || renderEvent.EventTargetType == MgdEventTargetType.MGD_TARGET_CANVAS) && (renderEvent.EventTargetType != MgdEventTargetType.MGD_TARGET_CANVAS || renderEvent.EventTargetTag != m_canvasTag) && renderEvent.EventTargetType != MgdEventTargetType.MGD_TARGET_GLOBAL && renderEvent.EventTargetType != MgdEventTargetType.CONTEXT)
                return;
            switch (renderEvent.RendererEventType)
            {
                // Recognized and ignored; any other unlisted type also falls through with no
                // effect.
                case mgdeventapi.MgdRendererEventType.INSERT_ORTHOGONAL_SLICE:
                case mgdeventapi.MgdRendererEventType.MOVE_GEOMETRY_ON_CURVE:
                case mgdeventapi.MgdRendererEventType.PICK_NEXT_OBJECT:
                case mgdeventapi.MgdRendererEventType.PICK_PERSISTENT_EVENT:
                case mgdeventapi.MgdRendererEventType.SET_CAMERA_ANGLE:
                case mgdeventapi.MgdRendererEventType.SET_CAMERA_ANGLE_AND_SCALE:
                    break;

                case mgdeventapi.MgdRendererEventType.RENDER_MASK:
                    mgdeventapi.MgdEventRenderMask maskChangeEvent = (mgdeventapi.MgdEventRenderMask)renderEvent;
                    // Mode 1 is requested only when mesh rendering turns on. Turning it off makes
                    // no call here and leaves the mode to the next scene connection or geometry
                    // event. With an additional handler set, a connected SURFACE scene is exempt.
                    m_renderMesh = mgdeventapi.MgdRenderMasks.IsRenderMeshIncluded(maskChangeEvent.RenderMask);
                    if (m_renderMesh && (m_callBack.AdditionalRenderHandler == null || m_connectedSceneType != MgdSceneType.SURFACE))
                    {
                        m_callBack.SetRenderMode(m_desktopTag, 1);
                    }
                    break;

                case mgdeventapi.MgdRendererEventType.ConnectScene:
                    mgdeventapi.MgdEventConnectScene connectedEvent = (mgdeventapi.MgdEventConnectScene)renderEvent;
                    m_currentScene = connectedEvent.SceneTag;
                    // An unknown tag leaves the previous mapping in place.
                    if (m_sceneMaps.ContainsKey(m_currentScene))
                    {
                        m_virtualToRealMapping = m_sceneMaps[m_currentScene];
                    }
                    // An empty tag means no scene is connected, so all highlighting is cleared.
                    if (connectedEvent.SceneTag.Equals(""))
                    {
                        clearMarking();
                    }
                    else
                    {
                        // Mode by scene type: VOLUME gives 2, BOUNDARY gives 1 or 0 by the mesh
                        // flag, and anything else, including unknown tags, gives 0.
                        MgdSceneType sceneType = MgdSceneType.MGD_SCENE_UNDEFINED;
                        if (m_sceneTypes.ContainsKey(connectedEvent.SceneTag))
                            sceneType = m_sceneTypes[connectedEvent.SceneTag];
                        m_connectedSceneType = sceneType;
                        if (sceneType == MgdSceneType.VOLUME)
                        {
                            m_callBack.SetRenderMode(m_desktopTag, 2);// No normal but symbols
                        }
                        else if (sceneType == MgdSceneType.BOUNDARY)
                        {
                            if (m_renderMesh)
                            {
                                m_callBack.SetRenderMode(m_desktopTag, 1);// Mesh render mode
                            }
                            else
                            {
                                m_callBack.SetRenderMode(m_desktopTag, 0);// Standard render mode
                            }
                        }
                        else
                        {
                            m_callBack.SetRenderMode(m_desktopTag, 0);// Standard render mode
                        }
                    }

                    break;

                case mgdeventapi.MgdRendererEventType.CreateScene:
                    mgdeventapi.MgdEventCreateScene createEvent = (mgdeventapi.MgdEventCreateScene)renderEvent;
                    // The first announced type for a tag wins. A repeated create keeps the
                    // existing maps and their contents.
                    if (!m_sceneTypes.ContainsKey(createEvent.SceneTag))
                    {
                        m_sceneTypes.Add(createEvent.SceneTag, createEvent.SceneType);
                    }
                    if (m_sceneMaps.ContainsKey(createEvent.SceneTag))
                    {
                        break;
                    }
                    // Four empty dictionaries, one per dimension, so later lookups by index 0 to 3
                    // always find a slot for this tag.
                    List<Dictionary<int, int>> v = new List<Dictionary<int, int>>(c_nDomains);
                    for (int i = 0; i < c_nDomains; i++)
                    {
                        v.Add(new Dictionary<int, int>());

                    }
                    m_sceneMaps.Add(createEvent.SceneTag, v.ToArray());
                    break;

                case mgdeventapi.MgdRendererEventType.DESTROY_SCENE:
                    mgdeventapi.MgdEventDestroyScene destroyEvent = (mgdeventapi.MgdEventDestroyScene)renderEvent;
                    // Keyed by EventTargetTag; removing an absent key does nothing.
                    m_sceneTypes.Remove(destroyEvent.EventTargetTag);
                    m_sceneMaps.Remove(destroyEvent.EventTargetTag);
                    break;

                case mgdeventapi.MgdRendererEventType.CHANGE_PICKING_PARAMETERS:
                    {
                        mgdeventapi.MgdPickTarget pickTarget = ((mgdeventapi.MgdEventCanvasPickParameters)renderEvent).PickTarget;
                        // Maps the pick target to the same dimension index used by the scene maps;
                        // any other target yields -1.
                        int domainLevel = -1;
                        if (pickTarget == MgdPickTarget.MGD_PickSubdomain)
                        {
                            domainLevel = 3;
                        }
                        else if (pickTarget == MgdPickTarget.MGD_PickBoundary)
                        {
                            domainLevel = 2;
                        }
                        else if (pickTarget == MgdPickTarget.MGD_PickEdge)
                        {
                            domainLevel = 1;
                        }
                        else if (pickTarget == MgdPickTarget.MGD_PickPoint)
                        {
                            domainLevel = 0;
                        }
                        m_callBack.ChangeSelectionFilter(m_desktopTag, domainLevel);
                        break;
                    }

                case mgdeventapi.MgdRendererEventType.MARK_PARTS:
                    mgdeventapi.MgdEventMarkParts markEvent = (mgdeventapi.MgdEventMarkParts)renderEvent;
                    // Marks for any scene other than the connected one are ignored, since the
                    // mapping in use belongs to the connected scene.
                    if (markEvent.EventTargetTag != m_currentScene)
                        break;
                    switch (markEvent.PartType)
                    {
                        case mgdeventapi.MgdObjectPartType.MGD_ObjectOnlyPart:
                            // Whole-geometry marks apply to all four dimensions; through markAll
                            // they only ever produce clears.
                            for (int domain = 0; domain < c_nDomains; domain++)
                            {
                                markAll(markEvent.GetMarkType, markEvent.GetMarkFlag, domain);
                            }
                            break;
                        case mgdeventapi.MgdObjectPartType.MGD_SubdomainPart:
                            if (markEvent.MarkAll)
                            {
                                markAll(markEvent.GetMarkType, markEvent.GetMarkFlag, 3);
                            }
                            else
                            {
                                onSelectionChange(markEvent.GetMarkType, markEvent.GetPartIds, markEvent.GetMarkFlag, 3);
                            }
                            break;
                        case mgdeventapi.MgdObjectPartType.MGD_FacePart:
                            if (markEvent.MarkAll)
                            {
                                markAll(markEvent.GetMarkType, markEvent.GetMarkFlag, 2);
                            }
                            else
                            {
                                onSelectionChange(markEvent.GetMarkType, markEvent.GetPartIds, markEvent.GetMarkFlag, 2);
                            }
                            break;
                        case mgdeventapi.MgdObjectPartType.MGD_EdgePart:
                            if (markEvent.MarkAll)
                            {
                                markAll(markEvent.GetMarkType, markEvent.GetMarkFlag, 1);
                            }
                            else
                            {
                                onSelectionChange(markEvent.GetMarkType, markEvent.GetPartIds, markEvent.GetMarkFlag, 1);
                            }
                            break;
                        case mgdeventapi.MgdObjectPartType.MGD_PointPart:
                            if (markEvent.MarkAll)
                            {
                                markAll(markEvent.GetMarkType, markEvent.GetMarkFlag, 0);
                            }
                            else
                            {
                                onSelectionChange(markEvent.GetMarkType, markEvent.GetPartIds, markEvent.GetMarkFlag, 0);
                            }
                            break;
                    }
                    break;

                case mgdeventapi.MgdRendererEventType.RENDER_PARTITIONED_SCENE:
                    try
                    {
                        // Partitioned scenes use identity maps sized by each part list. Example: 3
                        // solids and 2 curves give {0:0,1:1,2:2} at index 3 and {0:0,1:1} at index
                        // 1, with the boundary and point maps empty. A tag with no CREATE_SCENE
                        // throws KeyNotFoundException, which the empty catch absorbs.
                        mgdeventapi.MgdEventRenderDataDrawGeom hashedDrawEvent = (mgdeventapi.MgdEventRenderDataDrawGeom)renderEvent;
                        for (int i = 0; i < c_nDomains; i++)
                        {
                            m_sceneMaps[hashedDrawEvent.EventTargetTag][i].Clear();
                        }
                        for (int i = 0; i < hashedDrawEvent.Solids.Count(); i++)
                        {
                            m_sceneMaps[hashedDrawEvent.EventTargetTag][3].Add(i, i);
                        }
                        for (int i = 0; i < hashedDrawEvent.Sheets.Count(); i++)
                        {
                            m_sceneMaps[hashedDrawEvent.EventTargetTag][2].Add(i, i);
                        }
                        for (int i = 0; i < hashedDrawEvent.Curves.Count(); i++)
                        {
                            m_sceneMaps[hashedDrawEvent.EventTargetTag][1].Add(i, i);
                        }
                        for (int i = 0; i < hashedDrawEvent.Points.Count(); i++)
                        {
                            m_sceneMaps[hashedDrawEvent.EventTargetTag][0].Add(i, i);
                        }
                    }
                    catch (Exception)
                    {

                    }
                    // Runs even when the map update failed.
                    if (!m_renderMesh)
                        m_callBack.SetRenderMode(m_desktopTag, 0);
                    break;

                case mgdeventapi.MgdRendererEventType.RenderDataGeom:
                    try
                    {
                        // Each position i in a map array becomes virtual id i for real id map[i].
                        // Example: DomainMap [5, 7] gives {0:5, 1:7}, so a later mark of domain 1
                        // reaches the callback as 7.
                        mgdeventapi.MgdEventRenderDataGeom geomEvent = (mgdeventapi.MgdEventRenderDataGeom)renderEvent;
                        for (int i = 0; i < c_nDomains; i++)
                        {
                            m_sceneMaps[geomEvent.EventTargetTag][i].Clear();
                        }
                        for (int i = 0; i < geomEvent.DomainMap.Count(); i++)
                        {
                            m_sceneMaps[geomEvent.EventTargetTag][3].Add(i, geomEvent.DomainMap[i]);
                        }
                        for (int i = 0; i < geomEvent.BoundaryMap.Count(); i++)
                        {
                            m_sceneMaps[geomEvent.EventTargetTag][2].Add(i, geomEvent.BoundaryMap[i]);
                        }
                        for (int i = 0; i < geomEvent.EdgeMap.Count(); i++)
                        {
                            m_sceneMaps[geomEvent.EventTargetTag][1].Add(i, geomEvent.EdgeMap[i]);
                        }
                        for (int i = 0; i < geomEvent.PointMap.Count(); i++)
                        {
                            m_sceneMaps[geomEvent.EventTargetTag][0].Add(i, geomEvent.PointMap[i]);
                        }
                    }
                    catch (Exception)
                    {

                    }
                    if (!m_renderMesh)
                        m_callBack.SetRenderMode(m_desktopTag, 0);
                    break;

                case mgdeventapi.MgdRendererEventType.CLEAR_ALL_LINK_DOMAINS:
                    for (int i = 0; i < c_nDomains; i++)
                    {
                        // No local try here: an unknown tag throws, and handleRenderEventWithCatch
                        // logs it.
                        m_sceneMaps[renderEvent.EventTargetTag][i].Clear();
                    }
                    break;

                case mgdeventapi.MgdRendererEventType.ENABLE_MOUSE_EVENTS:
                    // Other mouse-manager actions make no call.
                    if (((MgdEventMouseManager)renderEvent).ActionType == MgdMouseManagerAction.MGD_MOUSEBEHAVIOR_ADD)
                    {
                        m_callBack.ChangeMouseListener(m_desktopTag, "addlistener");
                    }
                    else if (((MgdEventMouseManager)renderEvent).ActionType ==
                        MgdMouseManagerAction.MGD_MOUSEBEHAVIOR_REMOVE)
                    {
                        m_callBack.ChangeMouseListener(m_desktopTag, "removelistener");
                    }
                    break;
                case MgdRendererEventType.GEOMETRY_BOOL_OPERATION:
                    // Only visibility overlays change symbol rendering, and the event's flag is
                    // passed through as the new setting.
                    if (((MgdEventGeomOverlayBool)renderEvent).Type == MgdEventOverlayBoolType.VISIBILITY)
                        m_callBack.SetSymbolsRenderMode(m_desktopTag,((MgdEventGeomOverlayBool)renderEvent).Flag);
                    break;
            }

        }

        /// <summary>
        /// Acts only on unmarking. A mark-everything event produces no callback, while an unmark
        /// sends {-1} with clearAll true for the given dimension.
        /// </summary>
        private void markAll(MgdMarkType markingType, bool flag, int changedDomain)
        {
            if (!flag)
            {
                m_callBack.HighlightSelected(m_desktopTag, (int)markingType, new int[] { -1 }, flag, changedDomain, true);
            }
        }

        private void onSelectionChange(
            MgdMarkType markingType,
            int[] partIds,
            bool flag,
            int changedDomain)
        {
            // Negative dimensions and NONE marks are dropped.
            if ((changedDomain >= 0) &&
                (markingType != MgdMarkType.MGD_MarkTypeUndefined))
            {
                // An empty dictionary for the dimension means no geometry map has been received,
                // so ids pass through unchanged.
                if ((m_virtualToRealMapping != null) &&
                    (m_virtualToRealMapping[changedDomain].Count != 0))
                {
                    partIds = (int[])partIds.Clone();
                    for (int i = 0; i < partIds.Length; ++i)
                    {
                        // Translates a copy, not the event's own array. A virtual id
                        // missing from a non-empty map throws KeyNotFoundException, which the
                        // outer handler logs, and no highlight is sent.
                        partIds[i] = m_virtualToRealMapping[changedDomain][partIds[i]];
                    }
                }

                m_callBack.HighlightSelected(
                    m_desktopTag,
                    (int)markingType,
                    partIds,
                    flag,
                    changedDomain,
                    false);
            }
        }

        private void clearMarking()
        {
            // Full clear: mark type NONE, ids {-1}, dimension -1 and clearAll true.
            m_callBack.HighlightSelected(m_desktopTag, (int)MgdMarkType.MGD_MarkTypeUndefined, new int[] { -1 }, false, -1, true);
        }
    }
}
