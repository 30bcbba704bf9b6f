/*
 * The test builds a models folder beside the add-in assembly. It has one product folder holding
 * model files, one of them in a subfolder, and another folder that holds only a text file.
 * XDG_DATA_HOME is pointed at a temporary settings folder, the add-in's static setup is run, and
 * then ModelLibraryControl's tree is checked. The tree shows only folders that hold models, with
 * underscores shown as spaces and models named without their extension.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Rennetor.FendaTix.AddIn;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;
using Rennetor.FendaTix.AddIn.UserControls;
using Xunit;

namespace CadDesktop.Tests
{
    public class ModelLibraryControlTests
    {
        /// <summary>
        /// The search is depth-first and returns the first match in child order, or null if there
        /// is none.
        /// </summary>
        private static T Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                T found = child as T ?? Find<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        [Fact]
        public void ListsTheFoldersHoldingModelsAndTheirModels()
        {
            // The installation the add-in runs from: plugins and lib beside it, models below it.
            string root = Path.GetDirectoryName(typeof(CsPaths).Assembly.Location);
            // The plugins and lib folders are created but never removed afterwards.
            Directory.CreateDirectory(Path.Combine(root, "plugins"));
            Directory.CreateDirectory(Path.Combine(root, "lib"));
            string models = Path.Combine(root, "models");
            // Models from an earlier run are removed so the tree shows exactly what is written
            // below.
            if (Directory.Exists(models))
            {
                Directory.Delete(models, true);
            }
            Directory.CreateDirectory(Path.Combine(models, "Heat_Transfer", "Tutorials"));
            Directory.CreateDirectory(Path.Combine(models, "No_Models"));
            File.WriteAllText(Path.Combine(models, "Heat_Transfer", "busbar.mph"), "");
            File.WriteAllText(Path.Combine(models, "Heat_Transfer", "Tutorials", "fin.mph"), "");
            // This folder holds no .mph file, so it must not appear in the tree.
            File.WriteAllText(Path.Combine(models, "No_Models", "readme.txt"), "");

            // The user's settings folder, where the add-in keeps its icons.
            string home = Path.Combine(Path.GetTempPath(), "CadDesktopTests-" + Guid.NewGuid().ToString("N"));
            // The old value is restored in finally; a null value removes the variable again.
            string previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "local", "share"));
            try
            {
                // The name and version are set before the add-in is constructed, and the icons
                // folder exists before the control is created.
                DesktopLaunchUtils.GuiName = "RENNETOR";
                DesktopLaunchUtils.VersionName = "6.0";
                new Addin(root);
                Directory.CreateDirectory(CsResources.GetIconsFolder(Addin.ProductName));
                LLutil.LocalizationHelper.Initialize(new CultureInfo("en-US"), CsPaths.CsPluginFolder);

                using (var control = new ModelLibraryControl())
                {
                    control.AddModelsContent(ModelFilterContent.AllModelsContent);
                    TreeView tree = Find<TreeView>(control);

                    // Single fails if the folder without models produced a node.
                    TreeNode product = tree.Nodes.Cast<TreeNode>().Single();
                    Assert.Equal("Heat Transfer", product.Text);
                    // The names are sorted ordinally because the test does not assert the
                    // control's order. The model is listed without ".mph".
                    Assert.Equal(new[] { "Tutorials", "busbar" }, product.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(t => t, StringComparer.Ordinal));
                    TreeNode tutorials = product.Nodes.Cast<TreeNode>().Single(n => n.Text == "Tutorials");
                    Assert.Equal("fin", tutorials.Nodes.Cast<TreeNode>().Single().Text);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", previousDataHome);
                // The temporary settings folder and the models are deleted, even when an assertion
                // fails.
                Directory.Delete(home, true);
                Directory.Delete(models, true);
            }
        }
    }
}
