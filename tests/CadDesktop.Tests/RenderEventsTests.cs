/*
 * Drives renderer events through CAD contexts and checks what comes out on the managed side. The
 * first test joins a garlalia handler to a context's callback, captures the static RenderEvents
 * hooks, and checks the geometry, meshes and plot that arrive. The other tests check three things:
 * a disposed context stops handling events, each connected context highlights mapped part ids, and
 * a render mode reaches only the context whose canvas the scene is connected to. The last two
 * tests merge RenderMeshData objects directly into a MeshPlotData.
 */
using System.Collections.Generic;
using System.Linq;
using Cadcontext;
using cscadcontext3d;
using garlalia;
using MineLia;
using mgdeventapi;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.ManagedRenderEvents;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling;
using RENNETOR.External.DesktopLauncher;
using Xunit;

namespace CadDesktop.Tests
{
    public class RenderEventsTests
    {
        /// <summary>
        /// Test callback that records the part ids of every highlight call and every render mode it
        /// is given, ignoring the desktop tag.
        /// </summary>
        private class Callback : CadCallback
        {
            public List<int[]> Highlighted = new List<int[]>();
            public List<int> RenderModes = new List<int>();

            public override void SetRenderMode(string desktop, int renderMode)
            {
                RenderModes.Add(renderMode);
            }

            public override void HighlightSelected(string desktopTag, int type, int[] partIds, bool flag, int changedDomain, bool clearAll = false)
            {
                Highlighted.Add(partIds);
            }
        }

        [Fact]
        public void GeometryMeshAndPlotEventsComeOutAsRenderEvents()
        {
            // Joined as the launcher and the main window initializer join them: render commands of
            // the host window, wrapped for the desktop domain, fed by the garlalia handler that the
            // CAD context's render listener hands every renderer event.
            var handler = new GarlaLiaHandler { ManagedCommandsWrapper = new ManagedCommandsWrapper(new RenderCommands(new HostDesktop())) };
            var callback = new Callback { AdditionalRenderHandler = handler.HandleEvent };
            // The context library must be initialized before any CadContext3D is created. Each
            // test that creates a context repeats this call.
            Assert.True(CadContext3D.initContext(""));

            string label = null;
            List<int> domainMap = null;
            Dictionary<int, List<int>> solidSheets = null;
            List<int[]> triangles = null;
            List<RenderMeshData> meshes = null;
            string plot = null;
            // The hooks are static, so each handler only copies its arguments into locals for the
            // asserts after the context is disposed.
            RenderEvents.NewRenderGeomCalled = (l, points, edges, vertexes, tri, normals, pointMap, edgeMap, boundaryMap, dMap,
                edgeIds, triangleIds, pointDomains, curveDomains, sheetDomains, solidsAdjacentSheets) =>
            {
                label = l; domainMap = dMap; solidSheets = solidsAdjacentSheets; triangles = tri;
            };
            RenderEvents.RenderMeshCollectionCommited = m => meshes = m;
            RenderEvents.CreatePlotCalled = (id, type) => plot = id + ":" + type;
            try
            {
                using (new CadContext3D("", "canvas1", callback))
                {
                    RendererEventSource.CreateScene("geom1", MgdSceneType.MGD_SCENE_GEOM_3D);
                    // Two triangular sheets with opposite normals, with solid 0 made of sheets 0
                    // and 1, one domain, and boundary ids 4 and 5.
                    RendererEventSource.RenderGeometry("geom1", new RendererEventSource.GeometryData
                    {
                        Label = "block",
                        SheetVertexes = new[] { new double[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 }, new double[] { 0, 0, 1, 1, 0, 1, 0, 1, 1 } },
                        SheetTriangles = new[] { new[] { 0, 1, 2 }, new[] { 0, 2, 1 } },
                        SheetNormals = new[] { new double[] { 0, 0, -1 }, new double[] { 0, 0, 1 } },
                        SolidSheets = new[] { new[] { 0, 1 } },
                        DomainMap = new[] { 0 },
                        BoundaryMap = new[] { 4, 5 }
                    });
                    // The boundary mesh in domain 1 has four points, one triangle (1,2,3) and one
                    // quad (1,2,4,3). The edge mesh in domain 2 has three points on the x axis.
                    RendererEventSource.RenderMesh("mesh1", 3,
                        RendererEventSource.CreateBoundaryMesh(1, new double[] { 0, 0, 0, 1, 0, 0, 0, 1, 0, 1, 1, 0 }, new[] { 1, 2, 3 }, new[] { 1, 2, 4, 3 }),
                        RendererEventSource.CreateEdgeMesh(2, new double[] { 0, 0, 0, 1, 0, 0, 2, 0, 0 }));
                    // Both plots use the same plot type, but only the first comes from a scene
                    // whose tag ends in post_3d.
                    RendererEventSource.CreatePlot("main_post_3d", 4, MgdPlotType.MGD_PlotSurface3D);
                    RendererEventSource.CreatePlot("geom1", 5, MgdPlotType.MGD_PlotSurface3D);
                }
            }
            finally
            {
                // Reset in finally because static hooks left set would capture events from later
                // tests.
                RenderEvents.NewRenderGeomCalled = null;
                RenderEvents.RenderMeshCollectionCommited = null;
                RenderEvents.CreatePlotCalled = null;
            }

            Assert.Equal("block", label);
            Assert.Equal(new[] { 0 }, domainMap);
            Assert.Equal(new[] { 0, 1 }, solidSheets[0]);
            Assert.Equal(2, triangles.Count);

            Assert.Equal(2, meshes.Count);
            Assert.Equal(new[] { 1, 2, 3 }, meshes[0].Triangles);
            Assert.Equal(new[] { 1, 2, 4, 3 }, meshes[0].Quadrilaterals);
            // The three edge-mesh points become two segments, point 1 to 2 and point 2 to 3, which
            // gives 1,2,2,3.
            Assert.Equal(new[] { 1, 2, 2, 3 }, meshes[1].Edges);

            // Plots are taken only from scenes whose tag ends in post_3d.
            Assert.Equal("4:MGD_PlotSurface3D", plot);
        }

