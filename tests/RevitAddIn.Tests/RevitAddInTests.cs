using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using LiveLinkForRevitUtils;
using LiveLinkForRevitUtils.AssocHandling;
using LiveLinkForRevitUtils.ExtensibleStorageHandling;
using LLutil;
using Rennetor.Bidirectional.Base;
using RENNETOR.LiveLink.Revit;
using RENNETOR.LiveLink.Revit.Interfaces;
using RENNETOR.LiveLink.Revit.UI;
using Xunit;
using Application = Autodesk.Revit.ApplicationServices.Application;
using View = Autodesk.Revit.DB.View;
using Form = System.Windows.Forms.Form;

// The add-in, its service host and AssocHandler are static: one session for all tests, run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A stand-in Revit session with the add-in installed from its manifest and started, as Revit does.</summary>
public class RevitSession
{
    public static readonly string Root = Path.GetDirectoryName(typeof(LiveLinkApplication).Assembly.Location);
    public static readonly RevitSession Instance = new RevitSession();
    public readonly Application App;
    public readonly UIApplication UiApp;
    public readonly UIControlledApplication Controlled;
    public readonly LiveLinkApplication AddIn = new LiveLinkApplication();
    public readonly Result Started;

    RevitSession()
    {
        // The installation the add-in looks for above itself
        Directory.CreateDirectory(Path.Combine(Root, "plugins"));
        Directory.CreateDirectory(Path.Combine(Root, "lib"));
        App = NewApplication("2017");
        UiApp = NewUIApplication(App);
        Controlled = new UIControlledApplication(UiApp);
        Started = AddIn.OnStartup(Controlled);
    }

    /// <summary>A session of this Revit version whose add-ins folder holds the manifest with the assembly's full path.</summary>
    public static Application NewApplication(string version)
    {
        var app = new Application { VersionNumber = version, VersionName = "Autodesk Revit " + version, AllUsersAddinsLocation = Path.Combine(Root, "Addins", version) };
        Directory.CreateDirectory(app.AllUsersAddinsLocation);
        var manifest = XDocument.Load(Path.Combine(Root, "RENNETOR.LiveLink.Revit.addin"));
        var assembly = manifest.Root.Element("AddIn").Element("Assembly");
        assembly.Value = Path.Combine(Root, assembly.Value);
        manifest.Save(Path.Combine(app.AllUsersAddinsLocation, "RENNETOR.LiveLink.Revit.addin"));
        return app;
    }

    public static UIApplication NewUIApplication(Application app) =>
        new UIApplication(app) { ActiveAddInId = new AddInId(new Guid("a5f42fee-fc24-4bdc-ab18-dd61df721ea9"), "RENNETOR LiveLink for Revit") };

    /// <summary>The service object the WCF host dispatches the bridge operations to.</summary>
    public IBidirectionalService Service =>
        (IBidirectionalService)typeof(LiveLinkApplication).GetField("bidirectionalHandler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AddIn);

    /// <summary>Runs a bridge operation while Revit idles; a dialog the add-in shows is closed as a user would.</summary>
    public T WhileIdling<T>(Func<T> operation)
    {
        var start = DateTime.Now;
        using (var timer = new Timer { Interval = 50 })
        {
            timer.Tick += (sender, e) =>
            {
                foreach (var form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList()) form.Close();
                if (DateTime.Now - start > TimeSpan.FromSeconds(60)) { timer.Stop(); throw new TimeoutException("The operation did not end while Revit idled."); }
                UiApp.RaiseIdling();
            };
            timer.Start();
            return operation();
        }
    }
}

/// <summary>A new project shown in Revit: a room (5 x 4 x 3) bounded by walls, a floor and a roof, a window in the south wall.</summary>
public class Project
{
    public Document Doc;
    public Room Room;
    public FamilyInstance Window;
    public UIDocument UiDoc;
    public View Plan;

