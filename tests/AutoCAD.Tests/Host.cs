/*
 * The static constructor builds the environment that every test shares, once per run. It clears a
 * temporary folder and points the profile environment variables of the process into it. It writes
 * the bundle's menu file there, opens a first drawing, loads the add-in through its loader, and
 * digs the composition root out of private fields by reflection. Bridge and TransactionManager
 * expose services from that root. The other helpers build constrained drawings, read variables and
 * their tags back, act out the parameter palette, and capture console and log text. Tests run one
 * at a time because they all share this static state, the process environment and the active
 * document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Rennetor.Bidirectional.Base;
using Rennetor.LiveLink.AutoCAD.Common;
using Rennetor.LiveLink.AutoCAD.Interfaces;
using Rennetor.LiveLink.AutoCAD.Loader;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The stand-in AutoCAD with the add-in loaded once per test run, and drawings the tests build.
static class Host
{
    /// <summary>
    /// The folder is wiped when the run starts, so files from an earlier run never reach the tests.
    /// </summary>
    public static readonly string Folder = Path.Combine(Path.GetTempPath(), "AutoCAD.Tests");
    /// <summary>
    /// This path only lands under Folder because USERPROFILE is redirected in the constructor; only
    /// its parent folder is created there.
    /// </summary>
    public static readonly string LogFolder = Path.Combine(Folder, "profile", ".rennetor", "v50", "logs", "LiveLinkforAutoCAD");
    /// <summary>
    /// This holds whatever the add-in wrote to the console while it loaded.
    /// </summary>
    public static readonly string LoadOutput;
    public static readonly CompositionRoot Root;

    // loads the add-in before any test uses the host
    static Host()
    {
        // The folder is deleted recursively, with everything left from before.
        if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
        Directory.CreateDirectory(Path.GetDirectoryName(LogFolder));
        // These variables change only for this process, so the add-in reads and writes its profile
        // files under Folder.
        Environment.SetEnvironmentVariable("USERPROFILE", Path.Combine(Folder, "profile"));
        Environment.SetEnvironmentVariable("ALLUSERSPROFILE", Path.Combine(Folder, "allusers"));
        // The menu file sits at the bundle's path under the redirected all-users folder. Its
        // content is placeholder text.
        var menu = Path.Combine(Folder, "allusers", "Autodesk", "ApplicationPlugins", "LiveLinkforRENNETOR.bundle", "Contents", "Resources", "LiveLinkforRENNETOR.cuix");
        Directory.CreateDirectory(Path.GetDirectoryName(menu));
        File.WriteAllText(menu, "menu");
        // The thread gets a current SynchronizationContext before the add-in loads.
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        Application.Version = new Version(23, 1);
        // A document is open before loading starts.
        NewDrawing("Start.dwg", true);
        // a folder beside the loader, as the bundle may hold; its parts join those beside the loader
        Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "Resources"));
        IExtensionApplication[] loaded = null;
        // Loading runs inside Console, so its output is kept in LoadOutput instead of being
        // printed.
        LoadOutput = Console(() => loaded = ExtensionLoader.Load(Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "Rennetor.LiveLink.AutoCAD.Loader.dll")));
        // Single throws unless exactly one extension application of that type was loaded. If a
        // field name changes, GetField returns null and GetValue fails.
        Root = (CompositionRoot)Field(Field(loaded.OfType<LiveLinkApplication>().Single(), "_Bootstrapper"), "_Root");
    }

    /// <summary>
    /// Single throws unless the root holds exactly one bridge.
    /// </summary>
    public static IBidirectionalService Bridge { get { return Root._Bridges.Single(); } }

    public static ITransactionManager TransactionManager { get { return Root._TransactionManager; } }

    /// <summary>
    /// A drawing in millimetres, saved and opened; with a box (on a locked layer if named) that the variables width (40)
    /// and angle (30) constrain.
    /// </summary>
    public static Document NewDrawing(string name, bool withSolid, string lockedLayer = null)
    {
        // The drawing is built with defaults and without a document; it is opened as a document
        // only after it has been saved.
        var database = new Database(true, true);
        database.Insunits = UnitsValue.Millimeters;
        using (var transaction = database.TransactionManager.StartTransaction())
        {
            if (withSolid)
            {
                var box = new Solid3d();
                // The locked layer is added and assigned before the box is appended to the current
                // space.
                if (lockedLayer != null)
                {
                    ((LayerTable)transaction.GetObject(database.LayerTableId, OpenMode.ForWrite)).Add(new LayerTableRecord { Name = lockedLayer, IsLocked = true });
                    box.Layer = lockedLayer;
                }
                // The box measures 40 by 20 by 10.
                box.CreateBox(40, 20, 10);
                ((BlockTableRecord)transaction.GetObject(database.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(box);
                // The true flag creates the network if the space has none yet; Variable passes
                // false to only read it.
                var network = (AssocNetwork)transaction.GetObject(AssocNetwork.GetInstanceFromObject(database.CurrentSpaceId, true, true, "ACAD_ASSOCNETWORK"), OpenMode.ForWrite);
                var group = new Assoc2dConstraintGroup();
                // The constraint group becomes an action owned by the network, which is why its id
                // is handed to AddAction.
                network.AddAction(database.AddDBObject(group), true);
                var geometry = new AssocGeomDependency();
                database.AddDBObject(geometry);
                geometry.AttachToObject(box.ObjectId);
                // The constraints take the value dependency from AddVariable, which ties each one
                // to its named variable.
                group.AddDistanceConstraint(AddVariable(database, network, "width", "40"), new ConstrainedGeometry(geometry.ObjectId));
                group.AddAngleConstraint(AddVariable(database, network, "angle", "30"), new ConstrainedGeometry(geometry.ObjectId));
            }
            transaction.Commit();
        }
        // The file is saved under Folder and then opened writable, which makes it the document the
        // add-in sees.
        database.SaveAs(Path.Combine(Folder, name), true, DwgVersion.Current, null);
        return Application.DocumentManager.Open(database.Filename, false);
    }

    /// <summary>
    /// The variable is added as a network action and named. Its expression is set, and it is
    /// wrapped in a value dependency whose id is returned.
    /// </summary>
    private static ObjectId AddVariable(Database database, AssocNetwork network, string name, string expression)
    {
        var variable = new AssocVariable();
        network.AddAction(database.AddDBObject(variable), true);
        variable.SetName(name, true);
        string error = null;
        // Any error text from setting the expression is ignored.
        variable.SetExpression(expression, string.Empty, true, true, ref error, true);
        var dependency = new AssocValueDependency();
        database.AddDBObject(dependency);
        dependency.AttachToObject(variable.ObjectId);
        return dependency.ObjectId;
    }

    public static AssocVariable Variable(Database database, string name)
    {
        // The transaction is left open, so the returned variable stays readable by the caller.
        var transaction = database.TransactionManager.StartTransaction();
        var network = (AssocNetwork)transaction.GetObject(AssocNetwork.GetInstanceFromObject(database.CurrentSpaceId, false, true, "ACAD_ASSOCNETWORK"), OpenMode.ForRead);
        // Single throws unless exactly one variable carries the name.
        return network.GetActions.Select(x => transaction.GetObject(x, OpenMode.ForRead)).OfType<AssocVariable>().Single(x => x.Name == name);
    }

    /// <summary>The synchronization tag of the variable: the values of its "Rennetor" Xrecord, or null.</summary>
    public static string[] Tag(Database database, string name)
    {
        var variable = Variable(database, name);
        var transaction = database.TransactionManager.StartTransaction();
        // A variable without an extension dictionary has no tag, and the method returns null.
        var dictionary = variable.ExtensionDictionary.IsNull ? null : (DBDictionary)transaction.GetObject(variable.ExtensionDictionary, OpenMode.ForRead);
        if (dictionary == null || !dictionary.Contains("Rennetor")) return null;
        // Each value of the Xrecord's data is turned into text, in stored order.
        return ((Xrecord)transaction.GetObject(dictionary.GetAt("Rennetor"), OpenMode.ForRead)).Data.Select(x => x.Value.ToString()).ToArray();
    }

    /// <summary>What the parameter palette's grid does: shows the parameters, selects the named ones, saves.</summary>
    public static List<ConstraintParameter> SelectParameters(bool saveInDrawing, params string[] names)
    {
        var manager = CommandListener.Instance.TransactionManager;
        // The current parameters pass through the selection update and are then turned into grid
        // rows.
        var grid = new ParameterConverter().ToConstraintParameterList(manager.UpdateParameterSelection(manager.GetConstraintParameters()));
        // Rows whose names are not listed are deselected, so earlier selections do not survive.
        grid.ForEach(x => x.IsSelectedForTransfer = names.Contains(x.Name));
        // The save flag is set before the selection is created from the grid.
        manager.SaveSelectionToExternalModel(saveInDrawing);
        manager.CreateParameterSelection(grid);
        return grid;
    }

    public static string Console(Action action)
    {
        var old = System.Console.Out;
        var writer = new StringWriter();
        System.Console.SetOut(writer);
        // The previous writer is restored even if the action throws; in that case the exception
        // propagates and nothing is returned.
        try { action(); }
        finally { System.Console.SetOut(old); }
        return writer.ToString();
    }

    public static string OperationsLogText()
    {
        var stream = new MemoryStream();
        var writer = new StreamWriter(stream);
        OperationsLog.Instance.WriteToFile(writer);
        // The writer buffers its output, so it must be flushed before the stream's bytes are read.
        writer.Flush();
        return System.Text.Encoding.UTF8.GetString(stream.ToArray());
    }

    private static object Field(object target, string name)
    {
        // Only private instance fields are looked up.
        return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }
}
