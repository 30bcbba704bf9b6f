/*
 * Integration tests that drive the add-in through a shared OneWindowSession fixture. Work that
 * touches Inventor objects is passed to session.Thread.Run, while what the desktop side received
 * is checked afterwards through the lines session.Logged returns. Render and callback events are
 * injected through the static RenderEvents, CsCallbackCommands and CsCommands members, and the
 * part's client graphics are read back by the suffix of their ClientId. Dialogs are answered by
 * registering a handler with OneWindowSession.WhenShown before the call that opens them; a handler
 * that opens a further dialog registers the next handler first. xUnit shares one fixture instance
 * across the class, so log entries from earlier tests remain, and some tests compare counts taken
 * before and after.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Inventor;
using Rennetor.FendaTix.AddIn;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.ManagedRenderEvents;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.PlotDataHandling;
using Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling;
using Xunit;

public class OneWindowTests : IClassFixture<OneWindowSession>
{
    /// <summary>
    /// Internal name of the add-in's environment, used both as the key into Environments and as the
    /// expected ActiveEnvironment name; inside this class it hides System.Environment.
    /// </summary>
    const string Environment = "RENNETOR Multiphysics:Environment";

    // A unit cube: 8 corners and 6 faces of two triangles each
    static readonly double[] Corners = { 0, 0, 0, 1, 0, 0, 0, 1, 0, 1, 1, 0, 0, 0, 1, 1, 0, 1, 0, 1, 1, 1, 1, 1 };
    /// <summary>
    /// Each face lists its four corners in order around its edge, so the split at the first corner
    /// gives two triangles; e.g. {0, 1, 3, 2} becomes (0, 1, 3) and (0, 3, 2).
    /// </summary>
    static readonly int[][] Faces = { new[] { 0, 1, 3, 2 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 }, new[] { 2, 3, 7, 6 }, new[] { 0, 2, 6, 4 }, new[] { 1, 3, 7, 5 } };
    /// <summary>
    /// 6 faces of 6 indices give 36 zero-based indices, that is 12 triangles over the 8 corners;
    /// the mesh and plot steps below reuse them.
    /// </summary>
    static readonly int[] Triangles = Faces.SelectMany(f => new[] { f[0], f[1], f[2], f[0], f[2], f[3] }).ToArray();

    /// <summary>
    /// The fixture instance xUnit shares across every test of the class.
    /// </summary>
    readonly OneWindowSession session;

    public OneWindowTests(OneWindowSession session) { this.session = session; }

    /// <summary>
    /// Expands a face's four corner indices into 12 coordinates, taking three values from Corners
    /// at offset index * 3; e.g. corner 3 gives Corners[9..11] = 1, 1, 0.
    /// </summary>
    static double[] FaceCorners(int[] face) { return face.SelectMany(c => Corners.Skip(c * 3).Take(3)).ToArray(); }

    /// <summary>
    /// The list 0 .. n-1, used where an index list covers every item.
    /// </summary>
    static List<int> All(int n) { return Enumerable.Range(0, n).ToList(); }

    static void SendCubeGeometry()
    {
        // Sends the cube as "geom1": its 8 corners; three edges from the origin along x, y and z,
        // each a six-number start and end; each face's 12 coordinates with two triangles over its
        // local corners 0-3; and one zero three-element array per face. The final dictionary maps
        // key 0 to all six faces.
        RenderEvents.NewRenderGeomCalled("geom1", Corners,
            new List<double[]> { new double[] { 0, 0, 0, 1, 0, 0 }, new double[] { 0, 0, 0, 0, 1, 0 }, new double[] { 0, 0, 0, 0, 0, 1 } },
            Faces.Select(FaceCorners).ToList(), Faces.Select(f => new[] { 0, 1, 2, 0, 2, 3 }).ToList(), Faces.Select(f => new double[3]).ToList(),
            All(8), All(3), All(6), All(1), All(3), All(6), new Dictionary<int, List<int>>(), new Dictionary<int, List<int>>(),
            new Dictionary<int, List<int>>(), new Dictionary<int, List<int>> { { 0, All(6) } });
    }

    List<GraphicsPrimitive> Drawn(string mode)
    {
        // Single throws unless exactly one client graphics has a ClientId ending in mode; the
        // primitives of all its nodes are flattened into one list.
        ClientGraphics graphics = session.Part.ComponentDefinition.ClientGraphicsCollection.Cast<ClientGraphics>().Single(g => g.ClientId.EndsWith(mode));
        return graphics.Cast<GraphicsNode>().SelectMany(n => n.Cast<GraphicsPrimitive>()).ToList();
    }

    ClientGraphics Graphics(string mode)
    {
        // Same lookup as Drawn, returning the collection itself so its Visible state can be
        // checked.
        return session.Part.ComponentDefinition.ClientGraphicsCollection.Cast<ClientGraphics>().Single(g => g.ClientId.EndsWith(mode));
    }

    [Fact]
    public void ActivationAddsTheEnvironmentAndTheRibbonOfTheXml()
    {
        session.Thread.Run(() =>
        {
            Assert.Equal("RENNETOR Multiphysics", session.Inventor.UserInterfaceManager.Environments[Environment].DisplayName);
            // The tab is looked up in the Assembly ribbon, and the panel must hold exactly these
            // three controls in this order.
            RibbonTab tab = session.Inventor.UserInterfaceManager.Ribbons["Assembly"].RibbonTabs["RennetorMultiphysics:RibbonTab"];
            Assert.Equal(new[] { "new:RENNETOR51", "open:RENNETOR51", "openmodlibButton:RENNETOR51" },
                tab.RibbonPanels["MainGroup:RibbonPanel"].CommandControls.Cast<CommandControl>().Select(c => c.InternalName));
            // the server option and the file menu of the menu XML in the panel's slide-out, the post-processing panel of its context
            Assert.Contains("Connect_to_Server_at_Startup:RENNETOR51", tab.RibbonPanels["MainGroup:RibbonPanel"].SlideoutControls.Cast<CommandControl>()
                .SelectMany(c => c.ChildControls.Cast<ControlDefinition>()).Select(d => d.InternalName));
            Assert.Contains("save:RENNETOR51", tab.RibbonPanels["MainGroup:RibbonPanel"].SlideoutControls.Cast<CommandControl>().Select(c => c.InternalName));
            // Exactly nine controls are expected in the Results panel.
            Assert.Equal(9, tab.RibbonPanels["Results:RibbonPanel"].CommandControls.Count);
        });
    }

    [Fact]
    public void WithoutTheLiveLinkAddInTheOneWindowPartIsNotLoaded()
    {
        session.Thread.Run(() =>
        {
            // A new application, separate from the session's, into which this test loads just the
            // one add-in file; the environment lookup must then throw ArgumentException and the
            // Part ribbon must have no tabs.
            Inventor.Application inventor = new Inventor.Application();
            session.LoadAddIn(inventor, "RennetorInventorOneWindowAddIn.addin");
            Assert.Throws<ArgumentException>(() => inventor.UserInterfaceManager.Environments[Environment]);
            Assert.Equal(0, inventor.UserInterfaceManager.Ribbons["Part"].RibbonTabs.Count);
        });
    }

    [Fact]
    public void NewStartsASessionThatEntersTheAnalyzeEnvironmentOnceTheDesktopRuns()
    {
        Assert.NotNull(session.Desktop);
        // The desktop must have logged exactly one "action new", and at least two geometry
        // transfers.
        Assert.Single(session.Logged("action new"));
        Assert.True(session.Logged("transfer geometry").Count >= 2);
        session.Thread.Run(() =>
        {
            Assert.Equal(Environment, session.Inventor.ActiveEnvironment.InternalName);
            // Three dockable windows are expected once the environment is active.
            Assert.Equal(3, session.Inventor.UserInterfaceManager.DockableWindows.Count);
            // the part's body is hidden while its graphics are shown by the add-in
            Assert.False(session.Part.ComponentDefinition.SurfaceBodies[1].Visible);
        });
    }

    [Fact]
    public void RenderEventsDrawTheGeometryMeshAndPlotIntoClientGraphics()
    {
        session.Thread.Run(() =>
        {
            SendCubeGeometry();
            // The three edges sent as start and end points account for the six coordinates of the
            // line strip.
            Assert.Contains(Drawn("Geom"), p => p is LineStripGraphics && p.CoordinateSet.Count == 6);
            Assert.Contains(Drawn("Geom"), p => p is SurfaceGraphics && ((SurfaceGraphics)p).Body.Name == "Solid1");

            RenderMeshData mesh = new RenderMeshData();
            mesh.SetCoordinates(Corners);
            // The zero-based cube triangles are shifted by one before they are handed to the mesh
            // data.
            mesh.SetTriangleIndices(1, Triangles.Select(i => i + 1).ToArray());
            RenderEvents.RenderMeshCollectionCommited(new List<RenderMeshData> { mesh });
            LineGraphics meshLines = Drawn("Mesh").OfType<LineGraphics>().Single();
            // 12 triangles drawn as lines, three edges of two indices each: 12 × 3 × 2 = 72
            // coordinate indices.
            Assert.Equal(72, meshLines.CoordinateIndexSet.Count);
            // back in the geometry scene the geometry is shown and the mesh hidden
            RenderEvents.ConnectSceneCalled("scene_geom3d");
            Assert.Equal(GraphicsVisibilityEnum.kGraphicsShown, Graphics("Geom").Visible);
            Assert.Equal(GraphicsVisibilityEnum.kGraphicsHidden, Graphics("Mesh").Visible);

            int[,] elements = new int[3, 12];
            // Transposes the flat lists so that each column is one item: index i goes to row i % 3
            // of column i / 3, e.g. Triangles[5] lands in elements[2, 1], the third corner of the
            // second triangle.
            for (int i = 0; i < 36; i++) elements[i % 3, i / 3] = Triangles[i];
            double[,] vertices = new double[3, 8];
            for (int i = 0; i < 24; i++) vertices[i % 3, i / 3] = Corners[i];
            // One value per vertex: 0 at the four corners with z = 0 and 1 at the four with z = 1.
            RenderEvents.FillPlotCalled("MGD_Surface3D", "plot1", "1", new[] { "MGD_Color" }, new List<double[][]> { new[] { new double[] { 0, 0, 0, 0, 1, 1, 1, 1 } } },
                new List<double[,]> { new double[,] { { 0 }, { 1 } } }, new double[,] { { 0, 0, 0 }, { 1, 1, 1 } },
                new List<int[,]> { elements }, new List<double[,]> { vertices }, null, null);
            // filled plots are drawn when the desktop repaints the view
            Assert.Empty(Drawn("Results"));
            // Nothing reaches the Results graphics until this repaint callback runs.
            CsCallbackCommands.Repaint();
            TriangleGraphics plot = Drawn("Results").OfType<TriangleGraphics>().Single();
            // 36 indices are the 12 triangles, and 8 coordinates are the cube's corners, shared
            // between triangles rather than repeated.
            Assert.Equal(36, plot.CoordinateIndexSet.Count);
            Assert.Equal(8, plot.CoordinateSet.Count);

            // a contour plot: its first group is triangle data, its second group the contour lines
            int[,] lines = { { 0, 1, 2, 3 }, { 1, 2, 3, 0 } };
            RenderEvents.FillPlotCalled("MGD_Contour3D", "plot2", "2", new[] { "MGD_Color" },
                new List<double[][]> { new[] { new double[] { 0, 0, 0, 0, 1, 1, 1, 1 } }, new[] { new double[] { 0.5, 0.5, 0.5, 0.5 } } },
                new List<double[,]> { new double[,] { { 0 }, { 1 } }, new double[,] { { 0.5 }, { 0.5 } } }, new double[,] { { 0, 0, 0 }, { 1, 1, 1 } },
                new List<int[,]> { elements, lines }, new List<double[,]> { vertices, new double[,] { { 0, 1, 1, 0 }, { 0, 0, 1, 1 }, { 0.5, 0.5, 0.5, 0.5 } } }, null, null);
            CsCallbackCommands.Repaint();
            // After the repaint, only the contour group yields line graphics in Results.
            Assert.Single(Drawn("Results").OfType<LineGraphics>());
        });
    }

    [Fact]
    public void AColorTableMapsValuesOverTheRangeItIsGiven()
    {
        ColorTable table = new ColorTable("red", new List<double> { 0, 0.5, 1 }, new List<double> { 0, 0, 0 }, new List<double> { 0, 0, 0 });
        // Over the range 0..10, value 5 normalizes to 0.5 and comes out as 128 in the first byte
        // of its RGB triple, and value 10 comes out as 255.
        Assert.Equal(new byte[] { 0, 0, 0, 128, 0, 0, 255, 0, 0 }, table.GetColors(new[] { 0.0, 5, 10 }, new[] { 0.0, 10 }));
        // The range given, not the absolute values, sets the scale: over 10..30, value 10 gives
        // the low color and 30 the high one.
        Assert.Equal(new byte[] { 0, 0, 0, 255, 0, 0 }, table.GetColors(new[] { 10.0, 30 }, new[] { 10.0, 30 }));
    }

    [Fact]
    public void AFacePickedInInventorIsSelectedAsThatBoundaryInTheDesktop()
    {
        session.Thread.Run(() =>
        {
            SendCubeGeometry();
            // The selection filter change starts an interaction whose preview graphics hold the
            // pickable faces.
            CsCallbackCommands.ChangeSelectionFilter(2);
            InteractionEvents interaction = session.Inventor.CommandManager.RunningInteraction;
            List<GraphicsNode> faces = interaction.InteractionGraphics.PreviewClientGraphics.Cast<GraphicsNode>().Where(n => n.Selectable).ToList();
            // One selectable node per cube face.
            Assert.Equal(6, faces.Count);
            // Picks the node whose display name ends in ":4", the face with index 4.
            interaction.SelectEvents.Select(faces.Single(n => n.DisplayName.EndsWith(":4")));
        });
        // Read after Run returns; only the b list carries the picked index, and the other lists
        // stay empty.
        Assert.Equal("select p[] e[] b[4] d[]", session.Logged("select").Last());
    }

    [Fact]
    public void LinkedPostProcessingTogglesArePressedOneAtATime()
    {
        session.Thread.Run(() =>
        {
            ControlDefinitions definitions = session.Inventor.CommandManager.ControlDefinitions;
            session.Click("evaluate3d");
            session.Click("line_first_point");
            // Pressing a second linked toggle releases the first one.
            Assert.False(((ButtonDefinition)definitions["evaluate3d:RENNETOR51"]).Pressed);
            Assert.True(((ButtonDefinition)definitions["line_first_point:RENNETOR51"]).Pressed);
            session.Click("line_first_point");
            Assert.False(((ButtonDefinition)definitions["line_first_point:RENNETOR51"]).Pressed);
        });
        // Both the press and the release click are passed on as actions, one log entry each.
        Assert.Equal(2, session.Logged("action line_first_point").Count);
    }

    [Fact]
    public void TheModelTreeSettingChosenIsTheOneShownPressed()
    {
        session.Thread.Run(() =>
        {
            ControlDefinitions definitions = session.Inventor.CommandManager.ControlDefinitions;
            session.Click("model_tree_settingsNameTag");
            // Of the five options, only the one clicked may show as pressed.
            Assert.Equal(new[] { "NameTag" }, new[] { "Name", "NameId", "NameTag", "TypeId", "TypeTag" }
                .Where(option => ((ButtonDefinition)definitions["model_tree_settings" + option + ":RENNETOR51"]).Pressed));
        });
    }

    [Fact]
    public void SavingThePartSavesTheModelWithTheNameOfItsInventorFile()
    {
        string mph = Path.Combine(session.Dir, "Block.mph");
        session.Thread.Run(() =>
        {
            // Every file dialog is answered with the model path, and the next form shown is
            // accepted.
            session.Inventor.FileDialogUser = dialog => mph;
            OneWindowSession.WhenShown(form => ((Button)form.AcceptButton).PerformClick());
            session.Part.Save();
        });
        Assert.Equal("save " + mph, session.Logged("save").Last());
        // Strips the log prefix to get the path that was stored; only its file name is checked.
        string stored = session.Logged("store owinvdata ").Last().Substring("store owinvdata ".Length);
        Assert.Equal("info.xml", Path.GetFileName(stored));
    }

    [Fact]
    public void SavingAModelOpenedReadOnlyBeforeGoingOnStopsWithTheModelStillUnsaved()
    {
        // Walks private fields through reflection: the add-in's server, that server's
        // m_oneWindowAddin, and that object's m_fileHandler, whose static SaveAndContinue is
        // invoked below.
        object server = typeof(ApplicationAddIn).GetField("server", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(session.OneWindow);
        object addIn = server.GetType().GetField("m_oneWindowAddin", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
        Type fileHandler = addIn.GetType().GetField("m_fileHandler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(addIn).GetType();
        // Keeps the original delegates so that the finally block can restore them for later tests;
        // until then every file counts as read-only and the model as dirty.
        Func<string, bool> isReadOnly = CsCommands.IsReadOnly;
        Func<bool> getDirty = CsCommands.GetDirty;
        CsCommands.IsReadOnly = file => true;
        CsCommands.GetDirty = () => true;
        try
        {
            // Run passes back the lambda's result, so the outcome of SaveAndContinue reaches this
            // thread.
            bool goesOn = session.Thread.Run(() =>
            {
                // the user chooses to save, keeps the save options and reads that the model must get a new name
                session.Inventor.FileDialogUser = dialog => Path.Combine(session.Dir, "ReadOnly.mph");
                // Handlers are nested because each dialog opens from inside the previous one: the
                // prompt handler registers the options handler before it clicks Yes, and the
                // options handler registers the message handler before it accepts.
                OneWindowSession.WhenShown(prompt =>
                {
                    OneWindowSession.WhenShown(options =>
                    {
                        OneWindowSession.WhenShown(message => message.Close());
                        ((Button)options.AcceptButton).PerformClick();
                    });
                    // The ampersand is removed so that a caption with a mnemonic such as "&Yes"
                    // still matches.
                    prompt.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Yes").PerformClick();
                });
                return (bool)fileHandler.GetMethod("SaveAndContinue", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { session.Part });
            });
            Assert.False(goesOn);
            // No "dirty" entry may be logged while the save is refused.
            Assert.Empty(session.Logged("dirty"));
        }
        finally
        {
            CsCommands.IsReadOnly = isReadOnly;
            CsCommands.GetDirty = getDirty;
        }
    }

    /// <summary>A model file saved with an Inventor file: its model info and the stored info.xml naming the file.</summary>
    string WriteLinkedModel(string name, int geometries)
    {
        string mph = Path.Combine(session.Dir, name);
        // Create mode fails if the file already exists, which is why each test passes its own file
        // name.
        using (ZipArchive zip = ZipFile.Open(mph, ZipArchiveMode.Create))
        {
            // One geom element per geometry, tagged geom1 .. geomN and marked as 3D with a live
            // link; the version is that of the CsMphModels assembly.
            XElement info = new XElement("modelInfo", new XAttribute("rennetorVersion", typeof(CsMphModels).Assembly.GetName().Version), new XAttribute("isRunnable", "false"),
                new XAttribute("passwordProtection", "on"), new XAttribute("modelType", "standard"),
                new XElement("geometryInfo", Enumerable.Range(1, geometries).Select(i =>
                    new XElement("geom", new XAttribute("tag", "geom" + i), new XAttribute("dimension", "3"), new XAttribute("hasLiveLink", "llinventor")))));
            // Disposing the writer closes the entry's stream, which has to happen before the next
            // entry is created in Create mode.
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("modelinfo.xml").Open())) writer.Write(info);
            // The second entry names the session part's document name and full file path.
            XElement saveInfo = new XElement("Root", new XElement("Info", new XElement("SaveDataInfo", new XElement("LastUpdate", "now"))),
                new XElement("Model", new XElement("CadFile", new XElement("Name", session.Part.FullDocumentName), new XElement("FullPath", session.Part.FullFileName))));
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("owinvdata/info.xml").Open())) writer.Write(saveInfo);
        }
        return mph;
    }

    [Fact]
    public void OpeningALinkedModelFileLoadsItWithItsInventorFile()
    {
        string mph = WriteLinkedModel("Linked.mph", 1);
        // Count taken before the open, because earlier tests in the shared session have already
        // logged transfers.
        int transfers = session.Logged("transfer geometry").Count;
        session.Thread.Run(() =>
        {
            // the model is protected: the user gives its password, then keeps the Inventor file the model refers to
            OneWindowSession.WhenShown(password =>
            {
                // The password handler fills the box, registers the handler that accepts the next
                // form, and only then accepts, because the next form opens from that click.
                password.Controls["passwordTextBox"].Text = "secret";
                OneWindowSession.WhenShown(form => ((Button)form.AcceptButton).PerformClick());
                ((Button)password.AcceptButton).PerformClick();
            });
            // Opening through the MRU must return null.
            Assert.Null(session.Inventor.FileUIEvents.OpenFromMRU(mph));
        });
        // The open reaches the desktop asynchronously, so the test waits until it is logged.
        Assert.True(session.Thread.WaitFor(() => session.Logged("open " + mph).Count == 1));
        // The password typed in the dialog is passed along with the path.
        Assert.Equal("open " + mph + " secret", session.Logged("open " + mph).Single());
        session.Thread.Run(() =>
        {
            Assert.Same(session.Part, session.Inventor.ActiveDocument);
            session.Desktop.ModelBuilderEnableChanged(false, true);
        });
        // loaded into the open part: the desktop is asked for its geometry, and the model is not marked saved
        Assert.True(session.Thread.WaitFor(() => session.Logged("transfer geometry").Count > transfers));
        Assert.Empty(session.Logged("dirty"));
    }

    [Fact]
    public void AModelFromTheLibraryOpensIntoANewPartWithTheDesktopsGeometry()
    {
        string mph = WriteLinkedModel("Library.mph", 1);
        string ipt = Path.Combine(session.Dir, "Library.ipt");
        session.Thread.Run(() =>
        {
            // the user gives the model's password and names the part the model opens into
            session.Inventor.FileDialogUser = dialog => ipt;
            // Fills in and accepts the password dialog; the file dialog for the new part is
            // answered by FileDialogUser.
            OneWindowSession.WhenShown(password => { password.Controls["passwordTextBox"].Text = "secret"; ((Button)password.AcceptButton).PerformClick(); });
            CsCallbackCommands.OpenModelLibrary(mph);
        });
        Assert.True(session.Thread.WaitFor(() => session.Logged("open " + mph).Count == 1));
        session.Thread.Run(() => session.Desktop.ModelBuilderEnableChanged(false, true));
        // once loaded, the model's geometry, as the desktop finalizes it, is in the part
        Assert.True(session.Thread.WaitFor(() => session.Inventor.Documents.OfType<PartDocument>().Single(d => d.FullFileName == ipt).ComponentDefinition.SurfaceBodies.Count == 2));
    }

    [Fact]
    public void AGeometryTheDesktopCannotConvertLeavesTheModelingPartAsItIs()
    {
        object server = typeof(ApplicationAddIn).GetField("server", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(session.OneWindow);
        object addIn = server.GetType().GetField("m_oneWindowAddin", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
        object fileHandler = addIn.GetType().GetField("m_fileHandler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(addIn);
        // The converter is replaced with one that returns an error text; the original is restored
        // in finally.
        Func<bool, string> convert = CsCommands.ConvertFinalizedGeometry;
        CsCommands.ConvertFinalizedGeometry = finalized => "Error: no finalized geometry";
        try
        {
            session.Thread.Run(() =>
            {
                // Invokes the private instance method by reflection; afterwards the part must
                // still hold its single body "Solid1".
                fileHandler.GetType().GetMethod("ConvertMphGeometryToRennetorModelDoc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(fileHandler, null);
                Assert.Equal("Solid1", session.Part.ComponentDefinition.SurfaceBodies.Cast<SurfaceBody>().Single().Name);
            });
        }
        finally
        {
            CsCommands.ConvertFinalizedGeometry = convert;
        }
    }

    [Fact]
    public void AModelFileWithTwoGeometriesIsRefusedWithAMessage()
    {
        string mph = WriteLinkedModel("TwoGeometries.mph", 2);
        string message = null;
        session.Thread.Run(() =>
        {
            // Captures the label text of the form that appears, then closes it so that the open
            // call can return.
            OneWindowSession.WhenShown(form => { message = form.Controls["messageLabel"].Text; form.Close(); });
            session.Inventor.FileUIEvents.OpenFromMRU(mph);
        });
        Assert.Contains("Model_contains_more_than_one_geometry_node", message);
        // The refused model must never be sent to the desktop for opening.
        Assert.Empty(session.Logged("open " + mph));
    }
}