    public Project(RevitSession session, UnitSystem units)
    {
        Doc = session.App.NewProjectDocument(units);
        using (var t = new Transaction(Doc, "Build model"))
        {
            t.Start();
            var level = new Level(Doc, "Level 1", 0);
            var wallType = new WallType(Doc, "Basic Wall", "Generic - 200", WallKind.Basic, 0.2);
            Room = new Room(Doc, level, "Office", new XYZ(0, 0, 0), new XYZ(5, 4, 3));
            var south = new Wall(Doc, wallType, level, Line.CreateBound(new XYZ(-0.2, -0.1, 0), new XYZ(5.2, -0.1, 0)), 3);
            new Wall(Doc, wallType, level, Line.CreateBound(new XYZ(5.1, -0.2, 0), new XYZ(5.1, 4.2, 0)), 3);
            new Wall(Doc, wallType, level, Line.CreateBound(new XYZ(5.2, 4.1, 0), new XYZ(-0.2, 4.1, 0)), 3);
            new Wall(Doc, wallType, level, Line.CreateBound(new XYZ(-0.1, 4.2, 0), new XYZ(-0.1, -0.2, 0)), 3);
            new Floor(Doc, new FloorType(Doc, "Floor", "Slab 300"), level, new XYZ(-0.2, -0.2, -0.3), new XYZ(5.2, 4.2, 0));
            new FootPrintRoof(Doc, new RoofType(Doc, "Basic Roof", "Roof 300"), level, new XYZ(-0.2, -0.2, 3), new XYZ(5.2, 4.2, 3.3));
            Window = new FamilyInstance(Doc, new FamilySymbol(Doc, "Fixed", "1000 x 1000", BuiltInCategory.OST_Windows), level, south, new XYZ(2, -0.2, 1), new XYZ(3, 0, 2));
            Plan = new ViewPlan(Doc, "Level 1", level);
            t.Commit();
        }
        UiDoc = session.UiApp.ActiveUIDocument = new UIDocument(session.UiApp, Doc);
        UiDoc.ActiveView = Plan;
    }

    /// <summary>
    /// What the Synchronization Settings dialog and its command do on OK with "save in project" checked: the default
    /// configuration edited to hold the rooms, their levels and the elements the model data lists, then stored.
    /// </summary>
    public void StoreConfiguration()
    {
        var modelData = new IModelDataProviderImplementer(Doc);
        var rooms = modelData.GetRooms();
        var elements = modelData.GetElements(rooms.Select(r => r.UniqueId).ToList(), null, null).SelectMany(e => e.Value).ToList();
        var settings = ConfigurationSettings.CreateDefaultSettings();
        settings.SelectedLevels.AddRange(rooms.Select(r => r.Level).Distinct());
        settings.SelectedRooms.AddRange(rooms.Select(r => r.UniqueId));
        settings.SelectedCategories.AddRange(elements.Select(e => e.CategoryId).Distinct());
        settings.SelectedElements.AddRange(elements.Select(e => e.UniqueId).Distinct());
        var configurations = new XDocument(modelData.GetConfigurationNodes());
        configurations.Descendants(Configuration.StringForConfiguration)
            .Single(c => c.Element(Configuration.StringForId).Value == modelData.GetDefaultConfigurationId())
            .Element("ConfigurationSettings").ReplaceWith(settings.ToXml());
        modelData.SetConfigurationNodes(configurations);
        ExtensibleStorageHandler.StoreSynchronizationSettings(Doc, true);
    }
}

public class RevitAddInTests
{
    static readonly RevitSession S = RevitSession.Instance;
    static readonly string Tab = LocalizationHelper.Localize("RENNETOR_Multiphysics");

    [Fact]
    public void StartupAddsTheRibbonCommandsAndTheServiceObject()
    {
        Assert.Equal(Result.Succeeded, S.Started);
        var buttons = Assert.Single(S.Controlled.GetRibbonPanels(Tab)).GetItems().Cast<PushButton>().ToList();
        Assert.Equal(new[] { "ShowSynchronizationOptionsFormCommand", "ShowPreferencesViewCommand", "ShowHelpViewCommand" }, buttons.Select(b => b.Name));
        // Revit creates each command from the assembly and class the button names
        Assert.All(buttons, b => Assert.IsAssignableFrom<IExternalCommand>(Assembly.LoadFrom(b.AssemblyName).CreateInstance(b.ClassName)));
        Assert.NotNull(S.Service);
        Assert.True(Directory.Exists(SynchronizationOptions.ExportFolder));
    }

    [Fact]
    public void StartupIsCancelledInARevitVersionTheAddInDoesNotSupport()
    {
        var controlled = new UIControlledApplication(RevitSession.NewUIApplication(RevitSession.NewApplication("2015")));
        Assert.Equal(Result.Cancelled, new LiveLinkApplication().OnStartup(controlled));
        Assert.Empty(controlled.GetRibbonPanels(Tab));
    }

