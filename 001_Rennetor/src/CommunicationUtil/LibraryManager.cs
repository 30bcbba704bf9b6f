using Rennetor.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Rennetor.CommunicationUtil
{
    /// <summary>
    /// What the client tells the server about the model libraries on this computer: catalogs
    /// (directories holding model files) and model files. The information of each model file is kept
    /// in the model info map, which is read from and written to a file in the settings directory, so
    /// that unchanged files need not be looked at again.
    /// </summary>
    public class LibraryManager
    {
        /// <summary>
        /// The catalog of runnable applications, as it appears in a path.
        /// </summary>
        public static readonly String RUNNABLE_APPLICATIONS_CATALOG = Path.DirectorySeparatorChar + "runnable_applications";

        private const String MODEL_EXTENSION = ".mph";
        private const String MODEL_INFO_MAP_FILE = "modelinfomap.txt";
        private const String LIVELINK_XML_FILE = "livelink.xml";

        private static readonly object SyncLock = new object();
        private static Dictionary<String, String[]> modelInfoMap;
        private static bool refreshModelInfoMapFile;
        private static HashSet<String> liveLinkCatalogs;

        public static void ResetRefreshModelInfoMapFile()
        {
            refreshModelInfoMapFile = false;
        }

        public static bool GetRefreshModelInfoMapFile()
        {
            return refreshModelInfoMapFile;
        }

        /// <summary>
        /// Writes the model info map, one line per model file: the path followed by its information, tab separated.
        /// </summary>
        public static void WriteModelInfoMapFile()
        {
            lock (SyncLock)
            {
                List<String> lines = new List<String>();
                foreach (KeyValuePair<String, String[]> entry in GetModelInfoMap())
                    lines.Add(entry.Key + "\t" + String.Join("\t", entry.Value));
                File.WriteAllLines(GetModelInfoMapFilePath(), lines);
            }
        }

        /// <summary>
        /// True if the directory or one of its subdirectories holds a model file.
        /// </summary>
        public static bool HasLibraryChildren(String path, String libraryName)
        {
            return Directory.EnumerateFiles(path, "*" + MODEL_EXTENSION, SearchOption.AllDirectories).Any();
        }

        /// <summary>
        /// Forgets the information of the given files of the directory, as they have been changed.
        /// </summary>
        public static void ClearLibraryFileInfo(DirectoryInfo dir, String[] dirtyFiles)
        {
            lock (SyncLock)
            {
                foreach (String file in dirtyFiles)
                {
                    if (GetModelInfoMap().Remove(Path.GetFullPath(Path.Combine(dir.FullName, file))))
                        refreshModelInfoMapFile = true;
                }
            }
        }

        /// <summary>
        /// True if a LiveLink has put a file in the settings directory that names the catalogs to show.
        /// </summary>
        public static bool LiveLinkXMLFileExists()
        {
            return File.Exists(GetLiveLinkXMLFilePath());
        }

        /// <summary>
        /// True if the LiveLink file names the catalog, that is an element catalog with the directory's name as name.
        /// </summary>
        public static bool LiveLinkAccept(String path)
        {
            lock (SyncLock)
            {
                if (liveLinkCatalogs == null)
                {
                    liveLinkCatalogs = new HashSet<String>(StringComparer.OrdinalIgnoreCase);
                    foreach (XElement catalog in XDocument.Load(GetLiveLinkXMLFilePath()).Descendants("catalog"))
                        liveLinkCatalogs.Add((String)catalog.Attribute("name"));
                }
                return liveLinkCatalogs.Contains(new DirectoryInfo(path).Name);
            }
        }

        /// <summary>
        /// Forgets the catalogs read from the LiveLink file; they are read again when next needed.
        /// </summary>
        public static void ClearModelFilters()
        {
            lock (SyncLock)
            {
                liveLinkCatalogs = null;
            }
        }

        /// <summary>
        /// Adds { "catalog", name, path } for a catalog.
        /// </summary>
        public static void AddSubcatalogInfo(DirectoryInfo dir, List<String[]> catalogContentsInfo)
        {
            catalogContentsInfo.Add(new String[] { "catalog", dir.Name, dir.FullName });
        }

        /// <summary>
        /// Adds { "model", name, path, last modified (ms since epoch), size } for a model file; other files are skipped.
        /// </summary>
        public static void AddLibraryFileInfo(FileInfo file, List<String[]> catalogContentsInfo, String libraryName)
        {
            if (!file.Extension.Equals(MODEL_EXTENSION, StringComparison.OrdinalIgnoreCase))
                return;
            String lastModified = SystemUtil.MillisecondsSinceEpoch(file.LastWriteTime).ToString();
            String[] info;
            lock (SyncLock)
            {
                if (!GetModelInfoMap().TryGetValue(file.FullName, out info) || info[3] != lastModified)
                {
                    info = new String[] { "model", Path.GetFileNameWithoutExtension(file.Name), file.FullName, lastModified, file.Length.ToString() };
                    GetModelInfoMap()[file.FullName] = info;
                    refreshModelInfoMapFile = true;
                }
            }
            catalogContentsInfo.Add(info);
        }

        /// <summary>
        /// The keywords of a model index file: its non-empty lines.
        /// </summary>
        public static String[] GetKeywords(String path)
        {
            return File.ReadAllLines(path).Select(line => line.Trim()).Where(line => line.Length > 0).ToArray();
        }

        private static Dictionary<String, String[]> GetModelInfoMap()
        {
            if (modelInfoMap == null)
            {
                modelInfoMap = new Dictionary<String, String[]>();
                String path = GetModelInfoMapFilePath();
                if (File.Exists(path))
                {
                    foreach (String line in File.ReadAllLines(path))
                    {
                        String[] parts = line.Split('\t');
                        if (parts.Length > 1)
                            modelInfoMap[parts[0]] = parts.Skip(1).ToArray();
                    }
                }
            }
            return modelInfoMap;
        }

        private static String GetModelInfoMapFilePath()
        {
            return Path.Combine(SystemUtil.getSettingsDirName(), MODEL_INFO_MAP_FILE);
        }

        private static String GetLiveLinkXMLFilePath()
        {
            return Path.Combine(SystemUtil.getSettingsDirName(), LIVELINK_XML_FILE);
        }
    }
}
