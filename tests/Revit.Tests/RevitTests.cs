/*
 * Tests of the Revit live-link helpers against a small model that is built in code. Model builds
 * its document in one transaction and then resets the static AssocHandler state, the loggers and a
 * fresh random export folder. Compile turns a fixed choice of room, level, window and chair into
 * ConfigurationSettings, runs ConfigurationSettingsElementsCompiler and publishes the resulting
 * boundary adjacency on AssocHandler, where the exports read it. Each test builds its own Model,
 * so every test starts from reset static state and an empty export folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using LiveLinkForRevitUtils;
using LiveLinkForRevitUtils.AssocHandling;
using LiveLinkForRevitUtils.ExtensibleStorageHandling;
using RENNETOR.LiveLink.Revit.GeometryHandling;
using RENNETOR.LiveLink.Revit.Interfaces;
using Xunit;

// AssocHandler and the export folder are static: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A room (5 x 4 x 3) on a level, bounded by a floor, a roof and walls on three sides (the north side is open),
/// with a window in the south wall and a chair in the room.
/// </summary>
public class Model
{
    public Document Doc;
    public Level Level;
    public Room Room;
    /// <summary>
    /// The three walls; the north side of the room has no wall.
    /// </summary>
    public Wall South, East, West;
    public Floor Floor;
    public FootPrintRoof Roof;
    public FamilyInstance Window, Chair;

    public Model()
    {
        Doc = new Application().NewProjectDocument(UnitSystem.Metric);
        using (var t = new Transaction(Doc, "Build model"))
        {
            t.Start();
            Level = new Level(Doc, "Level 1", 0);
            var wallType = new WallType(Doc, "Basic Wall", "Exterior - 200", WallKind.Basic, 0.2);
            Room = new Room(Doc, Level, "Office", new XYZ(0, 0, 0), new XYZ(5, 4, 3));
            // Each wall line sits 0.1 outside a side of the room, half the 0.2 width, so the south
            // wall's band y = -0.2 to 0 meets the room's y = 0 side.
            South = new Wall(Doc, wallType, Level, Line.CreateBound(new XYZ(-0.2, -0.1, 0), new XYZ(5.2, -0.1, 0)), 3);
            East = new Wall(Doc, wallType, Level, Line.CreateBound(new XYZ(5.1, -0.2, 0), new XYZ(5.1, 4.2, 0)), 3);
            West = new Wall(Doc, wallType, Level, Line.CreateBound(new XYZ(-0.1, 4.2, 0), new XYZ(-0.1, -0.2, 0)), 3);
            // The floor slab lies from z = -0.3 up to the room's base and the roof from z = 3 to
            // 3.3, both overhanging the room by 0.2 on every side.
            Floor = new Floor(Doc, new FloorType(Doc, "Floor", "Slab 300"), Level, new XYZ(-0.2, -0.2, -0.3), new XYZ(5.2, 4.2, 0));
            Roof = new FootPrintRoof(Doc, new RoofType(Doc, "Basic Roof", "Roof 300"), Level, new XYZ(-0.2, -0.2, 3), new XYZ(5.2, 4.2, 3.3));
            var windowType = new FamilySymbol(Doc, "Fixed", "1000 x 1000", BuiltInCategory.OST_Windows);
            // The window is hosted by the south wall, and its box x 2..3, y -0.2..0, z 1..2 lies
            // within that wall's thickness.
            Window = new FamilyInstance(Doc, windowType, Level, South, new XYZ(2, -0.2, 1), new XYZ(3, 0, 2));
            var chairType = new FamilySymbol(Doc, "Chair", "Standard", BuiltInCategory.OST_Furniture);
            // The chair has no host and stands inside the room.
            Chair = new FamilyInstance(Doc, chairType, Level, null, new XYZ(1, 1, 0), new XYZ(1.5, 1.5, 1));
            t.Commit();
        }

        // Both handlers share one logger; the handler id is the document title, and Reset clears
        // what a previous test left behind.
        AssocHandler.Logger = new Logger();
        ExtensibleStorageHandler.Logger = AssocHandler.Logger;
        AssocHandler.CurrentAssocHandlerId = Doc.Title;
        AssocHandler.Reset();
        // A new random folder for each Model, so one test's exports never see another test's
        // files.
        SynchronizationOptions.ExportFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(SynchronizationOptions.ExportFolder);
    }

    /// <summary>The room on its level, the chair as a box and the window as it is; selections for the chair.</summary>
    public ConfigurationSettings Compile(bool synchronizeSurfaces)
    {
        int furniture = (int)BuiltInCategory.OST_Furniture, windows = (int)BuiltInCategory.OST_Windows;
        // synchronizeSurfaces is passed for two flags; the lists name the chair and window, their
        // categories, the room, Level 1's id, the window at DetailLevel.Original, and the
        // furniture category and chair once more.
        var settings = ConfigurationSettings.CreateSettings(RoomExtension.ExtendToWalls, true, true, synchronizeSurfaces, synchronizeSurfaces, true, false, true, true,
            new List<string> { Chair.UniqueId, Window.UniqueId }, new List<int> { furniture, windows }, new List<string> { Room.UniqueId },
            new List<int> { Level.Id.IntegerValue }, new List<Tuple<string, DetailLevel>> { Tuple.Create(Window.UniqueId, DetailLevel.Original) },
            new List<int> { furniture }, new List<string> { Chair.UniqueId });
        IConfigurationSettingsElementsCompiler compiler = new ConfigurationSettingsElementsCompiler(Doc);
        // The compiler is passed by ref, and the adjacency it found is published on the static
        // AssocHandler, which the exports use.
        settings.CompileElementsForSynchronization(ref compiler);
        AssocHandler.SpatialElementBoundaryAdjacency = (SpatialElementsBoundaryAdjacency)compiler.SpatialElementsBoundaryAdjacency;
        return settings;
    }

    /// <summary>
    /// Number of lines starting with prefix; used to match face counts between the .sat and .txt
    /// files.
    /// </summary>
    public static int Count(string file, string prefix) => File.ReadAllLines(file).Count(l => l.StartsWith(prefix));
}

public class RevitTests
{
    [Fact]
    public void RoomAdjacencyFindsBoundingElementsTheirFacesAndTheOpenSide()
    {
        var m = new Model();

        var adjacency = SpatialElementUtils.GetAdjacentBoundaries(m.Doc, new List<SpatialElement> { m.Room });

        var info = adjacency.SpatialElementAdjacentsBoundaryInfoMap[m.Room.UniqueId];
        // A wall can be reported more than once, so duplicates are removed before comparing.
        Assert.Equal(new[] { m.South.Id, m.East.Id, m.West.Id }.OrderBy(i => i.IntegerValue), info.AdjacentWalls.Distinct().OrderBy(i => i.IntegerValue));
        Assert.Equal(new[] { m.Floor.Id }, info.AdjacentFloors);
        Assert.Equal(new[] { m.Roof.Id }, info.AdjacentRoofs);
        Assert.Equal(new[] { m.Window.Id }, info.AdjacentWindows);
        // The south wall contributes a single face, normal (0, -1, 0), with one edge loop of four
        // edges.
        var southFace = Assert.Single(info.AdjacentWallFaces[m.South.Id]);
        Assert.True(southFace.Normal.IsAlmostEqualTo(new XYZ(0, -1, 0)));
        Assert.Equal(4, southFace.FaceEdges.Single().Count);
        // The open north side yields one face without a bounding element, normal +Y.
        var openSide = Assert.Single(info.AdjacentUknownSideFaces);
        Assert.True(openSide.Normal.IsAlmostEqualTo(XYZ.BasisY));
        Assert.Equal(new[] { m.Window.Id }, adjacency.GetAllAdjacents(SpatialBoundaryType.Windows));
    }

    [Fact]
    public void ConfigurationIsCompiledIntoRoomsAndElementsByDetailLevel()
    {
        var m = new Model();
        Room otherLevelRoom;
        using (var t = new Transaction(m.Doc, "Second floor"))
        {
            t.Start();
            otherLevelRoom = new Room(m.Doc, new Level(m.Doc, "Level 2", 3.3), "Attic", new XYZ(0, 0, 3.3), new XYZ(5, 4, 5));
            t.Commit();
        }

        var settings = m.Compile(false);
        // The attic is added after the first compile; the recompile still lists only the first
        // room, and the levels given to CreateSettings hold only Level 1's id.
        settings.SelectedRooms.Add(otherLevelRoom.UniqueId);
        IConfigurationSettingsElementsCompiler recompiler = new ConfigurationSettingsElementsCompiler(m.Doc);
        settings.CompileElementsForSynchronization(ref recompiler);

        var compiled = (ConfigurationSettingsElementsCompiler)settings.CompiledElements;
        Assert.Equal(new[] { m.Room.UniqueId }, compiled.SpatialElementsIds);
        // The chair is simplified to a box, while the window, listed at DetailLevel.Original, is
        // kept as it is.
        Assert.Equal(new[] { m.Chair.Id }, compiled.BoundingBoxSimplifiedElements);
        Assert.Equal(new[] { m.Window.Id }, compiled.NonSimplifiedElements);
        Assert.Equal(new[] { m.Chair.UniqueId }, compiled.CreateElementSelections);
        Assert.True(compiled.ContainsElementsForSynchronization);
        Assert.Contains(m.South.Id, ((SpatialElementsBoundaryAdjacency)compiled.SpatialElementsBoundaryAdjacency).GetAllAdjacents());
    }

    [Fact]
    public void EnergyExportWritesSpaceSurfacesAndOpeningsWithAFaceLabelForEverySatFace()
    {
        var m = new Model();
        var settings = m.Compile(true);

        using (var t = new Transaction(m.Doc, "Export Geometry For Synchronization"))
        {
            t.Start();
            ExportEnergyGeometryForModelling.Export(m.Doc, new SynchronizationOptions(true, true), settings);
            t.Commit();
        }

        var sat = Path.Combine(SynchronizationOptions.ExportFolder, "RENNETOR_EnergyAnalysisSpace_SpaceAndSurfaces.sat");
        var txt = Path.ChangeExtension(sat, ".txt");
        Assert.True(File.Exists(sat) && File.Exists(txt));
        // room (6 faces), three walls, floor, roof and the air surface of the open side (one surface each) and the window opening
        Assert.Equal(13, Model.Count(txt, "FaceId:"));
        // Every face in the SAT file has exactly one label in the text file.
        Assert.Equal(Model.Count(sat, "Face:"), Model.Count(txt, "FaceId:"));
        Assert.Contains("SelectionName: Air:Office", File.ReadAllLines(txt));
        Assert.Single(AssocHandler.EnergyOpeningAssocInfos);
        // One opening for the window and six surface associations.
        Assert.Equal(6, AssocHandler.EnergySurfaceAssocInfos.Count);
        Assert.True(File.Exists(Path.Combine(SynchronizationOptions.ExportFolder, "energyMapping.xml")));
    }

    [Fact]
    public void ElementsExportWritesFaceLabelsOfTheBoundingElementsAndKeepsOldLabelsOnTheNextExport()
    {
        var m = new Model();
        var settings = m.Compile(false);
        // With no selected elements left, the recompile exports only the bounding elements.
        settings.SelectedElements.Clear();
        IConfigurationSettingsElementsCompiler compiler = new ConfigurationSettingsElementsCompiler(m.Doc);
        settings.CompileElementsForSynchronization(ref compiler);

        var txt = Export(m, settings);

        // three walls, floor and roof, six faces each, all in the SAT
        Assert.Equal(30, Model.Count(txt, "FaceId:"));
        Assert.Equal(Model.Count(Path.ChangeExtension(txt, ".sat"), "Face:"), Model.Count(txt, "FaceId:"));
        Assert.Contains("KeyPrefix: " + m.South.UniqueId + ":", File.ReadAllLines(txt));
        var first = File.ReadAllLines(txt).Where(l => l.StartsWith("FaceId:")).ToList();
        // On the first export every label's previous label is -1.
        Assert.All(first, l => Assert.Contains(", -1, ", l));

        // the next export labels the faces anew and maps each to its label of the previous export
        AssocHandler.CreateXmlAssocInformation();
        AssocHandler.ElementAssocInfos.Clear();
        var second = File.ReadAllLines(Export(m, settings)).Where(l => l.StartsWith("FaceId:")).ToList();
        // The second field of each new line is the label that the face had in the previous export.
        var oldLabels = second.Select(l => l.Split(',')[1].Trim()).OrderBy(int.Parse);
        // Substring(8) strips "FaceId: ", so the first field is the label; the set of first-export
        // labels must equal the set of previous labels that the second export reports.
        Assert.Equal(first.Select(l => l.Substring(8).Split(',')[0].Trim()).OrderBy(int.Parse), oldLabels);
    }

    private static string Export(Model m, ConfigurationSettings settings)
    {
        using (var t = new Transaction(m.Doc, "Export Geometry For Synchronization"))
        {
            t.Start();
            // A random view name keeps repeated exports within one test from reusing a view.
            var view = ViewUtils.GetView(Path.GetRandomFileName(), m.Doc, ViewDetailLevel.Medium);
            view = ViewUtils.CreateViewForSynchronization(m.Doc, view, settings);
            var files = ExportElementsForModelling.ExportElementsIn3DView(m.Doc, view, settings);
            t.Commit();
            // The export must write exactly one SAT file, whose labels sit in the .txt file beside
            // it.
            var sat = Assert.Single(files);
            return Path.ChangeExtension(sat, ".txt");
        }
    }

    [Fact]
    public void ConfigurationsAreStoredInTheDocumentAndReadBack()
    {
        var m = new Model();
        // A new document holds no stored configurations yet.
        Assert.False(ExtensibleStorageHandler.DocumentContainsConfigurations(m.Doc, true));
        var configuration = Configuration.CreateConfiguration("Ground floor", true);
        configuration.Settings.SelectedRooms.Add(m.Room.UniqueId);
        AssocHandler.Configurations[configuration.Id] = configuration;

        Assert.True(ExtensibleStorageHandler.StoreSynchronizationSettings(m.Doc, true));
        // Reset clears the in-memory configurations, so the values checked below can only come
        // from the document.
        AssocHandler.Reset();
        Assert.True(ExtensibleStorageHandler.ReadSynchronizationSettings(m.Doc, null));

        var read = Assert.Single(AssocHandler.Configurations.Values);
        Assert.Equal(configuration.Id, read.Id);
        Assert.Equal("Ground floor", read.Name);
        Assert.True(read.Selected);
        Assert.Equal(new[] { m.Room.UniqueId }, read.Settings.SelectedRooms);
        // The boundary adjacency is restored with the configuration and includes the roof.
        Assert.Contains(m.Roof.Id, read.SpatialElementBoundaryAdjacency.GetAllAdjacents());
    }
}
