/*
 * Holds process-wide configuration and environment helpers in static state: a string property
 * store, cached settings, log and temp paths, and a lazily built tag-to-library map.
 * ParseCommandLineArguments fills the store from options and optional property files. Most getters
 * then read a property and fall back to a default, so parsing should run before the first call to
 * getSettingsDirName, GetLogFilePath, GetTempDir or the library-map methods, which keep their
 * first result. Paths come from the user profile, the assembly location, the registry or the
 * system temp directory, and the process temp folder is deleted at process exit. Smaller helpers
 * cover OS version flags, physical memory through a native call, external file lookup across
 * search folders, and rotation of ten log files.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.IO;
using Microsoft.Win32;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using Rennetor.Logging;

namespace Rennetor.Util
{
    /// <summary>
    /// Every member is static; GetCsRoot creates a throwaway instance only to find the assembly
    /// that defines the class.
    /// </summary>
    public class SystemUtil
    {
        /// <summary>
        /// Single store for all properties, with case-sensitive keys under the default string
        /// comparer; AddProperty overwrites, ClearProperty removes, and GetProperty returns null
        /// for absent keys.
        /// </summary>
        private static Dictionary<String, String> properties = new Dictionary<String, String>();
        /// <summary>
        /// Set by getSettingsDirName on its first call and never reset, so later changes to the
        /// prefsdir properties have no effect.
        /// </summary>
        private static string settingsDirName = null;
        /// <summary>
        /// Per-process temp folder made by GetMainRndTmpDirPath; GetTempDir replaces it if the
        /// folder has disappeared.
        /// </summary>
        private static string tmpDir = null;
        /// <summary>
        /// Set by GetLogFilePath on its first call; every later log line goes to the same file.
        /// </summary>
        private static string logFilePath = null;

        /// <summary>
        /// Native call that fills the MEMORYSTATUSEX buffer passed by reference.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool GlobalMemoryStatusEx([In, Out] ref MEMORYSTATUSEX lpBuffer);

        /// <summary>
        /// Managed copy of the native memory-status structure; field order and widths must match
        /// the native layout because the struct is marshalled field by field in declaration order.
        /// </summary>
        private struct MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public UInt64 ullTotalPhys;
            public UInt64 ullAvailPhys;
            public UInt64 ullTotalPageFile;
            public UInt64 ullAvailPageFile;
            public UInt64 ullTotalVirtual;
            public UInt64 ullAvailVirtual;
            public UInt64 ullAvailExtendedVirtual;
        }

        /// <summary>
        /// Shared buffer reused by every GetMemoryStatus call; GetPhysicalMemory reads it right
        /// after refreshing it.
        /// </summary>
        private static MEMORYSTATUSEX memStatus = new MEMORYSTATUSEX();

        public static bool IsCadDesktop { get; set; }
        
        /// <summary>
        /// These flags are computed once, when the type is initialized, from the version the
        /// runtime reports in Environment.OSVersion.
        /// </summary>
        public static bool IsWindowsXP = (Environment.OSVersion.Version.Major == 5);

        // True when Windows is Vista or later (Vista, 7, 8)
        public static bool isWindowsVistaOrLater = (Environment.OSVersion.Version.Major == 6);
        /// <summary>
        /// Under major version 6, minors 0 to 3 tell Vista, 7, 8 and 8.1 apart.
        /// </summary>
        public static bool IsWindowsVista = (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 0);
        public static bool IsWindows7 = (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1);
        public static bool IsWindows8 = (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 2);
        public static bool IsWindows8_1 = (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 3);

        public static bool isWindows = true;

        /// <summary>
        /// Product tag to model library folder, null until InitializeLibraryMap first builds it.
        /// </summary>
        private static Dictionary<string, string> libraryMap = null;

        /// <summary>
        /// Default file name looked up under the cs.sysproproot tree when cs.testprefsfile is not
        /// given.
        /// </summary>
        public static string TEST_PREFS_FILENAME = "testprefs.ini";

        /// <summary>
        /// Maps short product tags to display names; the field is readonly but the dictionary
        /// itself can still be changed.
        /// </summary>
        public static readonly Dictionary<string, string> ProductsMap = new Dictionary<string, string>
        {
            {"mph", "RENNETOR Multiphysics"},
            {"acdc", "AC/DC Module"},
            {"aco", "Acoustics Module"},
            {"bfc", "Batteries & Fuel Cells Module"},
            {"cfd", "CFD Module"},
            {"cefs", "Chemical Engineering Flowsheet Module"},
            {"chem", "Chemical Reaction Engineering Module"},
            {"corr", "Corrosion Module"},
            {"design", "Design Module"},
            {"ecad", "ECAD Import Module"},
            {"circuit", "Electrical Circuits Module"},
            {"echem", "Electrochemistry Module"},
            {"edecm", "Electrodeposition Module"},
            {"fatigue", "Fatigue Module"},
            {"geomech", "Geomechanics Module"},
            {"heat", "Heat Transfer Module"},
            {"mems", "MEMS Module"},
            {"mfl", "Microfluidics Module"},
            {"mixer", "Mixer Module"},
            {"molec", "Molecular Flow Module"},
            {"mbd", "Multibody Dynamics Module"},
            {"nsm", "Nonlinear Structural Materials Module"},
            {"opt", "Optimization Module"},
            {"particle", "Particle Tracing Module"},
            {"plasma", "Plasma Module"},
            {"pipe", "Pipe Flow Module"},
            {"rf", "RF Module"},
            {"roptics", "Ray Optics Module"},
            {"semicond", "Semiconductor Module"},
            {"sme", "Structural Mechanics Module"},
            {"ssf", "Subsurface Flow Module"},
            {"woptics", "Wave Optics Module"},
            {"cad", "CAD Import Module"},
            {"matlib", "Material Library"},
            {"llmatlab", "LiveLink™ for MATLAB®"},
            {"llexcel", "LiveLink™ for Excel®"},
            {"llac", "LiveLink™ for AutoCAD®"},
            {"llinventor", "LiveLink™ for Inventor®"},
            {"llcreop", "LiveLink™ for PTC® Creo® Parametric™"},
            {"llproe", "LiveLink™ for PTC® Pro/ENGINEER®"},
            {"llrevit", "LiveLink™ for Revit®"},
            {"llse", "LiveLink™ for Solid Edge®"},
            {"llsw", "LiveLink™ for SOLIDWORKS®"}
        };

        /// <summary>
        /// Per-user settings root: a hidden folder directly under the user profile, to which
        /// getSettingsDirName appends a versioned subfolder.
        /// </summary>
        private static string getSettingsDirRoot()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".rennetor");
        }
        
        /// <summary>
        /// Get settings directory path.
        /// </summary>
        /// <returns>The cs.prefsdir or fl.prefsdir property if set.
        /// Otherwise "c:\\users\\user\\.rennetor\\v51", or "c:\\users\\user\\.rennetor\\v51client" if application client.
        /// </returns>
        public static string getSettingsDirName()
        {
            // The first call fixes the result for the life of the process, so command-line
            // properties must be parsed before this runs.
            if (settingsDirName != null) 
            {
                return settingsDirName;
            }

            // cs.prefsdir property overrides everything.
            String prefsdirProperty = null;
            // cs.prefsdir wins over fl.prefsdir when both are set; the chosen value is used as
            // given, neither made absolute nor created.
            if (SystemUtil.properties.ContainsKey("cs.prefsdir"))
            {
                prefsdirProperty = properties["cs.prefsdir"];
            }
            else if (SystemUtil.properties.ContainsKey("fl.prefsdir"))
            {
                prefsdirProperty = properties["fl.prefsdir"];
            }
            if (prefsdirProperty != null)
            {
                settingsDirName = prefsdirProperty;
            }
            else 
            {
                // Without a property the folder is the settings root plus a fixed name, with
                // "client" appended in application-client mode, so client and normal runs keep
                // separate settings.
                var settings = "v51";
                if (IsApplicationClient())
                {
                    settings += "client";
                }
                string path = Path.Combine(getSettingsDirRoot(), settings);
                // Creates the folder, including the settings root if needed, before caching its
                // absolute path.
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                settingsDirName = Path.GetFullPath(path);
            }
            return settingsDirName;
        }

        /// <summary>
        /// True only when the variable is exactly "on"; the comparison is case-sensitive, so "ON"
        /// or "1" give false.
        /// </summary>
        public static bool IsApplicationClient()
        {
            if ((Environment.GetEnvironmentVariable("RENNETOR_APPCLIENT_MODE") != null) &&
                (Environment.GetEnvironmentVariable("RENNETOR_APPCLIENT_MODE").Equals("on"))) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same exact, case-sensitive "on" test as IsApplicationClient, on its own variable.
        /// </summary>
        public static bool IsMphClient()
        {
            if ((Environment.GetEnvironmentVariable("RENNETOR_MPHCLIENT_MODE") != null) &&
                (Environment.GetEnvironmentVariable("RENNETOR_MPHCLIENT_MODE").Equals("on")))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lives in the settings folder, so the first call here also fixes the cached settings
        /// folder.
        /// </summary>
        public static string GetPreferencesFilename()
        {
            return Path.Combine(getSettingsDirName(), "rennetor.prefs");
        }

        public static string GetInstallDefaultPrefsFileName() {
            return "rennetor.prefs";
        }

        public static string GetInstallSecurityPrefsFileName() {
            return "security.prefs";
        }

        /// <summary>
        /// The install root is read from the registry value under the 32-bit redirection node
        /// first, then under the native node; only a non-empty string replaces the GetCsRoot
        /// fallback.
        /// </summary>
        public static string GetInstallSecurityPrefsFile()
        {
            string reg = "RENNETOR51";
            string rennetorRoot = GetCsRoot();
            object o = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Rennetor\" + reg, "COMSOLROOT", null);
            if (!(o is string) || ((string)o).Length == 0) {
                o = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Rennetor\" + reg, "COMSOLROOT", null);
            }
            if (o is string && ((string)o).Length > 0) {
                rennetorRoot = (string)o;
            }
            return Path.Combine(rennetorRoot, GetInstallSecurityPrefsFileName());
        }

        public static string GetIconsRoot()
        {
            return Path.Combine(getSettingsDirName(), "icons");
        }

        public static string GetResourcesRoot()
        {
            return Path.Combine(getSettingsDirName(), "resources");
        }

        public static string GetLocaleRoot()
        {
            return Path.Combine(GetResourcesRoot(), "locale");
        }

        /// <summary>
        /// Parses the command line arguments and sets relevant system properties, etc. Leftover
        /// arguments are returned.
        /// </summary>
        /// <param name="args">The commandline arguments given to Main in Program.cs</param>
        /// <returns>Leftover arguments</returns>
        public static string[] ParseCommandLineArguments(string[] args)
        {
            List<string> leftoverArgs = new List<string>();

            // Arguments starting with "--" are dropped entirely: they become neither properties
            // nor leftovers.
            for (int i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("--"))
                {
                    if (args[i].StartsWith("-") || args[i].StartsWith("/"))
                    {
                        // The next argument is taken as a value only if it doesn't start with "-"
                        // or "/", and -D options never take one. The name loses its first
                        // character and gains "cs." unless it already starts with cs. or fl., so
                        // "-tmpdir C:\t" sets cs.tmpdir to C:\t and skips the consumed value.
                        if (args.Length > i + 1 && !args[i + 1].StartsWith("-") && !args[i + 1].StartsWith("/") && !args[i].StartsWith("-D"))
                        {
							String pName = args[i].Substring(1);
							if (!pName.StartsWith("cs.") && !pName.StartsWith("fl.")) {
								pName = "cs." + pName;
							}
							AddProperty(pName, args[i + 1]);
                            i++;
                        }
                        else if (args[i].StartsWith("-D"))
                        {
                            // -D carries name and value in one token split at the first '=':
                            // "-Dcs.x=a=b" sets cs.x to "a=b", "-Dflag" sets flag to an empty
                            // string, and no cs. prefix is added.
                            String[] split = args[i].Split(new char[] { '=' }, 2);
                            String name = split[0];
                            name = name.Substring(2);
                            String val = (split.Length == 2) ? split[1] : "";
                            AddProperty(name, val);
                        }
                        else
                        {
                            // A switch with no usable value, such as "/verbose" at the end or
                            // before "-x", is stored as cs.verbose = "on".
                            String argName = args[i].Substring(1);
                            argName = "cs." + argName;
                            AddProperty(argName, "on");
                        }
                    }
                    else
                    {
                        // Anything not starting with "-", "/" or "--" goes back to the caller, in
                        // its original order.
                        leftoverArgs.Add(args[i]);
                    }
                }
            }

            // Property files load after all arguments, so their entries overwrite command-line
            // properties of the same name, and read errors are ignored. cs.syspropfile takes
            // precedence: when it is set, cs.sysproproot is neither read nor cleared.
            if (GetProperty("cs.syspropfile") != null)
            {
                try
                {
                    SetSystemPropertiesFromFile(GetProperty("cs.syspropfile"));
                }
                catch (Exception)
                {
                }
                ClearProperty("cs.syspropfile");
            }
            else if (GetProperty("cs.sysproproot") != null)
            {
                // Builds root\host\arch\name with the host name lowercased and cut at its first
                // dot, so host "Node7.Lab" in a 64-bit process gives
                // root\node7\win64\testprefs.ini.
                String testPrefsName = GetProperty("cs.testprefsfile") != null ? GetProperty("cs.testprefsfile") : TEST_PREFS_FILENAME;
                String fs = Char.ToString(Path.DirectorySeparatorChar);
                String host = GetHostName().ToLowerInvariant();
                if (host.IndexOf('.') > 0)
                {
                    host = host.Substring(0, host.IndexOf('.'));
                }
                String filePath = GetProperty("cs.sysproproot") + fs + host + fs + GetArch().ToLowerInvariant() + fs + testPrefsName;
                try
                {
                    SetSystemPropertiesFromFile(filePath);

                }
                catch (Exception)
                {
                }
                ClearProperty("cs.sysproproot");
            }

            
            // An environment variable set exactly to "on" also turns cluster mode on, replacing
            // any cs.cluster value given on the command line.
            if (GetEnvironmentVariable("RENNETOR_CLUSTER") == "on")
            {
                AddProperty("cs.cluster", "on");
            }
            
            return leftoverArgs.ToArray();
        }

        /// <summary>
        /// Takes a flat list of alternating names and values, so ["a","1","b","2"] sets a=1 and
        /// b=2; an odd count throws before anything is stored.
        /// </summary>
        public static void SetProperties(List<String> NameValuePairs)
        {
            if (NameValuePairs.Count() % 2 == 1)
            {
                throw new Exception("Property name/value list of odd length.");
            }

            var pairs = NameValuePairs.ToArray();

            for (var i = 0; i < pairs.Count(); i += 2)
            {
                AddProperty(pairs[i], pairs[i + 1]);
            }
        }

        /// <summary>
        /// Last write wins: an existing key is removed before the new value is added, so a repeated
        /// name never throws.
        /// </summary>
        private static void AddProperty(String property, String value)
        {
            if (properties.ContainsKey(property))
            {
                properties.Remove(property);
            }
            properties.Add(property, value);
        }

        /// <summary>
        /// Reads name=value lines and skips lines without '='. Both sides are trimmed and a leading
        /// -D is stripped from the key, so " -Dcs.x = 5 " sets cs.x to "5". A missing file throws
        /// to the caller.
        /// </summary>
        private static void SetSystemPropertiesFromFile(String path)
        {
            using (FileStream file = File.OpenRead(path))
            {
                using (StreamReader str = new StreamReader(file))
                {
                    String line;
                    while ((line = str.ReadLine()) != null)
                    {
                        String[] keyVal = line.Split(new char[] { '=' }, 2);
                        if (keyVal.Length == 2)
                        {
                            String key = keyVal[0].Trim();
                            if (key.StartsWith("-D"))
                            {
                                key = key.Substring(2);
                            }
                            AddProperty(key, keyVal[1].Trim());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the directory two levels above the folder holding this assembly: for
        /// C:\a\b\c\app.dll that is C:\a.
        /// </summary>
        public static string GetCsRoot()
        {
            Assembly myAssembly = System.Reflection.Assembly.GetAssembly(new SystemUtil().GetType());
            String exeloc = Path.GetDirectoryName(myAssembly.Location);
            DirectoryInfo dirInfo = Directory.GetParent(exeloc);
            String osDir = dirInfo.FullName;
            dirInfo = Directory.GetParent(osDir);
            String csRoot = dirInfo.FullName;
            return csRoot;
        }

        public static string GetApplicationsRoot()
        {
            return GetLibraryRoot("applications");
        }

        public static string GetDocRoot()
        {
            return GetLibraryRoot("doc");
        }

        /// <summary>
        /// Property cs.client.&lt;type&gt;root overrides the default root\&lt;type&gt;; GetDocRoot,
        /// for example, reads cs.client.docroot.
        /// </summary>
        public static string GetLibraryRoot(String type)
        {
            return GetProperty("cs.client." + type + "root", GetCsRoot() + Path.DirectorySeparatorChar + type);
        }

        public static string GetTestDataRoot()
        {
            return GetProperty("cs.testdata.root", GetCsRoot());
        }

        public static string GetTApplicationsRoot()
        {
            var fs = Path.DirectorySeparatorChar;
            // Without cs.tapplicationsroot the result is the test data root plus
            // test\tapplications.
            return GetProperty("cs.tapplicationsroot", GetTestDataRoot() + fs + "test" + fs + "tapplications");
        }

        public static string GetDocHost()
        {
            return GetProperty("cs.dochost", "localhost");
        }

        public static string GetDocPort()
        {
            return GetProperty("cs.docport", "8090");
        }

        public static bool IsProductTag(string tag)
        {
            InitializeLibraryMap();
            return libraryMap.ContainsKey(tag);
        }

        /// <summary>
        /// Returns an empty string, not null, for an unknown tag.
        /// </summary>
        public static string GetModelLibraryDirectory(string productTag)
        {
            InitializeLibraryMap();
            if (libraryMap.ContainsKey(productTag))
            {
                return libraryMap[productTag];
            }
            return "";
        }

        /// <summary>
        /// Runs once, so later changes to cs.client.prodtagmodlibpairs are not seen. The value
        /// alternates tag and folder separated by ';': "a;x;b;y;c" maps a to x and b to y and drops
        /// the unpaired c. A repeated tag makes Dictionary.Add throw.
        /// </summary>
        private static void InitializeLibraryMap()
        {
            if (libraryMap != null)
            {
                return;
            }
            libraryMap = new Dictionary<String, String>();
            String prodTagModelLibraryProp = "cs.client.prodtagmodlibpairs";
            if (properties.ContainsKey(prodTagModelLibraryProp))
            {
                String prodModPairs = properties[prodTagModelLibraryProp];
                String[] exploded = prodModPairs.Split(';');
                for (int i = 0; i + 1 < exploded.Length; i += 2)
                {
                    libraryMap.Add(exploded[i], exploded[i + 1]);
                }
            }
        }

        public static string GetVersionName()
        {
            String VERSION_NAME_PROP = "cs.client.version.name";
            if (properties.ContainsKey(VERSION_NAME_PROP))
            {
                return properties[VERSION_NAME_PROP];
            }
            return "RENNETOR";
        }

        public static string GetVersionExt()
        {
            String VERSION_EXT_PROP = "cs.client.version.ext";
            if (properties.ContainsKey(VERSION_EXT_PROP))
            {
                return properties[VERSION_EXT_PROP];
            }
            return "";
        }
        /// <summary>
        /// Convert.ToInt32 throws FormatException when the property isn't an integer; -1 means the
        /// property is unset.
        /// </summary>
        public static int GetVersionMajor()
        {
            String VERSION_MAJOR_PROP = "cs.client.version.major";
            if (properties.ContainsKey(VERSION_MAJOR_PROP))
            {
                return Convert.ToInt32(properties[VERSION_MAJOR_PROP]);
            }
            return -1;
        }

        public static int GetVersionBuild()
        {
            String VERSION_BUILD_PROP = "cs.client.version.build";
            if (properties.ContainsKey(VERSION_BUILD_PROP))
            {
                return Convert.ToInt32(properties[VERSION_BUILD_PROP]);
            }
            return -1;
        }

        public static String GetFullVersionNumberString()
        {
            // With name "RENNETOR A", major 3 and build 7 this gives "A.3.7"; with no version
            // properties it gives ".-1.-1".
            String nameNoRennetor = GetVersionName().Replace("RENNETOR", "").Trim();

            return (nameNoRennetor + "." + GetVersionMajor() + "." + GetVersionBuild());
        }

        public static string GetBranch()
        {
            String VERSION_BRANCH_PROP = "cs.client.version.branch";
            if (properties.ContainsKey(VERSION_BRANCH_PROP))
            {
                return GetProperty(VERSION_BRANCH_PROP, "v4");
            }
            return "v4";
        }

        public static string GetBlasLibrary()
        {
            String BLAS_LIBRARY_PROP = "cs.client.blaslibrary";
            if (properties.ContainsKey(BLAS_LIBRARY_PROP))
            {
                return GetProperty(BLAS_LIBRARY_PROP);
            }
            return "";
        }

        public static string GetNumberOfUsedCores()
        {
            String noOfCores = "cs.client.coresused";
            if (properties.ContainsKey(noOfCores))
            {
                return GetProperty(noOfCores);
            }
            return "";
        }

        public static string GetTestGeomRep()
        {
            String TEST_GEOM_REP_PROP = "cs.client.testgeomrep";
            if (properties.ContainsKey(TEST_GEOM_REP_PROP))
            {
                return GetProperty(TEST_GEOM_REP_PROP);
            }
            return "rennetor";
        }

        public static bool IsDBModel()
        {
            String TEST_DB_MODEL_PROP = "cs.client.testdbmodel";
            // Only the exact lowercase string "true" counts; any other value, or no value, gives
            // false.
            return properties.ContainsKey(TEST_DB_MODEL_PROP) && GetProperty(TEST_DB_MODEL_PROP).Equals("true");
        }

        public static bool IsCadSupported()
        {
            String CAD_SUPPORT_PROP = "cs.client.iscadsupported";
            return properties.ContainsKey(CAD_SUPPORT_PROP) && GetProperty(CAD_SUPPORT_PROP).Equals("true");
        }

        public static string Get3DRend()
        {
            String _3DREND_PROP = "cs.client.3drend";
            if (properties.ContainsKey(_3DREND_PROP))
            {
                return GetProperty(_3DREND_PROP);
            }
            return "";
        }

        public static string CompressedName()
        {
            // Spaces and dots are removed, and the first letter of an extension starting with a or
            // b is appended: name "X 1.2" with extension "beta" gives "X12b".
            String result = GetVersionName().Replace(" ", "").Replace(".", "");
            String ext = GetVersionExt();
            if (ext.StartsWith("a") || ext.StartsWith("b"))
            {
                result += ext.Substring(0, 1);
            }
            return result;
        }

        /// <summary>
        /// Creates a per-process temp folder on first use, and again whenever the cached folder no
        /// longer exists; each replacement registers its own deletion at exit.
        /// </summary>
        public static string GetTempDir()
        {
            if (tmpDir == null || !(new DirectoryInfo(tmpDir)).Exists)
            {
                tmpDir = GetMainRndTmpDirPath();
            }
            return tmpDir;
        }

        /// <summary>
        /// Makes a new, uniquely named subfolder of the process temp folder and returns its full
        /// path. Names are drawn again until one doesn't exist, and the method throws if the folder
        /// still isn't there after Create.
        /// </summary>
        public static string GetRndTmpDirPath()
        {
            DirectoryInfo tmp = new DirectoryInfo(Path.Combine(GetTempDir(), GetRndTmpDir()));
            while (tmp.Exists)
            {
                tmp = new DirectoryInfo(Path.Combine(GetTempDir(), GetRndTmpDir()));
            }
            tmp.Create();
            if (!tmp.Exists)
            {
                throw new Exception("Failed to create temp directory: " + tmp);
            }
            return tmp.FullName;
        }

        /// <summary>
        /// Creates the process-level folder directly under the system temp directory and schedules
        /// its recursive deletion on ProcessExit.
        /// </summary>
        private static string GetMainRndTmpDirPath()
        {
            DirectoryInfo tmp = new DirectoryInfo(Path.Combine(GetSystemTempDir(), GetRndTmpDir()));
            tmp.Create();
            if (!tmp.Exists)
            {
                throw new Exception("Failed to create temp directory: " + tmp);
            }
            // The handler captures tmp, so it deletes exactly the folder created here, even after
            // tmpDir has been replaced.
            AppDomain.CurrentDomain.ProcessExit += delegate
            {
                DeleteDir(tmp.FullName);
            };
            return tmp.FullName;
        }

        /// <summary>
        /// Only IOException is caught and logged; any other exception propagates out of the exit
        /// handler.
        /// </summary>
        private static void DeleteDir(String path)
        {
            try
            {
                Directory.Delete(path, true);
            }
            catch (IOException ioe)
            {
                Logger.Log("Failed to delete directory " + path);
                Logger.Log(ioe.StackTrace);
                // Ignore. Some files is left open
            }
        }

        /// <summary>
        /// Deletes files, then subfolders depth first, then the folder itself. Relative or missing
        /// paths are ignored, and any failure propagates and can leave part of the tree behind.
        /// </summary>
        public static void DeleteDirectoryRecursively(string dirPath)
        {
            if (!Path.IsPathRooted(dirPath))
            {
                return;
            }                
            if (!Directory.Exists(dirPath))
            {
                return;
            }
            DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
            foreach (FileInfo fInfo in dirInfo.GetFiles())
            {
                fInfo.Delete();
            }
            foreach (DirectoryInfo subDirInfo in dirInfo.GetDirectories())
            {
                DeleteDirectoryRecursively(subDirInfo.FullName);
            }
            dirInfo.Delete();
        }

        /// <summary>
        /// Lookup order is the cs.tmpdir property, then the tempfiles.tempfiles.tmpdir preference,
        /// then the OS temp path. An empty cs.tmpdir skips the preference lookup and falls back to
        /// the OS path. A chosen folder is created if missing, and if that throws, the OS path is
        /// used.
        /// </summary>
        public static string GetSystemTempDir()
        {
            string prefTempDir = null;
            if (properties.ContainsKey("cs.tmpdir"))
            {
                prefTempDir = properties["cs.tmpdir"];
            }
            if (prefTempDir == null)
            {
                LightweightPreferences pref = new LightweightPreferences();
                if (pref.NameToValue.ContainsKey("tempfiles.tempfiles.tmpdir"))
                {
                    prefTempDir = pref.NameToValue["tempfiles.tempfiles.tmpdir"];
                }
            }
            if (prefTempDir != null && prefTempDir.Length > 0)
            {
                try
                {
                    DirectoryInfo prefTempDirInfo = new DirectoryInfo(prefTempDir);
                    if (!prefTempDirInfo.Exists)
                    {
                        prefTempDirInfo.Create();
                    }
                    return prefTempDir;
                }
                catch (Exception)
                {
                }
            }
            return Path.GetTempPath();
        }

        /// <summary>
        /// Draws "cs" plus a number in [0, 100000) and draws again while that name exists under the
        /// system temp directory, throwing after more than 100000 collisions. It only checks for
        /// existence; nothing is created.
        /// </summary>
        private static string GetRndTmpDir()
        {
            int MAX = 100000;
            String result = "cs" + new Random().Next(0, MAX);

            String tmpDir = GetSystemTempDir();

            DirectoryInfo dir = new DirectoryInfo(Path.Combine(tmpDir, result));
            int counter = 0;
            while (dir.Exists)
            {
                result = "cs" + new Random().Next(0, MAX);
                dir = new DirectoryInfo(Path.Combine(tmpDir, result));
                counter++;
                if (counter > MAX)
                {
                    throw new Exception("No free dir in tmp dir " + tmpDir);
                }
            }
            return result;
        }

        public static string GetTempFilePath(String extension)
        {
            return CreateTempFile(extension).FullName;
        }

        public static string GetTempFilePath(String prefix, String extension)
        {
            return CreateTempFile(prefix, extension).FullName;
        }

        /// <summary>
        /// Uses the exact name in the process temp folder, or inside a fresh random subfolder if
        /// that name is taken. The file is created empty, and CreateNew throws if the file appeared
        /// in the meantime.
        /// </summary>
        public static FileInfo CreateNamedTempFile(string name)
        {
            string tempDir = new DirectoryInfo(GetTempDir()).FullName;
            string csTempFilePath = Path.Combine(tempDir, name);
            FileInfo fileInfo = new FileInfo(csTempFilePath);
            if (fileInfo.Exists)
            {
                csTempFilePath = Path.Combine(GetRndTmpDirPath(), name);
            }
            using (FileStream fStream = new FileStream(csTempFilePath, FileMode.CreateNew))
            {
            }
            return new FileInfo(csTempFilePath);
        }

        public static FileInfo CreateTempFile(string ext)
        {
            return CreateTempFile("tmp", ext, 1);
        }

        public static FileInfo CreateTempFile(string pre, string ext)
        {
            return CreateTempFile(pre, ext, 1);
        }

        /// <summary>
        /// The name is pre followed by a random file name whose extension is replaced by ext, for
        /// example "tmp" + "abcdefgh.txt". CreateNew fails if the name exists, and a new name is
        /// then tried. depth counts attempts, so six attempts are made before the last IOException
        /// is rethrown.
        /// </summary>
        private static FileInfo CreateTempFile(string pre, string ext, int depth)
        {
            string tempDir = new DirectoryInfo(GetTempDir()).FullName;
            string csTempFilePath = Path.Combine(tempDir, pre + Path.ChangeExtension(Path.GetRandomFileName(), ext));

            try
            {
                using (FileStream fStream = new FileStream(csTempFilePath, FileMode.CreateNew))
                {
                }
            }
            catch (IOException ioe)
            {
                if (depth > 5)
                {
                    throw ioe;
                }
                return CreateTempFile(pre, ext, depth + 1);
            }
            return new FileInfo(csTempFilePath);
        }

        /// <summary>
        /// Plain string-prefix test against the current system temp directory; null gives false.
        /// </summary>
        public static bool IsTempFile(string path)
        {
            return path != null && path.StartsWith(GetSystemTempDir());
        }

        public static string GetFileName(string f, Boolean removeExtension)
        {
            if (removeExtension)
            {
                return Path.GetFileNameWithoutExtension(f);
            }
            return Path.GetFileName(f);
        }

        /// <summary>
        /// Reuses an assembly already loaded in the app domain whose simple name matches exactly;
        /// otherwise loads path\name.dll.
        /// </summary>
        public static Assembly LoadFrom(string path, string name)
        {
            Assembly[] asseblyList = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly l in asseblyList)
            {
                if (l.GetName().Name.Equals(name))
                {
                    return l;
                }
            }

            return Assembly.LoadFrom(path + "\\" + name + ".dll"); 
        }

        public static string GetExePath()
        {
            string exeFilePath = Assembly.GetExecutingAssembly().Location;

            // Cuts the path at its last backslash, which leaves the folder of the executing
            // assembly.
            int last = exeFilePath.LastIndexOf("\\");
            string exePath = (exeFilePath.Substring(0, last));

            return exePath;
        }

        public static string GetTestPath() 
        {

            DirectoryInfo exeDir = new DirectoryInfo(GetExePath());
            // Result is the executable folder's parent plus the architecture name: an assembly in
            // C:\a\b gives C:\a\win64 in a 64-bit process.
            string _csPath = exeDir.Parent.FullName + "\\" + GetArch();

            return _csPath;

        }

        /// <summary>
        /// Requires both cs.develop = "on" and a test-utility plugin file under root\plugins.
        /// </summary>
        public static Boolean IsDevelop()
        {
            if (properties.ContainsKey("cs.develop") && properties["cs.develop"].Equals("on"))
            {
                String path = Path.Combine(GetCsRoot(), "plugins", "com.rennetor.testutil_1.0.0.jar");
                return (new FileInfo(path)).Exists;
            }
            return false;
        }

        public static Boolean IsMeasureReady()
        {
            if (properties.ContainsKey("cs.isguiready") && properties["cs.isguiready"].Equals("on"))
            {
                return true;
            }
            return false;
        }

        public static string GetOneWindowType()
        {
            if (properties.ContainsKey("cs.client.onewindow"))
            {
                return properties["cs.client.onewindow"];
            }
            return null;
        }

        /// <summary>
        /// Chosen by process bitness, not OS bitness: a 32-bit process on 64-bit Windows gets
        /// win32.
        /// </summary>
        public static string GetArch()
        {
            if (Environment.Is64BitProcess)
            {
                return "win64";
            }
            else
            {
                return "win32";
            }
        }

        public static string GetDataModel()
        {
            if (Environment.Is64BitProcess)
            {
                return "64";
            }
            else
            {
                return "32";
            }
        }

        public static string GetHostName()
        {
            return Environment.MachineName;
        }

        public static void SetProperty(String property, String value)
        {
            AddProperty(property, value);
        }

        public static void ClearProperty(String property)
        {
            if (properties.ContainsKey(property))
            {
                properties.Remove(property);
            }
        }

        public static string GetProperty(String property)
        {
            String v;
            if (properties.TryGetValue(property, out v))
            {
                return v;
            }
            return null;
        }

        public static string GetProperty(String property, String defaultVal)
        {
            String v = GetProperty(property);
            if (v == null)
            {
                v = defaultVal;
            }
            return v;
        }

        /// <summary>
        /// Returns the live key view, not a copy; adding or removing properties while enumerating
        /// it throws InvalidOperationException.
        /// </summary>
        public static Dictionary<string,string>.KeyCollection GetPropertiesKeys()
        {
            return properties.Keys;
        }

        public static string GetUserHome()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        }
        
        public static string GetUserName()
        {
           return Environment.UserName.ToString();
        }

        /// <summary>
        /// Resolution order is the cached path, then cs.logfile as given, then a logs folder under
        /// the settings folder, created if needed.
        /// </summary>
        public static string GetLogFilePath()
        {
            
            if (logFilePath != null)
            {
                return logFilePath;
            }
            // When cs.logfile is set, its folder isn't created and no rotation applies.
            logFilePath = GetProperty("cs.logfile");
            if (logFilePath != null)
            {
                return logFilePath;
            }
            String logDirectory = getSettingsDirName() + "\\logs";
            if (!Directory.Exists(logDirectory))
            {
                Directory.CreateDirectory(logDirectory);
            }
            String logFileName = "comsolnet";
            int i;
            String name;
            // Takes the first of the ten numbered names, 1 through 10, that doesn't exist yet.
            for (i = 1; i <= 10; i++)
            {
                name = logFileName + i + ".log";
                if (!File.Exists(logDirectory + "\\" + name))
                {
                    logFilePath = logDirectory + "\\" + name;
                    return logFilePath;
                }
            }
            // When all ten exist, they are sorted oldest write first, and the oldest is deleted
            // and reused, so logging rotates among ten files.
            FileInfo[] logFileInfo = new FileInfo[10];
            for (i = 1; i <= 10; i++)
            {
                name = logFileName + i + ".log";
                logFileInfo[i - 1] = new FileInfo(logDirectory + "\\" + name);
                
            }
            Array.Sort(logFileInfo, new FileDateComparer());
            logFilePath = logFileInfo[0].FullName;
            logFileInfo[0].Delete();
            return logFilePath;
         }

        /// <summary>
        /// Returns the file as given if it exists; otherwise searches, in order, the model folder,
        /// the model search folder, each cs.path folder and the current directory. Returns null for
        /// null or empty input, and when nothing matches after logging the folders tried.
        /// </summary>
        public static FileInfo ResolveExternalFile(String filePath, String modelPath, String modelSearchDir)
        {
            if (filePath == null || filePath.Length == 0)
            {
                return null;
            }
            FileInfo fileInfo = new FileInfo(filePath);
            if (fileInfo.Exists)
            {
                return fileInfo;
            }

            List<DirectoryInfo> paths = new List<DirectoryInfo>();

            // Current model path
            if (modelPath != null && Directory.Exists(modelPath))
            {
                paths.Add(new DirectoryInfo(modelPath));
            }

            // Model search folder
            if (modelSearchDir != null && Directory.Exists(modelSearchDir))
            {
                paths.Add(new DirectoryInfo(modelSearchDir));
            }

            paths.AddRange(GetExternalFilePath());

            try
            {
                // If the current directory can't be read, it is only left out of the search.
                paths.Add(new DirectoryInfo(Directory.GetCurrentDirectory()));
            }
            catch (Exception)
            {
            }

            // The first pass looks for the bare file name in each folder.
            String name = fileInfo.Name;
            foreach (DirectoryInfo diri in paths)
            {
                FileInfo fi = new FileInfo(Path.Combine(diri.FullName, name));
                if (fi.Exists)
                {
                    Logger.Log("Resolved external file '" + filePath + "' to '" + fi.FullName + "'.");
                    return fi;
                }
            }

            // If not absolute path then search on FILEPATH/filePath
            if (!Path.IsPathRooted(filePath) && !filePath.Equals(name))
            {
                // The second pass runs only for relative paths with folder parts: "data\in.txt" is
                // tried as folder\data\in.txt after in.txt failed everywhere.
                foreach (DirectoryInfo diri in paths)
                {
                    FileInfo fi = new FileInfo(Path.Combine(diri.FullName, filePath));
                    if (fi.Exists)
                    {
                        Logger.Log("Resolved external file '" + filePath + "' to '" + fi.FullName + "'.");
                        return fi;
                    }
                }
            }

            Logger.Log("Could not resolve external file '" + filePath + "' in the following directories:");
            foreach (DirectoryInfo i in paths)
            {
                Logger.Log("   " + i.FullName);
            }
            return null;
        }

        /// <summary>
        /// Splits cs.path on Path.PathSeparator, ';' on Windows, and keeps only folders that exist,
        /// in their listed order.
        /// </summary>
        public static List<DirectoryInfo> GetExternalFilePath()
        {
            List<DirectoryInfo> di = new List<DirectoryInfo>();
            String filePath = GetProperty("cs.path");
     
            if (filePath != null && filePath.Length > 0)
            {
                foreach (string dirName in filePath.Split(Path.PathSeparator))
                {
                    if (Directory.Exists(dirName))
                    {
                        di.Add(new DirectoryInfo(dirName));
                    }
                }
            }
            return di;
        }
            
        /// <summary>
        /// Total physical memory in MiB: 17179869184 bytes / 1048576 = 16384.
        /// </summary>
        public static UInt64 GetPhysicalMemory()
        {
            GetMemoryStatus();
            return (memStatus.ullTotalPhys / (1024 * 1024));
        }

        public static void GetMemoryStatus()
        {
            // dwLength must hold the struct size before the call; the native function checks it
            // against the buffer layout.
            memStatus.dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
            GlobalMemoryStatusEx(ref memStatus);
            return;
        }

        public static Int64 MillisecondsSinceEpoch(DateTime dt)
        {
            DateTime dt1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Ticks are 100 ns, so dividing by 10000 gives milliseconds since the Unix epoch; the
            // input is converted to UTC first.
            return ((dt.ToUniversalTime().Ticks - dt1970.Ticks) / 10000);
        }

        /// <summary>
        /// Lookup order is cs.toutputroot.&lt;type&gt; used as is, then cs.toutputroot with
        /// &lt;type&gt; appended, then a fixed folder under the user home plus &lt;type&gt;. For
        /// type "img" with cs.toutputroot = D:\out, the result is D:\out\img.
        /// </summary>
        public static String GetOutputRootDir(string outputType)
        {
            String LOCATION_PROP = "cs.toutputroot";
            char fs = Path.DirectorySeparatorChar;
            String loc = GetProperty(LOCATION_PROP + "." + outputType);
            if (loc == null)
            {
                loc = GetProperty(LOCATION_PROP);
                if (loc != null)
                {
                    loc = loc + fs + outputType;
                }
            }
            if (loc == null)
            {
                loc = GetUserHome() + fs + "comsoloutput" + fs + outputType;
            }
            return loc;
        }

        public static String GetIPVer()
        {
            // Any value of cs.ipv6, even "off" or empty, selects ipv6; only its absence gives
            // ipv4.
            String ipv6 = GetProperty("cs.ipv6");
            if (ipv6 == null)
            {
                return "ipv4";
            }
            return "ipv6";
        }

        public static String GetEnvironmentVariable(String name)
        {
            return Environment.GetEnvironmentVariable(name);
        }

        public static void SetEnvironmentVariable(String name, String value)
        {
                Environment.SetEnvironmentVariable(name, value);
        }



		/// <summary>
        /// Gets the ip of the current machine.
		/// </summary>
		/// <returns>The first IPv4 address, or an empty string if there is none.</returns>
		public static string GetLocalIpAddress()
        {
            string strHostName;
            IPHostEntry ipEntry;
            string localIp = "";
            // DNS lookup errors propagate to the caller; IPv6 addresses are passed over.
            strHostName = Dns.GetHostName();
            ipEntry = Dns.GetHostEntry(strHostName);
            foreach (IPAddress ipAddress in ipEntry.AddressList)
            {
                if (ipAddress.AddressFamily == AddressFamily.InterNetwork)
                {
                    localIp = ipAddress.ToString();
                    break;
                }
            }
            return localIp;
        }

        /// <summary>
        /// Always true, unlike IsCadSupported, which reads cs.client.iscadsupported.
        /// </summary>
        public static bool isCadSupported()
        {
            return true;
        }

        public static Boolean IsCluster()
        {
            String isCluster = GetProperty("cs.cluster");
            if (isCluster != null && isCluster.Equals("on"))
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Orders files by last write time, oldest first; GetLogFilePath uses it to pick the log file
    /// to reuse.
    /// </summary>
    public class FileDateComparer : IComparer<FileInfo>
    {
        public int Compare(FileInfo o1, FileInfo o2)
        {
            // Compared as UTC file times, so a change of time zone or daylight saving doesn't
            // alter the order.
            Int64 o1t = o1.LastWriteTime.ToFileTimeUtc();
            Int64 o2t = o2.LastWriteTime.ToFileTimeUtc();
            if (o1t < o2t)
            {
                return -1;
            }
            else
            {
                if (o1t > o2t)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}
