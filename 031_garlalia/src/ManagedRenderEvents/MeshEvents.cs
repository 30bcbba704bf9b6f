/*
 * Handles three-dimensional cross-section mesh events. It clears the current mesh, rebuilds the
 * handler's mesh list from the event's edge and surface meshes, and commits that list to the
 * render commands. It works through GarlaLiaHandler's public methods, so the collection is started
 * before meshes are added and read only after the loop.
 */
using System;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.ManagedRenderEvents;
using mgdeventapi;

namespace garlalia.ManagedRenderEvents
{
    public class MeshEvents
    {
        public static void HandleMeshEvents(GarlaLiaHandler managedRenderDataEventsHandler, ManagedCommandsWrapper managedCommandsWrapper,  MgdRendererEvent mgdRendererEvent)
        {
            /* Cross sectional mesh*/
            if (MgdRendererEventType.RenderDataMesh.Equals(mgdRendererEvent.RendererEventType))
            {
                MgdEventRenderDataMesh mgdEventRenderDataMesh = mgdRendererEvent as MgdEventRenderDataMesh;
                if (mgdEventRenderDataMesh != null)
                {
                    // Events whose SDim is not 3 are ignored, and no clear or commit happens for
                    // them.
                    if (mgdEventRenderDataMesh.SDim == 3)
                    {
                        // The mesh is cleared even when RenderMeshes is empty, so such an event
                        // only removes the old mesh.
                        managedRenderDataEventsHandler.ClearMesh();
                        /* Cross sectional mesh data */

                        if (mgdEventRenderDataMesh.RenderMeshes.Length > 0)
                        {
                            // Starting a fresh collection here is what lets the Add calls store
                            // data, since they store nothing while no list exists.
                            managedRenderDataEventsHandler.NewRenderMeshCollection();

                            int renderMesh = 0;
                            // The list committed after this loop is the one GetRenderMeshes
                            // returns, holding one entry per edge or surface mesh.
                            foreach (MgdRenderMesh md in mgdEventRenderDataMesh.RenderMeshes)
                            {
                                // Mesh types other than edge and surface are skipped but still
                                // advance renderMesh.
                                if (MgdRenderMeshType.MeshTypeEdge3D.Equals(md.RenderMeshType))
                                {
                                    var edgedata = md as MgdRenderMeshEdge3D;
                                    var coords = edgedata.Vertexes;
                                    managedRenderDataEventsHandler.AddRenderMeshEdges(renderMesh, edgedata.DomainGeomIdentity, coords);
                                }
                                else if (MgdRenderMeshType.MeshTypeSurface3D.Equals(md.RenderMeshType))
                                {
                                    var boundarydata = md as MgdRenderMeshBoundary3D;
                                    var coords = boundarydata.Vertexes;
                                    managedRenderDataEventsHandler.AddRenderMeshBoundaries(renderMesh, boundarydata.DomainGeomIdentity, coords, boundarydata.TriangleIndices, boundarydata.QuadIndices);
                                }

                                renderMesh++;
                            }

                            // Paint the mesh
                            managedCommandsWrapper.ManagedRenderCommands.RenderMeshCollectionCommited(managedRenderDataEventsHandler.GetRenderMeshes());
                        }
                    }
                }
            }
            /* Cross sectional mesh */
        }
    }
}
