// Does Inventor's part for the one window add-in (015) in the stand-in host, beside the LiveLink add-in: loads the
// add-in from its .addin manifest, shows the ribbon it builds, opens a part with a body and clicks the buttons. The
// desktop cannot run here (it is WPF), so this program also does the desktop's side of the talk: it answers the
// commands the add-in sends it, reports that it has started, and sends a geometry, a mesh and a plot through
// RenderEvents as the renderer does; then it prints what the add-in's client graphics hold.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Inventor;
using Rennetor.FendaTix.AddIn;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.ManagedRenderEvents;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling;
using Path = System.IO.Path;

namespace InventorHost
{
    static class OneWindowHost
    {
        static readonly List<string> desktopLog = new List<string>();

        public static void Run(Inventor.Application inventor, string root)
        {
            // The installation's color table the plots are colored with
            System.IO.Directory.CreateDirectory(Path.Combine(root, "data", "colortables"));
            System.IO.File.WriteAllText(Path.Combine(root, "data", "colortables", "Rainbow.txt"), "Rainbow\n0 0 1\n0 1 0\n1 0 0\n");
            AnswerAsDesktop();

            ApplicationAddInServer server;
            ApplicationAddIn oneWindow = Program.LoadAddIn(inventor, Path.Combine(root, "RennetorInventorOneWindowAddIn.addin"), out server);
            Console.WriteLine("Activated: " + oneWindow.DisplayName + "; environment added: " +
                inventor.UserInterfaceManager.Environments["RENNETOR Multiphysics:Environment"].DisplayName);

            // A part with a block-shaped body; opening it merges the LiveLink buttons into the RENNETOR tab
            PartDocument part = (PartDocument)inventor.Documents.Add(DocumentTypeEnum.kPartDocumentObject);
            part.ComponentDefinition.AddBlock("Solid1");
            part.SaveAs(Path.Combine(Path.GetTempPath(), "OneWindowBlock.ipt"), false);
            PrintRibbon(inventor);

            // Before a session, the model library button opens the library in the RENNETOR window
            Click(inventor, "openmodlibButton");
            Console.WriteLine("Model library: " + string.Join(", ", inventor.UserInterfaceManager.DockableWindows.Cast<DockableWindow>()
                .Select(w => w.InternalName + (w.Visible ? " (shown)" : ""))));

            // New: starts a model session on the part; the desktop launcher is handed the add-in's embedded desktop
            Click(inventor, "new");
            Console.WriteLine("New: environment " + inventor.ActiveEnvironment.InternalName + ", dockable windows " +
                string.Join(", ", inventor.UserInterfaceManager.DockableWindows.Cast<DockableWindow>().Select(w => w.InternalName)));

            // The desktop reports that it has started, to the embedded desktop the launcher was handed; the session
            // then goes on: the analyze environment is entered, the desktop is asked for a new model and for the geometry
            ICadEmbeddedDesktop desktop = (ICadEmbeddedDesktop)typeof(RENNETOR.External.DesktopLauncher.Launcher)
                .GetField("m_CadEmbeddedDesktop", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            desktop.PostApplicationStartup();
            Pump(() => desktopLog.Count(line => line == "transfer geometry") >= 2);
            Console.WriteLine("Desktop started: environment " + inventor.ActiveEnvironment.InternalName);
            PrintDesktopLog();

            // The desktop sends the model's geometry (a unit cube), its mesh and a plot on it, as the renderer does
            SendCubeGeometry();
            Console.WriteLine("Geometry sent:");
            PrintClientGraphics(part);
            SendCubeMesh();
            Console.WriteLine("Mesh sent:");
            PrintClientGraphics(part);
            SendCubePlot();
            CsCallbackCommands.Repaint();
            Console.WriteLine("Plot sent and view repainted:");
            PrintClientGraphics(part);

            // The desktop selects boundaries; the user picks face 3 in the Inventor view
            CsCallbackCommands.ChangeSelectionFilter(2);
            InteractionEvents interaction = inventor.CommandManager.RunningInteraction;
            List<GraphicsNode> selectable = interaction.InteractionGraphics.PreviewClientGraphics.Cast<GraphicsNode>().Where(n => n.Selectable).ToList();
            Console.WriteLine("Boundary selection: " + interaction.StatusBarText + " " + selectable.Count + " selectable nodes");
            interaction.SelectEvents.Select(selectable.First(n => n.DisplayName.EndsWith(":3")));
            PrintDesktopLog();

            // Buttons now that the desktop runs: they are sent to it as actions
            Click(inventor, "open_log_view");
            Click(inventor, "evaluate3d");
            Console.WriteLine("Log and evaluate buttons: evaluate pressed " + ((ButtonDefinition)inventor.CommandManager.ControlDefinitions["evaluate3d:RENNETOR51"]).Pressed);
            PrintDesktopLog();

            // Saving the part saves the model: the user confirms the save options and names the model file
            inventor.FileDialogUser = dialog => Path.Combine(Path.GetTempPath(), "OneWindowBlock.mph");
            Program.RunModal(() => part.Save(), form => ((Button)form.AcceptButton).PerformClick());
            Console.WriteLine("Saved the part:");
            PrintDesktopLog();

            oneWindow.Deactivate();
            Console.WriteLine("Deactivated: " + oneWindow.DisplayName);
        }

        /// <summary>The desktop's command table as the desktop sets it up when it starts: each command is recorded.</summary>
        static void AnswerAsDesktop()
        {
            CsCommands.RunAction = action => desktopLog.Add("action " + action);
            CsCommands.TransferGeomCommand = (trigger, renderMode) => desktopLog.Add("transfer geometry");
            CsCommands.GetCsUnits = () => new[] { "m", "meter", "1" };
            CsCommands.SetSelectionCommand = (points, edges, boundaries, domains, select, clear) =>
                desktopLog.Add("selection points [" + points.Trim() + "] edges [" + edges.Trim() + "] boundaries [" + boundaries.Trim() + "] domains [" + domains.Trim() + "]");
            CsCommands.ResetSaveDataCommand = () => desktopLog.Add("reset save data");
            CsCommands.IsReadOnly = file => false;
            CsCommands.AddSaveDataCommand = (folder, files) => desktopLog.Add("store with the model in " + folder + ": " + string.Join(", ", files.Select(Path.GetFileName)));
            CsCommands.SaveModelCommand = file => desktopLog.Add("save model as " + file);
            CsCommands.AcquireLock = file => { desktopLog.Add("lock " + file); return true; };
            CsCommands.SetPreferenceAction = (name, value) => desktopLog.Add("preference " + name + " = " + value);
            CsCommands.SavePreferences = () => desktopLog.Add("save preferences");
        }

        // A unit cube: 8 corners, 12 edges, 6 faces of two triangles each, one domain
        static readonly double[] CubePoints = { 0, 0, 0, 1, 0, 0, 0, 1, 0, 1, 1, 0, 0, 0, 1, 1, 0, 1, 0, 1, 1, 1, 1, 1 };
        static readonly int[][] CubeEdges = { new[] { 0, 1 }, new[] { 2, 3 }, new[] { 4, 5 }, new[] { 6, 7 }, new[] { 0, 2 }, new[] { 1, 3 },
            new[] { 4, 6 }, new[] { 5, 7 }, new[] { 0, 4 }, new[] { 1, 5 }, new[] { 2, 6 }, new[] { 3, 7 } };
        static readonly int[][] CubeFaces = { new[] { 0, 1, 3, 2 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 }, new[] { 2, 3, 7, 6 }, new[] { 0, 2, 6, 4 }, new[] { 1, 3, 7, 5 } };

        static double[] Corners(IEnumerable<int> corners)
        {
            return corners.SelectMany(c => new[] { CubePoints[c * 3], CubePoints[c * 3 + 1], CubePoints[c * 3 + 2] }).ToArray();
        }

        static void SendCubeGeometry()
        {
            List<int> all(int n) { return Enumerable.Range(0, n).ToList(); }
            RenderEvents.NewRenderGeomCalled("geom1", CubePoints,
                CubeEdges.Select(Corners).ToList(),
                CubeFaces.Select(Corners).ToList(),
                CubeFaces.Select(f => new[] { 0, 1, 2, 0, 2, 3 }).ToList(),
                CubeFaces.Select(f => new double[3]).ToList(),
                all(8), all(12), all(6), all(1), all(12), all(6),
                new Dictionary<int, List<int>>(), new Dictionary<int, List<int>>(), new Dictionary<int, List<int>>(),
                new Dictionary<int, List<int>> { { 0, all(6) } });
        }

        static void SendCubeMesh()
        {
            RenderMeshData boundaries = new RenderMeshData();
            boundaries.SetCoordinates(CubePoints);
            boundaries.SetTriangleIndices(1, CubeFaces.SelectMany(f => new[] { f[0], f[1], f[2], f[0], f[2], f[3] }).Select(i => i + 1).ToArray());
            RenderEvents.RenderMeshCollectionCommited(new List<RenderMeshData> { boundaries });
        }

        static void SendCubePlot()
        {
            // A surface plot of the z coordinate on the cube's 12 triangles
            int[] triangles = CubeFaces.SelectMany(f => new[] { f[0], f[1], f[2], f[0], f[2], f[3] }).ToArray();
            int[,] elements = new int[3, triangles.Length / 3];
            for (int i = 0; i < triangles.Length; i++)
            {
                elements[i % 3, i / 3] = triangles[i];
            }
            double[,] vertices = new double[3, 8];
            for (int i = 0; i < 24; i++)
            {
                vertices[i % 3, i / 3] = CubePoints[i];
            }
            double[] color = Enumerable.Range(0, 8).Select(i => CubePoints[i * 3 + 2]).ToArray();
            RenderEvents.FillPlotCalled("MGD_Surface3D", "plot1", "1", new[] { "MGD_Color" }, new List<double[][]> { new[] { color } },
                new List<double[,]> { new double[,] { { 0 }, { 1 } } }, new double[,] { { 0, 0, 0 }, { 1, 1, 1 } },
                new List<int[,]> { elements }, new List<double[,]> { vertices }, null, null);
            RenderEvents.SetColorTableCalled("plot1", "Rainbow", new double[,] { { 0, 0, 1 }, { 1, 0, 0 } }, true);
        }

        static void PrintClientGraphics(PartDocument part)
        {
            foreach (ClientGraphics graphics in part.ComponentDefinition.ClientGraphicsCollection)
            {
                List<GraphicsNode> nodes = graphics.Cast<GraphicsNode>().ToList();
                Console.WriteLine("  " + graphics.ClientId + " (" + (graphics.Visible == GraphicsVisibilityEnum.kGraphicsShown ? "shown" : "hidden") + "): " + nodes.Count + " nodes");
                foreach (GraphicsPrimitive primitive in nodes.SelectMany(n => n.Cast<GraphicsPrimitive>()))
                {
                    Console.WriteLine("    " + Describe(primitive));
                }
            }
        }

        static string Describe(GraphicsPrimitive primitive)
        {
            int coordinates = primitive.CoordinateSet == null ? 0 : primitive.CoordinateSet.Count;
            int indices = primitive.CoordinateIndexSet == null ? 0 : primitive.CoordinateIndexSet.Count;
            string colors = primitive.ColorSet == null ? "" : ", " + primitive.ColorSet.Count + " colors";
            if (primitive is TriangleGraphics) return "triangles: " + (indices > 0 ? indices : coordinates) / 3 + " on " + coordinates + " points" + colors;
            if (primitive is LineGraphics) return "lines: " + (indices > 0 ? indices : coordinates) / 2 + " on " + coordinates + " points" + colors;
            if (primitive is LineStripGraphics) return "line strips: " + ((LineStripGraphics)primitive).StripLengths.Count + " on " + coordinates + " points" + colors;
            if (primitive is PointGraphics) return "points: " + (indices > 0 ? indices : coordinates);
            if (primitive is TextGraphics) return "text: " + ((TextGraphics)primitive).Text;
            if (primitive is SurfaceGraphics) return "surface of body " + ((SurfaceGraphics)primitive).Body.Name + ": " + ((SurfaceGraphics)primitive).Body.Faces.Count + " faces";
            return primitive.GetType().Name;
        }

        static void PrintDesktopLog()
        {
            foreach (string line in desktopLog)
            {
                Console.WriteLine("  desktop: " + line);
            }
            desktopLog.Clear();
        }

        /// <summary>Runs the host's message loop until the condition holds (at most 20 seconds).</summary>
        static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < end)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        static void Click(Inventor.Application inventor, string tag)
        {
            ((ButtonDefinition)inventor.CommandManager.ControlDefinitions[tag + ":RENNETOR51"]).Execute();
        }

        static void PrintRibbon(Inventor.Application inventor)
        {
            foreach (RibbonTab tab in inventor.UserInterfaceManager.Ribbons["Part"].RibbonTabs)
            {
                Console.WriteLine("Part ribbon tab " + tab.InternalName);
                foreach (RibbonPanel panel in tab.RibbonPanels)
                {
                    Console.WriteLine("  panel " + panel.InternalName + ": " + string.Join(", ", panel.CommandControls.Cast<CommandControl>().Select(c => c.InternalName)) +
                        (panel.SlideoutControls.Count == 0 ? "" : "; slide-out: " + string.Join(", ", panel.SlideoutControls.Cast<CommandControl>().Where(c => c.ControlDefinition != null).Select(c => c.InternalName))));
                }
            }
        }
    }
}
