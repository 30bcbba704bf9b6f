// Does Inventor's part for the LiveLink add-in (013) in the stand-in host: loads the add-in named in its .addin
// manifest, builds a part with a body and two parameters, opens the parameter and selection dialogs and confirms
// them as a user would, then calls the bridge operations on the add-in's service object, as the WCF dispatcher does.
// The one window add-in (015) is run beside it afterwards (OneWindow.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;
using Inventor;
using File = System.IO.File;
using Rennetor.Bidirectional.Base;
using Rennetor.CadInterface.TelvaDex;
using Rennetor.CadInterface.UserControls;

namespace InventorHost
{
    static class Program
    {
        [STAThread]
        static int Main()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // The installation the add-in looks for beside itself: plugins/ (language resources) and lib/
            Directory.CreateDirectory(Path.Combine(root, "plugins"));
            Directory.CreateDirectory(Path.Combine(root, "lib"));

            Inventor.Application inventor = new Inventor.Application();

            ApplicationAddInServer server;
            ApplicationAddIn addIn = LoadAddIn(inventor, Path.Combine(root, "RennetorCadInterface.addin"), out server);
            Type serverType = server.GetType();
            Console.WriteLine("Activated: " + addIn.DisplayName + ", automation " + addIn.Automation.GetType().Name);

            // A part with a block-shaped body, a model parameter driving its extrusion and a user parameter
            PartDocument part = (PartDocument)inventor.Documents.Add(DocumentTypeEnum.kPartDocumentObject);
            PartComponentDefinition definition = part.ComponentDefinition;
            SurfaceBody body = definition.AddBlock("Solid1");
            definition.Material = new Material { Name = "Steel", InternalName = "1:Steel" };
            ModelParameter length = definition.Parameters.ModelParameters.AddByExpression("d0", "20 mm", "mm");
            definition.Parameters.UserParameters.AddByExpression("Thickness", "5 mm", "mm");
            definition.Features.Add(new PartFeature("Extrusion1", new Parameter[] { length }, new[] { body }));
            part.SaveAs(Path.Combine(Path.GetTempPath(), "Block.ipt"), false);

            // Parameter selection dialog: tick both parameters and press Done
            RunModal(() => Click(inventor, "Rennetor.ParametersPartButtonDefition"), form =>
            {
                TreeDataGridView grid = ((ParameterSelectionDialog)form).ParamTreeDataGridView;
                foreach (DataGridViewRow row in grid.Rows)
                {
                    if (!row.ReadOnly && row.Cells["transferToRennetorColumn"].Value != null)
                    {
                        row.Cells["transferToRennetorColumn"].Value = true;
                    }
                }
                ((CheckBox)form.Controls["saveCheckBox"]).Checked = true;
                ((Button)form.Controls["doneButton"]).PerformClick();
            });
            part.Save();
            Console.WriteLine("Parameter list stored in the part: " + part.PropertySets["RennetorPropertySet"]["_RennetorParameterSelectionList"].Expression);

            // Selections dialog: a selection "Inlet" holding the first face, kept in the Inventor file
            Click(inventor, "Rennetor.SelectionsPartButtonDefition");
            Form selections = System.Windows.Forms.Application.OpenForms.OfType<SelectionDialog>().Single();
            ((SelectionDialog)selections).SelectionNameTextBox.Text = "Inlet";
            ((Button)selections.Controls["createSelectionBtn"]).PerformClick();
            inventor.CommandManager.RunningInteraction.SelectEvents.Select(body.Faces[1]);
            ((SelectionDialog)selections).SaveSelectionListCheckBox.Checked = true;
            ((Button)selections.Controls["done"]).PerformClick();
            Console.WriteLine("Selections stored in the part: " + (part.GetPrivateStream("InvSel", "InvSelStr") ?? new byte[0]).Length + " bytes");

            // The bridge operations, called on the service object as the WCF dispatcher would
            IBidirectionalService service = (IBidirectionalService)serverType.GetField("m_bidirectionalHandler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
            string warning = "";
            Console.WriteLine("getParameterInfo: " + string.Join(" | ", service.getParameterInfo(null, ref warning)));
            Console.WriteLine("setEquations: " + service.setEquations(2, new[] { "d0", "Thickness" }, new[] { "30 mm", "7.5 mm" }));
            Console.WriteLine("getParameterInfo: " + string.Join(" | ", service.getParameterInfo(null, ref warning)));
            Console.WriteLine("setEquations with an unknown name: " + service.setEquations(1, new[] { "Width" }, new[] { "1 mm" }) + ", warnings: " + service.getLastWarnings().TrimEnd('\0'));
            Console.WriteLine("getGeomUnit: " + service.getGeomUnit(1) + ", " + service.getGeomUnit(2));
            Console.WriteLine("queryFeatureType: " + service.queryFeatureType("objectType") + ", " + service.queryFeatureType("fileName"));

            string cadIdsFile = Path.Combine(Path.GetTempPath(), "rennetor_inventor_ids.bin");
            File.WriteAllBytes(cadIdsFile, new byte[0]);
            List<string> files = service.exportModel3(cadIdsFile, 1);
            Console.WriteLine("exportModel3: " + string.Join(", ", files) + "; dictionary saved: " + new FileInfo(cadIdsFile).Length + " bytes");
            foreach (string file in files)
            {
                Console.WriteLine("--- " + Path.GetFileName(file));
                Console.Write(File.ReadAllText(file));
            }
            Console.WriteLine("exportModel2 again with the saved dictionary: " + service.exportModel2(cadIdsFile).Count + " files");

            Console.WriteLine("saveModel: " + service.saveModel(Path.Combine(Path.GetTempPath(), "Block2.ipt")) + ", file name now " + service.queryFeatureType("fileName"));
            Console.WriteLine("close: " + service.close() + ", open documents " + inventor.Documents.Count);

            // The one window add-in (015) beside the LiveLink add-in
            OneWindowHost.Run(inventor, root);

            addIn.Deactivate();
            Console.WriteLine("Deactivated");
            return 0;
        }

        /// <summary>
        /// Loads an add-in as Inventor does from its manifest: the class whose GUID is the ClassId, registered under
        /// the manifest's display name and client id, then activated.
        /// </summary>
        internal static ApplicationAddIn LoadAddIn(Inventor.Application inventor, string manifestFile, out ApplicationAddInServer server)
        {
            XElement manifest = XElement.Load(manifestFile);
            Assembly addinAssembly = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(manifestFile), (string)manifest.Element("Assembly")));
            string classId = ((string)manifest.Element("ClassId")).Trim('{', '}');
            Type serverType = addinAssembly.GetTypes().First(t => t.GetCustomAttributes(typeof(GuidAttribute), false).Cast<GuidAttribute>().Any(g => string.Equals(g.Value, classId, StringComparison.OrdinalIgnoreCase)));
            server = (ApplicationAddInServer)Activator.CreateInstance(serverType);
            ApplicationAddIn addIn = inventor.ApplicationAddIns.Add(server, (string)manifest.Element("DisplayName"), (string)manifest.Element("ClientId"), addinAssembly.Location);
            addIn.Activate();
            return addIn;
        }

        static void Click(Inventor.Application inventor, string buttonName)
        {
            ((ButtonDefinition)inventor.CommandManager.ControlDefinitions[buttonName]).Execute();
        }

        // Opens a modal dialog and lets the user act on it once it is shown
        internal static void RunModal(Action open, Action<Form> user)
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form form = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible);
                if (form != null)
                {
                    timer.Stop();
                    user(form);
                }
            };
            timer.Start();
            open();
            timer.Dispose();
        }
    }
}
