/*
 * Receives renderer events, possibly from another application domain since the class derives from
 * MarshalByRefObject. It routes each event by its RendererEventType to the mesh, geometry or plot
 * helpers, or sends it straight to the scene commands on ManagedCommandsWrapper. All dispatch runs
 * under a lock on the instance, so events passed through HandleEvent are handled one at a time.
 * Mesh events call back into this object: MeshEvents starts a collection with
 * NewRenderMeshCollection, adds each mesh through AddRenderMeshEdges or AddRenderMeshBoundaries,
 * and then hands GetRenderMeshes to the render commands. The wrapper property has to be set before
 * events arrive, because every handled branch uses it.
 */
using System;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.ManagedRenderEvents;
using mgdeventapi;
using garlalia.ManagedRenderEvents;
using System.Collections.Generic;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling;

namespace garlalia
{
    public class GarlaLiaHandler : MarshalByRefObject
    {
        /// <summary>
        /// Holds the collected cross-section meshes. It stays null until NewRenderMeshCollection
        /// runs, and each call to that method replaces it with a new empty list.
        /// </summary>
        private List<RenderMeshData> m_renderMeshes = null;
        /// <summary>
        /// Passed to the helper classes and used for the scene, clear and mesh commit calls through
        /// its ManagedRenderCommands.
        /// </summary>
        private ManagedCommandsWrapper m_managedCommandsWrapper = null;

        public ManagedCommandsWrapper ManagedCommandsWrapper
        {
            get { return this.m_managedCommandsWrapper; }
            set { this.m_managedCommandsWrapper = value; }
        }


        /// <summary>
        /// Public entry for any object. Anything that is not an MgdRendererEvent, including null,
        /// is ignored without error, and the private overload works on the typed event.
        /// </summary>
        public void HandleEvent(object obj)
        {
            MgdRendererEvent mgdRendererEvent = obj as MgdRendererEvent;

            if (mgdRendererEvent != null)
            {
                HandleEvent(mgdRendererEvent);
            }
        }


