/*
 * Builds a ribbon menu of XML test scripts found under a test-model folder and runs the chosen
 * ones on a background thread. The constructor scans the folder once, filling the file lists and
 * per-category counts that AddMenuItems later turns into a Quick submenu plus one submenu per
 * product category. Each menu click starts a thread that calls RunModels. RunModels sets test
 * properties and plays each file in turn, polling the player's running flag. It logs pass or fail
 * with timings, and TearDownRun then resets the properties SetUpRun changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Media;

using System.IO;

using Rennetor.Util;
using Rennetor.Logging;
using IxteTia.Controls;


using IxteTia.XFiles.XML;

namespace IxteTia.XFiles
{
    class XFileMenuBuilder
    {

        /// <summary>
        /// Separator used to build every path by string concatenation.
        /// </summary>
        private char fs = Path.DirectorySeparatorChar;
        /// <summary>
        /// Every discovered XML file, in discovery order. One directory's files are added together,
        /// so a category's entries sit next to each other as long as no two scanned directories
        /// share a name; AddMenuItems depends on that adjacency.
        /// </summary>
        private List<XFileInfo> xFiles = new List<XFileInfo>();
        /// <summary>
        /// Copies of xFiles entries whose base name is a key of quickModels, with tag and descr
        /// changed for the Quick submenu.
        /// </summary>
        private List<XFileInfo> quickXFiles = new List<XFileInfo>();
        /// <summary>
        /// Paths of the quick files in the same order as quickXFiles; the Run All Quick action runs
        /// them in this order.
        /// </summary>
        private List<string> quickFilePaths = new List<string>();
        /// <summary>
        /// Number of .xml files per category directory, keyed by directory name. It is filled
        /// before that directory's files are processed, so GetModuleDescr can read it; a category
        /// with no XML files gets no entry.
        /// </summary>
        private Dictionary<string, int> numXFiles = new Dictionary<string, int>();
        /// <summary>
        /// Maps a script's file name without extension to the suffix appended to its Quick menu
        /// label.
        /// </summary>
        private Dictionary<string, string> quickModels = new Dictionary<string, string>();


        public XFileMenuBuilder()
        {
            // The default script root is a "java" folder beside the directory holding the
            // GetCsRoot path; the cs.javaroot lookup below is given this path as its fallback.
            string xAppRoot = new FileInfo(SystemUtil.GetCsRoot()).DirectoryName + fs + "java";
            xAppRoot = SystemUtil.GetProperty("cs.javaroot", xAppRoot);
            DirectoryInfo testModelsXmlDir = new DirectoryInfo(xAppRoot + fs + "testmodels" + fs + "xmlx");

            // SetUpQuickModels must run before FindXFiles, because the scan checks quickModels to
            // decide which files also go to the Quick list.
            SetUpQuickModels();
            // With a null category, the root's own files are ignored and only its product-named
            // subdirectories become categories.
            FindXFiles(testModelsXmlDir, null);
        }


        /// <summary>
        /// True when the scan found at least one XML file inside a category directory.
        /// </summary>
        public bool HasXFiles()
        {
            return xFiles.Count > 0;
        }

        private void SetUpQuickModels()
        {
            // Keys are compared to file names without extension; for example thick_plate.xml gets
            // the Quick label "thick_plate (3D)", shown as "thick plate (3D)".
            quickModels.Add("dialysis", "(2D)");
            quickModels.Add("cylinder_conduction", "(2D)");
            quickModels.Add("thick_plate", "(3D)");
            quickModels.Add("cstr_startup", "(0D)");
        }

        /// <summary>
        /// Recursive scan in which category is the name of the directory being scanned, or null for
        /// the root. A category directory first records its XML count, then recurses into
        /// qualifying subdirectories, then adds its own files, so a nested category's files come
        /// before its parent's.
        /// </summary>
        private void FindXFiles(DirectoryInfo dir, string category)
        {
            // A missing root leaves every list empty, so HasXFiles returns false and no menu items
            // are built.
            if (!dir.Exists) return;

            DirectoryInfo[] subDirs = dir.GetDirectories();
            FileInfo[] files = dir.GetFiles();

            if (category != null)
            {
                int numFiles = GetNumberOfXFiles(files);
                if (numFiles > 0)
                {
                    numXFiles.Add(category, numFiles);
                }
            }
            else
            {
                // Only the top-level subdirectories are sorted, by product description through
                // ProductTagComparer, which sets the order of the category submenus; deeper levels
                // keep the order GetDirectories returns.
                Array.Sort(subDirs, new ProductTagComparer());
            }

            foreach (DirectoryInfo subDir in subDirs)
            {
                // A subdirectory is scanned only if its name is a ProductsMap key, does not end
                // with "Coded" and does not start with ".svn"; its name becomes the category of
                // the files inside it.
                if (!subDir.Name.EndsWith("Coded") && !subDir.Name.StartsWith(".svn")
                    && SystemUtil.ProductsMap.ContainsKey(subDir.Name))
                {
                    FindXFiles(subDir, subDir.Name);
                }
            }
            foreach (FileInfo file in files)
            {
                // The extension check is case-insensitive, so "A.XML" counts; the null-category
                // test keeps the root's own files out.
                if (file.Extension.ToLowerInvariant() == ".xml" && category != null)
                {

                    XFileInfo xFile = new XFileInfo();

                    xFile.category = category;
                    if (xFile.category == "") // This is not an x file!
                        continue;
                    xFile.categoryDescr = GetModuleDescr(category);
                    xFile.filePath = file.FullName;
                    xFile.descr = Path.GetFileNameWithoutExtension(file.Name);
                    // Example: category "abc" and file dialysis.xml give descr "dialysis" and tag
                    // "abc_dialysis", which becomes the menu item Name.
                    xFile.tag = xFile.category + "_" + xFile.descr;

                    xFiles.Add(xFile);

                    if (quickModels.ContainsKey(xFile.descr))
                    {
                        // The copy constructor gives the Quick entry its own object, so changing
                        // its tag to "quick_abc_dialysis" and extending descr leaves the xFiles
                        // entry unchanged.
                        XFileInfo quickFile = new XFileInfo(xFile);
                        quickFile.tag = "quick_" + xFile.tag;
                        quickFile.descr += " " + quickModels[xFile.descr];
                        quickXFiles.Add(quickFile);
                        quickFilePaths.Add(quickFile.filePath);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same case-insensitive .xml test as the file loop in FindXFiles, so this count
        /// matches the files that loop adds.
        /// </summary>
        private int GetNumberOfXFiles(FileInfo[] files)
        {
            int sum = 0;
            foreach (FileInfo file in files)
            {
                sum += Path.GetExtension(file.Name).ToLowerInvariant() == ".xml" ? 1 : 0;
            }
            return sum;
        }

        /// <summary>
        /// Returns the ProductsMap description plus the file count, e.g. description "Heat" with 3
        /// files gives "Heat (3)". It returns "" when the category is not in the map or maps to "".
        /// The numXFiles lookup finds its key because FindXFiles stores the count before handling
        /// the directory's files and calls this only for a directory holding an XML file.
        /// </summary>
        private string GetModuleDescr(string category)
        {
            string descr = "";
            if (SystemUtil.ProductsMap.ContainsKey(category))
            {
                descr = SystemUtil.ProductsMap[category];
            }

            if (descr == "")
            {
                return "";
            }
            return descr + " (" + numXFiles[category] + ")";
        }

        /// <summary>
        /// Adds a Quick submenu first when quick files exist, holding Run All Quick and then one
        /// item per quick file. It then adds one submenu per category, opening a new one whenever
        /// an entry's category differs from the one before it.
        /// </summary>
        public void AddMenuItems(MainWindow mainWindow, RibbonMenuButton menuButton)
        {
            string prev = "";
            if (quickXFiles.Count > 0)
            {
                RibbonMenuItem menuQuick = new RibbonMenuItem();
                menuQuick.Name = "quick";
                menuQuick.Header = "Quick";
                menuButton.Items.Add(menuQuick);

                RibbonMenuItem menuRunAllQuick = new RibbonMenuItem();
                menuRunAllQuick.Name = "runallquick";
                menuRunAllQuick.Header = "Run All Quick";
                AddAllQuickAction(mainWindow, menuRunAllQuick);
                menuQuick.Items.Add(menuRunAllQuick);
                foreach (XFileInfo info in quickXFiles)
                {
                    RibbonMenuItem menuItem = new RibbonMenuItem();
                    menuItem.Name = info.tag;
                    // Underscores in the file name are shown as spaces in the menu header.
                    menuItem.Header = info.descr.Replace('_', ' ');
                    menuQuick.Items.Add(menuItem);
                    AddAction(mainWindow, menuItem, info);
                }
            }
            RibbonMenuItem menu = null;
            foreach (XFileInfo info in xFiles)
            {
                // prev starts as "", which no category equals because entries with an empty
                // category are skipped during the scan, so the first entry always opens a submenu.
                if (info.category != prev)
                {
                    prev = info.category;
                    menu = new RibbonMenuItem();
                    menu.Name = prev;
                    menu.Header = info.categoryDescr;
                    try
                    {
                        // The icon is looked up by category name; any exception only leaves the
                        // submenu without an image and does not stop the menu from being built.
                        menu.ImageSource = WidgetUtil.GetImageSource("modlib_" + prev + ".png"); // Using category, i.e. product_tag
                    }
                    catch (Exception) { // Exceptions are very unlikely, but just in case...
                    }
                    menuButton.Items.Add(menu);
                }
                RibbonMenuItem menuItem2 = new RibbonMenuItem();
                menuItem2.Name = info.tag;
                menuItem2.Header = info.descr.Replace('_', ' ');
                AddAction(mainWindow, menuItem2, info);
                if (menu != null)  // we have a .xml file in the current category
                    menu.Items.Add(menuItem2);
            }
        }

        /// <summary>
        /// The handler runs RunModels on a new thread, so the UI thread is not blocked while
        /// RunModels polls. The lambda captures info, so each item runs its own file.
        /// </summary>
        private void AddAction(MainWindow mainWindow, RibbonMenuItem item, XFileInfo info)
        {
            item.Click += delegate(object sender, RoutedEventArgs e)
            {
                mainWindow.TriggerFocusLost();
                Thread t = new Thread(() => RunModels( new string[1] { info.filePath } ));
                t.Name = "RunSingleXFileThread";
                t.Start();
                // Marking the routed Click as handled stops it from bubbling on to the parent menu
                // items.
                e.Handled = true;
            };
        }

        private void AddAllQuickAction(MainWindow mainWindow, RibbonMenuItem item)
        {
            item.Click += (object sender, RoutedEventArgs e) =>
            {
                mainWindow.TriggerFocusLost();
                // ToArray copies the list at click time, so the run works on its own array.
                Thread t = new Thread(() => RunModels(quickFilePaths.ToArray()));
                t.Name = "RunSeveralXFilesThread";
                t.Start();
                e.Handled = true;
            };
        }

        /// <summary>
        /// Runs on the worker thread started by a menu click. SetUpRun must come first and
        /// TearDownRun last, because they save and reset the global test properties around the
        /// whole batch.
        /// </summary>
        private void RunModels(string[] filePaths)
        {
            SetUpRun();

            List<string> failed = new List<string>();

            // Some useful timings
            long start, end, modelEnd;
            TimerGroup timer = new TimerGroup("RunModels");
            timer.Start("RunModels");
            Logger.Log("*********************************************************");

            int N = filePaths.Length;
            foreach (string filePath in filePaths)
            {
                string model = Path.GetFileNameWithoutExtension(filePath);
                Logger.Log("=========== Running '" + model + "' ===========");
                start = timer.ElapsedMillisecond();

                // Do the actual running
                RunXMLXFile(filePath);
                // The first loop waits, checking every 100 ms, until XModality becomes true (run
                // started); the second waits until it turns false again (run finished). Only after
                // both loops does the file count as done.
                while (!XPlayer.XModality)  // Wait for the run to start
                    Thread.Sleep(100);
                while (XPlayer.XModality)   // Wait for the run to finish
                    Thread.Sleep(100);
                // Run done

                Exception exc = XPlayer.GetInstance().GetAndResetException();
                // A null exception from the player means the model passed.
                if (exc == null)
                {
                    modelEnd = timer.ElapsedMillisecond();
                    // Integer division truncates: 2999 ms is logged as 2 s.
                    Logger.Log("PASSED '" + model + "' in " + (modelEnd - start)/1000 + " s.");
                }
                else
                {
                    failed.Add(model);
                    Logger.Log("*********** " + model + " FAILED **************");
                    Logger.Log(exc.ToString());
                }
            }


            // Let's report
            end = timer.ElapsedMillisecond();
            timer.Stop("RunModels");
            Logger.Log("====================== FINISHED ======================");
            int numFailed = failed.Count;
            // Example: N = 4 with one failure logs "PASSED 3 models of 4", then "1 model failed:"
            // and the failed name; a single pass reads "1 model", zero passes "0 models".
            int numPassed = N - numFailed;
            Logger.Log("PASSED " + numPassed + " model" + (numPassed == 1 ? "" : "s") + " of " + N + " in " + end/1000 + " s.");
            if (numFailed > 0)
            {
                Logger.Log(numFailed + " model" + (numFailed > 1 ? "s" : "") + " failed:");
                for (int i = 0; i < numFailed; i++)
                {
                    Logger.Log("  '" + failed.ElementAt(i) + "' FAILED");
                }
            }
            TearDownRun();
        }

        private void RunXMLXFile(string filePath)
        {
            // Each file gets a new runner and a new XMLPlayer built from its path.
            XRunner runner = new XRunner();

            XMLPlayer statements = new XMLPlayer(filePath);
            XInfo info = GetXInfo(filePath);
            runner.Run(statements, info);
        }

        private static XInfo GetXInfo(string filePath)
        {
            // Marks the run as neither a GUI test nor a model test, with SaveOutput set to true.
            return new XInfo(filePath) { IsGuiTest = false, IsModelTest = false, SaveOutput = true };
        }

        /// <summary>
        /// Values saved by SetUpRun so that TearDownRun can put the properties back after the
        /// batch.
        /// </summary>
        private string geomrepPref, geomrepOpenPref;
        private string saveDocXMLPropClient;
        private string testApplicationsRootPropertyValue;
        private bool testApplicationsRootPropertySet;

        /// <summary>
        /// When getApplicationsRoot is empty or names a missing directory and the fallback
        /// directory exists, it saves the current cs.tapplicationsroot, records that it changed it,
        /// and points it at the fallback. In every case it saves cs.tsavedocxml and sets both that
        /// property and cs.testrun to "true".
        /// </summary>
        private void SetUpRun()
        {

            string apprefroot = XInfo.getApplicationsRoot();
            string default_comsolplateroot1 = "H:\\hub\\build\\v4\\daily\\test\\tapplications";

            if( apprefroot == "" || !Directory.Exists(apprefroot) ) {
                if( Directory.Exists(default_comsolplateroot1) ) {
                    testApplicationsRootPropertyValue = SystemUtil.GetProperty("cs.tapplicationsroot");
                    testApplicationsRootPropertySet = true;
                    SystemUtil.SetProperty("cs.tapplicationsroot", default_comsolplateroot1);
                }
            }


            saveDocXMLPropClient = SystemUtil.GetProperty("cs.tsavedocxml");
            SystemUtil.SetProperty("cs.tsavedocxml", "true");
            SystemUtil.SetProperty("cs.testrun", "true");
        }

        /// <summary>
        /// cs.testrun is cleared, not restored. cs.tsavedocxml is restored when a non-null value
        /// was saved and cleared otherwise. The applications root is restored when a previous value
        /// was saved, and cleared when only SetUpRun had set it. Both flags are then reset, so a
        /// later SetUpRun starts from unset state.
        /// </summary>
        private void TearDownRun()
        {
            SystemUtil.ClearProperty("cs.testrun");
            if (saveDocXMLPropClient != null)
            {
                SystemUtil.SetProperty("cs.tsavedocxml", saveDocXMLPropClient);
            }
            else
            {
                SystemUtil.ClearProperty("cs.tsavedocxml");
            }

            if (testApplicationsRootPropertyValue != null)
            {
                SystemUtil.SetProperty("cs.tapplicationsroot", testApplicationsRootPropertyValue);
            }
            else if (testApplicationsRootPropertySet)
            {
                SystemUtil.ClearProperty("cs.tapplicationsroot");
            }
            testApplicationsRootPropertySet = false;
            testApplicationsRootPropertyValue = null;
        }

        /// <summary>
        /// Data for one menu entry; the copy constructor copies all five string fields.
        /// </summary>
        private class XFileInfo
        {
            public string category;
            public string categoryDescr;
            public string tag;
            public string filePath;
            public string descr;

            public XFileInfo() { }
            public XFileInfo(XFileInfo info)
            {
                category = info.category;
                categoryDescr = info.categoryDescr;
                tag = info.tag;
                filePath = info.filePath;
                descr = info.descr;
            }
        }

        /// <summary>
        /// Orders top-level directories by their ProductsMap description. Directories with no
        /// description, or an empty one, go after all others and are ordered among themselves by
        /// name.
        /// </summary>
        private class ProductTagComparer : IComparer<DirectoryInfo>
        {
            public int Compare(DirectoryInfo dir1, DirectoryInfo dir2)
            {
                string descr1 = "";
                if (SystemUtil.ProductsMap.ContainsKey(dir1.Name))
                {
                    descr1 = SystemUtil.ProductsMap[dir1.Name];
                }

                string descr2 = "";
                if (SystemUtil.ProductsMap.ContainsKey(dir2.Name))
                {
                    descr2 = SystemUtil.ProductsMap[dir2.Name];
                }

                if ("" == descr1 && "" == descr2)
                {
                    // Branch 2
                    return string.Compare(dir1.Name, dir2.Name);
                }
                if ("" == descr1)
                {
                    // Branch 3
                    return 1;
                }
                if ("" == descr2)
                {
                    // Branch 4
                    return -1;
                }
                // Descriptions starting with this prefix get "zz" prepended when they contain the
                // tested word, and "zzz" otherwise, so this group sorts late and its "zz" members
                // come before its "zzz" members.
                if (descr1.StartsWith("LiveLink"))
                {
                    descr1 = (descr1.Contains("MATLAB") ? "zz" : "zzz") + descr1;
                }
                if (descr2.StartsWith("LiveLink"))
                {
                    descr2 = (descr2.Contains("MATLAB") ? "zz" : "zzz") + descr2;
                }
                // Branch 5 - RENNETOR before the others
                bool c1 = descr1.EndsWith("RENNETOR Multiphysics");
                bool c2 = descr2.EndsWith("RENNETOR Multiphysics");
                // A description ending in the tested suffix sorts before any that does not; when
                // both or neither end with it, the possibly prefixed descriptions are compared as
                // strings.
                if (c1 && !c2)
                {
                    return -1;
                }
                if (c1 == c2)
                {
                    return String.Compare(descr1, descr2);
                }
                else
                {
                    return 1;
                }
            }
        }
    }
}