        [Fact]
        public void ADisposedContextHandlesNoMoreRendererEvents()
        {
            // The first scene is created while the context is alive and the second after it is
            // disposed, so exactly one event may be counted.
            int handled = 0;
            var callback = new Callback { AdditionalRenderHandler = e => handled++ };
            Assert.True(CadContext3D.initContext(""));
            using (new CadContext3D("", "canvas2", callback))
            {
                RendererEventSource.CreateScene("geom2", MgdSceneType.MGD_SCENE_GEOM_3D);
            }
            RendererEventSource.CreateScene("geom3", MgdSceneType.MGD_SCENE_GEOM_3D);

            Assert.Equal(1, handled);
        }

        [Fact]
        public void EachContextHighlightsTheRealIdsOfMarkedParts()
        {
            // Both contexts are connected to the same scene, so each one receives the highlight.
            var first = new Callback();
            var second = new Callback();
            Assert.True(CadContext3D.initContext(""));
            using (new CadContext3D("", "canvas3", first))
            using (new CadContext3D("", "canvas4", second))
            {
                RendererEventSource.CreateScene("geom5", MgdSceneType.MGD_SCENE_GEOM_3D);
                RendererEventSource.RenderGeometry("geom5", new RendererEventSource.GeometryData { BoundaryMap = new[] { 4, 5 } });
                RendererEventSource.ConnectScene("canvas3", "geom5");
                RendererEventSource.ConnectScene("canvas4", "geom5");
                // Marks face part index 1. Through the boundary map {4, 5}, index 1 maps to id 5,
                // which is what both callbacks must report.
                RendererEventSource.MarkParts("geom5", MgdObjectPartType.MGD_FacePart, MgdMarkType.MGD_MarkSelected, true, 1);
            }

            Assert.Equal(new[] { 5 }, first.Highlighted.Single());
            Assert.Equal(new[] { 5 }, second.Highlighted.Single());
        }

        [Fact]
        public void ASceneConnectedToOneCanvasSetsTheRenderModeOfThatContextOnly()
        {
            var first = new Callback();
            var second = new Callback();
            Assert.True(CadContext3D.initContext(""));
            using (new CadContext3D("", "canvas5", first))
            using (new CadContext3D("", "canvas6", second))
            {
                // Only canvas5 is connected to the volume scene, so only the first callback may
                // receive a render mode, and it must be 2.
                RendererEventSource.CreateScene("geom6", MgdSceneType.VOLUME);
                RendererEventSource.ConnectScene("canvas5", "geom6");
            }

            Assert.Equal(new[] { 2 }, first.RenderModes);
            Assert.Empty(second.RenderModes);
        }

        [Fact]
        public void TheFacesOfALaterRenderMeshPointAtItsOwnVertexes()
        {
            // The merged mesh numbers vertexes from 1. The first mesh has three vertexes, so the
            // second mesh's indices are shifted by 3: triangle 1,2,3 becomes 4,5,6, and quad
            // 1,2,4,3 becomes 4,5,7,6.
            var first = new RenderMeshData();
            first.SetCoordinates(new double[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 });
            first.SetTriangleIndices(1, new[] { 1, 2, 3 });
            var second = new RenderMeshData();
            second.SetCoordinates(new double[] { 0, 0, 1, 1, 0, 1, 0, 1, 1, 1, 1, 1 });
            second.SetTriangleIndices(2, new[] { 1, 2, 3 });
            second.SetQuadIndices(2, new[] { 1, 2, 4, 3 });

            var mesh = new MeshPlotData(new List<RenderMeshData> { first, second });

            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, mesh.Triangles);
            Assert.Equal(new[] { 4, 5, 7, 6 }, mesh.Quadrilaterals);
        }

        [Fact]
        public void TheFacesOfALaterRenderMeshKeepItsDomain()
        {
            // Each merged triangle keeps the domain its own mesh set, so the two triangles report
            // domains 1 and 2.
            var first = new RenderMeshData();
            first.SetCoordinates(new double[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 });
            first.SetTriangleIndices(1, new[] { 1, 2, 3 });
            var second = new RenderMeshData();
            second.SetCoordinates(new double[] { 0, 0, 1, 1, 0, 1, 0, 1, 1 });
            second.SetTriangleIndices(2, new[] { 1, 2, 3 });

            var mesh = new MeshPlotData(new List<RenderMeshData> { first, second });

            Assert.Equal(new[] { 1, 2 }, mesh.TrianglesEntities);
        }
    }
}
