// The LiveLink add-in (013) in the Inventor stand-in: each test activates it as Inventor does, builds its own
// documents and drives the add-in through its buttons, dialogs and bridge operations.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Inventor;
using Rennetor.Bidirectional.Base;
using Rennetor.CadInterface;
using Rennetor.CadInterface.Selections;
using Rennetor.CadInterface.UserControls;
using Xunit;

public class LiveLinkTests : IDisposable
{
    readonly Inventor.Application inventor = new Inventor.Application();
    readonly InventorInterface server = new InventorInterface();
    /// <summary>
    /// oldOneWindow stands in for a previous one-window add-in installed beside this one; the
    /// activation test checks that its automatic loading gets switched off.
    /// </summary>
    readonly ApplicationAddIn addIn, oldOneWindow;
    readonly IBidirectionalService service;
    readonly string dir = Path.Combine(Path.GetTempPath(), "invtest_" + Guid.NewGuid().ToString("N"));

    public LiveLinkTests()
    {
        // root is the folder of the add-in assembly, and the add-in is registered with root as its
        // location; the plugins and lib folders are created there before Activate runs.
        string root = Path.GetDirectoryName(typeof(InventorInterface).Assembly.Location);
        Directory.CreateDirectory(Path.Combine(root, "plugins"));
        Directory.CreateDirectory(Path.Combine(root, "lib"));
        Directory.CreateDirectory(dir);
        // an older one-window add-in installed beside it (a file without version information)
        System.IO.File.WriteAllText(Path.Combine(dir, "old.dll"), "");
        oldOneWindow = inventor.ApplicationAddIns.Add(null, "One Window for Inventor 5.0", "{CA2DB7D3-0000-0000-0000-000000000000}", Path.Combine(dir, "old.dll"));
        // Activate runs the add-in's start-up as Inventor would: automation object, ribbon panel
        // and buttons, and the older add-in's LoadAutomatically turned off.
        addIn = inventor.ApplicationAddIns.Add(server, "LiveLink for RENNETOR (5.1)", "{112DF642-4CE5-4399-AA0C-669F90319602}", root);
        addIn.Activate();
        // The bridge service is read by reflection from the server's private
        // m_bidirectionalHandler field, so the tests call its operations directly.
        service = (IBidirectionalService)typeof(InventorInterface).GetField("m_bidirectionalHandler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
    }

    public void Dispose()
    {
        // Some tests deactivate the add-in themselves, so Activated is checked first to avoid
        // deactivating twice.
        if (addIn.Activated) addIn.Deactivate();
    }

    /// <summary>
    /// Builds a part with one block body and saves it under the given name. It has a model
    /// parameter d0 of 20 mm that drives an extrusion feature, and a user parameter Thickness of 5
    /// mm. Later tests rely on these values: Thickness reads back as 5 and d0 as 20. Set to 30 mm,
    /// d0 has an internal value of 3.0, and Thickness's 5 mm is 0.5.
    /// </summary>
    PartDocument NewPart(string name)
    {
        PartDocument part = (PartDocument)inventor.Documents.Add(DocumentTypeEnum.kPartDocumentObject);
        SurfaceBody body = part.ComponentDefinition.AddBlock("Solid1");
        ModelParameter d0 = part.ComponentDefinition.Parameters.ModelParameters.AddByExpression("d0", "20 mm", "mm");
        part.ComponentDefinition.Parameters.UserParameters.AddByExpression("Thickness", "5 mm", "mm");
        part.ComponentDefinition.Features.Add(new PartFeature("Extrusion1", new Parameter[] { d0 }, new[] { body }));
        part.SaveAs(Path.Combine(dir, name), false);
        return part;
    }

    /// <summary>
    /// On the first call an empty ids file is created so exportModel3 gets an existing file. Later
    /// calls with the same path find the dictionary that the previous export wrote into it.
    /// </summary>
    List<string> Export(string idsFile)
    {
        if (!System.IO.File.Exists(idsFile)) System.IO.File.WriteAllBytes(idsFile, new byte[0]);
        return service.exportModel3(idsFile, 1);
    }

    /// <summary>
    /// Runs a button as a click would, found by the internal name the add-in registered on
    /// activation.
    /// </summary>
    void Click(string button)
    {
        ((ButtonDefinition)inventor.CommandManager.ControlDefinitions[button]).Execute();
    }

    // Acts on the modal dialog once it shows, as a user would
    static void WhenShown(Action<Form> user)
    {
        // A Windows Forms timer ticks only while a message loop runs on its thread, here the modal
        // dialog's own loop. WhenShown must therefore be called before the Click that opens the
        // dialog.
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            Form form = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible);
            // The timer is disposed before the user action, so a further modal form that the
            // action opens is not handled again by this timer.
            if (form != null) { timer.Dispose(); user(form); }
        };
        timer.Start();
    }

    [Fact]
    public void ActivateTurnsOffOlderOneWindowAndCreatesButtonsAndAutomation()
    {
        // Activation wraps the same server object as the automation object. It also adds a panel
        // to the Part ribbon's tools tab holding exactly the parameters and selections buttons, in
        // that order.
        Assert.Same(server, ((AddinWrapper)addIn.Automation).Addin);
        Assert.False(oldOneWindow.LoadAutomatically);
        RibbonPanel panel = inventor.UserInterfaceManager.Ribbons["Part"].RibbonTabs["id_TabTools"].RibbonPanels["Rennetor.LiveLinkPartPanel"];
        Assert.Equal(new[] { "Rennetor.ParametersPartButtonDefition", "Rennetor.SelectionsPartButtonDefition" },
            panel.CommandControls.Cast<CommandControl>().Select(c => c.ControlDefinition.InternalName));

        // Deactivated here, so Dispose, which checks Activated, leaves the add-in alone.
        addIn.Deactivate();
    }

    [Fact]
    public void ExportWritesSatAndTxtWithFaceIdsAndKeepsThemOnTheNextExport()
    {
        PartDocument part = NewPart("Block.ipt");
        SurfaceBody body = part.ComponentDefinition.SurfaceBodies[1];
        string ids = Path.Combine(dir, "ids.bin");

        // the export writes in invariant-style numbers and leaves the host's culture as it was
        System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        // German culture writes decimal commas. The export runs under it, the culture is checked
        // to be unchanged afterwards, and then the original culture is restored.
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        List<string> files = Export(ids);
        Assert.Equal("de-DE", System.Threading.Thread.CurrentThread.CurrentCulture.Name);
        System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        // Two files come back. Index 0 is the body file, whose text names Solid1. Index 1 is the
        // text file, with one FaceId line for each face of the block: six in all.
        Assert.Equal(2, files.Count);
        Assert.Contains("Body: Solid1", System.IO.File.ReadAllText(files[0]));
        string txt = System.IO.File.ReadAllText(files[1]);
        Face face = body.Faces[1];
        Assert.Contains("FaceId: " + face.TransientKey + ", -1, " + face.TransientKey, txt);
        Assert.Equal(6, txt.Split('\n').Count(l => l.StartsWith("FaceId")));
        // The ids file is no longer empty, because the export saved the face-id dictionary that
        // the next export reads.
        Assert.True(new FileInfo(ids).Length > 0);

        // with the saved dictionary an unchanged body is sent as its label only
        files = Export(ids);
        // On the second export the body file is empty. The text file names the body as
        // BodyMinVertex$ followed by the transient key of its first vertex.
        Assert.Equal("", System.IO.File.ReadAllText(files[0]));
        int firstVertex = body.Vertices[1].TransientKey;
        Assert.Contains("UnchangedBodyId: BodyMinVertex$" + firstVertex, System.IO.File.ReadAllText(files[1]));
        // Each of the two exports ran in a transaction that has ended.
        Assert.Equal(2, inventor.TransactionManager.Transactions.Count(t => t.Ended));
    }

    [Fact]
    public void ExportOfAnAssemblyWritesEachOccurrenceWithItsComposedTransformAndFindsItAgainOnTheNextExport()
    {
        // Three instances of one part are placed. One sits at the origin and one is moved 5 along
        // x. The third sits inside a sub-assembly that places it 2 along y, and that sub-assembly
        // is itself moved 5 along x. The transforms are written row by row with the translation in
        // the fourth column, and each offset appears ten times larger: 5 becomes 50 and 2 becomes
        // 20. The nested instance carries both offsets, giving 50 and 20.
        PartDocument part = NewPart("Block.ipt");
        AssemblyDocument sub = (AssemblyDocument)inventor.Documents.Add(DocumentTypeEnum.kAssemblyDocumentObject);
        Matrix inSub = new Matrix();
        inSub.SetTranslation(0, 2, 0);
        sub.ComponentDefinition.Occurrences.AddByComponentDefinition(part.ComponentDefinition, inSub);
        sub.SaveAs(Path.Combine(dir, "Sub.iam"), false);
        AssemblyDocument assembly = (AssemblyDocument)inventor.Documents.Add(DocumentTypeEnum.kAssemblyDocumentObject);
        Matrix moved = new Matrix();
        moved.SetTranslation(5, 0, 0);
        assembly.ComponentDefinition.Occurrences.AddByComponentDefinition(part.ComponentDefinition, new Matrix());
        assembly.ComponentDefinition.Occurrences.AddByComponentDefinition(part.ComponentDefinition, moved);
        // a sub-assembly placing the part: its occurrence's transform is composed along the path
        assembly.ComponentDefinition.Occurrences.AddByComponentDefinition(sub.ComponentDefinition, moved);
        assembly.SaveAs(Path.Combine(dir, "Asm.iam"), false);

        string ids = Path.Combine(dir, "asm.bin");
        List<string> texts = Export(ids).Where(f => f.EndsWith(".txt")).Select(System.IO.File.ReadAllText).ToList();
        // There are three texts, one for each placed part instance (two direct and one through the
        // sub-assembly), and each has its own InstanceID line.
        Assert.Equal(3, texts.Count);
        Assert.Contains(texts, t => t.Contains("Transform: 1,0,0,0,0,1,0,0,0,0,1,0,0,0,0,1"));
        Assert.Contains(texts, t => t.Contains("Transform: 1,0,0,50,0,1,0,0,0,0,1,0,0,0,0,1"));
        Assert.Contains(texts, t => t.Contains("Transform: 1,0,0,50,0,1,0,20,0,0,1,0,0,0,0,1"));
        Assert.Equal(3, texts.Select(t => t.Split('\n').First(l => l.StartsWith("InstanceID"))).Distinct().Count());
        // A second export with the same ids file finds every instance again and writes each as an
        // unchanged body.
        Assert.All(Export(ids).Where(f => f.EndsWith(".txt")).Select(System.IO.File.ReadAllText), t => Assert.Contains("UnchangedBodyId: ", t));
        // the sub-assembly moved: the part in it is exported where it is now
        Matrix further = new Matrix();
        further.SetTranslation(8, 0, 0);
        // Occurrences is 1-based, so index 3 is the sub-assembly. Moving it to 8 along x shifts
        // the nested part to 80 in x, while its 20 in y from the sub-assembly stays.
        assembly.ComponentDefinition.Occurrences[3].Transformation = further;
        Assert.Contains(Export(ids).Where(f => f.EndsWith(".txt")).Select(System.IO.File.ReadAllText), t => t.Contains("Transform: 1,0,0,80,0,1,0,20,0,0,1,0,0,0,0,1"));
    }

    [Fact]
    public void ParameterDialogChoiceIsReadBackAndStoredInTheFileOnSave()
    {
        PartDocument part = NewPart("Block.ipt");
        string warning = "";
        // With nothing selected yet, the call returns an empty result and sets the warning through
        // its ref argument.
        Assert.Empty(service.getParameterInfo(null, ref warning));
        Assert.Equal("No_parameters_have_been_selected", warning);

        // The handler is registered before Click because the dialog is modal: Click returns only
        // after the handler has pressed Done. In the dialog, Thickness is ticked for transfer and
        // the save box is checked.
        WhenShown(form =>
        {
            DataGridViewRow row = ((ParameterSelectionDialog)form).ParamTreeDataGridView.Rows.Cast<DataGridViewRow>()
                .First(r => (string)r.Cells["rennetorParameterNameColumn"].Value == "Thickness");
            row.Cells["transferToRennetorColumn"].Value = true;
            ((CheckBox)form.Controls["saveCheckBox"]).Checked = true;
            ((Button)form.Controls["doneButton"]).PerformClick();
        });
        Click("Rennetor.ParametersPartButtonDefition");

        // A null name list returns the chosen parameter as name, unit and value. A given list
        // returns only the names the part has, here d0 and not Width.
        Assert.Equal(new[] { "Thickness", "mm", "5" }, service.getParameterInfo(null, ref warning));
        Assert.Equal(new[] { "d0", "mm", "20" }, service.getParameterInfo(new[] { "d0", "Width" }, ref warning));
        part.Save();
        // On save, the list goes into RennetorPropertySet as the comma-joined text Thickness,d0.
        Assert.Equal("Thickness,d0", part.PropertySets["RennetorPropertySet"]["_RennetorParameterSelectionList"].Expression);
        // a name given with its file keeps it, as the list entry it is stored under
        Assert.Equal(new[] { "d0.Block.ipt", "mm", "20" }, service.getParameterInfo(new[] { "d0.Block.ipt" }, ref warning));
    }

    [Fact]
    public void SetEquationsChangesFoundParametersAndWarnsOfTheOthers()
    {
        PartDocument part = NewPart("Block.ipt");
        Parameters parameters = part.ComponentDefinition.Parameters;

        // setEquations takes a count and parallel name and value arrays, and returns the number of
        // parameters it set. Here that is 1, because Width does not exist; Width is named after
        // the # in the warning, which is trimmed of trailing NUL characters.
        Assert.Equal(1, service.setEquations(2, new[] { "d0", "Width" }, new[] { "30 mm", "1 mm" }));
        Assert.Equal(3.0, parameters.ModelParameters["d0"]._Value, 9);
        Assert.Equal("The_following_parameters_were_not_found_in_Inventor_X#Width", service.getLastWarnings().TrimEnd('\0'));

        // an expression Inventor refuses counts as not found; the parameter keeps its value
        Assert.Equal(1, service.setEquations(1, new[] { "Thickness" }, new[] { "thick" }));
        Assert.Equal(0.5, parameters.UserParameters["Thickness"]._Value, 9);
        // Every transaction these calls opened has ended, including the one for the refused
        // expression.
        Assert.True(inventor.TransactionManager.Transactions.All(t => t.Ended));

        inventor.Documents.CloseAll(false);
        // With no document open the call returns 0 and reports the reason through getLastError.
        Assert.Equal(0, service.setEquations(1, new[] { "d0" }, new[] { "1 mm" }));
        Assert.Equal("No_document_open_in_Inventor", service.getLastError());
    }

    [Fact]
    public void SelectionDialogStoresTheSelectionInTheFileAndTheExportWritesIt()
    {
        PartDocument part = NewPart("Sel.ipt");
        Face face = part.ComponentDefinition.SurfaceBodies[1].Faces[2];
        // Click returns with the SelectionDialog still open, so the test finds it in OpenForms and
        // drives it directly. Creating the selection Inlet starts an interaction, and a picked
        // face is listed as Face plus its transient key.
        Click("Rennetor.SelectionsPartButtonDefition");
        SelectionDialog dialog = System.Windows.Forms.Application.OpenForms.OfType<SelectionDialog>().Single();
        dialog.SelectionNameTextBox.Text = "Inlet";
        ((Button)dialog.Controls["createSelectionBtn"]).PerformClick();
        inventor.CommandManager.RunningInteraction.SelectEvents.Select(face);
        Assert.Equal(new[] { "Face " + face.TransientKey }, dialog.EntityWindow.Items.Cast<string>());
        // an edge picked with no selection chosen goes to a new selection
        dialog.SelectionWindow.ClearSelected();
        inventor.CommandManager.RunningInteraction.SelectEvents.Select(face.Edges[1]);
        // With the save box ticked, Done writes the selections into the part's private stream
        // InvSel, as the assert below checks.
        dialog.SaveSelectionListCheckBox.Checked = true;
        ((Button)dialog.Controls["done"]).PerformClick();

        // Done marks the selections as changed and ends the running interaction.
        Assert.True(SelectionUI.m_IsSelectionsChanged);
        Assert.Null(inventor.CommandManager.RunningInteraction);
        Assert.NotEmpty(part.GetPrivateStream("InvSel", "InvSelStr"));

        // a new session reads the selection back from the file
        SelectionUI.documentDictionary.Clear();
        SelectionUI.m_SelectionDialog = null;
        // The text lists the selection by name and its face by transient key followed by a space.
        // Its id is Selection1 joined to the part's file name, ending the line.
        string txt = System.IO.File.ReadAllText(Export(Path.Combine(dir, "sel.bin"))[1]);
        Assert.Contains("SelectionName: Inlet", txt);
        Assert.Contains("FaceSel: " + face.TransientKey + " ", txt);
        Assert.Contains("SelectionId: Selection1.Sel.ipt" + System.Environment.NewLine, txt);
    }

    [Fact]
    public void SelectedOccurrenceSelectsTheBodyOfAPartTwoSubAssembliesDown()
    {
        // The part sits three levels down: Asm places Outer, Outer places Inner, and Inner places
        // the part. Selecting the single top-level occurrence leads to exactly one BodySel line in
        // the export, naming the body by its minimum-vertex label.
        PartDocument part = NewPart("Block.ipt");
        AssemblyDocument inner = (AssemblyDocument)inventor.Documents.Add(DocumentTypeEnum.kAssemblyDocumentObject);
        inner.ComponentDefinition.Occurrences.AddByComponentDefinition(part.ComponentDefinition, new Matrix());
        inner.SaveAs(Path.Combine(dir, "Inner.iam"), false);
        AssemblyDocument outer = (AssemblyDocument)inventor.Documents.Add(DocumentTypeEnum.kAssemblyDocumentObject);
        outer.ComponentDefinition.Occurrences.AddByComponentDefinition(inner.ComponentDefinition, new Matrix());
        outer.SaveAs(Path.Combine(dir, "Outer.iam"), false);
        AssemblyDocument assembly = (AssemblyDocument)inventor.Documents.Add(DocumentTypeEnum.kAssemblyDocumentObject);
        ComponentOccurrence occurrence = assembly.ComponentDefinition.Occurrences.AddByComponentDefinition(outer.ComponentDefinition, new Matrix());
        assembly.SaveAs(Path.Combine(dir, "Asm.iam"), false);

        Click("Rennetor.SelectionsPartButtonDefition");
        SelectionDialog dialog = System.Windows.Forms.Application.OpenForms.OfType<SelectionDialog>().Single();
        dialog.SelectionNameTextBox.Text = "Housing";
        ((Button)dialog.Controls["createSelectionBtn"]).PerformClick();
        inventor.CommandManager.RunningInteraction.SelectEvents.Select(occurrence);
        ((Button)dialog.Controls["done"]).PerformClick();

        string txt = System.IO.File.ReadAllText(Export(Path.Combine(dir, "nested.bin")).Single(f => f.EndsWith(".txt")));
        Assert.Contains("SelectionName: Housing", txt);
        Assert.Single(txt.Split('\n'), l => l.StartsWith("BodySel: BodyMinVertex$"));
    }

    [Fact]
    public void UnitsFileNameSaveAndClose()
    {
        PartDocument part = NewPart("Block.ipt");
        part.UnitsOfMeasure.LengthUnits = UnitsTypeEnum.kInchLengthUnits;
        // With lengths in inches, kind 1 gives in and kind 2 gives deg. Kind 3 gives an empty
        // string and sets the failure detail.
        Assert.Equal("in", service.getGeomUnit(1));
        Assert.Equal("deg", service.getGeomUnit(2));
        Assert.Equal("", service.getGeomUnit(3));
        Assert.Equal("Getting_geometry_unit_failed", service.getLastErrorDetails());
        // For this part, objectType is reported as 12.
        Assert.Equal("12", service.queryFeatureType("objectType"));

        string copy = Path.Combine(dir, "Copy.ipt");
        // Saving to a copy path returns 1, yet fileName still reports Block.ipt afterwards. An
        // empty path returns 0.
        Assert.Equal(1, service.saveModel(copy));
        Assert.Equal(Path.Combine(dir, "Block.ipt"), service.queryFeatureType("fileName"));
        Assert.Equal(0, service.saveModel(""));
        Assert.Equal(1, service.close());
        // After close no document is open, so an export returns an empty list and sets the
        // no-document error.
        Assert.Empty(service.exportModel3(Path.Combine(dir, "none.bin"), 0));
        Assert.Equal("No_document_open_in_Inventor", service.getLastError());
    }
}
