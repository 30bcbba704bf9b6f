// Does AutoCAD's part for the LiveLink add-in: builds a drawing with a solid and two constrained parameters,
// loads the add-in through its IExtensionApplication, runs the parameter selection the palette drives and the
// test commands, and calls the bridge operations on BridgeOperations in-process as the WCF dispatcher would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Rennetor.Bidirectional.Base;
using Rennetor.LiveLink.AutoCAD.Common;
using Rennetor.LiveLink.AutoCAD.Loader;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

static class Program
{
    static void Main()
    {
        // the host: AutoCAD with one drawing
        Application.Version = new Version(23, 1);
        string folder = Path.Combine(Path.GetTempPath(), "AutoCADHost");
        Directory.CreateDirectory(folder);
        string drawing = Path.Combine(folder, "Bracket.dwg");
        var database = new Database(true, true);
        BuildDrawing(database);
        database.SaveAs(drawing, true, DwgVersion.Current, null);
        Application.DocumentManager.Open(drawing, false);

        // NETLOAD of the loader: its IExtensionApplication composes the LiveLink
        var loaded = ExtensionLoader.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Rennetor.LiveLink.AutoCAD.Loader.dll"));
        Console.WriteLine();
        var root = (CompositionRoot)Field(Field(loaded.OfType<LiveLinkApplication>().Single(), "_Bootstrapper"), "_Root");
        IBidirectionalService bridge = root._Bridges.Single();

        // CMPH_PARAMS: the palette's grid reads the parameters, the user selects both and saves the selection in the drawing
        var transactionManager = CommandListener.Instance.TransactionManager;
        var shown = transactionManager.UpdateParameterSelection(transactionManager.GetConstraintParameters());
        var grid = new ParameterConverter().ToConstraintParameterList(shown);
        grid.ForEach(x => x.IsSelectedForTransfer = x.IsSelectableForTransfer);
        transactionManager.SaveSelectionToExternalModel(true);
        transactionManager.CreateParameterSelection(grid);
        grid.ForEach(x => Console.WriteLine("palette: {0} = {1} {2} ({3}), selected {4}", x.Name, x.RennetorExpression, x.RennetorUnit, x.ParameterType, x.IsSelectedForTransfer));

        // the bridge operations, as the server calls them
        Console.WriteLine("getGeomUnit(1): {0}", bridge.getGeomUnit(1));
        Console.WriteLine("getGeomUnit(2): {0}", bridge.getGeomUnit(2));
        string warning = string.Empty;
        Console.WriteLine("getParameterInfo: {0}", string.Join(" ", bridge.getParameterInfo(null, ref warning)));
        Console.WriteLine("setEquations(width = 55): {0}", bridge.setEquations(1, new[] { "width" }, new[] { "55" }));
        Console.WriteLine("getParameterInfo: {0}", string.Join(" ", bridge.getParameterInfo(null, ref warning)));
        foreach (var file in bridge.exportModel2(string.Empty))
        {
            Console.WriteLine("exportModel2: {0}", file);
            File.ReadAllLines(file).ToList().ForEach(x => Console.WriteLine("    " + x));
        }
        Console.WriteLine("queryFeatureType(objectType): {0}", bridge.queryFeatureType("objectType"));
        string changed = Path.Combine(folder, "Bracket55.dwg");
        Console.WriteLine("saveModel: {0}", bridge.saveModel(changed));
        Console.WriteLine("close: {0}", bridge.close());
        Console.WriteLine("openModel: {0}", bridge.openModel(changed));
        Console.WriteLine("queryFeatureType(fileName): {0}", bridge.queryFeatureType("fileName"));
        Console.WriteLine("getParameterInfo: {0}", string.Join(" ", bridge.getParameterInfo(null, ref warning)));
        bridge.quit();
        Console.WriteLine("quit: {0} drawings open, last error: {1}", Application.DocumentManager.Count, bridge.getLastError().Trim('\0'));
    }

    // a box and the variables width (distance) and angle, each constraining it in one 2D constraint group, and
    // a block "Bolt" (a body) placed at (100, 50, 0)
    static void BuildDrawing(Database database)
    {
        database.Insunits = UnitsValue.Millimeters;
        using (var transaction = database.TransactionManager.StartTransaction())
        {
            var modelSpace = (BlockTableRecord)transaction.GetObject(database.CurrentSpaceId, OpenMode.ForWrite);
            var box = new Solid3d();
            box.CreateBox(40, 20, 10);
            modelSpace.AppendEntity(box);
            transaction.AddNewlyCreatedDBObject(box, true);
            var bolt = new BlockTableRecord { Name = "Bolt" };
            ((BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForWrite)).Add(bolt);
            var body = new Solid3d();
            body.CreateBox(5, 5, 20);
            bolt.AppendEntity(body);
            modelSpace.AppendEntity(new BlockReference(new Point3d(100, 50, 0), bolt.ObjectId));
            var network = (AssocNetwork)transaction.GetObject(AssocNetwork.GetInstanceFromObject(database.CurrentSpaceId, true, true, "ACAD_ASSOCNETWORK"), OpenMode.ForWrite);
            var group = new Assoc2dConstraintGroup();
            network.AddAction(database.AddDBObject(group), true);
            var geometry = new AssocGeomDependency();
            database.AddDBObject(geometry);
            geometry.AttachToObject(box.ObjectId);
            group.AddDistanceConstraint(AddVariable(database, network, "width", "40"), new ConstrainedGeometry(geometry.ObjectId));
            group.AddAngleConstraint(AddVariable(database, network, "angle", "30"), new ConstrainedGeometry(geometry.ObjectId));
            transaction.Commit();
        }
    }

    // returns the value dependency that ties a constraint to the new variable
    static ObjectId AddVariable(Database database, AssocNetwork network, string name, string expression)
    {
        var variable = new AssocVariable();
        network.AddAction(database.AddDBObject(variable), true);
        variable.SetName(name, true);
        string error = string.Empty;
        variable.SetExpression(expression, string.Empty, true, true, ref error, true);
        ResultBuffer value = null;
        variable.EvaluateExpression(ref value);
        variable.Value = value;
        var dependency = new AssocValueDependency();
        database.AddDBObject(dependency);
        dependency.AttachToObject(variable.ObjectId);
        return dependency.ObjectId;
    }

    static object Field(object target, string name)
    {
        return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }
}
