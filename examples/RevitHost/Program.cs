// Does Revit's part for the LiveLink add-in (004-008) in the stand-in host: installs the add-in's .addin manifest
// and starts the application class it names, builds a project with two rooms, walls, a floor, a roof and a window,
// stores a synchronization configuration in it as the settings dialog does on OK, saves, closes and reopens it
// (document events), clicks Help, then calls the bridge operations on the add-in's service object as the
// WCF dispatcher does, raising Idling as Revit would, and prints what comes back.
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
using RENNETOR.LiveLink.Revit.Interfaces;
using RENNETOR.LiveLink.Revit.UI;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace RevitHost
{
    static class Program
    {
        [STAThread]
        static int Main()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // The installation the add-in looks for above itself: plugins/ (language resources) and lib/
            Directory.CreateDirectory(Path.Combine(root, "plugins"));
            Directory.CreateDirectory(Path.Combine(root, "lib"));

            // Install the manifest in Revit's add-ins folder with the full path of the assembly, as the installer does
            var app = new Application { AllUsersAddinsLocation = Path.Combine(root, "Addins", "2017") };
            Directory.CreateDirectory(app.AllUsersAddinsLocation);
            XDocument manifest = XDocument.Load(Path.Combine(root, "RENNETOR.LiveLink.Revit.addin"));
            XElement addIn = manifest.Root.Element("AddIn");
            addIn.Element("Assembly").Value = Path.Combine(root, addIn.Element("Assembly").Value);
            manifest.Save(Path.Combine(app.AllUsersAddinsLocation, "RENNETOR.LiveLink.Revit.addin"));

            // Start the application class the manifest names
            var uiApp = new UIApplication(app) { ActiveAddInId = new AddInId(new Guid(addIn.Element("AddInId").Value), addIn.Element("Name").Value) };
            var controlled = new UIControlledApplication(uiApp);
            var addInApplication = (IExternalApplication)Assembly.LoadFrom(addIn.Element("Assembly").Value).CreateInstance(addIn.Element("FullClassName").Value);
            Console.WriteLine("OnStartup: " + addInApplication.OnStartup(controlled));
            foreach (RibbonPanel panel in controlled.GetRibbonPanels(LocalizationHelper.Localize("RENNETOR_Multiphysics")))
            {
                Console.WriteLine("Ribbon panel " + panel.Name + ": " + string.Join(", ", panel.GetItems().Select(i => i.ItemText)));
            }

            // A project: two rooms side by side on one level, walls around and between them, a floor, a roof and a
            // window in the south wall of the office
            Document doc = app.NewProjectDocument(UnitSystem.Metric);
            Level level;
            Room office, meeting;
            FamilyInstance window;
            using (var t = new Transaction(doc, "Build model"))
            {
                t.Start();
                level = new Level(doc, "Level 1", 0);
                var wallType = new WallType(doc, "Basic Wall", "Generic - 200", WallKind.Basic, 0.2);
                office = new Room(doc, level, "Office 1", new XYZ(0, 0, 0), new XYZ(5, 4, 3));
                meeting = new Room(doc, level, "Meeting 2", new XYZ(5.2, 0, 0), new XYZ(9.2, 4, 3));
                var south = new Wall(doc, wallType, level, Line.CreateBound(new XYZ(-0.2, -0.1, 0), new XYZ(9.4, -0.1, 0)), 3);
                new Wall(doc, wallType, level, Line.CreateBound(new XYZ(9.4, 4.1, 0), new XYZ(-0.2, 4.1, 0)), 3);
                new Wall(doc, wallType, level, Line.CreateBound(new XYZ(-0.1, 4.2, 0), new XYZ(-0.1, -0.2, 0)), 3);
                new Wall(doc, wallType, level, Line.CreateBound(new XYZ(9.3, -0.2, 0), new XYZ(9.3, 4.2, 0)), 3);
                new Wall(doc, wallType, level, Line.CreateBound(new XYZ(5.1, 0, 0), new XYZ(5.1, 4, 0)), 3);
                new Floor(doc, new FloorType(doc, "Floor", "Slab 300"), level, new XYZ(-0.2, -0.2, -0.3), new XYZ(9.4, 4.2, 0));
                new FootPrintRoof(doc, new RoofType(doc, "Basic Roof", "Roof 300"), level, new XYZ(-0.2, -0.2, 3), new XYZ(9.4, 4.2, 3.3));
                var windowType = new FamilySymbol(doc, "Fixed", "1000 x 1000", BuiltInCategory.OST_Windows);
                window = new FamilyInstance(doc, windowType, level, south, new XYZ(2, -0.2, 1), new XYZ(3, 0, 2));
                t.Commit();
            }
            uiApp.ActiveUIDocument = new UIDocument(uiApp, doc);

            // Synchronization Settings: the model data the dialog lists; the default configuration edited to hold both
            // rooms, their level and the window; OK stores the configurations in the project
            var modelData = new IModelDataProviderImplementer(doc);
            List<SpatialElementItem> rooms = modelData.GetRooms();
            Dictionary<string, List<IElementInfo>> elements = modelData.GetElements(rooms.Select(r => r.UniqueId).ToList(), null, null);
            Console.WriteLine("Rooms: " + string.Join(", ", rooms.Select(r => r.Name + " (" + r.LevelName + ")")));
            Console.WriteLine("Elements in rooms: " + string.Join(", ", elements.SelectMany(e => e.Value).Select(e => e.CategoryName + " " + e.Name).Distinct()));
            var categories = elements.SelectMany(e => e.Value).Select(e => e.CategoryId).Distinct().ToList();
            var settings = ConfigurationSettings.CreateDefaultSettings();
            settings.SelectedLevels.AddRange(rooms.Select(r => r.Level).Distinct());
            settings.SelectedRooms.AddRange(rooms.Select(r => r.UniqueId));
            settings.SelectedCategories.AddRange(categories);
            settings.CreateCategorySelections.AddRange(categories);
            settings.SelectedElements.AddRange(elements.SelectMany(e => e.Value).Select(e => e.UniqueId).Distinct());
            var configurations = new XDocument(modelData.GetConfigurationNodes());
            configurations.Descendants(Configuration.StringForConfiguration)
                .Single(c => c.Element(Configuration.StringForId).Value == modelData.GetDefaultConfigurationId())
                .Element("ConfigurationSettings").ReplaceWith(settings.ToXml());
            modelData.SetConfigurationNodes(configurations);
            Console.WriteLine("Configuration stored in the project: " + ExtensibleStorageHandler.StoreSynchronizationSettings(doc, true));

            // Save, close and open again: the add-in reads the stored configuration back when the document opens
            string path = Path.Combine(Path.GetTempPath(), "RevitHost.rvt");
            doc.SaveAs(path, new SaveAsOptions { OverwriteExistingFile = true });
            doc.Close();
            doc = app.OpenDocumentFile(path);
            uiApp.ActiveUIDocument = new UIDocument(uiApp, doc);
            Console.WriteLine("Opened " + doc.Title + ": configurations " + string.Join(", ", AssocHandler.Configurations.Values.Select(c => c.Name + (c.Selected ? " (active)" : ""))));

            // Help clicked: Revit creates the command the button names; it opens the help desk page in the browser
            // (Cancelled, and logged, where none can be started)
            var help = (PushButton)controlled.GetRibbonPanels(LocalizationHelper.Localize("RENNETOR_Multiphysics")).Single().GetItems().Single(i => i.Name == "ShowHelpViewCommand");
            Console.WriteLine("Help: " + help.Click(uiApp));

            // The bridge operations, called on the service object as the WCF dispatcher would, with Revit idling
            var service = (IBidirectionalService)addInApplication.GetType().GetField("bidirectionalHandler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(addInApplication);
            var idling = new Timer { Interval = 100 };
            idling.Tick += (sender, e) => uiApp.RaiseIdling();
            idling.Start();

            Console.WriteLine("getGeomUnit(1): " + service.getGeomUnit(1));
            Console.WriteLine("getGeomUnit(2): " + service.getGeomUnit(2));
            string assocFile = Path.Combine(Path.GetTempPath(), "RevitHost_assoc.xml");
            File.Delete(assocFile);
            List<string> files = service.exportModel2(assocFile);
            Console.WriteLine("exportModel2: " + files.Count + " files, last error '" + service.getLastError() + "'");
            foreach (string file in files)
            {
                Console.WriteLine("== " + Path.GetFileName(file));
                if (file.EndsWith(".txt"))
                {
                    Console.WriteLine(File.ReadAllText(file));
                }
            }
            Console.WriteLine("== associativity " + Path.GetFileName(assocFile));
            Console.WriteLine(File.ReadAllText(assocFile));
            Console.WriteLine("exportModel3: " + string.Join(", ", service.exportModel3(assocFile, 1).Select(Path.GetFileName)));
            idling.Stop();

            Console.WriteLine("setEquations: " + service.setEquations(1, new[] { "width" }, new[] { "2[m]" }) + ", warnings '" + service.getLastWarnings().TrimEnd('\0') + "'");
            string warning = string.Empty;
            Console.WriteLine("getParameterInfo: " + service.getParameterInfo(new[] { "width" }, ref warning).Count + " parameters");
            Console.WriteLine("queryFeatureType: " + (service.queryFeatureType("Face1") ?? "null"));
            Console.WriteLine("close: " + service.close());

            Console.WriteLine("OnShutdown: " + addInApplication.OnShutdown(controlled));
            return 0;
        }
    }
}
