/*
 * Loads an external launcher assembly by name on first use. From it, one ILauncher and one
 * UtilsBase instance are created and shared by both static getters. Separately, ReadIniFile turns
 * the add-in's INI file into a list of launch arguments. As a side effect it stores the version,
 * GUI name and development-mode flag in static properties. VersionName, GuiName, DevelopmentMode
 * and Arguments keep their default values until ReadIniFile has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Rennetor.FendaTix;

namespace Rennetor.FendaTix.AddIn.DesktopHostHandling
{
    /// <summary>
    /// Desktop Launch Utils
    /// </summary>
    public static class DesktopLaunchUtils
    {
        /// <summary>
        /// Base Utils 
        /// </summary>
        private static UtilsBase utils;

        /// <summary>
        /// Launcher
        /// </summary>
        private static ILauncher launcher;

        /// <summary>
        /// Get Launcher
        /// </summary>
        public static ILauncher Launcher
        {
            get
            {
                if (launcher == null)
                {
                    CreateLauncherAndUtils();
                }

                return launcher;
            }
        }

        /// <summary>
        /// Get Utilities
        /// </summary>
        public static UtilsBase Utils
        {
            get
            {
                // The check is on launcher, not utils, so utils is only ever filled as part of the
                // same creation step that makes the launcher.
                if (launcher == null)
                {
                    CreateLauncherAndUtils();
                }

                return utils;
            }
        }

        /// <summary>
        /// Create Launcher and Utils
        /// </summary>
        private static void CreateLauncherAndUtils()
        {
            if (launcher == null)
            {
                // Assembly.Load resolves the assembly by display name and throws if it cannot be
                // found; both types below are looked up as the assembly name followed by .Launcher
                // and .Utils, and the as-casts leave null if a type is missing or has the wrong
                // base.
                Assembly desktopLauncherAssembly = Assembly.Load("RENNETOR.External.DesktopLauncher");
                launcher = desktopLauncherAssembly.CreateInstance(string.Format("{0}.Launcher", "RENNETOR.External.DesktopLauncher")) as ILauncher;

                if (utils == null)
                {
                    utils = desktopLauncherAssembly.CreateInstance(string.Format("{0}.Utils", "RENNETOR.External.DesktopLauncher")) as UtilsBase;
                }
            }
        }

        /// <summary>
        /// Get / Set version name
        /// </summary>
        public static string VersionName { get; set; }

        /// <summary>
        /// Get / Set Graphical User Interface name
        /// </summary>
        public static string GuiName { get; set; }

        /// <summary>
        /// Get / Set launch arguments
        /// </summary>
        public static string[] Arguments { get; set; }

        /// <summary>
        /// Get / set Development Mode
        /// </summary>
        public static Boolean DevelopmentMode { get; set; }

        /// <summary>
        /// Read INI File
        /// </summary>
        /// <param name="iniFileFolder"></param>
        /// <param name="additionalArgs"></param>
        /// <returns></returns>
        public static string[] ReadIniFile(string iniFileFolder, string[] additionalArgs = null)
        {
            string iniFileName = "rennetoraddin.ini";

            if (Addin.GetDebugRegistrySetting())
            {
                iniFileName = "rennetoraddindebug.ini";
            }

            string path = Path.Combine(iniFileFolder, iniFileName);

            List<string> lines = new List<string>();
            lines.AddRange(System.IO.File.ReadAllLines(path));
            // Only lines whose very first character is '#' are dropped as comments, and only truly
            // empty lines are dropped; indented comments and whitespace-only lines stay as
            // arguments.
            lines.RemoveAll(l => l.StartsWith("#"));
            lines.RemoveAll(l => l.Length == 0);

            // Example: for the line "version=5.2", VersionName becomes "5.2" and that exact line
            // is removed, so the version never reaches Arguments.
            string version = lines.Find(s => s.StartsWith("version="));
            if (version != null)
            {
                VersionName = version.Replace("version=", "");
                lines.Remove("version=" + VersionName);
            }

            string gui = lines.Find(s => s.StartsWith("-Dcs.gui="));
            if (gui != null)
            {
                GuiName = gui.Replace("-Dcs.gui=", "");
            }

            // This runs after the version and GUI values were taken, so those two keep the raw
            // placeholder; the dev-mode line below is read after substitution.
            for (int i = 0; i < lines.Count; i++)
            {
                lines[i] = lines[i].Replace("@rennetor.root", CsPaths.CsRoot);
            }

            //Set dev mode
            string devMode = lines.Find(s => s.StartsWith("-Dcs.develop="));

            if (devMode != null)
            {
                // Only the exact value "on" enables development mode; any other value sets false,
                // and a missing line leaves the previous value unchanged.
                DevelopmentMode = devMode.Replace("-Dcs.develop=", "") == "on";
            }

            //Last option in Ini file is the models so add before that
            if (additionalArgs != null)
            {
                // Example: lines [a, b, m] with additionalArgs [x] become [a, b, x, m]. If no
                // lines remain, Count - 1 is -1 and InsertRange throws
                // ArgumentOutOfRangeException.
                lines.InsertRange(lines.Count - 1, additionalArgs);
            }

            Arguments = lines.ToArray();

            return lines.ToArray();
        }
    }
}
