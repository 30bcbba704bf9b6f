/*
 * Drives the LiveLink add-in inside a running AutoCAD session through the Host helper. The tests
 * check what loading composes and logs, how the session follows open drawings, and what the bridge
 * and command entry points do to drawings and their parameters. All tests share the one
 * application and its document manager, so each creates the drawings it needs or closes the open
 * ones first. None of them quits the session, except the test that calls quit last.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Db = Autodesk.AutoCAD.DatabaseServices;
using Rennetor.LiveLink.AutoCAD;
using Rennetor.LiveLink.AutoCAD.Bridge;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

public class AddInTests
{
    [Fact]
    public void LoadComposesTheLiveLink()
    {
        // Host.Root is the composed add-in. Loading must yield exactly one bridge, a
        // TransactionManager, and drawing operations.
        var root = Host.Root;
        Assert.IsType<BridgeOperations>(root._Bridges.Single());
        Assert.IsType<TransactionManager>(root._TransactionManager);
        Assert.NotNull(root._DwgOperations);
        Assert.Contains("Initializing LiveLink for RENNETOR", Host.LoadOutput);
        Assert.Contains("Customization file loaded", Host.LoadOutput);
        var bootLog = File.ReadAllText(Path.Combine(Host.LogFolder, "BootLog.txt"));
        Assert.Contains("Configured Rennetor versions: 5.0", bootLog);
        Assert.Contains("parts composed, initializing further", bootLog);
    }

    [Fact]
    public void SessionFollowsTheDocumentsAndQuitClosesTheBridge()
    {
        var stateManager = Host.Root._StateManager;
        // The tests rely on a drawing created with true holding one constrained solid with width
        // and angle parameters. One created with false is empty.
        var first = Host.NewDrawing("First.dwg", true);
        var second = Host.NewDrawing("Second.dwg", true);
        // The active document name follows the most recently created drawing. Once that drawing is
        // closed, it falls back to the remaining one.
        Assert.Equal(second.Name, stateManager.ActiveDocumentName);
        second.CloseAndDiscard();
        Assert.Equal(first.Name, stateManager.ActiveDocumentName);
        Assert.True(stateManager.IsReadyForExecution);
        Assert.Equal("mm", Host.Bridge.getGeomUnit(1));

        // closing the last drawing leaves a new empty one (zero document state stopped)
        foreach (Document document in Application.DocumentManager) document.CloseAndDiscard();
        Assert.Equal(1, Application.DocumentManager.Count);
        Assert.StartsWith("Drawing", Path.GetFileName(stateManager.ActiveDocumentName));

        // Host.Console captures console output while quit runs. After quitting, no document is
        // left, and the operation and OS log files must have been written to the log folder.
        var output = Host.Console(() => Host.Bridge.quit());
        Assert.Equal(0, Application.DocumentManager.Count);
        Assert.Contains("Customization file unloaded", output);
        Assert.Contains("bridge closed", Host.OperationsLogText());
        Assert.NotEmpty(Directory.GetFiles(Host.LogFolder, "LLfAcad_OLog_*.txt"));
        Assert.Contains("OS: Unix", File.ReadAllText(Directory.GetFiles(Host.LogFolder, "LLfAcad_ORLog_*.txt").First()));
    }

    [Fact]
    public void ClosingAllDrawingsOffersToSaveAChangedDrawingThatIsNotActive()
    {
        foreach (Document document in Application.DocumentManager) document.CloseAndDiscard();
        // The solid is committed in a transaction so that only this drawing has unsaved changes,
        // while Unchanged.dwg stays clean.
        var database = Host.NewDrawing("Changed.dwg", false).Database;
        using (var transaction = database.TransactionManager.StartTransaction())
        {
            ((Db.BlockTableRecord)transaction.GetObject(database.CurrentSpaceId, Db.OpenMode.ForWrite)).AppendEntity(new Db.Solid3d());
            transaction.Commit();
        }
        Host.NewDrawing("Unchanged.dwg", false);

        // the user answers Yes to each save prompt
        var asked = new List<string>();
        // A Windows Forms timer ticks on the UI thread, and a modal dialog's message loop keeps it
        // ticking. Every 50 ms it looks for a visible modal form, records the active drawing's
        // file name and answers Yes.
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            var form = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().FirstOrDefault(f => f.Modal && f.Visible);
            if (form == null) return;
            asked.Add(Path.GetFileName(Application.DocumentManager.MdiActiveDocument.Name));
            form.DialogResult = System.Windows.Forms.DialogResult.Yes;
        };
        timer.Start();
        // what CMPH_QUIT runs, without first allowing zero drawings: a new drawing stays and the session goes on for the other tests
        try { Host.Root._DwgOperations.CloseAutoCad(); }
        finally { timer.Dispose(); }

        // Only the changed drawing may prompt. The reopened file must then hold exactly the one
        // solid that was appended.
        Assert.Equal(new[] { "Changed.dwg" }, asked);
        var saved = Application.DocumentManager.Open(Path.Combine(Host.Folder, "Changed.dwg"), false).Database;
        Assert.Single(((Db.BlockTableRecord)saved.TransactionManager.StartTransaction().GetObject(saved.CurrentSpaceId, Db.OpenMode.ForRead)).Cast<Db.ObjectId>());
    }

    [Fact]
    public void ParameterSelectionTagsAndUntagsParametersInTheDrawing()
    {
        var database = Host.NewDrawing("Palette.dwg", true).Database;
        // The command class must receive the same TransactionManager instance as the rest of the
        // composition.
        Assert.Same(Host.TransactionManager, new AutoCadCommands()._TransactionManager);

        var grid = Host.SelectParameters(true, "width", "angle");
        // The grid is ordered by name, so angle comes before width even though width was asked for
        // first. Each row joins name, expression and unit, as in "width 40 mm".
        Assert.Equal(new[] { "angle 30 deg", "width 40 mm" }, grid.Select(x => string.Join(" ", x.Name, x.RennetorExpression, x.RennetorUnit)));
        Assert.True(grid.All(x => x.IsSelectableForTransfer && x.ParameterType == "Model Parameter"));
        // The tag stores the parameter name, its variable's handle and the synchronize marker.
        Assert.Equal(new[] { "width", Host.Variable(database, "width").Handle.ToString(), "RENNETOR_Synchronize" }, Host.Tag(database, "width"));

        // A new selection replaces the previous one: width loses its tag, and angle keeps its own.
        Host.SelectParameters(true, "angle");
        Assert.Null(Host.Tag(database, "width"));
        Assert.NotNull(Host.Tag(database, "angle"));
        var read = Host.TransactionManager.GetConstraintParameters().ToDictionary(x => x.Name);
        Assert.True(read["angle"].HasSynchronizationTag && read["angle"].IsSelectedForTransfer);
        Assert.False(read["width"].IsSelectedForTransfer);

        Host.SelectParameters(false, "angle");
        Assert.Null(Host.Tag(database, "angle"));
    }

    [Fact]
    public void DependentDrawingEntitiesAreTheConstrainedSolid()
    {
        var database = Host.NewDrawing("Dependent.dwg", true).Database;
        var solid = ((Db.BlockTableRecord)database.TransactionManager.StartTransaction().GetObject(database.CurrentSpaceId, Db.OpenMode.ForRead)).Cast<Db.ObjectId>().Single();

        // The result may list the same entity more than once. The test therefore requires only
        // that it is not empty and that every entry is the single solid.
        var entities = Host.Root._DwgOperations.GetDependentDrawingEntities(database, Host.TransactionManager.GetConstraintParameters());

        Assert.NotEmpty(entities);
        Assert.All(entities, x => Assert.Equal(solid.Handle, x.Handle));
    }

    [Fact]
    public void HelpCommandStartsTheHelpLocation()
    {
        Host.NewDrawing("Help.dwg", false);
        var marker = Path.Combine(Host.Folder, "help-opened");
        var script = Path.Combine(Host.Folder, "help.sh");
        // The script only touches a marker file, so the test can see that CMPH_HELP started
        // whatever _OnlineHelp points at.
        File.WriteAllText(script, "#!/bin/sh\ntouch " + marker + "\n");
        Process.Start("chmod", "+x " + script).WaitForExit();

        new AutoCadCommands { _OnlineHelp = script }.CMPH_HELP();

        // The help location starts asynchronously. The loop waits up to 50 × 100 ms = 5 s for the
        // marker.
        for (int i = 0; i < 50 && !File.Exists(marker); i++) Thread.Sleep(100);
        Assert.True(File.Exists(marker));
    }

    [Fact]
    public void TestCommandsOpenAndCloseDrawings()
    {
        var path = Host.NewDrawing("Opened.dwg", true).Name;
        // close and openModel return 1 on success. The closed drawing must no longer be in the
        // document manager.
        Assert.Equal(1, Host.Bridge.close());
        Assert.DoesNotContain(Application.DocumentManager.Cast<Document>(), x => x.Name == path);

        Assert.Equal(1, Host.Bridge.openModel(path));
        Assert.Equal(path, Host.Bridge.queryFeatureType("fileName"));

        // The trailing space ends the command name as Enter would. The check that follows expects
        // CMPH_CLOSE to have closed the drawing by the time the call returns.
        Application.DocumentManager.MdiActiveDocument.SendStringToExecute("CMPH_CLOSE ", true, false, false);
        Assert.DoesNotContain(Application.DocumentManager.Cast<Document>(), x => x.Name == path);
    }

    [Fact]
    public void OpeningADrawingThatIsNotThereReportsTheFailure()
    {
        Host.NewDrawing("Present.dwg", false);
        // A failed open returns 0, and the reason can be fetched afterwards with getLastError.
        Assert.Equal(0, Host.Bridge.openModel(Path.Combine(Host.Folder, "Absent.dwg")));
        Assert.Equal("Failed to open model.", Host.Bridge.getLastError());
    }
}