        private void HandleEvent(MgdRendererEvent mgdRendererEvent)
        {
            // Locking on the instance means two events passed through HandleEvent never interleave
            // their calls into the mesh list or the render commands.
            lock (this)
            {
                try
                {
                    // Unsupported events stop here, before any branch below runs.
                    if (MgdRendererEventType.NotSupported.Equals(mgdRendererEvent.RendererEventType))
                    {
                        return;
                    }

                    string eventTargetTag = mgdRendererEvent.EventTargetTag;
                    string eventTargetType = mgdRendererEvent.EventTargetType.ToString();
                    string eventType = mgdRendererEvent.RendererEventType.ToString();

                    // The checks below are independent ifs rather than else-ifs, but an event has
                    // a single type, so at most one branch does work. Mesh events also get this
                    // handler, so MeshEvents can fill m_renderMeshes through the public methods
                    // below.
                    if(MgdRendererEventType.RenderDataMesh.Equals(mgdRendererEvent.RendererEventType))
                    {
                        MeshEvents.HandleMeshEvents(this, this.ManagedCommandsWrapper, mgdRendererEvent);
                    }

                    // Each geometry variant goes to the same GeomEvents call, which checks the
                    // event type again itself.
                    if (MgdRendererEventType.RenderDataGeom.Equals(mgdRendererEvent.RendererEventType))
                    {
                        GeomEvents.HandleGeomEvents(this.ManagedCommandsWrapper.ManagedRenderCommands, mgdRendererEvent, eventTargetTag);
                    }

                    if (MgdRendererEventType.RenderDataGeomNoPick.Equals(mgdRendererEvent.RendererEventType))
                    {
                        GeomEvents.HandleGeomEvents(this.ManagedCommandsWrapper.ManagedRenderCommands, mgdRendererEvent, eventTargetTag);
                    }

                    if (MgdRendererEventType.RenderDataGeomPick.Equals(mgdRendererEvent.RendererEventType))
                    {
                        GeomEvents.HandleGeomEvents(this.ManagedCommandsWrapper.ManagedRenderCommands, mgdRendererEvent, eventTargetTag);
                    }

                    if (MgdRendererEventType.RenderDataGeomOverlayMarkerImage.Equals(mgdRendererEvent.RendererEventType))
                    {
                        GeomEvents.HandleGeomEvents(this.ManagedCommandsWrapper.ManagedRenderCommands, mgdRendererEvent, eventTargetTag);
                    }

                    // Scatter point, scatter curve, curve, surface, arrow and slice data all go to
                    // PlotEvents with the wrapper and the target tag.
                    if (MgdRendererEventType.RenderDataScatterPoint.Equals(mgdRendererEvent.RendererEventType))
                    {
                        PlotEvents.HandlePlotEvents(this.ManagedCommandsWrapper, mgdRendererEvent, eventTargetTag);
                    }

                    if (MgdRendererEventType.RenderDataScatterCurve.Equals(mgdRendererEvent.RendererEventType))
                    {
                        PlotEvents.HandlePlotEvents(this.ManagedCommandsWrapper, mgdRendererEvent, eventTargetTag);
                    }

                    if (MgdRendererEventType.RenderDataCurve.Equals(mgdRendererEvent.RendererEventType))
                    {
                        PlotEvents.HandlePlotEvents(this.ManagedCommandsWrapper, mgdRendererEvent, eventTargetTag);
                    }


                    if (MgdRendererEventType.RenderDataSurface.Equals(mgdRendererEvent.RendererEventType))
                    {
                        PlotEvents.HandlePlotEvents(this.ManagedCommandsWrapper, mgdRendererEvent, eventTargetTag);
                    }

                    if (MgdRendererEventType.RenderDataArrow.Equals(mgdRendererEvent.RendererEventType))
                    {
                        PlotEvents.HandlePlotEvents(this.ManagedCommandsWrapper, mgdRendererEvent, eventTargetTag);
                    }

                    if (MgdRendererEventType.RenderDataSlice.Equals(mgdRendererEvent.RendererEventType))
                    {
                        PlotEvents.HandlePlotEvents(this.ManagedCommandsWrapper, mgdRendererEvent, eventTargetTag);
                    }

                    // Plot create, remove, fill and style events share the same PlotEvents entry
                    // as the plot data events above.
                    if (MgdRendererEventType.CreatePlot.Equals(mgdRendererEvent.RendererEventType)
                        || MgdRendererEventType.RemovePlot.Equals(mgdRendererEvent.RendererEventType)
                        || MgdRendererEventType.FillPlot.Equals(mgdRendererEvent.RendererEventType)
                        || MgdRendererEventType.FillPlotInteractive.Equals(mgdRendererEvent.RendererEventType)
                        || MgdRendererEventType.PlotStyle.Equals(mgdRendererEvent.RendererEventType)
                        || MgdRendererEventType.PlotGroupStyle.Equals(mgdRendererEvent.RendererEventType))
                    {
                        PlotEvents.HandlePlotEvents(this.ManagedCommandsWrapper, mgdRendererEvent, eventTargetTag);
                    }

                    if (MgdRendererEventType.SceneAction.Equals(mgdRendererEvent.RendererEventType))
                    {
                        // The cast skips an event that reports SceneAction but is not an
                        // MgdEventSceneAction.
                        MgdEventSceneAction mgdEventSceneAction = mgdRendererEvent as MgdEventSceneAction;

                        if (mgdEventSceneAction != null)
                        {
                            // Clearing the scene passes the event's own target tag, while clearing
                            // the mesh takes no tag.
                            if (MgdSceneActionType.MGD_SCENE_ACTION_CLEAR_SCENE.Equals(mgdEventSceneAction.SceneAction))
                            {
                                ManagedCommandsWrapper.ManagedRenderCommands.ClearScene(mgdEventSceneAction.EventTargetTag);
                            }

                            if (MgdSceneActionType.MGD_SCENE_ACTION_CLEAR_MESH.Equals(mgdEventSceneAction.SceneAction))
                            {
                                ManagedCommandsWrapper.ManagedRenderCommands.ClearMesh();
                            }
                        }
                    }

                    if (MgdRendererEventType.ConnectScene.Equals(mgdRendererEvent.RendererEventType))
                    {
                        // Both connect and create pass SceneTag to the render commands, not
                        // EventTargetTag.
                        MgdEventConnectScene mgdEventSynchronize =  mgdRendererEvent as MgdEventConnectScene;

                        if (mgdEventSynchronize != null)
                        {
                            ManagedCommandsWrapper.ManagedRenderCommands.ConnectScene(mgdEventSynchronize.SceneTag);
                        }
                    }

                    if (MgdRendererEventType.CreateScene.Equals(mgdRendererEvent.RendererEventType))
                    {
                        MgdEventCreateScene mgdEventCreateScene = mgdRendererEvent as MgdEventCreateScene;

                        if (mgdEventCreateScene != null)
                        {
                            ManagedCommandsWrapper.ManagedRenderCommands.CreateScene(mgdEventCreateScene.SceneTag);
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }


        /// <summary>
        /// Must run before the Add methods, which store nothing while the list is null. Calling it
        /// again discards any meshes collected earlier.
        /// </summary>
        public void NewRenderMeshCollection()
        {
            this.m_renderMeshes = new List<RenderMeshData>();
        }


        /// <summary>
        /// Builds one edge mesh from a flat x,y,z array and links consecutive points into 1-based
        /// index pairs. For 12 coordinates (4 points) the loop runs i = 1..3 and yields 1,2, 2,3,
        /// 3,4, which is a polyline through the points in order. With fewer than two points no
        /// pairs are produced.
        /// </summary>
        public void AddRenderMeshEdges(int renderMesh, int domainId, double[] coordinates)
        {
            if (this.m_renderMeshes == null)
            {
                return;
            }

            RenderMeshData renderMeshData = new RenderMeshData();

            renderMeshData.SetCoordinates(coordinates);

            List<int> edges = new List<int>();

            for (int i = 1; i <= (coordinates.Length / 3) - 1; i++)
            {
                edges.Add(i);
                edges.Add(i + 1);
            }

            renderMeshData.SetEdges(domainId, edges.ToArray());

            this.m_renderMeshes.Add(renderMeshData);
        }


        /// <summary>
        /// Stores one surface mesh. Triangle indices are always set under domainId, and quad
        /// indices only when the array is non-empty, so quadIndices must not be null because its
        /// Length is read.
        /// </summary>
        public void AddRenderMeshBoundaries(int renderMesh, int domainId, double[] coordinates, int[] triangleIndices, int[] quadIndices)
        {

            if (this.m_renderMeshes == null)
            {
                return;
            }

            RenderMeshData renderMeshData = new RenderMeshData();

            renderMeshData.SetCoordinates(coordinates);

            renderMeshData.SetTriangleIndices(domainId, triangleIndices);

            if (quadIndices.Length > 0)
            {
                renderMeshData.SetQuadIndices(domainId, quadIndices);
            }

            this.m_renderMeshes.Add(renderMeshData);
        }


        /// <summary>
        /// Returns the list field itself, or null if no collection was started. Later Add calls
        /// therefore change the list the caller already holds.
        /// </summary>
        public List<RenderMeshData> GetRenderMeshes()
        {
            return this.m_renderMeshes;
        }

        /// <summary>
        /// Forwards to the render commands without touching m_renderMeshes, which keeps its meshes
        /// until NewRenderMeshCollection replaces the list.
        /// </summary>
        public void ClearMesh()
        {
            ManagedCommandsWrapper.ManagedRenderCommands.ClearMesh();
        }
    }
}
