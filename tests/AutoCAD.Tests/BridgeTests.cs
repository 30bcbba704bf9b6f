/*
 * These tests drive the add-in's bridge service against drawings that Host.NewDrawing builds and
 * opens. They cover reading units and parameter values, writing equations into the drawing's
 * associative variables, exporting solids to description and SAT files, and saving and reopening.
 * Each test starts from a fresh drawing, which becomes the drawing the bridge works on. Tests that
 * write equations first mark parameters for transfer through Host.SelectParameters. Results are
 * checked through the bridge's return codes, getLastError and getLastWarnings, or read straight
 * from the drawing with Host.Variable.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

public class BridgeTests
{
    [Fact]
    public void BridgeReadsUnitsAndParametersAndSetsEquations()
    {
        // The drawing is in millimetres and holds a box constrained by width (40) and angle (30).
        var database = Host.NewDrawing("Bridge.dwg", true).Database;
        Host.SelectParameters(false, "width", "angle");
        var bridge = Host.Bridge;
        // Argument 1 asks for the length unit and 2 for the angular unit, as the two expected
        // values show.
        Assert.Equal("mm", bridge.getGeomUnit(1));
        Assert.Equal("deg", bridge.getGeomUnit(2));
        string warning = null;
        // The result is a flat list of name, unit and value triples. Angle comes before width
        // here, although the parameters were selected in the other order.
        Assert.Equal(new[] { "angle", "deg", "30", "width", "mm", "40" }, bridge.getParameterInfo(null, ref warning));

        // The count argument matches the number of names and values, and 1 means the equations
        // were written.
        Assert.Equal(1, bridge.setEquations(1, new[] { "width" }, new[] { "55.5" }));
        var width = Host.Variable(database, "width");
        Assert.Equal("55.5", width.Expression);
        // The evaluated value is read as the first element of the variable's value array.
        Assert.Equal(55.5, (double)width.Value.AsArray()[0].Value);
        Assert.Equal(new[] { "width", "mm", "55.5" }, bridge.getParameterInfo(new[] { "width" }, ref warning));
        // Asking for the same name twice still yields a single triple.
        Assert.Equal(new[] { "width", "mm", "55.5" }, bridge.getParameterInfo(new[] { "width", "width" }, ref warning));
    }

    [Fact]
    public void SetEquationsWarnsOfParametersNotInTheDrawing()
    {
        var database = Host.NewDrawing("Missing.dwg", true).Database;
        Host.SelectParameters(false, "width");
        // The call still reports success and writes width, although depth has no variable in this
        // drawing.
        Assert.Equal(1, Host.Bridge.setEquations(2, new[] { "width", "depth" }, new[] { "60", "5" }));
        Assert.Equal("60", Host.Variable(database, "width").Expression);
        // The warning text may carry trailing NUL characters, so they are trimmed before its end
        // is compared.
        Assert.EndsWith("depth", Host.Bridge.getLastWarnings().TrimEnd('\0'));
    }

    [Fact]
    public void SetEquationsReportsAnExpressionTheDrawingRefuses()
    {
        Host.NewDrawing("Refused.dwg", true);
        Host.SelectParameters(false, "width");
        // The drawing refuses "abc" as an expression, so the call returns 0 and a fixed error text
        // is set.
        Assert.Equal(0, Host.Bridge.setEquations(1, new[] { "width" }, new[] { "abc" }));
        Assert.Equal("Failed to set equations for the entities.", Host.Bridge.getLastError());
    }

    [Fact]
    public void ExportWritesEachSolidAndItsDescription()
    {
        var database = Host.NewDrawing("Export.dwg", true).Database;
        Host.Bridge.getGeomUnit(1);
        // The result holds the paths of the written files, each named after the drawing file plus
        // an index.
        var files = Host.Bridge.exportModel2(string.Empty);

        Assert.Equal(new[] { "Export.dwg_0.txt", "Export.dwg_0.sat" }, files.Select(Path.GetFileName));
        // The box is the only entity in the current space, and its handle is what both files use
        // to name it.
        var handle = ((BlockTableRecord)database.TransactionManager.StartTransaction().GetObject(database.CurrentSpaceId, OpenMode.ForRead)).Cast<ObjectId>().Single().Handle.ToString();
        var txt = File.ReadAllLines(files[0]);
        // The description opens with a fixed header. The transform is a row-major 4x4 identity,
        // because the box sits directly in model space.
        Assert.Equal(new[] { "Version: 1", "LengthUnit: mm", "ColorAttribName: truecolor", "Transform: 1,0,0,0,0,1,0,0,0,0,1,0,0,0,0,1", "InstanceID: " + handle }, txt.Take(5));
        // A box has six faces, so six FaceId lines are expected.
        Assert.Equal(6, txt.Count(x => x.StartsWith("FaceId: ")));
        // The expected line is formatted with the invariant culture, so the test does not depend
        // on the machine's culture.
        Assert.Equal("EdgeId: 12, 12, " + (-1040187392 + 12).ToString(CultureInfo.InvariantCulture), txt.Last());
        Assert.Contains("body: Solid3d " + handle, File.ReadAllLines(files[1]));
    }

    [Fact]
    public void ExportWritesTheTransformWithDecimalPointsInAnyCulture()
    {
        // No solid is placed directly in model space here; the only solid lives inside a block
        // that a reference places at (12.5, 0.25, 0).
        var database = Host.NewDrawing("Placed.dwg", false).Database;
        using (var transaction = database.TransactionManager.StartTransaction())
        {
            var block = new BlockTableRecord { Name = "Pin" };
            ((BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForWrite)).Add(block);
            var pin = new Solid3d();
            pin.CreateBox(2, 2, 8);
            block.AppendEntity(pin);
            ((BlockTableRecord)transaction.GetObject(database.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(new BlockReference(new Point3d(12.5, 0.25, 0), block.ObjectId));
            transaction.Commit();
        }
        Host.Bridge.getGeomUnit(1);
        var culture = Thread.CurrentThread.CurrentCulture;
        // German formatting uses a comma as the decimal separator, which is exactly what the
        // export must not write.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var txt = File.ReadAllLines(Host.Bridge.exportModel2(string.Empty).Single(x => x.EndsWith(".txt")));
            // The translation fills the fourth column of the row-major matrix, so 12.5 and 0.25
            // end the first two rows.
            Assert.Contains("Transform: 1,0,0,12.5,0,1,0,0.25,0,0,1,0,0,0,0,1", txt);
        }
        finally
        {
            // The culture is restored in finally, so later tests on this thread format numbers as
            // before.
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ExportAfterARefusedExpressionReportsNoError()
    {
        Host.NewDrawing("ExportAfterError.dwg", true);
        Host.SelectParameters(false, "width");
        // This call leaves an error behind, and the successful export that follows is expected to
        // clear it.
        Assert.Equal(0, Host.Bridge.setEquations(1, new[] { "width" }, new[] { "abc" }));
        Assert.NotEmpty(Host.Bridge.exportModel2(string.Empty));
        Assert.Empty(Host.Bridge.getLastError().Trim('\0'));
    }

    [Fact]
    public void ExportWithoutAnExportableSolidReportsNoGeometry()
    {
        // A drawing without a solid exports nothing and sets the no-geometry error.
        Host.NewDrawing("Empty.dwg", false);
        Assert.Empty(Host.Bridge.exportModel2(string.Empty));
        Assert.Equal("No geometry has data to export.", Host.Bridge.getLastError());

        // The box lies on a locked layer, and with option 1 exportModel3 returns no files.
        Host.NewDrawing("Locked.dwg", true, "Locked");
        Assert.Empty(Host.Bridge.exportModel3(string.Empty, 1));
    }

    [Fact]
    public void UnsupportedAngularUnitIsReported()
    {
        // This Aunits value is not accepted, so the angular unit comes back empty and the
        // unsupported-unit error is set.
        Host.NewDrawing("Units.dwg", false).Database.Aunits = 7;
        Assert.Equal(string.Empty, Host.Bridge.getGeomUnit(2));
        Assert.Equal("The unit of the drawing is not supported.", Host.Bridge.getLastError());
    }

    [Fact]
    public void DrawingWithoutUnitsTakesTheDefaultTargetAndAnglesTakeItsNotation()
    {
        var database = Host.NewDrawing("Dms.dwg", true).Database;
        // With no insertion units set, the length unit falls back to "in". Aunits 1 is AutoCAD's
        // degrees-minutes-seconds notation.
        database.Insunits = UnitsValue.Undefined;
        database.Aunits = 1;
        Host.SelectParameters(false, "angle");
        Assert.Equal("in", Host.Bridge.getGeomUnit(1));
        Assert.Equal(1, Host.Bridge.setEquations(1, new[] { "angle" }, new[] { "52.25" }));
        Assert.Empty(Host.Bridge.getLastError().Trim('\0'));
        // Worked example: 52.25 has a fractional part of 0.25 × 60 = 15 minutes and 0 seconds,
        // which gives 52d15'0".
        Assert.Equal("52d15'0\"", Host.Variable(database, "angle").Expression);
        Host.Bridge.setEquations(1, new[] { "angle" }, new[] { "-20.25" });
        // The sign stays in front of the degrees, so -20.25 becomes -20d15'0" rather than a
        // negative minutes part.
        Assert.Equal("-20d15'0\"", Host.Variable(database, "angle").Expression);
        string warning = null;
        // Reading the value back converts the notation to decimal degrees again.
        Assert.Equal(new[] { "angle", "deg", "-20.25" }, Host.Bridge.getParameterInfo(new[] { "angle" }, ref warning));
    }

    [Fact]
    public void SaveModelKeepsTheChangedDrawing()
    {
        Host.NewDrawing("Save.dwg", true);
        Host.SelectParameters(false, "width");
        Host.Bridge.setEquations(1, new[] { "width" }, new[] { "70" });
        var path = Path.Combine(Host.Folder, "Saved.dwg");
        // Saving into a folder that does not exist fails with 0 and a fixed error text.
        Assert.Equal(0, Host.Bridge.saveModel(Path.Combine(Host.Folder, "missing", "Saved.dwg")));
        Assert.Equal("Failed to save the model.", Host.Bridge.getLastError());
        Assert.Equal(1, Host.Bridge.saveModel(path));
        Assert.Equal(1, Host.Bridge.close());
        // The file is closed and then reopened, so the next checks read from the saved file, not
        // from memory.
        Assert.Equal(1, Host.Bridge.openModel(path));
        Assert.Equal("12", Host.Bridge.queryFeatureType("objectType"));
        // The reopened active document must still hold the width expression written before the
        // save.
        Assert.Equal("70", Host.Variable(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database, "width").Expression);
    }
}
