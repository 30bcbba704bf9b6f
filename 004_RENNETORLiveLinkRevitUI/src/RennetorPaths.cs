using RENNETOR.LiveLink.Revit.Interfaces;
using System;
using System.IO;

namespace RENNETOR.LiveLink.Revit.UI
{
    /// <summary> Represents a collection of paths used by the Revit add-in. </summary>
    public class RennetorPaths : IRennetorPaths
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="livelinkDllFullPath">Full path to RENNETOR.LiveLink.Revit.dll</param>
        /// <param name="logger">Logger dependency</param>
        public RennetorPaths(string livelinkDllFullPath, ILogger logger)
        {
            Logger = logger;
            ResolvePaths(livelinkDllFullPath);
        }

        /// <summary>
        /// The Rennetor RENNETOR.root directory.
        /// </summary>
        public string CsRoot
        {
            get { return csRoot; }
            set { csRoot = value; }
        }
        private string csRoot = string.Empty;

        /// <summary>
        /// The Rennetor RENNETOR.root/plugins directory.
        /// </summary>
        public string PluginsFolder
        {
            get { return pluginsFolder; }
            set { pluginsFolder = value; }
        }
        private string pluginsFolder = string.Empty;

        /// <summary>
        /// The Rennetor RENNETOR.root/doc directory.
        /// </summary>
        public string DocFolder
        {
            get { return docFolder; }
            set { docFolder = value; }
        }
        private string docFolder;

        /// <summary>
        /// Resolve a path to the original RENNETOR.root folder and from there derive the plugins and doc directories.
        /// </summary>
        /// <param name="livelinkDllFullPath"></param>
        public void ResolvePaths(string livelinkDllFullPath)
        {
            if (!string.IsNullOrEmpty(livelinkDllFullPath))
            {
                var fi = new FileInfo(livelinkDllFullPath);

                try
                {
                    var di = fi.Directory;
                    bool found = false;
                    bool foundPlugins = false;
                    bool foundLib = false;
                    while (!found)
                    {
                        foundPlugins = false;
                        foundLib = false;
                        foreach (DirectoryInfo info in di.GetDirectories())
                        {
                            if (info.Name.CompareTo("plugins") == 0)
                                foundPlugins = true;
                            else if (info.Name.CompareTo( "lib") == 0)
                                foundLib = true;
                        }
                        if (foundPlugins && foundLib != false)
                            found = true;
                        else
                            di = di.Parent;
                    }

                    PluginsFolder = di.FullName.Insert(di.FullName.Length, @"\plugins").Replace("\\", "/");
                    CsRoot = di.FullName;
                    DocFolder = di.FullName.Insert(di.FullName.Length, @"\doc").Replace("\\", "/");
                }
                catch (Exception e)
                {
                    var exceptionMessage = "Could not find root directory from " + livelinkDllFullPath;
                    Logger.Log(exceptionMessage);
                    throw new Exception(exceptionMessage, e);
                }
            }
        }

        /// <summary>
        /// Logger dependency.
        /// </summary>
        public ILogger Logger { get; private set; }
    }
}