    [Fact]
    public void UnitsAreThoseOfTheActiveProject()
    {
        var metric = new Project(S, UnitSystem.Metric);
        Assert.Equal("mm", S.Service.getGeomUnit(1));
        Assert.Equal("deg", S.Service.getGeomUnit(2));
        new Project(S, UnitSystem.Imperial);
        Assert.Equal("ft", S.Service.getGeomUnit(1));
        metric.UiDoc.ActiveView = metric.Plan;
        Assert.Equal("mm", S.Service.getGeomUnit(1));
    }

    [Fact]
    public void SettingsStoredInTheProjectBecomeTheActiveConfigurationWhenItIsOpened()
    {
        var project = new Project(S, UnitSystem.Metric);
        project.StoreConfiguration();
        var path = Path.Combine(Path.GetTempPath(), "RevitAddInTests.rvt");
        project.Doc.SaveAs(path, new SaveAsOptions { OverwriteExistingFile = true });
        project.Doc.Close();
        RibbonHandler.SynchronizationOptionsChanged(ConfigurationSettings.CreateDefaultSettings());

        S.App.OpenDocumentFile(path);

        var active = (ConfigurationSettings)RibbonHandler.GetSynchronizationOptions();
        Assert.Equal(new[] { project.Room.UniqueId }, active.SelectedRooms);
        Assert.Equal(new[] { project.Window.UniqueId }, active.SelectedElements);
    }

    [Fact]
    public void ExportThroughTheBridgeReturnsTheRoomAndElementGeometryAndKeepsTheAssociativity()
    {
        var project = new Project(S, UnitSystem.Metric);
        project.StoreConfiguration();
        var assocFile = Path.Combine(Path.GetTempPath(), "RevitAddInTests_assoc.xml");
        File.Delete(assocFile);

        var files = S.WhileIdling(() => S.Service.exportModel2(assocFile));

        Assert.Equal("", S.Service.getLastError());
        Assert.All(files, f => Assert.True(File.Exists(f)));
        Assert.Equal(files.Count(f => f.EndsWith(".sat")), files.Count(f => f.EndsWith(".txt")));
        var energy = files.Single(f => Path.GetFileName(f) == "RENNETOR_EnergyAnalysisSpace_SpaceAndSurfaces.txt");
        Assert.Contains("SelectionName: Air:Office", File.ReadAllLines(energy));
        Assert.Contains(files, f => f != energy && File.ReadAllText(f).Contains("SelectionName: Walls:BasicWall:Generic-200"));
        var lastLabel = int.Parse(XDocument.Load(assocFile).Root.Element("LastFaceLabelCount").Value);
        Assert.True(lastLabel > 0);

        // exportModel3 runs the export again, without a getGeomUnit call before it, and labels the faces anew
        Assert.Equal(files.Count, S.WhileIdling(() => S.Service.exportModel3(assocFile, 1)).Count);
        Assert.True(int.Parse(XDocument.Load(assocFile).Root.Element("LastFaceLabelCount").Value) > lastLabel);
    }

    [Fact]
    public void ExportOfAConfigurationWithoutRoomsReturnsNoFilesAndItsError()
    {
        // the settings dialog confirmed as it opens: its default configuration selects no rooms
        var modelData = new IModelDataProviderImplementer(new Project(S, UnitSystem.Metric).Doc);
        modelData.SetConfigurationNodes(new XDocument(modelData.GetConfigurationNodes()));

        var files = S.WhileIdling(() => S.Service.exportModel2(Path.Combine(Path.GetTempPath(), "RevitAddInTests_empty.xml")));

        Assert.Empty(files);
        Assert.Equal("The_active_configuration_contains_no_rooms", S.Service.getLastError());
    }

    [Fact]
    public void InstallRootIsTheFirstFolderAboveTheAddInHoldingBothPluginsAndLib()
    {
        var root = Path.Combine(Path.GetTempPath(), "RevitAddInTests_root_" + Guid.NewGuid().ToString("N"));
        // a folder with only lib above a folder with only plugins is no root
        foreach (var dir in new[] { "plugins", "lib", "a/lib", "a/b/plugins", "a/b/c" })
            Directory.CreateDirectory(Path.Combine(root, dir));

        var paths = new RennetorPaths(Path.Combine(root, "a", "b", "c", "RENNETOR.LiveLink.Revit.dll"), null);

        Assert.Equal(new DirectoryInfo(root).FullName, paths.CsRoot);
    }
}
