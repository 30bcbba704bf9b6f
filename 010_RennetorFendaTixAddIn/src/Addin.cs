/*
 * Loads product settings through DesktopLaunchUtils and exposes them as static members, and also
 * answers two questions about the local setup. The constructor reads the ini file only when the
 * GUI name or the version name is still null. It then copies the product name, version name and
 * development flag into static state and registers the new object as Instance.
 * IsClientInstallation checks for rennetor.exe under CsRoot. GetDebugRegistrySetting reads a
 * per-user registry flag.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;

namespace Rennetor.FendaTix.AddIn
{
    public class Addin
    {
        private static string _productName;
        private static Addin _addInInstance = null;

        public static string VersionName { get; set; }
        public static bool DevelopMode { get; set; }
        
		public Addin ( string iniFileFolder )
		{
			// If both names are already set, the ini file is not reread, and a second Addin reuses
			// the values already loaded.
			if (DesktopLaunchUtils.GuiName == null ||
                DesktopLaunchUtils.VersionName == null)
			{
                DesktopLaunchUtils.ReadIniFile ( iniFileFolder, null );
            }
        
            _productName = DesktopLaunchUtils.GuiName;
            VersionName  = DesktopLaunchUtils.VersionName;
            DevelopMode  = DesktopLaunchUtils.DevelopmentMode;

            // Instance is null until the first construction; after that it points at the most
            // recently constructed Addin.
            _addInInstance = this;
		}

        public static Addin Instance
        {
            get { return _addInInstance; }
        }

        public static string ProductName
        {
            get { return _productName; }
        }

        public string CsRoot
        {
            get { return CsPaths.CsRoot; }
        }

        public string CsSettingsDir
        {
            get { return CsPaths.CsSettingsFolder; }
        }

        public bool IsClientInstallation()
        {
            try
            {
                // If rennetor.exe is missing from the bin folders, we have a client install
                string rennetorPath64 = Path.Combine(CsPaths.CsRoot, @"bin\win64\rennetor.exe");
                string rennetorPath32 = Path.Combine(CsPaths.CsRoot, @"bin\win32\rennetor.exe");

                // Returns true only when both the win64 and the win32 executables are absent. Any
                // exception, such as a null CsRoot reaching Path.Combine, is traced and gives
                // false.
                if ( !File.Exists(rennetorPath64) && !File.Exists(rennetorPath32))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
            return false;
        }
        public static bool GetDebugRegistrySetting()
        {
            string subKey = @"SOFTWARE\Rennetor\RENNETOR40";

            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(subKey))
            if (k != null)
            {
                string s = (string)k.GetValue(@"FENDATIXJAVADEBUG");
                if (s != null)
                {
                    // Only the exact string "1" enables debugging; a missing key, a missing value
                    // or any other text gives false.
                    if (s.Equals("1"))
                        return true;
                }
            }
            return false;
        }
    }
}
