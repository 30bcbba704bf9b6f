/*
 * Does Solid Edge's part for the LiveLink add-in (016) in the stand-in host: builds a part with two
 * variables, a dimension and a body, connects the add-in, makes the part the active document (the
 * add-in adds its ribbon), clicks "Parameter Selection", then calls the bridge operations on the
 * add-in's service object in-process, as the WCF dispatcher would, and prints what comes back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Rennetor.Bidirectional.Base;
using SolidEdgeFramework;
using SolidEdgeFrameworkSupport;
using SolidEdgeGeometry;
using SolidEdgePart;

namespace SolidEdgeHost
{
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for the modal Parameter Selection dialog
        /// and for the message loop that delivers the Timer's Tick events.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The folder is wiped and recreated on each run, so files exported or saved by an
            // earlier run cannot be mistaken for new output; the document, the exports and the
            // saved copy all go here.
            string folder = Path.Combine(Path.GetTempPath(), "SolidEdgeHost");
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            SEInstallDataLib.SEInstallData.InstalledPath = folder;

            SolidEdgeFramework.Application application = new SolidEdgeFramework.Application();
            PartDocument part = new PartDocument(application, Path.Combine(folder, "bracket.par"));
            // Values are in Solid Edge's internal units, metres and radians: 0.04 is 40 mm and
            // Math.PI / 4 is 45 degrees.
            part.Variables.Add(new variable("Width", 0.04, (int)UnitTypeConstants.igUnitLength));
            part.Variables.Add(new variable("Angle", Math.PI / 4, (int)UnitTypeConstants.igUnitAngle));
            // A dimension is added to Variables beside the two variables, so the add-in sees three
            // named values: Width, Angle and Height (0.025 m, 25 mm).
            part.Variables.Add(new Dimension("Height", 0.025, DimTypeConstants.igDimTypeLinear));
            part.Models.Add(new Model(new Body("Bracket", 6, 12, 8)));

            AddIn addInEntry = application.AddIns.Add(new AddIn { Description = "LiveLink for RENNETOR (5.0)", Connect = true });
            Rennetor.SolidEdgeAddIn.SolidEdgeAddIn addIn = new Rennetor.SolidEdgeAddIn.SolidEdgeAddIn();
            // The add-in must be connected before part.Activate below, so that it sees the
            // document becoming active.
            addIn.OnConnection(application, SeConnectMode.seConnectAtStartup, addInEntry);

            part.Activate();
            // The bar is looked up by its two-line caption; null means the add-in added no ribbon
            // to the Part environment, and the click below is then skipped.
            CommandBar bar = application.Environments.Item("Part").CommandBars.Item("RENNETOR Multiphysics\nTools");
            Console.WriteLine("Ribbon in Part: " + (bar == null ? "none" : bar.Name.Replace("\n", " ") + " / " + bar.Controls.Item(1).Caption));

            // The dialog is modal: print its rows and close it, as the user would, once it is up
            Timer closeDialog = new Timer { Interval = 200 };
            // RaiseClick opens the dialog modally and does not return until it closes; the
            // dialog's own message loop still delivers these 200 ms ticks, and this handler is
            // what closes it.
            closeDialog.Tick += delegate
            {
                foreach (Form form in System.Windows.Forms.Application.OpenForms)
                {
                    if (!(form is SolidEdgeAddIn.UserControls.ParameterSelectionDialog)) continue;
                    // The timer is stopped before the form is read, so a later tick cannot act on
                    // the same dialog again.
                    closeDialog.Stop();
                    Console.WriteLine(form.Text);
                    foreach (DataGridViewRow row in ((SolidEdgeAddIn.UserControls.ParameterSelectionDialog)form).ParamTreeDataGridView.Rows)
                        Console.WriteLine("  {0} {1} = {2} [{3}] {4}", row.Cells[0].Value, row.Cells[1].Value, row.Cells[2].Value, row.Cells[3].Value, row.Cells[4].Value);
                    // Closing the form ends the modal loop, and the RaiseClick call below returns.
                    form.Close();
                    return;
                }
            };
            closeDialog.Start();
            if (bar != null) bar.Controls.Item(1).RaiseClick();

            // GetField gives null if the private field is not there, and GetValue then throws
            // NullReferenceException.
            IBidirectionalService service = (IBidirectionalService)typeof(Rennetor.SolidEdgeAddIn.SolidEdgeAddIn)
                .GetField("_BidirectionalHandler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(addIn);

            // The same warning string is passed by reference to both getParameterInfo calls.
            string warning = "";
            Console.WriteLine("getParameterInfo(Width, Height): " + string.Join(" | ", service.getParameterInfo(new[] { "Width", "Height" }, ref warning)));
            Console.WriteLine("setEquations(Width=50, Height=30): " + service.setEquations(2, new[] { "Width", "Height" }, new[] { "50", "30" }));
            // Run after setEquations with a null name list, so the printed values show whether the
            // new values took effect.
            Console.WriteLine("getParameterInfo(): " + string.Join(" | ", service.getParameterInfo(null, ref warning)));
            Console.WriteLine("getGeomUnit(1), getGeomUnit(2): " + service.getGeomUnit(1) + ", " + service.getGeomUnit(2));
            Console.WriteLine("queryFeatureType(fileName): " + service.queryFeatureType("fileName"));

            List<string> files = service.exportModel3(Path.Combine(folder, "cadIdentifiers.txt"), 1);
            // A null list marks a failed export; getLastError then gives the reason.
            Console.WriteLine("exportModel3: " + (files == null ? "null, " + service.getLastError() : files.Count + " files"));
            if (files != null)
            {
                foreach (string file in files)
                {
                    Console.WriteLine("--- " + file);
                    Console.Write(File.ReadAllText(file));
                    // Each exported file is deleted after printing.
                    File.Delete(file);
                }
            }

            // part.FullName is printed to show which path the document has after saveModel.
            Console.WriteLine("saveModel: " + service.saveModel(Path.Combine(folder, "bracket2.par")) + ", document now " + part.FullName);
            // The open document count shows whether close removed the part from the application.
            Console.WriteLine("close: " + service.close() + ", open documents " + application.Documents.Count);

            addIn.OnDisconnection(SeDisconnectMode.seDisconnectAtShutdown);
            Console.WriteLine("Disconnected.");
        }
    }
}
