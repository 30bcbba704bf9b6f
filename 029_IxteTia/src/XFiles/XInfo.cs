/*
 * Works out the product tag, namespace and category of a model file from its path, and builds the
 * library, reference and output paths used for that model. The constructor scans the path's
 * folders for a product tag, then sets OutputSubdirectory, ProductDirectory and CategoryDirectory
 * from it. The path getters join those properties with roots read from SystemUtil.
 * getApplicationsRoot and GetCategory are static and check the disk on each call.
 */
using Rennetor.CommunicationUtil;
using Rennetor.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IxteTia.XFiles
{
    public class XInfo
    {
        private static char fs = Path.DirectorySeparatorChar;

        public string Name { get; private set; }

        /* XInfo object creating constructors */

        public XInfo(string name)
        {
            Name = Path.GetFileNameWithoutExtension(name);
            string[] dirs = name.Split(Path.DirectorySeparatorChar);
            // loc indexes the file name itself. With no separator in name it is 0, so the product
            // scan is skipped and OutputSubdirectory, ProductDirectory and CategoryDirectory stay
            // null.
            int loc = dirs.Length - 1;
            ProductTag = "";
            NameSpace = "";

            if (loc > 0)
            {
                /* Here we search for a product tag from the file path. */
                int index = loc;
                // Walks from the parent folder toward dirs[0] and stops at the nearest folder that
                // yields a tag; index is decremented before use, so dirs[0] is checked last.
                // Example: "lib/heatcoded.models/m.mph" gives loc 2 and checks "heatcoded". If
                // IsProductTag rejects that but accepts "heat", ProductTag becomes "heat" and
                // NameSpace "heatcoded".
                while (index > 0 && ProductTag.Length == 0)
                {
                    --index;
                    string product = dirs[index].ToLowerInvariant().Replace(".models", "");
                    if (SystemUtil.IsProductTag(product))
                    {
                        ProductTag = product;
                        NameSpace = ProductTag;
                    }
                    else if (SystemUtil.IsProductTag(product.Replace("coded", "")))
                    {
                        // Replace strips every "coded" anywhere in the folder name, while
                        // NameSpace keeps the unstripped name for the output paths.
                        ProductTag = product.Replace("coded", "");
                        NameSpace = product;
                    }
                }
                OutputSubdirectory = "".Equals(NameSpace) ? "" : "models." + NameSpace;
                ProductDirectory = SystemUtil.GetModelLibraryDirectory(ProductTag);
                CategoryDirectory = GetCategory(Name, ProductTag);
            }
            IsModelThumbnailSaved = false;
            SaveOutput = false;
            IsGuiTest = false;
        }

        /// <summary>
        /// Returns the name of the folder holding the first &lt;name&gt;.mph found under the
        /// product's library, searching all subfolders with a case-sensitive base-name match.
        /// Matches whose path contains the runnable applications catalog name are only remembered.
        /// They count only when no other match exists, and then the result is that catalog name
        /// without its first character. Returns "" when no root, library folder or match exists.
        /// EnumerateFiles has no fixed order, so with several matches outside the catalog the
        /// chosen folder is not defined.
        /// </summary>
        public static string GetCategory(string name, string productTag)
        {
            string appRootDir = getApplicationsRoot();
            if (appRootDir.Equals(""))
            {
                return ""; ;
            }

            string modadirpath = SystemUtil.GetModelLibraryDirectory(productTag);
            if (modadirpath.Equals(""))
            {
                return "";
            }
            bool inRunnableApplicationsCatalog = false;
            foreach (string path in Directory.EnumerateFiles(appRootDir + fs + modadirpath, "*.mph",  SearchOption.AllDirectories)) 
            {
                if (Path.GetFileNameWithoutExtension(path) == name)
                {
                    if (path.Contains(LibraryManager.RUNNABLE_APPLICATIONS_CATALOG))
                    {
                        inRunnableApplicationsCatalog = true;
                        continue;
                    } else
                    {
                        return new FileInfo(path).Directory.Name;
                    }
                }
            }
            if (inRunnableApplicationsCatalog)
            {
                return LibraryManager.RUNNABLE_APPLICATIONS_CATALOG.Substring(1);
            }
            else
            {
                return "";
            }
        }

        internal string getApplicationLibraryDirectory()
        {
            return getApplicationsRoot() + fs + ProductDirectory + fs + CategoryDirectory;
        }

        internal string getModelsOutputFilePath()
        {
            return getModelsOutputRoot() + fs + NameSpace + fs + Name;
        }

        internal string getModelJavaOutputFilePath()
        {
            return SystemUtil.GetOutputRootDir("modeljava") + fs + NameSpace + fs + Name;
        }

        /// <summary>
        /// Returns the first existing &lt;Name&gt;.mph from three places, in this order: below the
        /// cs.tmodelscompareroot property when it is set; below the applications root; then
        /// test/applications/&lt;ProductTag&gt; under cs.testdata.root, with GetCsRoot() passed as
        /// its fallback. Returns "" rather than null when none exists.
        /// </summary>
        public string getReferenceFilePath()
        {
            string path;
            string root = SystemUtil.GetProperty("cs.tmodelscompareroot");
            if (root != null)
            {
                path = root + fs + ProductDirectory + fs + CategoryDirectory + fs + Name + ".mph";
                if (File.Exists(path))
                {
                    return path;
                }
            }
            path = getApplicationsRoot() + fs + ProductDirectory + fs + CategoryDirectory + fs + Name + ".mph";
            if (File.Exists(path))
            {
                return path;
            }
            path = SystemUtil.GetProperty("cs.testdata.root", SystemUtil.GetCsRoot()) + fs + "test"
                     + fs + "applications" + fs + ProductTag + fs + Name + ".mph";
            if (File.Exists(path))
            {
                return path;
            }
            return "";
        }

        public string GetExtFilePath()
        {
            // Builds a two-entry search path joined with Path.PathSeparator (';' on Windows, ':'
            // elsewhere). The application library folder comes first, then
            // test/models/<ProductTag> under GetCsRoot().
            return getApplicationLibraryDirectory() + Path.PathSeparator + SystemUtil.GetCsRoot()
                     + fs + "test" + fs + "models" + fs + ProductTag;
        }

        /// <summary>
        /// Prepends the library folder to cs.path unless it already equals one of its entries, so
        /// repeated calls add it once. When cs.path is unset, nothing is written. The key and the
        /// new value go to SetProperties as a two-item list.
        /// </summary>
        private void UpdateExternalFilePath() {
            string path = SystemUtil.GetProperty("cs.path");
            string appDir = getApplicationLibraryDirectory();
            if (path != null)
            {
                if (!path.Split(Path.PathSeparator).Contains(appDir))
                {
                    SystemUtil.SetProperties(new List<string>(new string[] { "cs.path", appDir + Path.PathSeparator + path }));
                }
            }
        }

        /// <summary>
        /// Uses the GetTApplicationsRoot folder if it exists, else the GetApplicationsRoot folder;
        /// "" means neither exists.
        /// </summary>
        public static string getApplicationsRoot() {
            string root = SystemUtil.GetTApplicationsRoot();
            if (Directory.Exists(root)) {
                return root;
            }
            root = SystemUtil.GetApplicationsRoot();
            if (Directory.Exists(root)) {
                return root;
            }
            return "";
        }

        internal static string getModelsOutputRoot()
        {
            return SystemUtil.GetOutputRootDir("models");
        }

        internal static string getApplicationsOutputRoot()
        {
            return SystemUtil.GetOutputRootDir("applications");
        }

        /// <summary>
        /// OutputSubdirectory is null when the constructor got a name without separators, or when a
        /// caller sets it so. GetTestSubdirectory then supplies "", which puts output directly
        /// under the root.
        /// </summary>
        private string GetOutputDirectory()
        {
            return OutputSubdirectory == null ? GetTestSubdirectory() : OutputSubdirectory;
        }

        private string GetOutputDirectory(string rootDir) {
            /* Returns the full path of the output subdirectory below rootDir, creating it if needed. */
            DirectoryInfo outputdir = new DirectoryInfo(rootDir + fs + GetOutputDirectory());
            if (!outputdir.Exists)
            {
                outputdir.Create();
            }
            return outputdir.FullName;
        }

        private string GetTestSubdirectory()
        {
            return "";
        }

        public string OutputSubdirectory { get; set; }

        /// <summary>
        /// Drops any folder and extension from filename and places the bare name in this model's
        /// subfolder of the figs output root, creating that folder. Example: "pics/plot1.png" with
        /// NameSpace "heat" gives "&lt;figs root&gt;/models.heat/plot1".
        /// </summary>
        internal string getDocFigFilePath(string filename)
        {
            filename = Path.GetFileNameWithoutExtension(filename);
            string dir = GetOutputDirectory(SystemUtil.GetOutputRootDir("figs"));
            if (dir != null)
            {
                filename = dir + fs + filename;
            }
            return filename;
        }

        public bool IsModelThumbnailSaved { get; set; }

        public string TestClass { get; set; }

        public bool IsGuiTest { get; set; }

        public bool IsModelTest { get; set; }

        public string SolutionInfo { get; set; }

        /// <summary>
        /// SolutionInfo starts null, which concatenates as empty. A first call with "1.5" gives
        /// "1.5#", and a second with "2.0" gives "1.5#2.0#".
        /// </summary>
        public void AppendSolutionTime(string solutionTime)
        {
            /* Appends a time to the '#'-separated sequence of times it took to solve the model. */
            SolutionInfo = SolutionInfo + solutionTime + '#';
        }

        /// <summary>
        /// Folder name used under the output roots. It equals ProductTag unless the matched folder
        /// also held "coded", and is "" when nothing matched.
        /// </summary>
        public string NameSpace { get; set; }

        public string ProductTag { get; set; }

        public string ProductDirectory { get; set; }

        public string CategoryDirectory { get; set; }

        public string Cpu { get; set; }

        public bool SaveOutput { get; set; }

        internal string getApplicationsOutputFilePath()
        {
            return getApplicationsOutputRoot() + fs + NameSpace + fs + Name;
        }
    }
}
