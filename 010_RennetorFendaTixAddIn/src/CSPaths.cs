/*
 * Finds the host application's install root by walking up from the folder holding the assembly
 * that defines Addin. It then hands out that root, its plugins and lib folders, a per-user
 * settings folder and three package files inside plugins. SetPaths finds the root and both
 * subfolders once and keeps them in static fields. CsRoot, CsPluginFolder and CsLibFolder each
 * trigger that search on first use, and GetCsPath builds its answers from these properties. A
 * failed search leaves the resolved flag false, so the next access searches again.
 */
using System;
using System.IO;
using System.Reflection;

namespace Rennetor.FendaTix.AddIn {
  public class CsPaths {
    public enum CsPath {
      CsRoot,
      PluginsFolder,
      LibFolder,
      SettingsFolder,
      RennetorResourcePackageFile,
      RennetorExternalResourcePackageFile,
      RennetorUtilPackageFile
    }

    private static bool _isPathsResolved = false;
    private static string _csRoot;
    private static string _pluginsFolder;
    private static string _libFolder;

    /// <summary>
    /// The package file names are fixed, version suffix included. Each is joined to the
    /// forward-slash plugins folder, so on Windows the result mixes separators, e.g.
    /// "C:/App/plugins\com.rennetor.util_1.0.0.jar".
    /// </summary>
    public static string GetCsPath(CsPath csPath) {
      switch (csPath) {
        case CsPath.CsRoot:
          return CsRoot;
        case CsPath.PluginsFolder:
          return CsPluginFolder;
        case CsPath.LibFolder:
          return CsLibFolder;
        case CsPath.SettingsFolder:
          return CsSettingsFolder;
        case CsPath.RennetorResourcePackageFile:
          return Path.Combine(CsPluginFolder, "com.rennetor.resources_1.0.0.jar");
        case CsPath.RennetorExternalResourcePackageFile:
          return Path.Combine(CsPluginFolder, "com.rennetor.externalresources_1.0.0.jar");
        case CsPath.RennetorUtilPackageFile:
          return Path.Combine(CsPluginFolder, "com.rennetor.util_1.0.0.jar");
        default:
          throw new ArgumentOutOfRangeException("csPath");
      }
    }

    private static void SetPaths() {
      bool rootDirFound = false;
      bool pluginsDirFound = false;
      bool libDirFound = false;

      Assembly assembly = Assembly.GetAssembly(typeof(Addin));

      if (assembly != null) {
        FileInfo fileInfo = new FileInfo(assembly.Location);

        try {
          DirectoryInfo rootDir = fileInfo.Directory;
          // Each pass looks only at the immediate subfolders of rootDir for names equal to
          // "plugins" and "lib", and both must sit in the same folder. Climbing past the drive
          // root makes Parent null, so the next GetDirectories call throws, and the catch below
          // rewraps that with the assembly location.
          while (!rootDirFound) {
            pluginsDirFound = false;
            libDirFound = false;
            foreach (DirectoryInfo dir in rootDir.GetDirectories()) {

              if (dir.Name.CompareTo("plugins") == 0) {
                pluginsDirFound = true;
              } else if (dir.Name.CompareTo("lib") == 0) {
                libDirFound = true;
              }
            }
            if (pluginsDirFound && libDirFound) {
              rootDirFound = true;
            } else {
              rootDir = rootDir.Parent;
            }
          }

          _csRoot = rootDir.FullName;
          // Stored paths use forward slashes: a root of C:\App\Tool becomes "C:/App/Tool", with
          // "C:/App/Tool/plugins" and "C:/App/Tool/lib".
          _pluginsFolder = rootDir.FullName.Insert(rootDir.FullName.Length, "\\plugins").Replace("\\", "/");
          _libFolder = rootDir.FullName.Insert(rootDir.FullName.Length, "\\lib").Replace("\\", "/");
          _csRoot = _csRoot.Replace("\\", "/");
          _isPathsResolved = true;

        } catch (Exception ex) {
          string errorMessage = "Could not find root directory from " + assembly.Location;
          throw new Exception(errorMessage, ex);
        }
      }
      // Also reached when GetAssembly returns null, because the three flags are then still false.
      if (!rootDirFound || !pluginsDirFound || !libDirFound) {
        string errorMessage = "Could not set cspaths";
        throw new Exception(errorMessage);
      }
    }

    public static string CsRoot {
      get {
        if (!_isPathsResolved) {
          SetPaths();
        }
        return _csRoot;
      }
    }

    public static string CsImages {
      get {
         return Path.Combine(CsRoot, "data\\images");
      }
    }

    public static string CsPluginFolder {
      get {
        if (!_isPathsResolved) {
          SetPaths();
        }
        return _pluginsFolder;
      }
    }

    public static string CsLibFolder {
      get {
        if (!_isPathsResolved) {
          SetPaths();
        }
        return _libFolder;
      }
    }

    public static string CsSettingsFolder {
      get {
        string settingsFolder;
        string localAppDataPath = System.Environment.GetFolderPath( System.Environment.SpecialFolder.LocalApplicationData );

        DirectoryInfo localAppDataFolder = new DirectoryInfo( localAppDataPath );

        // Goes up two levels from the local application data folder, so
        // C:\Users\<user>\AppData\Local yields C:\Users\<user>, then appends .rennetor and the
        // Addin version name. The result is rebuilt on every call and no folder is created here.
        if (localAppDataFolder.Parent != null) { localAppDataFolder = localAppDataFolder.Parent; }
        if (localAppDataFolder.Parent != null) { localAppDataFolder = localAppDataFolder.Parent; }
        settingsFolder = localAppDataFolder.FullName+"/.rennetor/" + Addin.VersionName;
        return settingsFolder;
      }
    }
  }
}
